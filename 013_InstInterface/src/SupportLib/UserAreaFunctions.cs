using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.Management;
using System.Reflection;

namespace SupportLib
{
	/// <summary>
	/// Серверные функции, вызываемые из юзерской области.
	/// </summary>
	public class UserAreaFunctions
	{
		/// <summary>
		/// Проверяет, существует ли указанный пользователь с указанным паролем
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns></returns>
		public bool IsUserExists(string login, string password, out string userId, out string hiddenLogin, out ErrCode errCode)
		{
			// The credentials are kept so ReportBug can send them later. Every call that takes a
			// password overwrites them; ResolveUserLogin and RegisterDemoUser do not.
			LastLogin = login;
			LastPassword = password;
			userId = hiddenLogin = null;

			string response = UserAreaService.IsUserExists(login, password);
			errCode = ErrCode.None;
			// Responses take the form "code:value[:value...]". With fewer than two fields the
			// method returns false while errCode stays None.
			string[] result = response.Split(':');

			if (result.Length <= 1)
				return false;

			if (result[0] == ErrCode.None.ToString())
			{
				userId = result[1];
				hiddenLogin = result[2];

				return true;
			}

			errCode = Utils.ToErrCode(result[1]);
			return false;
		}

		/// <summary>
		/// Запрашивает у сервера имя указанного пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns>Имя пользователя</returns>
		public string ResolveUserLogin(string login, out ErrCode errCode)
		{
			string response = UserAreaService.ResolveUserLogin(login);
			errCode = ErrCode.None;
			string[] result = response.Split(':');

			if (result.Length <= 1)
				return null;

			if (result[0] == ErrCode.None.ToString())
				return result[1];

			errCode = Utils.ToErrCode(result[1]);
			return null;
		}

