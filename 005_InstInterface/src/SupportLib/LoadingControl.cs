/*
 * Partial user control that shows one status picture; IconEnum values pick the image the
 * StatusIcon setter displays.
 */
using DevExpress.XtraEditors;

namespace SupportLib
{
    public partial class LoadingControl : XtraUserControl
    {
        public LoadingControl()
        {
            InitializeComponent();
        }

        public enum IconEnum
        {
            Planet = 0,
            /// <summary>
            /// Gears has no case of its own; it reaches the StatusIcon setter's default branch,
            /// like any unnamed value.
            /// </summary>
            Gears = 1,
            Ok = 2,
        }
    }
}
