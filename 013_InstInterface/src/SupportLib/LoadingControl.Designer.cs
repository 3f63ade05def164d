using System.Drawing;

namespace SupportLib
{
    public partial class LoadingControl : DevExpress.XtraEditors.XtraUserControl
    {

        public enum IconEnum
        {
            Planet = 0,
            Gears = 1,
            Ok = 2
        }
        public IconEnum StatusIcon
        {
            set
            {
                if (value == IconEnum.Planet)
                {
                    loadingPicture.Image = SupportLib.Properties.Resources.euTZoW2bQe();
                }
                else if (value == IconEnum.Ok)
                {
                    loadingPicture.Image = SupportLib.Properties.Resources.ok;
                }
                else
                {
                    loadingPicture.Image = SupportLib.Properties.Resources.uGSZPKo6yu();
                }
            }
        }
    }
}
