/*
 * Updates the wizard's operation label and the log with the current text. Once the work is done,
 * it moves the wizard to one of two pages: the error page, after logging the error and showing it
 * in a message box, or the completed page.
 */
using System.Windows.Forms;
using DevExpress.XtraWizard;
using Microsoft.Win32;
using System.Web;
using System.Management;

using InstInterface;

namespace InstHost
{
    public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm, IProductInstallInstructionProcessor
    {        
        private sealed partial class InstallStepRunner
        {
            internal void RunSteps()
            {
                WizardForm.lookUpEdit_OperationText.OperationText = text;
                Logger.Write((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(13954) + text);

                // Until isDone is set, only the status text changes and the wizard stays on its
                // current page.
                if (!isDone)
                    return;

                // Any non-empty errorText, even whitespace, is treated as failure.
                if (errorText != "")
                {
                    Logger.Write((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(14010) + errorText);
                    DevExpress.XtraEditors.XtraMessageBox.Show(string.Format((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(19380), errorText), (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(11592), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    WizardForm.wizardControl.SelectedPage = WizardForm.errorWizardPage;
                }
                else
                {
                    WizardForm.wizardControl.SelectedPage = WizardForm.GetCompletedPage();
                }
            }
        }

        public enum TestingStateEnum { NotStarted, Started, Finished }
    }
}
