/*
 * Drives the install or uninstall phase of the wizard and decides which page follows each step.
 * StartInstallActions marks the form busy and runs the current product's actions on a worker
 * thread. ReportProgress, InstallProcessError and InstallProcessDone each check InvokeRequired and
 * hand themselves to the UI thread before touching controls. When a product is finished it goes
 * into a done list, and SelectNextProduct picks the next product left over or ends on the final
 * page. Closing and cancelling are checked against the busy flag KuPjProS3l.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib.Services;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Sets KuPjProS3l before starting the thread, so CancelWizard sees a running job until
		/// InstallProcessDone clears it. Returns DDAggFHTTa at once, so the wizard shows that page
		/// while the work runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private WizardPage StartInstallActions()
		{
			this.KuPjProS3l = true;
			this.Kd4gLEJfhc.ProgressPercentage(0);
			this.Kd4gLEJfhc.LabelInfo.Text = string.Format("{0} {1}", AppSettings.CurrentAppSettings.Uninstall ? "Uninstalling" : "Installing", this.Vgwjfuiq1t.DisplayName);
			this.Kd4gLEJfhc.OperationText = "";
			this.InstallPath = this.RfWgSF5wTj.InstallPath;
			// The thread is neither kept nor joined. The callbacks below check InvokeRequired, so
			// they can be called from this worker thread.
			new Thread(new ThreadStart(this.Vgwjfuiq1t.DoActions)).Start();
			return this.DDAggFHTTa;
		}

		/// <summary>
		/// The arguments are copied into a closure object so they can cross Invoke. Invoke blocks
		/// the calling worker until the UI thread has run the delegate. For example,
		/// ReportProgress("Copy", 40) sets the bar to 40 and logs "ReportProgress progressState: 40
		/// message: Copy".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
		{
			InstallerWizardForm.ai closure = new InstallerWizardForm.ai();
			closure.progressState = progressState;
			closure.gn = this;
			closure.operationName = operationName;
			closure.writeToLog = writeToLog;
			if (!this.InvokeRequired)
			{
				this.Kd4gLEJfhc.ProgressPercentage(closure.progressState);
				this.Kd4gLEJfhc.OperationText = closure.operationName;
				if (closure.writeToLog)
				{
					Logger.Write("ReportProgress progressState: " + closure.progressState.ToString() + " message: " + closure.operationName);
				}
			}
			else
			{
				this.Invoke(new MethodInvoker(closure.go));
			}
		}

		/// <summary>
		/// Once AbortPending is set, later reports are dropped, so only the first error shows a
		/// message box.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InstallProcessError(string errorMessage)
		{
			InstallerWizardForm.aj closure = new InstallerWizardForm.aj();
			closure.gp = this;

            closure.errorMessage = errorMessage;
			if (this.AbortPending)
			{
				return;
			}
			// The flag is set on the UI thread, after marshalling, so the call re-entered there
			// goes on to show the error; a later call on the UI thread returns early.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(closure.gq));
				return;
			}
			this.AbortPending = true;

            Logger.Write("Error: " + closure.errorMessage, Logger.MessageStatus.Error);
		    // The message box is modal and shown on the UI thread, so rollback starts only after
		    // the user closes it.
		    XtraMessageBox.Show(closure.errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			Logger.Write("Rolling back...");
			// Rollback runs on its own thread so the UI stays responsive.
			new Thread(new ThreadStart(this.Vgwjfuiq1t.RollbackActions)).Start();
		}

		/// <summary>
		/// On failure the wizard jumps straight to xwsjnOx5C9 and no done list is updated. On
		/// success the product goes into MsVjWrl7jj for an uninstall or HmZjBnXYbn for an install.
		/// SelectNextProduct later leaves out the products in those lists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InstallProcessDone(bool isSuccess)
		{
			InstallerWizardForm.ak closure = new InstallerWizardForm.ak();
			closure.gr = this;
			closure.isSuccess = isSuccess;

			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(closure.gs));
				return;
			}

			if (!closure.isSuccess)
			{
				this.KuPjProS3l = false;
				Logger.Write("Installation aborted", Logger.MessageStatus.Error);
				this.Kd4gLEJfhc.ProgressPercentage(0);
				this.Kd4gLEJfhc.LabelInfo.Text = AppSettings.CurrentAppSettings.Uninstall ? "Uninstall aborted" : "Abort";
				this.Rx1jHoI4Ig.SelectNextPage(this.xwsjnOx5C9);
				return;
			}

			Logger.Write("Install process done");
			this.Kd4gLEJfhc.ProgressPercentage(100);
			this.KuPjProS3l = false;
		    if (AppSettings.CurrentAppSettings.Uninstall)
            {
                this.Kd4gLEJfhc.LabelInfo.Text = "Uninstall done";
                this.MsVjWrl7jj.Add(this.Vgwjfuiq1t);
                this.Rx1jHoI4Ig.SelectNextPage(this.SelectNextProduct());
            }
			else
			{
				this.Kd4gLEJfhc.LabelInfo.Text = "Done";
				this.HmZjBnXYbn.Add(this.Vgwjfuiq1t);
				this.Rx1jHoI4Ig.SelectNextPage(this.ShowShortcutsPage());
            }
			// The service command is sent only on the success path, because the failure path
			// returns earlier.
			if (InstallerServiceClient.IsAvailable)
			{
				InstallerServiceClient.Instance.SendCommand(SupportLib.Services.InstallerServiceCommand.None);
			}
		}

		/// <summary>
		/// The log line is written before the count check, so it also appears for products that
		/// have no shortcuts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseWizardPage ShowShortcutsPage()
		{
            Logger.Write("Product reports that it has some shortcuts");
			if (this.Vgwjfuiq1t.ProductShortcuts.Count <= 0)
			{
				return this.SelectNextProduct();
			}
		    this.mZ7gUYnX9g.InstalledProduct = this.Vgwjfuiq1t;
			this.mZ7gUYnX9g.LabelInfo.Text = "Please copy and save your shortcuts:\n" + this.Vgwjfuiq1t.DisplayName;
            this.mZ7gUYnX9g.ShowList();

            return drqgrZ4QTG;
		}

		/// <summary>
		/// A null GetRunAfterProcess() skips the page and moves on to the next product.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseWizardPage ShowRunAfterPage()
		{
			Logger.Write("Checking run after process");
			if (this.Vgwjfuiq1t.GetRunAfterProcess() != null)
			{
				this.HEHgskfx3d.InstalledProduct = this.Vgwjfuiq1t;
                this.HEHgskfx3d.ShowList();
                return SVog7PrUuo;
			}
		    return SelectNextProduct();
		}

		/// <summary>
		/// Takes yAFjVaMFpW and removes the products in HmZjBnXYbn, MsVjWrl7jj and fljjpTswan. For
		/// example, {A,B,C} with A installed leaves {B,C}, and B becomes Vgwjfuiq1t. If nothing is
		/// left, the report is shown and the wizard ends on xwsjnOx5C9.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseWizardPage SelectNextProduct()
		{
			List<IProductInstallInstruction> list = new List<IProductInstallInstruction>(
				DotNet4Replacement.Linq.Except<IProductInstallInstruction>(
					DotNet4Replacement.Linq.Except<IProductInstallInstruction>(
						DotNet4Replacement.Linq.Except<IProductInstallInstruction>(this.yAFjVaMFpW, this.HmZjBnXYbn),
						this.MsVjWrl7jj),
					this.fljjpTswan));
			if (list.Count > 0)
			{
				this.Vgwjfuiq1t = list[0];
				return this.YQpjGA1aHO();
			}

            this.FpkgNNudGp.ShowReport();
		    return xwsjnOx5C9;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFinishClick(object sender, CancelEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Closing is allowed only on the xwsjnOx5C9 page or when xxmjF3ppTH is set. In any other
		/// case the close is cancelled and sent through CancelWizard.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormClosing(object sender, CancelEventArgs e)
		{
		    if (this.Rx1jHoI4Ig.SelectedPage == this.xwsjnOx5C9 || this.xxmjF3ppTH)
            {
                return;
            }
			e.Cancel = true;
			this.CancelWizard();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCancelClick(object sender, CancelEventArgs e)
		{
			this.CancelWizard();
		}

		/// <summary>
		/// If the user answers Yes while a job is running, only IsAbortedByUser is set and the page
		/// stays as it is. Otherwise the wizard moves to xwsjnOx5C9, and from that page
		/// OnFormClosing allows the form to close.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelWizard()
		{
			if (MessageBox.Show("Application is running.\nDo you want to abort installation and rollback all actions?",
			                    "Warning",
			                    MessageBoxButtons.YesNo,
			                    MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			Logger.Write("WizardCancel");
			if (this.KuPjProS3l)
			{
				Logger.Write("Aborting running installation");
				this.IsAbortedByUser = true;
				return;
			}
			this.JkPjZbgOIF = true;
			this.Rx1jHoI4Ig.SelectedPage = this.xwsjnOx5C9;
		}

		/// <summary>
		/// LaunchAfterClose runs after base.Dispose, so the process starts only once the form's
		/// resources are released.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			Logger.Write("Disposing installer form");
		    if (disposing && this.b6Ej8CVPPP != null)
			{
				this.b6Ej8CVPPP.Dispose();
			}
			base.Dispose(disposing);
			this.LaunchAfterClose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LaunchAfterClose()
		{
		    if (this.tJujiAPAeW() != null)
		    {
		        Process.Start(this.tJujiAPAeW());
		    }
		}

		/// <summary>
		/// Returns QcZg0adlI4 right after starting the check, without waiting for it to finish.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseWizardPage StartCheckTestProcess()
		{
            Logger.Write("Start check test process");
			this.lhkgm8bgeC.StartProcess(true);
			return QcZg0adlI4;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSkipTestsClick(object sender, EventArgs e)
		{
            Logger.Write("Skipping checking tests");
			this.Rx1jHoI4Ig.SelectNextPage(this.SelectNextProduct());
		}

		/// <summary>
		/// Two threads are started here. Only the second is kept, in EA0j1ZZ9OY.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnStartTestClick(object sender, EventArgs e)
		{
			this.lhkgm8bgeC.StartProcess(false);
            Logger.Write("Start test process");
			new Thread(new ThreadStart(this.oqsjEhVFyw)).Start();
			this.EA0j1ZZ9OY = new Thread(new ThreadStart(this.DoTestInstalledProductThread));
			this.EA0j1ZZ9OY.Start();
		}
	}
}
