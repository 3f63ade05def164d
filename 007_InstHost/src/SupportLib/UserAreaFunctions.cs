namespace SupportLib
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Reflection;
	using InstInterface;

	/// <summary>
	/// Класс для работы с личным кабинетом пользователя
	/// </summary>
	public class UserAreaFunctions
	{
		/// <summary>
		/// Объект для работы с пользователем
		/// </summary>
		private static UserAreaFunctions _this;
		/// <summary>
		/// Объект веб-сервиса
		/// </summary>
		private readonly WebServiceFunctions webserv;
		/// <summary>
		/// Пользователь
		/// </summary>
		private string login;
		/// <summary>
		/// Пароль пользователя
		/// </summary>
		private string password;

		/// <summary>
		/// Локализация
		/// </summary>
		public static class UserAreaLocalization
		{
			/// <summary>
			/// Локализация
			/// </summary>
			public static string Localization
			{
				get;
				set;
			}
		}


		/// <summary>
		/// Имя программы, которая использует эту сборку
		/// </summary>
		public string NameOfUsing
		{
			get
			{
				return webserv.NameOfUsing;
			}

			set
			{
				this.webserv.NameOfUsing = value;
			}
		}
		/// <summary>
		/// Нужно ли трассировать запросы
		/// </summary>
		public bool NeedTraceRequests
		{
			get
			{
				return webserv.NeedTraceRequests;
			}

			set
			{
				this.webserv.NeedTraceRequests = value;
			}
		}

		/// <summary>
		/// Признак, показывающий, инициализированы ли все необходимые компоненты
		/// </summary>
		public bool Initialized
		{
			get
			{
				return (this.webserv != null) && this.webserv.Initialized;
			}
		}

		/// <summary>
		/// Статический конструктор
		/// </summary>
		static UserAreaFunctions()
		{
			// The single instance is built on first use of the type, so
			// UserAreaLocalization.Localization must be set before Instance is first touched; a
			// later change is never passed to Init.
			_this = new UserAreaFunctions();
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		protected UserAreaFunctions()
		{
			webserv = new WebServiceFunctions();
			webserv.Init(UserAreaLocalization.Localization);
		}

		/// <summary>
		/// Объект для работы с личным кабинетом
		/// </summary>
		public static UserAreaFunctions Instance
		{
			get
			{
				return _this;
			}
		}

		/// <summary>
		/// Проверяет наличие пользователя с указанными логином и паролем. В случае успеха переменная userId получит
		/// непустое значение, а hiddenLogin будет содержать логин, хранимый в базе данных.
		/// </summary>
		public bool IsUserExists(string login, string password, out string userId, out string hiddenLogin, out ErrCode errCode)
		{
			// The credentials are kept so that ReportBug, which takes only a message, can send
			// them with the report.
			this.login = login;
			this.password = password;

			// Responses are colon-separated: "1:..." means success, anything else with a second
			// field carries the error code in that field. Fewer than two fields leaves errCode at
			// None and still returns false.
			string[] s = webserv.IsUserExists(login, password).Split(':');
			errCode = ErrCode.None;
			if (s.Length > 1)
			{
				if (s[0] == "1")
				{
					userId = s[1];
					// Success requires at least three fields; a "1:id" reply with no login field
					// throws IndexOutOfRangeException here.
					hiddenLogin = s[2];
					return true;
				}
				else
				{
					 errCode = Utils.ToErrCode(s[1]);
				}
			}
			userId = null;
			hiddenLogin = null;
			return false;
		}


		/// <summary>
		/// Возвращает логин, хранимый в базе данных
		/// </summary>
		public string ResolveUserLogin(string login, out ErrCode errCode)
		{
			string[] s = webserv.ResolveUserLogin(login).Split(':');
			errCode = ErrCode.None;
			if (s.Length > 1)
			{
				if (s[0] == "1")
				{
					return s[1];
				}
				else
				{
					errCode = Utils.ToErrCode(s[1]);
				}
			}
			return null;
		}

		/// <summary>
		/// Регистрация демо-пользователя
		/// </summary>
		public string RegisterDemoUser(string login, string locale, string hash, out string userId, out string hiddenLogin, out ErrCode errCode)
		{
			string demoPass = string.Empty;
			string[] s = webserv.RegisterDemoUser(login, locale, hash).Split(':');
			errCode = ErrCode.None;
			demoPass = string.Empty;
			userId = string.Empty;
			hiddenLogin = string.Empty;
	
			if (s.Length > 1)
			{
				if (s[0] == "1")
				{
					// Field order differs from IsUserExists: here the login comes before the id,
					// and the demo password is fourth, so success needs four fields.
					userId = s[2];
					hiddenLogin = s[1];
					demoPass = s[3];
				}
				else
				{
					errCode = Utils.ToErrCode(s[1]);
				}
			}
			// On any failure the empty string is returned rather than null; callers must check
			// errCode or the empty result.
			return demoPass;
		}

		/// <summary>
		/// Возвращает список продаж для пользователя
		/// </summary>
		public List<SaleDescription> GetSalesForUser(string login, string password, ProductDescription product, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			List<SaleDescription> result = new List<SaleDescription>();
			errCode = ErrCode.None;
			
			// Номер версии клиента, чтобы определить необходимость раскрывать лицензию
			string clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			string xml = webserv.GetSaleForUser(login, password, product.TypeID, product.Locale, product.Version, clientVersion);

			try
			{
				// переводим xml из 2х байтовой кодировки в однобайтовую (русские буквы становятся кракозябрами)
				byte[] data = System.Text.Encoding.Default.GetBytes(xml);
				xml = System.Text.Encoding.UTF8.GetString(data);

				// отрезаем все символы до первого открывающего тега
				int beginPos = xml.IndexOf('<');
				// Only a positive index is cut; if there is no '<' at all (-1) the text is passed
				// unchanged to LoadXml, which then throws and lands in the catch.
				if (beginPos > 0)
				{
					xml = xml.Substring(beginPos, xml.Length - beginPos);
				}

				Logger.Write("Resuslt of GetSalesForUser:\r\n"+xml);

				// загружаем результат
				XmlDocument doc = new XmlDocument();
				// No resolver, so external entities and DTDs in the server reply are not fetched.
				doc.XmlResolver = null;
				doc.LoadXml(xml);

				// анализируем код результата
				string error = doc.SelectSingleNode("response").Attributes["error_code"].Value;

				// на случай кривой реализации веб-сервиса срезаем слово "error:"
				if (error.StartsWith("error:"))
				{
					error = error.Replace("error:", "");
				}

				errCode = Utils.ToErrCode(error);
				if (errCode != ErrCode.None)
				{
					return null;
				}

				// если все в порядке, перебираем продажи
				XmlNodeList salesNodeList = doc.SelectNodes("response/sale_set/sale");
				if ((salesNodeList == null) || (salesNodeList.Count == 0))
				{
					// если информации о продажах нет, возвращаем нуль
					errCode = ErrCode.NoSuchProduct;
					return null;
				}
				// Dates come in en-US format, for example "12/31/2015" is read as month 12, day
				// 31, whatever the user's locale is.
				System.Globalization.CultureInfo info = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
				foreach (XmlElement saleNode in salesNodeList)
				{
					SaleDescription saleDescr = new SaleDescription();
					saleDescr.Id = saleNode.SelectSingleNode("@id").InnerText;
					saleDescr.ProductPackName = saleNode.SelectSingleNode("@packname").InnerText;
					saleDescr.SaleDate = DateTime.Parse(saleNode.SelectSingleNode("@saledate").InnerText, info);
					// The limit fields are parsed with the current culture; a missing attribute or
					// a non-numeric value throws and the whole list is dropped.
					saleDescr.HardwareLimit = int.Parse(saleNode.SelectSingleNode("@hardwarelimit").InnerText);
					saleDescr.ActivatedLimit = int.Parse(saleNode.SelectSingleNode("@activatelimit").InnerText);
					saleDescr.CountOfAvailableRemovals = int.Parse(saleNode.SelectSingleNode("@countofavailableremovals").InnerText);
					// теперь получим список аппаратных ключей этой продажи
					XmlElement hardwareListNode = saleNode["hardware_list"];
					if ((hardwareListNode != null) && (hardwareListNode.ChildNodes.Count > 0))
					{						
						// перебираем и заполняем лист
						foreach (XmlElement hardWareNode in hardwareListNode.ChildNodes)
						{
							HardwareDescription hardwareDescr = new HardwareDescription();
							hardwareDescr.Id = hardWareNode.Attributes["id"].Value;
							hardwareDescr.Name = hardWareNode.Attributes["name"].Value;
							hardwareDescr.UsageDate = DateTime.Parse(hardWareNode.Attributes["date"].Value, info);
							hardwareDescr.IsActivated = bool.Parse(hardWareNode.Attributes["activated"].Value);
							saleDescr.HardwareList.Add(hardwareDescr);
						}
					}
					result.Add(saleDescr);
				}
				return result;
			}
			catch (Exception e)
			{
				errCode = ErrCode.ErrorRequest;
				Logger.WriteE("GetSalesForUser.Exception:" + e);
				// The bug report goes out with the credentials stored from the start of this call.
				this.ReportBug("GetSalesForUser.Exception:" + e.Message + "\r\n" + e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Unlike GetSalesForUser, this skips error_code and catches nothing: parse or network
		/// errors reach the caller, and an error reply simply yields an empty list.
		/// </summary>
		public List<string> GetSaleIdsForUser(string login, string password, string productTypeId, string locale, string version)
		{
			List<string> saleIds = new List<string>();
			// Номер версии клиента, чтобы определить необходимость раскрывать лицензию
			string clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			string xml = webserv.GetSaleForUser(login, password, productTypeId, locale, version, clientVersion);
			// переводим xml из 2х байтовой кодировки в однобайтовую (русские буквы становятся кракозябрами)
			byte[] data = System.Text.Encoding.Default.GetBytes(xml);
			xml = System.Text.Encoding.UTF8.GetString(data);

			// отрезаем все символы до первого открывающего тега
			int beginPos = xml.IndexOf('<');
			if (beginPos > 0)
			{
				xml = xml.Substring(beginPos, xml.Length - beginPos);
			}

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);

			XmlNodeList saleNodeList = doc.SelectNodes("response/sale_set/sale");
			if (saleNodeList == null)
			{
				return saleIds;
			}
			foreach (XmlElement saleNode in saleNodeList)
			{
				XmlNode saleIdNode = saleNode.SelectSingleNode("@id");
				if (saleIdNode != null)
				{
					saleIds.Add(saleIdNode.InnerText);
				}
			}
			return saleIds;
		}

		/// <summary>
		/// Возвращает уникальный идентификатор для данного оборудования
		/// </summary>
		public HardwareDescription GetHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			// The empty last argument stands in for the computer name, which AddHardware sends
			// instead. The id is requested without being added.
			string[] result = webserv.GetHardwareId(login, password, sale.Id, base64HardwareIdFile, "").Split(':');
			errCode = ErrCode.None;

			if (result.Length > 1)
			{
				if (result[0] == "1")
				{
					HardwareDescription hardware = new HardwareDescription();
					hardware.Id = result[1];
					hardware.Base64FileContent = base64HardwareIdFile;
					return hardware;
				}
				else
				{
					errCode = Utils.ToErrCode(result[1]);
				}
			}
			else
			{
				errCode = ErrCode.ErrorResponseFormat;
			}
			return null;
		}

		/// <summary>
		/// Возвращает уникальный идентификатор для данного оборудования. При этом оборудование добавляется в базу
		/// </summary>
		public HardwareDescription AddHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, string computerName, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			string[] result = webserv.AddHardware(login, password, sale.Id, base64HardwareIdFile, computerName).Split(':');
			errCode = ErrCode.None;
			if (result.Length > 1)
			{
				if (result[0] == "1")
				{
					HardwareDescription hardware = new HardwareDescription();
					hardware.Id = result[1];
					return hardware;
				}
				else
				{
					errCode = Utils.ToErrCode(result[1]);
				}
			}
			else
			{
				errCode = ErrCode.ErrorResponseFormat;
			}
			return null;
		}

		/// <summary>
		/// Удаляет информацию об оборудовании
		/// </summary>
		public bool RemoveHardware(string login, string password, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			string result = webserv.RemoveHardware(login, password, sale.Id, hardware.Id);
			errCode = ErrCode.None;

			// A bare "1" means success; any other reply without a second field returns false with
			// errCode left at None.
			if (result == "1")
			{
				return true;
			}

			string[] tmp = result.Split(':');
			if (tmp.Length > 1)
			{
				errCode = Utils.ToErrCode(tmp[1]);
			}

			return false;
		}

		/// <param name="status">если параметр верен - оборудование активируется, если не верен - деактивируется</param>
		public bool SetHardwareActivateStatus(string login, string password, SaleDescription sale, HardwareDescription hardware, bool status, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			string result = webserv.SetHardwareActivateStatus(login, password, sale.Id, hardware.Id, status);
			errCode = ErrCode.None;
		
			if (result == "1") 
			{
				return true;
			}
			
			string[] tmp = result.Split(':');
			if (tmp.Length > 1)
			{
				errCode = Utils.ToErrCode(tmp[1]);
			}
			return false;
		}

		/// <summary>
		/// Скачивает файл лицензии для данного продукта на данном оборудовании
		/// </summary>
		public License DownloadLiscenseFiles(string login, string password, string productVersion, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
		{
			this.login = login;
			this.password = password;
			string r = webserv.DownloadLiscenseFiles(login, password, sale.Id, productVersion, hardware.Id);
			errCode = ErrCode.None;
			
			// Anything not starting with "error:" is taken as Base64 licence content; a reply that
			// is neither throws FormatException from FromBase64String.
			if (!r.StartsWith("error:"))
			{
				return new License
				{ 
					Content = Convert.FromBase64String(r)
				};
			}
            string[] s = r.Split(':');

            if (s.Length > 1)
            {
                errCode = Utils.ToErrCode(s[1]);
            }
			return null;
		}

		/// <summary>
		/// Добавляет демо-продажу
		/// </summary>
		public bool AddDemoSale(string login, string pass, string locale, string productTypeId, out ErrCode errCode)
		{
			this.login = login;
			this.password = pass;
			string result = webserv.AddDemoSale(login, pass, locale, productTypeId);
			errCode = ErrCode.None;

			if (result == "1")
			{
				return true;
			}

			string[] res = result.Split(':');
			if (res.Length > 1)
			{
				errCode = Utils.ToErrCode(res[1]);
			}
			return false;
		}

		/// <summary>
		/// Возвращает ключ лицензии Proxifier
		/// </summary>
		public string GetProxifierLicenseKey(string login, string pass, SaleDescription sale)
		{
			// Credentials passed here are not stored, unlike the other server calls.
			return webserv.GetProxifierLicenseKey(login, pass, sale);
		}

		/// <summary>
		/// Отправляет отчет об ошибке на сервер
		/// </summary>
		public void ReportBug(string message)
		{
			webserv.ReportBug(this.login, this.password, message);
		}
	}

}
