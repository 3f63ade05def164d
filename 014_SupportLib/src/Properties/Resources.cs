using System.Drawing;

namespace SupportLib.Properties
{
    /// <summary>
    /// The licence controls' texts and pictures; the pictures are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        internal static string Couldn_t_set___Password_with_value___0____1_
        {
            get { return "Couldn't set \"Password\" with value: {0}"; }
        }

        /// <summary>
        /// The product site's address up to the locale; replaceRegUrl follows the locale.
        /// </summary>
        internal static string ReturnUrlWithLocal
        {
            get { return "http://www.product-site.example/"; }
        }

        internal static string replaceRegUrl
        {
            get { return "/register/"; }
        }

        internal static Bitmap Authorize
        {
            get { return Blank(); }
        }

        internal static Bitmap _222176935
        {
            get { return Blank(); }
        }

        internal static Bitmap planet
        {
            get { return Blank(); }
        }

        internal static Bitmap ok
        {
            get { return Blank(); }
        }

        internal static Bitmap Error
        {
            get { return Blank(); }
        }

        internal static Bitmap Warning
        {
            get { return Blank(); }
        }

        internal static Bitmap CqiZwkr8Ot
        {
            get { return Blank(); }
        }

        internal static Bitmap gears
        {
            get { return Blank(); }
        }

        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
