/*
 * Checks a product's registration, takes stored or newly entered user-area credentials, generates
 * this machine's hardware data and downloads a license into the product directory.
 * ActivateHardwareAndReloadLicenses runs the main path. It feeds the hardware data to a callback
 * handed to UserOperations, and that callback writes the outcome into a local flag. When the
 * server returns the marked existing-hardware id, the callback switches to
 * ReloadLicensesByExistedHardwareId instead. That method picks the cheapest available sale for the
 * hardware and saves its license. A progress splash is kept open throughout and disposed on every
 * exit path.
 */
namespace InstHost
{
	using InstGlobal;
	using InstGlobal.SpecialForms;
	using InstGlobal.UserAuth;
	using InstHost.Properties;
	using InstInterface;
	using InstInterface.InstallerActions;
	using JetBrains.Annotations;
	using Microsoft.Win32;
	using SupportLib;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	/// <summary>Вспомогательные оперции по проверке авторизации для различных плагинов.</summary>
	public class HelperActions
	{
		public static readonly string ProductDir;
		public static readonly string HidGenPath;

		static HelperActions()
		{
			// Stripping "\bin\Debug" makes a start-up path such as "X\bin\Debug" resolve to "X".
			// Any other start-up path is used unchanged.
			ProductDir = Application.StartupPath.Replace(@"\bin\Debug", string.Empty);
			// Repeats the same stripping, so the generator executable is expected directly in
			// ProductDir.
			HidGenPath = string.Format(@"{0}\HardwareIDGenerator.exe", Application.StartupPath.Replace(@"\bin\Debug", string.Empty));
		}

