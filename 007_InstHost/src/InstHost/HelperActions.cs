/*
 * Re-activates the current computer's hardware for a registered product and installs a fresh
 * license. ActivateHardwareAndReloadLicenses checks the local registration, refuses repeat runs
 * within two minutes, reads the sale id from the registry, connects to the user area and repeats a
 * credentials dialog until the stored user is accepted. It then builds a hardware file from
 * HidGenPath, and its completion callback either downloads the license for the stored sale or
 * hands over to HandleSalesChain, which picks the cheapest available sale among all of the user's
 * sales. Both paths save the license through SetLicensesAction into the folder above ProductDir.
 * An AsyncSplash is shown during the steps and is disposed before each message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using DotNet4Replacement;
using InstGlobal;
using InstGlobal.SpecialForms;
using InstGlobal.UserAuth;
using UserAuth = InstGlobal.UserAuth;
using InstHost.Forms;
using InstHost.Properties;
using InstInterface;
using InstInterface.InstallerActions;
using SupportLib;
using ProductDescription = InstInterface.ProductDescription;
using Utils = SupportLib.Utils;

namespace InstHost
{
	/// <summary>
	/// Static helpers with no instance state; the two paths below are fixed once by the static
	/// constructor.
	/// </summary>
	public class HelperActions
	{
		/// <summary>
		/// Product root folder, derived from the helper's own startup folder.
		/// </summary>
		public static readonly string ProductDir;
		public static readonly string HidGenPath;

		static HelperActions()
		{
			// For a startup path of C:\App\helpers\InstHost this gives C:\App; if the fragment is
			// absent the path is left unchanged.
			ProductDir = Application.StartupPath.Replace(@"\helpers\InstHost", "");
			// File handed to UserOperations.CreateHardwareFile to produce the hardware
			// information.
			HidGenPath = ProductDir + @"\960508aea7c5cc3a.zp";
		}


		/// <summary>
		/// Returns true only when a license was saved, either directly or through HandleSalesChain;
		/// every failure shows a message or writes to the log and returns false, and exceptions are
		/// caught below rather than thrown to the caller.
		/// </summary>
		public static bool ActivateHardwareAndReloadLicenses(string locale, string productName, string version)
		{
			AsyncSplash splash = null;
			try
			{
				UserAreaFunctions.UserAreaLocalization.Localization = locale;

				ProductDescription product;
				List<ProductDescription> allproducts;
				// A failed check and a null product are both treated as "not registered".
				if (!SupportLib.Utils.CheckProductRegistration("960508aea7c5cc3a", locale, productName, version,
				                                               out product, out allproducts) || product == null)
				{
					BetterMessageBox.Instance.ShowMessage(string.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Выполните_регистрацию_программы_прежде_чем_вызывать_специальную_программу_для_обновления_программы___0____1_____2, productName, locale, version),
					                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
					return false;
				}

				//всё это для того чтобы не открывать одновременно с хелпером какое-то окно и
				//диалог окно Билда
				DateTime lastStart = DateTime.Now;
				DateTime prevStart = SupportLib.Utils.GetLastLicenseHelperStart("960508aea7c5cc3a", locale, productName, version);
				var minAllowableInterval = new TimeSpan(0, 2, 0); //2min
				// Example: previous start at 10:00:00 and now 10:01:30 gives 90 seconds, which is
				// within 2 minutes, so the request is refused; a stored start later than now is
				// not refused.
				if (lastStart >= prevStart && lastStart - prevStart <= minAllowableInterval)
				{
					Logger.WriteW(string.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Прошлый_запуск_вызова_специальной_программы_был_сделан___0____максимально_допустимый_интервал_между_запусками___1___Запрос_отменён, (prevStart + minAllowableInterval).ToLongTimeString()));
					Logger.Write(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Запрос_на_вызов_программы_обновления_был_отклонён_по_причине_слишком_частых_запросов);
					return false;
				}

				//запоминаем время вызова этого процесса
				SupportLib.Utils.SetLastLicenseHelperStart("960508aea7c5cc3a", locale, productName, version, lastStart);

				splash = new AsyncSplash(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ЭтотПроцессУжеСтартован, true);

				string saleid = "";
				try
				{
					// The key path comes from a resource format filled with locale, product name
					// and version; when the key is missing the thrown exception is caught below
					// and only logged, leaving saleid empty.
					string key = string.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Software_cynerex__com__принадлежность_и__0___локали__1___750059, locale, productName,
					                           version);

					using (var reg = Registry.CurrentUser.OpenSubKey(key))
					{
						if (reg != null)
							saleid = (string)reg.GetValue("id");
						else
						{
							throw new Exception(string.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Выполните_регистрацию_программы_прежде_чем_вызывать_специальную_программу_для_обновления_программы___0____1_____2, productName, locale, version));
						}
					}
				}
				catch (Exception e)
				{
					Logger.WriteW(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОшибкаПриВызовеОбновления_ + e.Message);
				}

				// Covers both a missing key and a missing "id" value, since a null from GetValue
				// also fails this test.
				if (String.IsNullOrEmpty(saleid))
				{
					splash.Dispose();
					BetterMessageBox.Instance.ShowMessage(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_совпала_некоторая_регистрационная_информация__для_продолжения_операции_выполните_повторную_регистрацию, Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
					return false;
				}

				splash.Message = Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Подключаемся_к_серверу;
				UserAreaFunctions userArea = UserAreaFunctions.Instance;
				// Without an initialized connection the request is cancelled rather than
				// continuing with unchecked data.
				if (!userArea.Initialized)
				{
					splash.Dispose();
					BetterMessageBox.Instance.ShowMessage(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_удалось_корректно_подключиться_к_серверу_биллинга_во_избежании_загрузки_лицензии_не_для_тех_компьютеров__запрос_отменяется, Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				splash.Message = Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Проверка_пользователя;
				userArea.NameOfUsing = Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПроцессЗапускаемВхелпере;
				UserAuth.User user;

				string authinfo;
				string dummyerrcode;
				SupportLib.ErrCode errCode;
				// The registry is re-read on each pass, so the loop ends only when the stored
				// login and password hash exist and the server accepts them; cancelling the dialog
				// ends the whole method with false.
				while ((user = UserAuthInfo.GetAuthInfoFromRegistry("960508aea7c5cc3a", product.Locale, product.Name)) == null
				    || string.IsNullOrEmpty(user.Login)
				    || string.IsNullOrEmpty(user.PasswordHash)
				    || !userArea.IsUserExists(user.Login, user.PasswordHash, out authinfo, out dummyerrcode, out errCode))
				{
					UserAuth.GetAuthCredentials authForm = new UserAuth.GetAuthCredentials(product.Locale, product.Name);
					splash.Dispose();
					if (authForm.ShowDialog() != DialogResult.OK)
						return false;

					// The splash was disposed before the modal dialog, so a new one is created for
					// the next check.
					splash = new AsyncSplash(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Проверка_пользователя, true);
				}

				// Set only inside the callback below; the method returns it after
				// CreateHardwareFile, so it is true only if the callback ran and succeeded before
				// that call returned.
				bool result = false;

				var operations = new UserOperations();
				// Handles the generated hardware file content: it looks up the hardware record for
				// the stored sale, then either downloads and saves its license or falls back to
				// HandleSalesChain; each failure disposes the splash, shows a message and leaves
				// result false.
				operations.CreateHardwareFileDone = fileContent=>
				{
					if (string.IsNullOrEmpty(fileContent))
					{
						splash.Dispose();
						BetterMessageBox.Instance.ShowMessage(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Не_удалось_получить_информацию_о_компьютере,
						                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
						return;
					}

					SaleDescription sale = new SaleDescription { Id = saleid };
					HardwareDescription hardware = userArea.GetHardware(user.Login, user.PasswordHash, sale, fileContent, out errCode);
					if (errCode != ErrCode.None)
					{
						splash.Dispose();
						BetterMessageBox.Instance.ShowMessage(String.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Ошибка___0_, SupportLib.Utils.ToMessage(errCode)),
						                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
						return;
					}

					// A hardware record with Id "0" sends the flow to HandleSalesChain instead of
					// downloading for the stored sale.
					if (hardware.Id == "0")
					{
						Logger.Write(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОбновлениеПошло);

						if (HelperActions.HandleSalesChain(userArea, user, product, fileContent, out errCode))
						{
							result = true;
							return;
						}

						splash.Dispose();
						BetterMessageBox.Instance.ShowMessage(String.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПронумерованнаяОшибка_, SupportLib.Utils.ToMessage(errCode)),
						                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
						return;
					}

					// A null license with ErrCode.None is still a failure; the message then uses
					// the unknown-error text.
					License license = userArea.DownloadLiscenseFiles(user.Login, user.PasswordHash, product.Version, sale, hardware, out errCode);
					if (errCode != ErrCode.None || license == null)
					{
						splash.Dispose();
						string derror = errCode == ErrCode.None ? Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Неизвестная_ошибка : SupportLib.Utils.ToMessage(errCode);
						BetterMessageBox.Instance.ShowMessage(String.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ЛицензииНеСкачаныСоСтатусом__, derror),
						                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
						return;
					}

					SetLicensesAction setlicAction = new SetLicensesAction
					{
						CustomSaveDir = ProductDir + "\\..\\"
					};
					setlicAction.Licenses = new List<ILicense>
					{license};

					if (setlicAction.Do())
					{
						result = true;
						return;
					}

					splash.Dispose();
					BetterMessageBox.Instance.ShowMessage(Resources.ActivateHardwareAndReloadLicenses_HandleSalesChain_ОшибкаПриПолученииИнформацииОДоступныхПродажах,
					                                      Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
				};


				splash.Message = Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ИдётРегистрацияНаВашемКомпьютере;

				// Triggers the hardware file generation whose completion runs the callback above.
				operations.CreateHardwareFile(HidGenPath);

				splash.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				// splash is still null if the exception came before the first splash was created.
				if (splash != null)
					splash.Dispose();
				BetterMessageBox.Instance.ShowMessage(String.Format(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ОшибкаПриВыпоненииОблегченнойАвторизации___0, ex.Message), Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
				return false;
			}
		}

		/// <summary>
		/// Requests all of the user's sales for the product, gets a hardware record for each one
		/// against the hardware content hid, keeps the sales that DefineOperations marks available,
		/// and activates and installs the license of the lowest-cost one; errCode carries the
		/// server or accessibility error on failure.
		/// </summary>
		static bool HandleSalesChain(UserAreaFunctions userArea, UserAuth.User user, ProductDescription product, string hid, out SupportLib.ErrCode errCode)
		{
			//вытаскиваем все продажи для данного юзера
			//фильтруем их на наличие
			//ищем самую подходящую продажу и скачиваем лицензию

			List<SaleDescription> sales = userArea.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);
			if (errCode != ErrCode.None)
			{
				return false;
			}

			// Keyed by sale, so two sales that compare equal would make Add throw, which the
			// caller's catch turns into an error message.
			Dictionary<SaleDescription, HardwareDescription> hardwareBySale = new Dictionary<SaleDescription, HardwareDescription>();
			foreach (var sale in sales)
			{
				HardwareDescription hardware;
				hardware = userArea.GetHardware(user.Login, user.PasswordHash, sale, hid, out errCode);
				// One failed hardware lookup aborts the whole chain with that error code.
				if (errCode != ErrCode.None)
					return false;
				hardwareBySale.Add(sale, hardware);
			}

			List<SaleHardwareAccessibility> acsContainer = new List<SaleHardwareAccessibility>();
			foreach (var pair in hardwareBySale)
			{
				acsContainer.Add(new SaleHardwareAccessibility
				{
					User = user,
					Sale = pair.Key,
					Hardware = pair.Value
				});
			}

			Logger.Write(Resources.ActivateHardwareAndReloadLicenses_HandleSalesChain_ПоискДоступнойИнформацииПоПродажам);
			//опрделяем доступность каждой продажи для аккаунта
			acsContainer.ForEach(item => item.DefineOperations());
			//отсеиваем не доступные
			List<SaleHardwareAccessibility> availItems = acsContainer.FindAll(item => item.IsAvailable);
			// Also reached when the user has no sales at all.
			if (availItems.Count == 0)
			{
				Logger.Write(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Обновление_не_сработало_Попробуйте_вручную);
				errCode = ErrCode.CannotActivateThisHardware;
				return false;
			}
			// Ascending by Cost: costs 5, 2 and 9 sort to 2, 5, 9, so the item with cost 2 is
			// chosen.
			availItems.Sort((item1, item2) => item1.Cost - item2.Cost);
			SaleHardwareAccessibility suitableSaleItem = DotNet4Replacement.Linq.First(availItems);

			Logger.Write(Resources.ActivateHardwareAndReloadLicenses_HandleSalesChain_ПопыткаАктивацииЛицензии);
			// On failure the item's own ErrorCode is returned to the caller.
			if (!suitableSaleItem.ExecuteOperations())
			{
				errCode = suitableSaleItem.ErrorCode;
				return false;
			}

			//определение версии по продуктовой информации
			suitableSaleItem.ProductVersion = product.Version;
			Logger.Write(Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_ПроцессЗавершенБезОшибок);

			License lic = suitableSaleItem.GetLicensesForThisAccessibility();
			if (lic == null)
			{
				errCode = suitableSaleItem.ErrorCode;
				return false;
			}

			//Если лицензия закачана, то устанавливаем её в программу
			Logger.Write(Resources.ActivateHardwareAndReloadLicenses_HandleSalesChain_ПытаемсяОбновитьЛицензии);
			SetLicensesAction setlic = new SetLicensesAction();
			setlic.CustomSaveDir = ProductDir + "\\..\\";
			setlic.Licenses = new List<ILicense> { lic };
			// This failure shows its own message here, and errCode keeps whatever value the
			// earlier steps left.
			if (!setlic.Do())
			{
				BetterMessageBox.Instance.ShowMessage(Resources.ActivateHardwareAndReloadLicenses_HandleSalesChain_ОшибкаПриПолученииИнформацииОДоступныхПродажах, Resources.ActivateHardwareAndReloadLicenses_ActivateHardwareAndReloadLicenses_Внимание);
				return false;
			}
			return true;
		}
	}
}
