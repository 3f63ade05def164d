// Stand-in for the table of the code's hidden strings, looked up by id: it gives the id itself
// ("#23394"), no text (the strings are not decoded).
namespace SupportLib
{
    internal static class Lang
    {
        public static readonly Table T = new Table();

        internal class Table
        {
            public string this[int id]
            {
                get { return "#" + id; }
            }
        }
    }
}