		/// <summary>Проверяем локально на предмет необходимости получения хидов.</summary>
		/// <param name="locale">schemat локали, для которой проверяем.</param>
		/// <param name="productName">Имя проверяемого продукта.</param>
		/// <param name="version">Версия проверяемого продукта.</param>
		/// <returns>True - если требуемые операции выполнены, иначе - false.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ActivateHardwareAndReloadLicenses(string locale, string productName, string version)
		{
			// Declared outside the try so the outer catch can dispose whatever splash is open when
			// an exception escapes.
			AsyncSplash splash = null;

			try
			{
				UserAreaFunctions.UserAreaLocalization.Localization = locale;

				// Если продукт не найден, то сообщаем.
				ProductDescription product;
				List<ProductDescription> plugins;
				// Fails both when the registration check returns false and when it succeeds
				// without yielding a product.
				if (!Utils.CheckProductRegistration(Main.CompanyName, locale, productName, version, out product, out plugins) || product == null)
				{
					Logger.ShowMessage(string.Format(Resources.MSG_AuthChecker_ProductNotFound, productName, locale, version), Resources.MSG_UpdateChecker_Error);
					return false;
				}

				// проверяем, не запускался ли сегодня хелпер, если запускался, закрываем
				DateTime curDate = DateTime.Now;
				DateTime lastDate = Utils.GetLastLicenseHelperStart(Main.CompanyName, locale, productName, version);
				TimeSpan maxUsageInterval = new TimeSpan(0, 2, 0);
				// Refuses a restart within two minutes of the recorded start. For example, a start
				// recorded at 10:00:00 blocks a call at 10:01:30, while a call at 10:02:01
				// proceeds. A recorded time later than now fails the first test, so the call is
				// allowed.
				if (curDate >= lastDate && curDate - lastDate <= maxUsageInterval)
				{
					Logger.WriteW(string.Format(Resources.MSG_AuthChecker_UseStartedLessThanTime, lastDate.Add(maxUsageInterval).ToLongTimeString()));
					Logger.Write(Resources.MSG_AuthChecker_ActionTerminated);
					return false;
				}

				// выставляем время запуска хелпера
				Utils.SetLastLicenseHelperStart(Main.CompanyName, locale, productName, version, curDate);

				splash = new AsyncSplash(Resources.MSG_AuthChecker_AcceptingOrder, true);

				// хелпер для кнопки - под другой кнопкой
				var saleid = string.Empty;

				try
				{
					// The key is under HKCU and built from locale, product and version, e.g.
					// SOFTWARE\locale\name-version.
					string subKeysub = string.Format(@"SOFTWARE\{0}\{1}-{2}", locale, productName, version);
					using (RegistryKey subkey = Registry.CurrentUser.OpenSubKey(subKeysub))
					{
						if (subkey != null)
							saleid = (string)subkey.GetValue("HelperIDBecauseOfButtonCancel");
						else
							throw new Exception(string.Format(Resources.MSG_AuthChecker_ProductNotFound, productName, locale, version));
					}
				}
				catch (Exception e)
				{
					// A missing key, or a value that fails the string cast, is only logged here.
					// saleid then stays empty and is rejected just below.
					Logger.WriteW(Resources.ERR_AuthChecker_CannotGetPidFromRegistry + e.Message);
				}

				if (string.IsNullOrEmpty(saleid))
				{
					splash.Dispose();

					Logger.ShowMessage(Resources.MSG_Activation_IdIsNotFound, Resources.MSG_UpdateChecker_Error);
					return false;
				}

				splash.Message = Resources.MSG_AuthChecker_LoadingUserArea;
				var userArea = UserAreaFunctions.Instance;

				// Without an initialized user-area service none of the later server calls can
				// work, so the method stops here.
				if (!userArea.Initialized)
				{
					splash.Dispose();
					Logger.ShowMessage(Resources.ERR_AuthChecker_UserAreaServerIsOffline, Resources.MSG_UpdateChecker_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				splash.Message = Resources.MSG_AuthChecker_AcceptingOrder;
				userArea.NameOfUsing = Resources.MSG_Settings_UserArea_Uri;

				User user;
				ErrCode errCode;
				bool result = false;

				// Each pass re-reads credentials from the registry. The loop ends only when the
				// stored login and hash pass IsUserExists, or when the dialog is not confirmed.
				while (true)
				{
					user = UserAuthInfo.GetAuthInfoFromRegistry(Main.CompanyName, product.Locale, product.Name);

					// на время входим в учетку (не храним ее).
					if (user != null &&
						!string.IsNullOrEmpty(user.Login) &&
						!string.IsNullOrEmpty(user.PasswordHash) &&
						userArea.IsUserExists(user.Login, user.PasswordHash, out var _, out var _, out errCode))
					{
						break;
					}

					// если надо, то выдем окно логина
					var auth = new GetAuthCredentials(product.Locale, product.Name);
					// The splash is closed before the modal dialog, then reopened after OK.
					splash.Dispose();
					if (auth.ShowDialog() != DialogResult.OK) return false;

					splash = new AsyncSplash(Resources.MSG_AuthChecker_AcceptingOrder, true);
				}

				// функция для обработки события генерации хидов
				var createHardwareFileDone = new Action<string>((fileContent) =>
				{
					// если данные по железу пустые, то сообщаем и выходим
					if (string.IsNullOrEmpty(fileContent))
					{
						splash.Dispose();
						Logger.ShowMessage(Resources.MSG_Activation_HardwareDataIsEmpty, Resources.MSG_UpdateChecker_Error);
						return;
					}

					// пробуем получить результат
					var sale = new SaleDescription() { Id = saleid };

					// Uses the sale id read from the registry together with the generated hardware
					// data.
					HardwareDescription hard = userArea.GetHardware(user.Login, user.PasswordHash, sale, fileContent, out errCode);
					if (errCode != ErrCode.Success)
					{
						splash.Dispose();
						Logger.ShowMessage(string.Format(Resources.ERR_UpdateChecker_cFailedToDownloadHardware, Utils.ToMessage(errCode)), Resources.MSG_UpdateChecker_Error);
						return;
					}

					// A hardware id equal to this resource value routes activation through the
					// user's sales instead of the single registry sale.
					if (hard.Id == Resources.VAL_Activation_ExistedHardwareId)
					{
						Logger.Write(Resources.MSG_AuthChecker_UsingExistedHardwareId);
						if (ReloadLicensesByExistedHardwareId(userArea, user, product, fileContent, out errCode))
							return;

						splash.Dispose();
						Logger.ShowMessage(string.Format(Resources.MSG_Authorization_FailedToCreateHardwareFile, Utils.ToMessage(errCode)), Resources.MSG_UpdateChecker_Error);
						return;
					}

					License lic = userArea.DownloadLiscenseFiles(user.Login, user.PasswordHash, product.Version, sale, hard, out errCode);

					if (errCode != ErrCode.Success || lic == null)
					{
						splash.Dispose();
						Logger.ShowMessage(string.Format(Resources.MSG_Authorization_NotSavedNewLicenses, errCode == ErrCode.Success ? Resources.MSG_Authorization_NotSavedNewLicensesReason : Utils.ToMessage(errCode)), Resources.MSG_UpdateChecker_Error);
						return;
					}

					// сохраняем файлы в каталоге выше
					if (!new SetLicensesAction { CustomSaveDir = ProductDir + "\\", Licenses = new List<ILicense>() { lic } }.Do())
					{
						splash.Dispose();
						Logger.ShowMessage(Resources.MSG_AuthChecker_ActivationFialed, Resources.MSG_UpdateChecker_Error);
						return;
					}

					// Only this path sets the flag that the outer method returns.
					result = true;
				});

				UserOperations userOperations = new UserOperations();
				userOperations.CreateHardwareFileDone = createHardwareFileDone;

				splash.Message = Resources.MSG_AuthChecker_GenertingHardwareInfo;

				// result is read right after this call returns, so true is returned only if the
				// callback has completed the save path by then.
				userOperations.CreateHardwareFile(HidGenPath);

				splash.Dispose();

				return result;
			}
			catch (Exception e)
			{
				// The splash is still null if the exception came before it was first created.
				if (splash != null)
					splash.Dispose();

				Logger.ShowMessage(string.Format(Resources.MSG_AuthChecker_GlobalErrorOccurred, e.Message), Resources.MSG_UpdateChecker_Error);
				return false;
			}
		}

		/// <summary>Вспомогательная функция получения лицензии при условии, что Hardware ID существует.</summary>
		/// <param name="userArea">Ссылка на открытый Web-сервис.</param>
		/// <param name="user">Данные пользователя, производящего активацию.</param>
		/// <param name="product">Продукт, на который выдается лицензия.</param>
		/// <param name="localPathToHidFile">Данные о железе текущей машины, содержащие Hardware ID.</param>
		/// <param name="errCode">возвратит, какая ошибка произошла (в случае неудачи).</param>
		/// <returns>true  - если актуальная лицензия получена,
		/// false - если возникли ошибки, информацию о которых можно получить из параметра errCode.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ReloadLicensesByExistedHardwareId(UserAreaFunctions userArea, User user, ProductDescription product, string localPathToHidFile, out ErrCode errCode)
		{
			// Loads all of the user's sales for the product. Any error code ends the method with
			// that code in errCode.
			List<SaleDescription> sales = userArea.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);

			if (errCode != ErrCode.Success)
				return false;

			Dictionary<SaleDescription, HardwareDescription> filteredSales = new Dictionary<SaleDescription, HardwareDescription>();

			foreach (var sale in sales)
			{
				// Sends the same hardware data once per sale. The first failing sale aborts the
				// whole method and passes its error code through.
				var hard = userArea.GetHardware(user.Login, user.PasswordHash, sale, localPathToHidFile, out errCode);
				if (errCode != ErrCode.Success)
					return false;

				// Dictionary.Add throws ArgumentException if two sales compare as equal keys.
				filteredSales.Add(sale, hard);
			}

			List<SaleHardwareAccessibility> accessibility = new List<SaleHardwareAccessibility>();
			foreach (var pair in filteredSales)
				accessibility.Add(new SaleHardwareAccessibility { User = user, Sale = pair.Key, Hardware = pair.Value });

			Logger.Write(Resources.MSG_AuthChecker_AccessibilitiesCollected);

			// Определяем действия.
			accessibility.ForEach(item => item.DefineOperations());

			// DefineOperations must run first, because it decides each item's availability. An
			// empty sales list also ends here with CannotActivateThisHardware.
			List<SaleHardwareAccessibility> filteredAccessibility = accessibility.FindAll(item => item.IsAvailable);
			if (filteredAccessibility.Count == 0)
			{
				Logger.Write(Resources.MSG_AuthChecker_ThereThisHardware);
				errCode = ErrCode.CannotActivateThisHardware;
				return false;
			}

			// Sorts ascending by Cost, so the cheapest option comes first. For example, costs 3,
			// 1, 2 lead to the item with cost 1 being chosen.
			filteredAccessibility.Sort((item1, item2) => item1.Cost - item2.Cost);
			SaleHardwareAccessibility first = DotNet4Replacement.Linq.First(filteredAccessibility);

			Logger.Write(Resources.MSG_AuthChecker_ActivationHardwareAccessibilities);
			if (!first.ExecuteOperations())
			{
				errCode = first.ErrorCode;
				return false;
			}

			// The version is set after the operations run and before the license is requested for
			// this accessibility.
			first.ProductVersion = product.Version;

			Logger.Write(Resources.MSG_AuthChecker_OperationsExecuted);

			License license = (License)first.GetLicensesForThisAccessibility();
			if (license != null)
			{
				Logger.Write(Resources.MSG_AuthChecker_SavingLicenses);

				// Saves into the same directory as the direct download path.
				InstallerAction saveLicensesAction = new SetLicensesAction(){CustomSaveDir = ProductDir + "\\", Licenses = new List<ILicense>() { license }};

				if (!saveLicensesAction.Do())
				{
					Logger.ShowMessage(Resources.MSG_AuthChecker_ActivationFialed, Resources.MSG_UpdateChecker_Error);
					return false;
				}

				return true;
			}
			else
			{
				// A null license reports the item's own error code.
				errCode = first.ErrorCode;
				return false;
			}
		}
	}
}
