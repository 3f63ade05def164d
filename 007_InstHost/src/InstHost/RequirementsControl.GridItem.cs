/*
 * Row model for the requirements grid: each item carries the displayed text and an image key,
 * which the grid columns bind to by the field names Text and Image.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using InstInterface;
using DotNet4Replacement;
using SupportLib.Services;
using InstHost.Forms;
using InstInterface.Requirements;

namespace InstHost
{
    public partial class RequirementsControl : DevExpress.XtraEditors.XtraUserControl
    {
        #region GridItem
        public partial class GridItem
        {
            private string _text = "";
            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            /// <summary>
            /// Holds an image-list index as a string, or "none" for a row that carries a link
            /// instead of a requirement.
            /// </summary>
            private string _image = "";

            public string Image
            {
                get { return _image; }
                set { _image = value; }
            }
        }
        #endregion GridItem
    }
}
