// Members that the controls' built files call and no copy of them declares.
namespace InstHost
{
    public partial class RequirementsControl
    {
        public partial class GridItem
        {
            public GridItem(string text, string image)
            {
                _text = text;
                _image = image;
            }
        }
    }

    public partial class UninstalDetailsControl
    {
        /// <summary>
        /// An obfuscated call of the constructor whose target no copy of the control holds; the
        /// control is built without it.
        /// </summary>
        internal static void vl6s8WTbnJaSi7h0e5O(object control)
        {
        }
    }
}
