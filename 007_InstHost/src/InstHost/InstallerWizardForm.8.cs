/*
 * Helper methods for the installer wizard form that show install progress, handle the end of an
 * install or uninstall run, and report the result of testing the installed software. The
 * completion and test-status handlers pick the next wizard page from the outcome and the uninstall
 * setting, and on success they add the finished installer to the installed or uninstalled list. On
 * error, a message box is shown and rollback starts on a separate thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstHost.Properties;
using InstInterface;
using SupportLib.Services;
using SysProcess = System.Diagnostics.Process;

namespace InstHost {
    #region InstallerWizardForm
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor {
        static bool IsFullProduct(IProductInstallInstruction s) {
            return s.ProductDescription.ProductType == ProductTypeEnum.Full;
        }

        static bool IsInstallInstruction(IProductInstallInstruction p) {
            return p.Status == ProductInstructionStatusEnum.Install;
        }

        static bool IsMsiExecProcess(SysProcess item) {
            // Lowercasing with the invariant culture makes the match case-insensitive, and a null
            // or empty process name never matches.
            return !String.IsNullOrEmpty(item.ProcessName) && item.ProcessName.ToLowerInvariant() == "msiexec";
        }

        void EndNotSuccessCurrent(int index) {
            // Moves to the page after the given index; for example, index 3 selects page 4. The
            // index is not bounds-checked here.
            wizardControl1.SelectedPageIndex = index + 1;
        }

        void ShowOperationProgress(int progressState, string operationName, bool writeToLog) {
            ProgressW.Progress = progressState;
            ProgressW.OperationText = operationName;
            if (writeToLog)
                InstInterface.Logger.Write(Resources.InstMessProductInstalling + progressState + " - " + operationName);
        }

        void ShowErrorAndRollback(string errorMessage) {
            InstInterface.Logger.Write(Resources.InstErrorWarning12834 + errorMessage, InstInterface.Logger.MessageStatus.Error);
            XtraMessageBox.Show(errorMessage, Resources.InstMessGeneralCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            InstInterface.Logger.Write(Resources.InstMess12904);
            // RollbackActions runs on a new thread, so this method returns before the rollback
            // finishes.
            new Thread(new ThreadStart(productInstaller.RollbackActions)).Start();
        }

        void InstallCompleted(bool isSuccess)
        {
            if (isSuccess)
            {
                InstInterface.Logger.Write(Resources.InstMessInstalationIsSuccess);
                ProgressW.Progress = 100;
                // The in-progress flag is cleared on both the success path and the failure path.
                installInProgress = false;

                // The uninstall setting decides which list receives the installer and which page
                // follows: the finish page for uninstall, the completion page for install.
                if (AppSettings.Instance.Uninstall)
                {
                    ProgressW.OperationText = Resources.InstMessRollbackMessages;
                    uninstalledProducts.Add(productInstaller);
                    wizardControl1.SelectedPage = GetFinishPage();
                }
                else
                {
                    ProgressW.OperationText = Resources.InstMessSuccess;
                    installedProducts.Add(productInstaller);
                    wizardControl1.SelectedPage = GetCompletionPage();
                }

                // Only after a successful run on a test system is the service's executed command
                // reset to None.
                if (Program.TestSystem)
                    SupportLib.Services.InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
            }
            else
            {
                installInProgress = false;
                InstInterface.Logger.Write(Resources.InstErrorWarning13114, InstInterface.Logger.MessageStatus.Error);
                ProgressW.Progress = 0;

                if (AppSettings.Instance.Uninstall)
                    ProgressW.OperationText = Resources.InstErrorWarning13190;
                else
                    ProgressW.OperationText = string.Empty;

                wizardControl1.SelectedPage = failurePage;
            }
        }

        void SetTestProgress(int progress) {
            // Clamps the value to the range 0 to 100; for example, 130 becomes 100 and -5 becomes
            // 0.
            if (progress < 0)
                progress = 0;
            if (progress > 100)
                progress = 100;
            testInstalledSoftwareControl.Progress = progress;
        }

        void ShowTestStatus(string text, bool isDone, string errorText) {
            testInstalledSoftwareControl.OperationText = text;
            InstInterface.Logger.Write(Resources.InstMess14552 + text);
            // Intermediate updates only set the text and log it; the page changes only when isDone
            // is true.
            if (!isDone)
                return;

            // Only an exactly empty errorText counts as success; any other value, including null,
            // takes the error path.
            if (errorText == "") {
                wizardControl1.SelectedPage = GetFinishPage();
                return;
            }

            InstInterface.Logger.Write(Resources.InstErrorWarning14604 + errorText);
            XtraMessageBox.Show(Resources.InstErrorWarning20204 + errorText, Resources.InstMess12060, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            wizardControl1.SelectedPage = failurePage;
        }
    }
    #endregion
}
