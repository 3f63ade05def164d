/*
 * Wizard control whose base WizardControl builds a MyWizardViewInfo as its view info, and whose
 * constructor passes the control itself to InitializeControl.
 */
using System.ComponentModel;
using DevExpress.XtraWizard;

namespace InstHost
{
    public partial class MyWizardControl : WizardControl
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override WizardViewInfo CreateViewInfo()
        {
            // The base control calls this override to get its view info, and passing this ties the
            // new object to this control.
            return new MyWizardViewInfo(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MyWizardControl()
        {
            InitializeControl(this);
        }
    }
}
