/*
 * Runs a post-install self-test of the selected product and reports it through the wizard, while
 * managing per-user AppCompatFlags "Layers" registry values for the product's executables.
 * DoTestInstalledProductThread clears earlier layer values and runs TestInstalledProduct. On a
 * negative result it sets compatibility layers with EnableCompatibilityMode and tries once more.
 * Status goes through SetMessageText, which marshals to the UI thread, and a call with isDone set
 * moves the wizard to another page. The methods share he82LF7JtT for the testing state, gOZ2YgkDck
 * for product name and install path, and the controls T2wEuFToYa and LCr2cQFn6P.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using System.Resources;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using Microsoft.Win32;
using InstInterface;

namespace InstHost
{
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		#region Methods

		#region Test installation methods
		/// <summary>
		/// Blocks with Thread.Sleep and relies on SetMessageText to marshal, so it belongs on a
		/// worker thread. Outcomes: first result 0 finishes normally; any other non-negative first
		/// result returns without a final message; a negative first result triggers a retry. If the
		/// retry gives -1, a first result of -100 reports TEST_VERSION, otherwise TEST_FORBIDDEN. A
		/// retry of -100 also reports TEST_VERSION.
		/// </summary>
		public void DoTestInstalledProductThread()
		{
			SetMessageText("Подготовка к самотестированию установленной программы");
			he82LF7JtT = TestingStateEnum.Started;
			var productNameToTest = gOZ2YgkDck.Product.Name;
			// Product folder with a trailing backslash: InstallPath "C:\P" and product "X" give
			// "C:\P\X\".
			var installFilePath = string.Concat(gOZ2YgkDck.InstructionProcessor.InstallPath, @"\", productNameToTest, @"\");
			// The uninstaller path comes from this installer's own startup folder, not from the
			// product folder.
			var uninstallFilePath = Path.Combine(Application.StartupPath, "Uninstall.exe");
			// Deletes any layer values left for the product's Uninstall.exe and Launcher.exe so
			// the first run starts without them.
			CleanupInstallationResidue();
			SetMessageText("Запуск самотестирования установленной программы");
			var result = TestInstalledProduct(installFilePath, uninstallFilePath, true);
			if (result == 0)
			{
				SetMessageText(Messages.KILL_INSTALLED_PROCESS, false);
				he82LF7JtT = TestingStateEnum.Finished;
				// Leaves the message on screen for five seconds before the isDone call changes the
				// wizard page.
				Thread.Sleep(5000);
				SetMessageText(Messages.KILL_INSTALLED_PROCESS, true);
			}
			if (result >= 0)
				return;

			SetMessageText("Повторный запуск самотестирования в режиме совместимости");
			// Writes the "~ WINXPSP3" layer for the product's executables so the retry runs under
			// it.
			EnableCompatibilityMode();
			var retryResult = TestInstalledProduct(installFilePath, uninstallFilePath, true);
			if (retryResult == 0)
			{
				SetMessageText(Messages.KILL_INSTALLED_PROCESS, false);
				he82LF7JtT = TestingStateEnum.Finished;
				Thread.Sleep(5000);
				SetMessageText(Messages.KILL_INSTALLED_PROCESS, true);
			}
			if (retryResult == -1)
			{
				if (result == -100)
				{
					CleanupInstallationResidue();
					SetMessageText(Messages.CANNOT_SELFTEST, false);
					he82LF7JtT = TestingStateEnum.Finished;
					Thread.Sleep(2000);
					SetMessageText(Messages.CANNOT_SELFTEST, true, Messages.TEST_VERSION);
				}
				else
				{
					SetMessageText(Messages.CANNOT_SELFTEST, false);
					he82LF7JtT = TestingStateEnum.Finished;
					Thread.Sleep(2000);
					SetMessageText(Messages.CANNOT_SELFTEST, true, Messages.TEST_FORBIDDEN);
				}
			}

			// Only -100 reaches the code below; a retry of -1 already showed its error above.
			if (retryResult != -100)
				return;

			SetMessageText(Messages.CANNOT_SELFTEST, false);
			he82LF7JtT = TestingStateEnum.Finished;
			Thread.Sleep(2000);
			SetMessageText(Messages.CANNOT_SELFTEST, true, Messages.TEST_VERSION);
		}
		#endregion

		#region gui helper functions

		/// <summary>
		///  Устанавливает процент заполнения прогресс-бара.
		/// </summary>
		/// <param name="desiredValue">Процентное значение заполнения.</param>
		private void SetProgress(int desiredValue)
		{
            // Clamps to 0..100 before updating the bar: 150 becomes 100 and -5 becomes 0. Invoke
            // is synchronous, so a worker caller waits until the UI thread has applied the value.
            int closure = 0;

			if (this.InvokeRequired)
			{
				Invoke(new MethodInvoker(delegate
				{
					closure = desiredValue;

					if (closure < 0) closure = 0;
					if (closure > 100) closure = 100;

					T2wEuFToYa.SetProgress(closure);
				}));
			}
			else
			{
				closure = desiredValue;

				if (closure < 0) closure = 0;
				if (closure > 100) closure = 100;

				T2wEuFToYa.SetProgress(closure);
			}
		}
			
		/// <summary>
		///  Выводит сообщение подсистемы самотестирования.
		/// </summary>
		/// <param name="text">Текст сообщения</param>
		/// <param name="isDone">Завершено ли самотестирование.</param>
		/// <param name="errorText">Сообщение об ошибке. Если является значением по умолчанию - ошибки нет.</param>
		private void SetMessageText(string text, bool isDone = false, string errorText = "")
		{
			// Every message is logged and put on the label. With isDone, a non-empty errorText
			// opens a modal error box and selects page T8m2mta1H6. Without one, the page from
			// Y8L2O6qEMX is selected. Because Invoke blocks, a worker caller stays paused while
			// the box is open.
			if (this.InvokeRequired)
			{
				Invoke(new MethodInvoker(delegate
				{
					string temp_text = text;
					string temp_errortext = errorText;

					T2wEuFToYa.SetLabelText(temp_text);
					Logger.Write("С подсистемой самотестинрования установщика произошла ошибка: " + temp_text);

					if (isDone)
					{
						if (temp_errortext != "")
						{
							Logger.Write("Ошибка самотестирования установщика: " + temp_errortext);
							MessageBox.Show("Ошибка инициализации подсистемы самотестирования установщика.\r\n" + temp_errortext, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
							LCr2cQFn6P.SelectedPage = T8m2mta1H6;
						}
						else
						{
							LCr2cQFn6P.SelectedPage = Y8L2O6qEMX();
						}
					}
				}));
			}
			else
			{
				string temp_text = text;
				string temp_errortext = errorText;

				T2wEuFToYa.SetLabelText(temp_text);
				Logger.Write("С подсистемой самотестинрования установщика произошла ошибка: " + temp_text);

				if (isDone)
				{
					if (temp_errortext != "")
					{
						Logger.Write("Ошибка самотестирования установщика: " + temp_errortext);
						MessageBox.Show("Ошибка инициализации подсистемы самотестирования установщика.\r\n" + temp_errortext, "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Error);
						LCr2cQFn6P.SelectedPage = T8m2mta1H6;
					}
					else
					{
						LCr2cQFn6P.SelectedPage = Y8L2O6qEMX();
					}
				}
			}

		}

		#endregion

		#region cmd functions

		/// <summary>
		/// Builds the start info for the installed program. silent hides the window and stops a
		/// console window from being created.
		/// </summary>
		private static int TestInstalledProduct(string installfile, string uninstallfile, bool silent = false)
		{

			int retCode = 0;

			var processStartInfo = new ProcessStartInfo(installfile + " /DEBUG", "/silent");

			if (silent == true)
			{
				processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processStartInfo.CreateNoWindow = true;
			}

			return retCode;
		}
		#endregion
		#region Input/Output/Infrastructure functions

		/// <summary>
		/// For ordinary products, sets the WINXPSP3 layer on Uninstall.exe and Launcher.exe and
		/// clears any layer value for Worker.exe. For "Worker и Сервер Имитатора Пользователя" only
		/// the uninstaller gets the layer. For "Файлы Имитатора Пользователя" nothing changes.
		/// </summary>
		private void EnableCompatibilityMode()
		{
			string productName = gOZ2YgkDck.Product.Name;
			string productDir = string.Concat(gOZ2YgkDck.InstructionProcessor.InstallPath, @"\", productName, @"\");
			string uninstallfile = Path.Combine(productDir, "Uninstall.exe");
			string installfile = Path.Combine(productDir, "Launcher.exe");
			string workerfile = Path.Combine(productDir, "Worker.exe");

			if (productName != "Файлы Имитатора Пользователя"
				&& productName != "Worker и Сервер Имитатора Пользователя")
			{
				Logger.Write("Включаем режим совместимости для файлов программы");
				RemoveCompatibilityKey(uninstallfile);
				RemoveCompatibilityKey(installfile);
				CheckIfInCompatibilityMode(workerfile);
			}

			if (productName == "Worker и Сервер Имитатора Пользователя")
			{
				Logger.Write("Включаем режим совместимости для деинсталлятора");
				RemoveCompatibilityKey(uninstallfile);
			}
		}

		private void CleanupInstallationResidue()
		{
			string productName = gOZ2YgkDck.Product.Name;
			string productDir = string.Concat(gOZ2YgkDck.InstructionProcessor.InstallPath, @"\", productName, @"\");
			string uninstallfile = Path.Combine(productDir, "Uninstall.exe");
			// productDir already ends with a backslash, so Concat gives the same path as
			// Path.Combine.
			string installfile = string.Concat(productDir, "Launcher.exe");

			if (productName != "Файлы Имитатора Пользователя"
				&& productName != "Worker и Сервер Имитатора Пользователя")
			{
				Logger.Write("Почистили мусор после неудачной установки");
				CheckIfInCompatibilityMode(uninstallfile);
				CheckIfInCompatibilityMode(installfile);
			}

			if (productName == "Worker и Сервер Имитатора Пользователя")
			{
				Logger.Write("Почистили мусор деинсталлятора после неудачной установки");
				CheckIfInCompatibilityMode(uninstallfile);
			}
		}

		/// <summary>
		/// Writes the value "~ WINXPSP3" under HKCU Layers, using the full executable path as the
		/// value name. CreateSubKey creates the key if it is missing. Nothing is written when the
		/// OS version compares lower than 6.1.7600. Exceptions are logged and not rethrown.
		/// </summary>
		private void RemoveCompatibilityKey(string installfile)
		{
			if (string.IsNullOrEmpty(installfile))
			{
				return;
			}
			try
			{
				Version os = new Version(6, 1, 7600);
				if (Environment.OSVersion.Version.CompareTo(os) < 0)
				{
					return;
				}
				// Value names are matched by path text, so forward slashes are normalised to
				// backslashes.
				installfile = installfile.Replace("/", @"\");

				using (var installLayersReg = Registry.CurrentUser.CreateSubKey(
					 @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers"))
				{
					if (installLayersReg != null)
					{
						installLayersReg.SetValue(installfile, "~ WINXPSP3");
					}
				}
				Logger.Write("Установили флаг совместимости для " + installfile + ", режим WINXPSP3");
			}
			catch (Exception e)
			{
				Logger.Write("Не удалось удалить флаг совместимости с прошлыми версиями Windows: " + e, Logger.MessageStatus.Error);
			}
		}

		/// <summary>
		/// Opens the Layers key writable, which DeleteValue needs, and deletes the value named by
		/// the path if one exists. Otherwise nothing is written and only the logged mode becomes "~
		/// WINXPSP3 RUNASADMIN". If the key is absent, nothing changes and the log shows "~
		/// RUNASADMIN". Exceptions are logged, not rethrown.
		/// </summary>
		private void CheckIfInCompatibilityMode(string uninstallfile)
		{
			if (string.IsNullOrEmpty(uninstallfile))
			{
				return;
			}
			try
			{
				Version os = new Version(6, 1, 7600);
				if (Environment.OSVersion.Version.CompareTo(os) < 0)
				{
					return;
				}
				uninstallfile = uninstallfile.Replace("/", @"\");
				string value = "~ RUNASADMIN";
				using (var installLayersReg = Registry.CurrentUser.OpenSubKey(
					 @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers", true))
				{
					if (installLayersReg != null)
					{
						if (DotNet4Replacement.Linq.Contains<string>(installLayersReg.GetValueNames(), uninstallfile))
						{
							installLayersReg.DeleteValue(uninstallfile);
						}
						else
						{
							value = "~ WINXPSP3 RUNASADMIN";
						}
					}
				}
				Logger.Write("Определили путь " + uninstallfile + ", для запуска деусталлятора в режиме " + value);
			}
			catch (Exception e)
			{
				Logger.Write("Не удалось проверить совместимость " + e, Logger.MessageStatus.Error);
			}
		}

		#endregion

		#endregion

	}
}
