/*
 * Drives the wizard pages for installing, uninstalling and testing a sequence of products. A
 * worker thread runs cnea6O7APV.DoActions and calls back into ReportProgress, InstallProcessError
 * and InstallProcessDone, each of which moves onto the UI thread before it touches controls. When
 * a product finishes, it is added to E1warD5OFq or QvyaWsiiNB, and GetNextProductPage then picks
 * the next product from rbaaYmXLNR or goes to PCHaKfAFZ5. The flag gsPadQB1P2 is true only while
 * actions are running, and it decides whether an exit request sets IsAbortedByUser or jumps
 * straight to PCHaKfAFZ5.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using InstHost.Properties;

namespace InstHost
{
    ///<summary>
    ///</summary>
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        private WizardPage PrepareInstalledProductsPage()
        {
            // Set before the worker starts, so that an exit request made during the actions is
            // treated as an abort instead of leaving the page.
            gsPadQB1P2 = true;
            tZTxpIi2mr.Progress = 0;
            tZTxpIi2mr.Header = string.Concat(Strings.InstallingHeader, string.IsNullOrEmpty(AppSettings.PreviousVersion) ? Strings.Installing : Strings.Updating, cnea6O7APV.ProductDescription);
            tZTxpIi2mr.OperationText = string.Empty;
            // Copied before the thread starts, so the actions see the path chosen earlier in the
            // wizard.
            InstallPath = KEBxBIrcY1.UserSelectedInstallPath;

            // DoActions runs off the UI thread, and its callbacks below use Invoke to get back
            // onto it.
            new Thread(cnea6O7APV.DoActions).Start();
            return tyGxxWYRSl;
        }

        public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
        {
            // A call from the worker thread is sent back to the UI thread synchronously, so the
            // worker waits until the controls have been updated.
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    ReportProgress(operationName, progressState, writeToLog);
                }));
                return;
            }
            tZTxpIi2mr.Progress = progressState;
            tZTxpIi2mr.OperationText = operationName;
            if (writeToLog)
            {
                Logger.Write(string.Format("\t{0}% {1}", progressState, operationName));
            }
        }

        public void InstallProcessError(string errorMessage)
        {
            // Only the first error is handled; later calls return early, so the message box and
            // the rollback thread are started once.
            if (AbortPending)
                return;
            AbortPending = true;

            MethodInvoker errorHandler = delegate
            {
                Logger.Write(string.Format("{0}: {1}", Strings.InstallError, errorMessage), Logger.MessageStatus.Error);
                DevExpress.XtraEditors.XtraMessageBox.Show(errorMessage, Strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Write("errorHandler");
                // The rollback runs on its own thread so the UI thread is not blocked while it
                // works.
                new Thread(cnea6O7APV.RollbackActions).Start();
            };

            if (InvokeRequired)
            {
                Invoke(errorHandler);
            }
            else
            {
                errorHandler();
            }
        }

        public void InstallProcessDone(bool isSuccess)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.InstallProcessDone(isSuccess);
                }));
                return;
            }
            // On failure the busy flag is cleared and the wizard goes straight to PCHaKfAFZ5,
            // without marking the product done or moving on to any other product.
            if (!isSuccess)
            {
                gsPadQB1P2 = false;
                Logger.Write(Strings.ProductInstallError, Logger.MessageStatus.Error);
                tZTxpIi2mr.Progress = 0;
                tZTxpIi2mr.OperationText = string.IsNullOrEmpty(AppSettings.PreviousVersion) ? Strings.InstallFailed : Strings.UpdateFailed;
                sEnaDdE5es.SelectedPage = PCHaKfAFZ5;
                return;
            }

            Logger.Write("InstallProcessDone");
            tZTxpIi2mr.Progress = 100;
            gsPadQB1P2 = false;
            // In uninstall mode the product is recorded in QvyaWsiiNB and the wizard moves to the
            // next product; otherwise it is recorded in E1warD5OFq and the shortcuts step follows.
            if (AppSettings.Instance.Uninstall)
            {
                tZTxpIi2mr.OperationText = Strings.ProductsSuccessfullyUninstalled;
                QvyaWsiiNB.Add(cnea6O7APV);
                sEnaDdE5es.SelectedPage = GetNextProductPage();
            }
            else
            {
                tZTxpIi2mr.OperationText = Strings.ConifigureProducts;
                E1warD5OFq.Add(cnea6O7APV);
                sEnaDdE5es.SelectedPage = PrepareShortcutsPage();
            }
            // Runs after the page change in both the uninstall and install branches.
            if (SupportLib.Services.InstallerService.IsRunning)
            {
                SupportLib.Services.InstallerService.Instance.StopAndDisable(SupportLib.Services.InstallerServiceCommand.None);
            }
        }

        private BaseWizardPage PrepareShortcutsPage()
        {
            Logger.Write("ShortcutsPage");
            // A product with no shortcuts skips this page and goes to the next product.
            if (cnea6O7APV.ProductShortcuts.Count <= 0)
            {
                return GetNextProductPage();
            }
            nJux55sZTa.InstalledProduct = cnea6O7APV;
            nJux55sZTa.Header = String.Concat(Strings.ShortcutsPageHeader, cnea6O7APV.ProductDescription);
            nJux55sZTa.RefreshView();
            return Af5xuXFJ9f;
        }

        private BaseWizardPage PrepareRunAfterPage()
        {
            Logger.Write("RunAfterPage");
            // With no launch info the run-after page is skipped.
            if (cnea6O7APV.ProductLaunchInfo == null)
            {
                return GetNextProductPage();
            }
            aCsxn3Q6VT.InstalledProduct = cnea6O7APV;
            aCsxn3Q6VT.RefreshView();
            return YxJxNH87TS;
        }

        private BaseWizardPage GetNextProductPage()
        {
            // Products already in E1warD5OFq, QvyaWsiiNB or CebaiRQDPD are left out, and
            // rbaaYmXLNR order decides which product comes next. Adding the current product to one
            // of these lists before calling here is what stops it being chosen again.
            var uninstalledProducts =
                rbaaYmXLNR.Except(E1warD5OFq).Except(QvyaWsiiNB).Except(CebaiRQDPD).ToList();
            if (uninstalledProducts.Count > 0)
            {
                cnea6O7APV = uninstalledProducts[0];
                return cOsa3tOLvC();
            }
            // Once no products remain, the result view is refreshed before PCHaKfAFZ5 is shown.
            L9XxZRkm5T.RefreshResult();
            return PCHaKfAFZ5;
        }

        private void OnWizardCancelClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        private void InstallerWizardForm_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes ahead on PCHaKfAFZ5 or when Wq0aS1qeJV is set; anywhere else it is
            // cancelled and the user is asked to confirm.
            if (sEnaDdE5es.SelectedPage == PCHaKfAFZ5 || Wq0aS1qeJV)
            {
                return;
            }
            e.Cancel = true;
            OnExitRequest();
        }

        private void OnExitButtonClick(object sender, CancelEventArgs e)
        {
            OnExitRequest();
        }

        private void OnExitRequest()
        {
            if (MessageBox.Show(Strings.AbortButtonText, Strings.AbortConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            Logger.Write("OnExitRequest");
            // While the actions run, only IsAbortedByUser is set and the page is left as it is;
            // otherwise llDaEeNq9k is set and the wizard jumps to PCHaKfAFZ5.
            if (gsPadQB1P2)
            {
                Logger.Write("AbortRequested");
                IsAbortedByUser = true;
            }
            else
            {
                llDaEeNq9k = true;
                sEnaDdE5es.SelectedPage = PCHaKfAFZ5;
            }
        }

        protected override void Dispose(bool disposing)
        {
            Logger.Write("Dispose");
            if (disposing && (Tyoa4Elnf4 != null))
            {
                Tyoa4Elnf4.Dispose();
            }
            base.Dispose(disposing);
            // The testing thread is stopped after the base dispose has run.
            AbortTestingThread();
        }

        private void AbortTestingThread()
        {
            if (uZkaMOyt5D() != null)
            {
                uZkaMOyt5D().Abort();
            }
        }

        private BaseWizardPage PrepareTestInstalledSoftwarePage()
        {
            Logger.Write("TestInstalledSoftwarePage");
            tMqxIMgrkh.IsWaitingVisible = true;
            return x32xC97DX4;
        }

        private void OnTestInstalledSoftwareCancel(object sender, EventArgs e)
        {
            Logger.Write("TestInstalledSoftwareCancel return to default");
            sEnaDdE5es.SelectedPage = GetNextProductPage();
        }

        private void OnTestInstalledSoftwareCommit(object sender, EventArgs e)
        {
            tMqxIMgrkh.IsWaitingVisible = false;
            Logger.Write("StartMonitoring");
            // The monitor thread starts first and polls VLWaLjOX8Z, sleeping while the state is
            // NotStarted, so it does not depend on which thread starts running first.
            new Thread(MonitorTestingProgress).Start();
            Vtmahp2Ht1 = new Thread(DoTestInstalledProductThread);
            Vtmahp2Ht1.Start();
        }

        private void MonitorTestingProgress()
        {
            int numberOfSeconds = 300;
            DateTime startingTestingProductDateTime = default(DateTime);
            // Kept across loop passes so that the Finished case can continue from the last
            // percentage shown.
            int percent = 0;
            while (true)
            {
                switch (VLWaLjOX8Z)
                {
                    case TestingStateEnum.NotStarted:
                        Thread.Sleep(100);
                        break;
                    case TestingStateEnum.Finished:
                        {
                            int startingPercent = percent;
                            for (int startingPercentWork = 0; startingPercentWork <= 20; startingPercentWork++)
                            {
                                // The bar is raised in 21 steps from the last percentage to 100.
                                // For example, starting from 60, step 10 gives 60 + 10*40/20 = 80.
                                percent = startingPercent + (int)(startingPercentWork * (100 - startingPercent) / 20d);
                                ySJaqK5h1f(percent);
                                Thread.Sleep(50);
                            }
                            return;
                        }
                    case TestingStateEnum.Started:
                        // The first pass in the Started state only records the start time;
                        // progress is counted from the next pass onward.
                        if (startingTestingProductDateTime == default(DateTime))
                        {
                            startingTestingProductDateTime = DateTime.Now;
                            break;
                        }
                        var deltaTime = (DateTime.Now - startingTestingProductDateTime);
                        // Elapsed time is mapped onto a 0 to 90 range and capped at 300 seconds.
                        // For example, 150 seconds gives 90*150/300 = 45.
                        percent = (int)((90d * Math.Min(deltaTime.TotalSeconds, numberOfSeconds)) / numberOfSeconds);
                        ySJaqK5h1f(percent);
                        Thread.Sleep(100);
                        // Reaching 90 means the 300-second limit has passed, and the timeout
                        // handling below begins.
                        if (percent != 90)
                        {
                            break;
                        }
                        try
                        {
                            // The test thread is suspended while the code looks for a process
                            // whose main window title matches the fixed name and waits for it to
                            // become idle. The finally block resumes the thread even when that
                            // search throws.
                            Vtmahp2Ht1.Suspend();
                            var targetProcess = Process.GetProcesses().ToList().Find(x => (!string.IsNullOrEmpty(x.MainWindowTitle) && x.MainWindowTitle.ToLower() == "zenvirex"));
                            if (targetProcess != null)
                                targetProcess.WaitForInputIdle();
                        }
                        catch (Exception) { }
                        finally
                        {
                            try { Vtmahp2Ht1.Resume(); }
                            catch (Exception) { }
                        }

                        // Setting the state to Finished between the two calls is followed by a
                        // 2-second pause, and the second call then passes true with the timeout
                        // message.
                        CRMaCv2VST("ProductInstalled", false, "");
                        VLWaLjOX8Z = TestingStateEnum.Finished;
                        Thread.Sleep(2000);
                        CRMaCv2VST("ProductInstalled", true, string.Concat("Product test did not finish within ", numberOfSeconds, " seconds"));
                        return;
                }
            }
        }
    }
}
