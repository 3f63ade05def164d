using System.Drawing;
using DevExpress.XtraWizard;

namespace InstHost
{
    /// <summary>
    /// The installer's wizard layout: in the Aero style the Back button stands at the bottom,
    /// left of Next, rather than in the header.
    /// </summary>
    public class MyWizardViewInfo : WizardViewInfo
    {
        public MyWizardViewInfo(WizardControl control) : base(control)
        {
        }

        protected override WizardModelBase CreateWizardModelCore(WizardStyle style)
        {
            return style == WizardStyle.WizardAero ? new BottomBackAeroModel(this) : base.CreateWizardModelCore(style);
        }

        private class BottomBackAeroModel : WizardAeroModel
        {
            public BottomBackAeroModel(WizardViewInfo viewInfo) : base(viewInfo)
            {
            }

            public override Rectangle GetBackButtonBounds()
            {
                Rectangle client = ViewInfo.GetClientRect();
                return new Rectangle(client.Right - 10 - 80 - 8 - 80 - 4 - 80, client.Bottom - 10 - 24, 80, 24);
            }
        }
    }

    public partial class MyWizardControl
    {
        /// <summary>Runs the designer code of the control (its constructor's call).</summary>
        private static void InitializeControl(MyWizardControl control)
        {
            control.InitializeComponent();
        }
    }
}
