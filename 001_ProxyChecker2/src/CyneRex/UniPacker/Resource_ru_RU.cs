// Stand-in for the resource class whose strings the code hides behind ids: it returns the id
// itself, no text (the strings are not decoded).
namespace CyneRex.UniPacker
{
    internal static class Resource_ru_RU
    {
        public static string S_146040
        {
            get { return "S_146040"; }
        }
    }
}
