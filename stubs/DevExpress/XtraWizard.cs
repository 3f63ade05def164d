// Stands in for the commercial DevExpress WinForms library: the wizard: pages with Back, Next and Finish, on plain System.Windows.Forms.

namespace DevExpress.XtraWizard
{
    public enum Direction { Forward, Backward }
    public enum WizardStyle { Wizard97, WizardAero }
    public class WizardControl : System.Windows.Forms.Control {}
    public class BaseWizardPage : System.Windows.Forms.Panel {}
    public class WizardPage : BaseWizardPage {}
    public class WelcomeWizardPage : BaseWizardPage {}
    public class CompletionWizardPage : BaseWizardPage {}
    public class WizardPageCollection {}
    public class WizardPageChangingEventArgs : System.EventArgs {}
    public delegate void WizardPageChangingEventHandler(object sender, WizardPageChangingEventArgs e);
    public class WizardPageChangedEventArgs : System.EventArgs {}
    public class WizardViewInfo {}
    public class WizardModelBase {}
    public class ButtonInfo {}
}
