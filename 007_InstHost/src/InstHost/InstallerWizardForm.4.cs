/*
 * Drives the installer wizard as installation progresses, calling form controls from whatever
 * thread reports and moving them onto the UI thread with Invoke. InstallProcessDone hands each
 * finished instruction either to the shortcuts page or straight to ProcessInstallInstruction.
 * ProcessInstallInstruction picks the next pending instruction from pFH2DRLwmt, or shows
 * T8m2mta1H6 when none is left. Cancel and Help both lead to ConfirmExit. Dispose may launch a
 * process on exit. On Shown, a test thread runs alongside a progress thread that polls he82LF7JtT
 * and gives up after 300 seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DotNet4Replacement;
using InstInterface;
using SupportLib.Misc;
using SupportLib.Processes;
using SupportLib.Services;
using SupportLib.Software;
using SupportLib.Tools;

namespace InstHost
{
	/// <summary>
	/// Визард установки продукта
	/// </summary>
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Сообщает о событии в процессе работы
		/// </summary>
		public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
		{
			// Invoke blocks the reporting thread until the UI thread has updated qQXEgcJoZc, so
			// updates are applied in the order they were sent.
			if (InvokeRequired)
			{
				Invoke(
					new MethodInvoker(
						() => ReportProgress(operationName, progressState, writeToLog)));
				return;
			}
			qQXEgcJoZc.Progress = progressState;
			qQXEgcJoZc.OperationText = operationName;
			if (writeToLog)
			{
				Logger.Write(Strings.ProgressStatus + ": " + progressState + ". " + Strings.OperationName + ": " + operationName);
			}
		}

		/// <summary>
		/// Сообщает об ошибке при установке
		/// </summary>
		public void InstallProcessError(string errorMessage)
		{
			// Only the first error is reported; AbortPending is set before marshalling, so later
			// calls return without showing another message box or starting a second rollback.
			if (this.AbortPending)
			{
				return;
			}
			this.AbortPending = true;
			MethodInvoker report = () =>
			{
				Logger.WriteLine(Strings.StatusTitle + ": " + errorMessage, Logger.MessageStatus.Error);
				MessageBox.Show(errorMessage, Strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Logger.Write(Strings.ErrorInstalationMessage);
				// The rollback runs on its own thread, so Invoke returns once the message box is
				// closed rather than waiting for the rollback to finish.
				new Thread(new ThreadStart(gOZ2YgkDck.RollbackActions)).Start();
			};
			if (InvokeRequired)
				Invoke(report);
			else
				report();
		}

		/// <summary>
		/// Сообщает о завершении установки
		/// </summary>
		public void InstallProcessDone(bool isSuccess)
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(() => InstallProcessDone(isSuccess)));
				return;
			}
			// mHI2pbqFtg is cleared on both outcomes, so a later ConfirmExit goes to T8m2mta1H6
			// instead of only setting IsAbortedByUser.
			if (!isSuccess)
			{
				mHI2pbqFtg = false;
				Logger.WriteLine(Strings.InstallationFailed, Logger.MessageStatus.Error);
				qQXEgcJoZc.Progress = 0;
				qQXEgcJoZc.OperationText = Program.Silent ? Strings.InstallationFailedSilent : Strings.InstallationFailedText;
				LCr2cQFn6P.SelectedPage = T8m2mta1H6;
				return;
			}
			Logger.WriteLine(Strings.InstallationSucceeded);
			qQXEgcJoZc.Progress = 100;
			mHI2pbqFtg = false;
			if (Program.Silent)
			{
				qQXEgcJoZc.OperationText = Strings.InstallationDoneSilent;
				// Recording gOZ2YgkDck in CH02VobvZF (silent) or V8O2yoOP6s (interactive) removes
				// it from ProcessInstallInstruction's result; without this the same instruction
				// would be chosen again.
				CH02VobvZF.Add(gOZ2YgkDck);
				LCr2cQFn6P.SelectedPage = ProcessInstallInstruction();
			}
			else
			{
				qQXEgcJoZc.OperationText = Strings.InstallationDone;
				V8O2yoOP6s.Add(gOZ2YgkDck);
				LCr2cQFn6P.SelectedPage = ShortcutsWizardPageForSelectedProduct();
			}
			if (Program.Noclose)
			{
				// Runs after the page change on both the silent and interactive paths, but not
				// after a failure.
				AutorunServices.Instance.SendCommand(InstallerServiceCommand.None);
			}
		}

		/// <summary>
		/// Страница создания ярлыков для выбранного продукта
		/// </summary>
		private BaseWizardPage ShortcutsWizardPageForSelectedProduct()
		{
			Logger.WriteLine(Strings.ShortcutsPageAnnounce);
			// A product with no shortcuts skips page qUNEHM37um and goes straight on to the next
			// instruction.
			if (gOZ2YgkDck.ProductShortcuts.Count > 0)
			{
				wAMEXgcSK9.InstalledProduct = gOZ2YgkDck;
				wAMEXgcSK9.ToolTip = Strings.MakeShortcutsForFollowingProducts + ": " + gOZ2YgkDck.ProductName;
				wAMEXgcSK9.ShowShortcuts();
				return qUNEHM37um;
			}
			return this.ProcessInstallInstruction();
		}

		/// <summary>
		/// Страница действия после завершения установки для выбранного продукта
		/// </summary>
		private BaseWizardPage RunAfterWizardPageForSelectedProduct()
		{
			Logger.WriteLine(Strings.RunAfterPageAnnounce);
			// Without ProductAfterInstall, page oL7E7EwwEb is skipped in the same way.
			if (gOZ2YgkDck.ProductAfterInstall != null)
			{
				kkHESiZxSl.InstalledProduct = gOZ2YgkDck;
				kkHESiZxSl.ShowActions();
				return oL7E7EwwEb;
			}
			return this.ProcessInstallInstruction();
		}

		/// <summary>
		/// Обрабатывает интсрукцию установки
		/// </summary>
		private BaseWizardPage ProcessInstallInstruction()
		{
			// Pending instructions are those in pFH2DRLwmt once the three done or skipped lists
			// are filtered out with Except. The first one left becomes the current product, so
			// instructions run in pFH2DRLwmt's order.
			List<IProductInstallInstruction> remaining = new List<IProductInstallInstruction>(
				DotNet4Replacement.Linq.Except<IProductInstallInstruction>(
					DotNet4Replacement.Linq.Except<IProductInstallInstruction>(
						DotNet4Replacement.Linq.Except<IProductInstallInstruction>(pFH2DRLwmt, V8O2yoOP6s),
						CH02VobvZF),
					bf126Dcbup));
			if (remaining.Count > 0)
			{
				gOZ2YgkDck = remaining[0];
				return FilesOperationsWizardPageForSelectedProduct();
			}
			// Results are refreshed only once no instructions remain, just before the final page
			// is shown.
			wcaE5XxHKO.RefreshResult();
			return T8m2mta1H6;
		}

		/// <summary>
		/// Закрывает форму
		/// </summary>
		private void CloseForm(object sender, CancelEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Событие CancelClick формы
		/// </summary>
		private void OnWizardCancelClick(object sender, CancelEventArgs e)
		{
			// On T8m2mta1H6, or while igJ2BI2Ej8 is set, the wizard closes normally; anywhere else
			// the close is cancelled and the user is asked first.
			if (LCr2cQFn6P.SelectedPage == T8m2mta1H6 || igJ2BI2Ej8)
			{
				return;
			}
			e.Cancel = true;
			this.ConfirmExit();
		}

		/// <summary>
		/// Событие HelpClick формы
		/// </summary>
		private void OnWizardHelpClick(object sender, CancelEventArgs e)
		{
			this.ConfirmExit();
		}

		/// <summary>
		/// Запрашивает подтверждение выхода из установки
		/// </summary>
		private void ConfirmExit()
		{
			if (MessageBox.Show(Strings.ExitConfirmQuestionText, Strings.ExitConfirmQuestionTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			Logger.WriteLine(Strings.ExitingConfirmed);
			// While mHI2pbqFtg is set, exit only sets IsAbortedByUser and leaves the page alone;
			// otherwise VAL28M0tRN is set and the wizard jumps to T8m2mta1H6.
			if (mHI2pbqFtg)
			{
				Logger.WriteLine(Strings.UserCanceledInstallation);
				this.IsAbortedByUser = true;
				return;
			}
			VAL28M0tRN = true;
			LCr2cQFn6P.SelectedPage = T8m2mta1H6;
		}

		/// <summary>
		/// Событие Dispose формы
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			Logger.WriteLine(Strings.DisposeCalled);
			if (disposing && MNL2nW4MsA != null)
			{
				MNL2nW4MsA.Dispose();
			}
			base.Dispose(disposing);
			// Called after base.Dispose, and for both values of disposing.
			StartProcessOnExit();
		}

		/// <summary>
		/// Запускает процесс после закрытия формы
		/// </summary>
		private void StartProcessOnExit()
		{
			if (GetRunOnExitFileName() != null)
			{
				Process.Start(GetRunOnExitFileName());
			}
		}

		/// <summary>
		/// Проводит тест установленного продукта
		/// </summary>
		private BaseWizardPage TestInstalledSoftwareWizardPage()
		{
			Logger.WriteLine(Strings.TestInstalledSoftwareAnnounce);
			T2wEuFToYa.HidePanels(true);
			return rObEF0OoGk;
		}

		/// <summary>
		/// Событие Load формы
		/// </summary>
		private void OnFormLoad(object sender, EventArgs e)
		{
			Logger.Write(Strings.ApplicationStarted);
			// The first page comes from ProcessInstallInstruction, which also selects the first
			// pending instruction.
			LCr2cQFn6P.SelectedPage = this.ProcessInstallInstruction();
		}

		/// <summary>
		/// Событие Shown формы
		/// </summary>
		private void OnFormShown(object sender, EventArgs e)
		{
			T2wEuFToYa.HidePanels(false);
			Logger.Write(Strings.TestingNotImplemented);
			// The test thread is stored in SeL2j8J5mH so that TestProgressThread can Join it after
			// a timeout.
			new Thread(new ThreadStart(this.TestProgressThread)).Start();
			SeL2j8J5mH = new Thread(new ThreadStart(this.DoTestInstalledProductThread));
			SeL2j8J5mH.Start();
		}

		/// <summary>
		/// Отображает ход теста установленного продукта в отдельном потоке
		/// </summary>
		private void TestProgressThread()
		{
			DateTime startTime = default(DateTime);
			int progress = 0;
			while (true)
			{
				switch (he82LF7JtT)
				{
					case TestingStateEnum.NotStarted:
						Thread.Sleep(100);
						break;
					case TestingStateEnum.Started:
						// The first pass in Started only records the start time and loops again
						// straight away.
						if (startTime == default(DateTime))
						{
							startTime = DateTime.Now;
							break;
						}
						TimeSpan timeSpan = DateTime.Now - startTime;
						// Progress climbs linearly to 90 over 300 seconds, e.g. 150 s gives
						// 90*150/300 = 45; beyond 300 s it stays at 90, which triggers the timeout
						// below.
						progress = (int)(90.0 * Math.Min(timeSpan.TotalSeconds, 300.0) / 300.0);
						SetTestProgress(progress);
						Thread.Sleep(100);
						if (progress != 90)
						{
							break;
						}
						try
						{
							// The process with the testing caption is killed first, then the test
							// thread, which may be waiting on that process, is waited for.
							Process process = DotNet4Replacement.Linq.ToList<Process>(Process.GetProcesses()).Find(delegate(Process x)
							{
								string title;
								try
								{
									title = x.MainWindowTitle;
								}
								catch (Win32Exception)
								{
									// A process whose title cannot be read counts as untitled, so
									// the search carries on.
									title = string.Empty;
								}
								return title.Equals(Strings.TestingProductCaption2, StringComparison.CurrentCultureIgnoreCase);
							});
							if (process != null)
							{
								process.Kill();
							}
							SeL2j8J5mH.Join();
						}
						catch (Exception)
						{
						}
						// A failure is reported first, then the state moves to Finished, and after
						// 2 seconds the final message with the 300-second limit is sent. The
						// return means the 90-to-100 ramp below does not run on this path.
						this.SendRequestTestFinished(Strings.TestResult, false, "");
						he82LF7JtT = TestingStateEnum.Finished;
						Thread.Sleep(2000);
						this.SendRequestTestFinished(Strings.TestResult, true, Strings.TestWasNotDone + 300 + Strings.Seconds);
						return;
					case TestingStateEnum.Finished:
						// Ramps from the current value to 100 in 21 steps 50 ms apart. From 90,
						// step 10 gives 90 + (int)(10*10/20.0) = 95, and step 20 gives 100.
						int startProgress = progress;
						for (int step = 0; step <= 20; step++)
						{
							progress = startProgress + (int)(step * (100 - startProgress) / 20.0);
							SetTestProgress(progress);
							Thread.Sleep(50);
						}
						return;
				}
			}
		}
	}
}