		/// <summary>
		/// Регистрация нового пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="locale">Локализация пользователя</param>
		/// <param name="hash">Код верификации адреса электронной почты</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns>Пароль пользователя</returns>
		public string RegisterDemoUser(string login, string locale, string hash, out string userId, out string hiddenLogin, out ErrCode errCode)
		{
			string response = UserAreaService.RegisterDemoUser(login, locale, hash);
			errCode = ErrCode.None;

			string password = string.Empty;
			userId = string.Empty;
			hiddenLogin = string.Empty;

			string[] result = response.Split(':');

			if (result.Length <= 1)
				return password;

			// Here the field order is hiddenLogin, userId, password in positions 1 to 3, unlike
			// IsUserExists, where userId comes first.
			if (result[0] == ErrCode.None.ToString())
			{
				password = result[3];
				userId = result[2];
				hiddenLogin = result[1];
			}
			else
			{
				errCode = Utils.ToErrCode(result[1]);
			}

			return password;
		}
		/// <summary>
		/// Запрашивает у сервера информацию об активных продажах указанного пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="product">Описаний продукта</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns>Список продаж, информация об активированном оборудовании и лимитах</returns>
		public List<SaleDescription> GetSalesForUser(string login, string password, InstInterface.ProductDescription product, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;
			List<SaleDescription> saleList = new List<SaleDescription>();


			errCode = ErrCode.None;


			// Both the product version and this library's assembly version are sent, so the server
			// receives both.
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			string xml = UserAreaService.GetSaleForUser(login, password, product.TypeID, product.Locale, product.Version, version);

			try
			{
				// The response string is turned into bytes with the machine's default ANSI code
				// page and those bytes are read back as UTF-8. Parsing below depends on this
				// re-reading, so the two steps must stay in this order.
				byte[] tempByte = Encoding.Default.GetBytes(xml);
				xml = Encoding.UTF8.GetString(tempByte);

				// Any text before the first '<' is dropped so LoadXml starts at the root element.
				// An index of 0 leaves the text as it is. With no '<' at all (-1) the text is also
				// kept, LoadXml throws, and the catch below handles it.
				int n = xml.IndexOf('<');
				if (n > 0)
					xml = xml.Substring(n, xml.Length - n);

				InstInterface.Logger.Write("XML:\n" + xml);

				XmlDocument doc = new XmlDocument();

				doc.LoadXml(xml);

				string resultParam = doc.SelectSingleNode("//result").Attributes["type"].Value;

				// The type attribute may arrive either as "ErrCode.X" or as a bare "X". The prefix
				// is removed so ToErrCode always gets the bare name.
				if (resultParam.StartsWith("ErrCode."))
					resultParam = resultParam.Replace("ErrCode.", "");

				errCode = Utils.ToErrCode(resultParam);
				if (errCode != ErrCode.None)
					return null;

				XmlNodeList list = doc.SelectNodes("//sales/saledescription");

				// A successful result with no sale entries is still reported as NoSuchProduct, and
				// the method returns null rather than an empty list.
				if (list == null || list.Count == 0)
				{
					errCode = ErrCode.NoSuchProduct;
					return null;
				}

				// Dates are parsed with en-US rules so the day/month order and separators do not
				// depend on the culture of the user's machine.
				CultureInfo locale = CultureInfo.CreateSpecificCulture("en-US");

				foreach (XmlElement node in list)
				{
					SaleDescription newSale = new SaleDescription();

					// A missing child node or attribute makes SelectSingleNode or the indexer
					// return null. The member access then throws and ends up in the catch below,
					// so one bad entry discards the whole list.
					newSale.Id = node.SelectSingleNode("id").InnerText;
					newSale.ProductPackName = node.SelectSingleNode("productpack").InnerText;
					newSale.SaleDate = DateTime.Parse(node.SelectSingleNode("saledate").InnerText, locale);
					newSale.HardwareLimit = int.Parse(node.SelectSingleNode("ActivationLimit").InnerText);
					newSale.ActivatedLimit = int.Parse(node.SelectSingleNode("CurrentActivated").InnerText);
					newSale.CountOfAvailableRemovals = int.Parse(node.SelectSingleNode("CountOfAvailableRemovals").InnerText);

					XmlElement hardwareNodes = node["hardwarelist"];

					if (hardwareNodes != null && hardwareNodes.ChildNodes.Count > 0)
						foreach (XmlElement hardwareNode in hardwareNodes.ChildNodes)
						{
							HardwareDescription newHardware = new HardwareDescription();

							newHardware.Id = hardwareNode.Attributes["Identifier"].Value;
							newHardware.Name = hardwareNode.Attributes["Name"].Value;
							newHardware.UsageDate = DateTime.Parse(hardwareNode.Attributes["UsageDate"].Value, locale);
							newHardware.IsActivated = bool.Parse(hardwareNode.Attributes["IsActivated"].Value);

							newSale.HardwareList.Add(newHardware);
						}

					saleList.Add(newSale);
				}

				return saleList;
			}
			catch (Exception ex)
			{
				errCode = ErrCode.ErrorRequest;
				InstInterface.Logger.WriteE("Exception:" + ex);
				ReportBug("Exception:" + ex.Message + "------>" + ex.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Получает список ID продаж
		/// </summary>
		/// <param name="login"></param>
		/// <param name="password"></param>
		/// <param name="productTypeId"></param>
		/// <param name="locale"></param>
		/// <returns></returns>
		public List<string> GetSaleIdsForUser(string login, string password, string productTypeId, string locale, string version)
		{
			List<string> saleList = new List<string>();
			string versionStr = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// This method has no try block, so malformed XML or a failed decode throws to the
			// caller. Entries without an id node are skipped instead of failing.
			string xml = UserAreaService.GetSaleForUser(login, password, productTypeId, locale, version, versionStr);

			byte[] tempByte = Encoding.Default.GetBytes(xml);
			xml = Encoding.UTF8.GetString(tempByte);

			int n = xml.IndexOf('<');
			if (n > 0)
				xml = xml.Substring(n, xml.Length - n);

			XmlDocument doc = new XmlDocument();

			doc.LoadXml(xml);

			XmlNodeList list = doc.SelectNodes("//sales/saledescription");
			
			if (list == null)
				return saleList;

			foreach (XmlNode node in list)
			{
				XmlNode id = ((XmlElement)node).SelectSingleNode("id");
				if (id != null)
					saleList.Add(id.InnerText);
			}

			return saleList;
		}

		/// <summary>
		/// Получает идентификатор указанного оборудования для указанной продажи пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="sale">Продажа</param>
		/// <param name="base64HardwareIdFile">Оборудование</param>
		/// <param name="errCode">Код ошибки</param>

		public HardwareDescription GetHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;

			string response = UserAreaService.GetHardwareId(login, password, sale.Id, base64HardwareIdFile, "");
			errCode = ErrCode.None;
			string[] result = response.Split(':');

			// A reply with no ':' counts as ErrorResponseFormat here. IsUserExists and
			// ResolveUserLogin leave errCode at None in that case.
			if (result.Length == 1)
			{
				errCode = ErrCode.ErrorResponseFormat;
				return null;
			}

			if (result[0] != ErrCode.None.ToString())
			{
				errCode = Utils.ToErrCode(result[1]);
				return null;
			}

			HardwareDescription hardware = new HardwareDescription();
			hardware.Id = result[1];
			// Only GetHardware keeps the file content on the returned description; AddHardware
			// returns the id alone.
			hardware.Base64FileContent = base64HardwareIdFile;

			return hardware;
		}

		/// <summary>
		/// Подключает указанное оборудование к указанной продаже пользователя.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="sale">Продажа</param>
		/// <param name="base64HardwareIdFile">Оборудование</param>
		/// <param name="errCode">Код ошибки</param>
		public HardwareDescription AddHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, string computerName, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;

			string response = UserAreaService.AddHardware(login, password, sale.Id, base64HardwareIdFile, computerName);
			errCode = ErrCode.None;
			string[] result = response.Split(':');

			if (result.Length == 1)
			{
				errCode = ErrCode.ErrorResponseFormat;
				return null;
			}

			if (result[0] != ErrCode.None.ToString())
			{
				errCode = Utils.ToErrCode(result[1]);
				return null;
			}

			HardwareDescription hardware = new HardwareDescription();
			hardware.Id = result[1];

			return hardware;
		}

		/// <summary>
		/// Удаляет с сервера указанное оборудование.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="sale">Продажа</param>
		/// <param name="hardware">Описание удаляемого оборудования</param>
		/// <param name="errCode">Код ошибки</param>
		public bool RemoveHardware(string login, string password, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;

			string result = UserAreaService.RemoveHardware(login, password, sale.Id, hardware.Id);
			errCode = ErrCode.None;

			// Success is only the exact bare string "None". Any other reply returns false. If it
			// has no ':' the error code stays None, so callers must check the bool and not only
			// errCode.
			if (result == ErrCode.None.ToString())
				return true;

			string[] resultTokens = result.Split(':');

			if (resultTokens.Length > 1)
				errCode = Utils.ToErrCode(resultTokens[1]);

			return false;
		}

		/// <summary>
		/// Запрещает или разрешает активацию с указанным оборудованием.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="sale">Продажа</param>
		/// <param name="hardware">Описание оборудования</param>
		/// <param name="status">Новый статус оборудования</param>
		/// <param name="errCode">Код ошибки</param>
		public bool SetHardwareActivateStatus(string login, string password, SaleDescription sale, HardwareDescription hardware, bool status, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;

			string result = UserAreaService.SetHardwareActivateStatus(login, password, sale.Id, hardware.Id, status);
			errCode = ErrCode.None;

			if (result == ErrCode.None.ToString())
				return true;

			string[] resultTokens = result.Split(':');

			if (resultTokens.Length > 1)
				errCode = Utils.ToErrCode(resultTokens[1]);

			return false;
		}

		/// <summary>
		/// Получает модуль лицензирования для оборудования.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="password">Пароль пользователя</param>
		/// <param name="sale">Продажа</param>
		/// <param name="hardware">Описание оборудования</param>
		/// <param name="productVersion">Версия продукта.</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns></returns>
		public InstInterface.License DownloadLiscenseFiles(string login, string password, string productVersion, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = password;

			string result = UserAreaService.DownloadLiscenseFiles(login, password, sale.Id, productVersion, hardware.Id);
			errCode = ErrCode.None;

			// Error replies start with "ErrCode."; anything else is taken as the base64 licence
			// body. Text that is not valid base64 makes FromBase64String throw a FormatException,
			// which is not caught here.
			if (result.StartsWith("ErrCode."))
			{
				string[] resultTokens = result.Split(':');

				if (resultTokens.Length > 1)
					errCode = Utils.ToErrCode(resultTokens[1]);

				return null;
			}

			InstInterface.License license = new InstInterface.License();

			license.Content = Convert.FromBase64String(result);

			return license;
		}

		/// <summary>
		/// Добавить пользователю указанную демо-продажу.
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="pass">Пароль пользователя</param>
		/// <param name="locale">Локализация</param>
		/// <param name="productTypeId">Типа продукта</param>
		/// <param name="errCode">Код ошибки</param>
		/// <returns></returns>
		public bool AddDemoSale(string login, string pass, string locale, string productTypeId, out ErrCode errCode)
		{
			LastLogin = login;
			LastPassword = pass;

			string result = UserAreaService.AddDemoSale(login, pass, locale, productTypeId);
			errCode = ErrCode.None;

			if (result == ErrCode.None.ToString())
				return true;

			string[] resultTokens = result.Split(':');

			if (resultTokens.Length > 1)
				errCode = Utils.ToErrCode(resultTokens[1]);

			return false;
		}

		/// <summary>
		/// Запрашивает ключ для работы Proxifier
		/// </summary>
		/// <param name="login">Логин пользователя</param>
		/// <param name="pass">Пароль пользователя</param>
		/// <param name="sale">Информация о продаже</param>
		/// <returns>Ключ для работы Proxifier</returns>
		public string GetProxifierLicenseKey(string login, string pass, SaleDescription sale)
		{
			return UserAreaService.GetProxifierLicenseKey(login, pass, sale);
		}

		public void ReportBug(string message)
		{
			UserAreaService.ReportBug(LastLogin, LastPassword, message);
		}

		private readonly WebServiceFunctions UserAreaService;

		//------------------------------------------------------------------------------------------
		//singleton
		static UserAreaFunctions()
		{
			// The static constructor runs once, on first use of the type, so the single instance
			// and its service reference are fixed from then on.
			instance = new UserAreaFunctions();
		}

		private UserAreaFunctions()
		{
			UserAreaService = WebServiceFunctions.Instance;
		}

		/// <summary>
		/// Экземпляр-одиночка
		/// </summary>
		private static UserAreaFunctions instance;

		/// <summary>
		/// Проинициализирован ли метод вебсервиса
		/// </summary>
		public bool Initialized
		{
			// Reports false until the underlying web service exists and reports itself
			// initialized. Calls made before that go to a service that is not ready.
			get { return UserAreaService != null && UserAreaService.Initialized; }
		}

		/// <summary>
		/// Экземпляр-одиночка
		/// </summary>
		public static UserAreaFunctions Instance
		{
			get { return instance; }
		}
		//------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Логин юзера для отправки ошибок
		/// </summary>
		private string LastLogin;
		
		/// <summary>
		/// Пароль юзера для отправки ошибок
		/// </summary>
		private string LastPassword;

		/// <summary>
		/// Имя профиля пользователя *как он указан на сайте*
		/// </summary>
		public string NameOfUsing
		{
			// The profile name is stored on the shared service, so setting it here affects every
			// user of WebServiceFunctions.Instance.
			get { return UserAreaService.NameOfUsing; }
			set { UserAreaService.NameOfUsing = value; }
		}

		/// <summary>
		/// Требуется ли предоставлять данные о пользователе в основную систему
		/// </summary>
		public bool NeedTraceRequests
		{
			get { return UserAreaService.NeedTraceRequests; }
			set { UserAreaService.NeedTraceRequests = value; }
		}

		/// <summary>
		/// Локализация юзерской области
		/// </summary>
		public static class UserAreaLocalization
		{
			private static string localization;

			public static string Localization
			{
				get { return localization; }
				set { localization = value; }
			}
		}
	}
}
