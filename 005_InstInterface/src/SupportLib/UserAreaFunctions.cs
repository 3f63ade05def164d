using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Xml;
using InstInterface;

namespace SupportLib
{
    /// <summary>
    /// Contains some functions of the user cabinet.
    /// </summary>
    public class UserAreaFunctions
    {
        /// <summary>
        /// Contains a localization string (a language string of language: ru, en, etc.).
        /// </summary>
        public static class UserAreaLocalization
        {
            /// <summary>
            /// Read once, when the singleton is constructed. Set it before the first use of
            /// UserAreaFunctions.Instance.
            /// </summary>
            public static string Localization { get; set; }
        }

        #region Public fields

        /// <summary>
        /// Gets or sets current user login.
        /// </summary>
        public string NameOfUsing
        {
            get
            {
                return _ws.NameOfUsing;
            }
            set
            {
                _ws.NameOfUsing = value;
            }
        }

        /// <summary>
        /// Gets or sets flag indicating whether HTTP requests to the server should be logged.
        /// </summary>
        public bool NeedTraceRequests 
        {
            get
            {
                return _ws.NeedTraceRequests;
            }
            set
            {
                _ws.NeedTraceRequests = value;
            }
        }

        /// <summary>
        /// Gets if instance of UserAreaFunctions was initialized.
        /// </summary>
        public bool Initialized
        {
            get
            {
                // False both when no web service object exists and when its own initialization did
                // not complete.
                return _ws != null && _ws.Initialized;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Contains static content of UserAreaFunctions.
        /// </summary>
        static UserAreaFunctions()
        {
            // The single instance is built on the first access to any static member of this class,
            // so UserAreaLocalization.Localization must be set before Instance is read.
            // UserAreaLocalization is a separate nested type, so setting it does not itself
            // trigger this constructor.
            _instance = new UserAreaFunctions();
        }

        /// <summary>
        /// Creates instance of UserAreaFunctions class and initializes its deals with interact content on server.
        /// </summary>
        protected UserAreaFunctions()
        {
            _ws = new WebServiceFunctions();

            // Init receives whatever localization string is set at this moment. Changing
            // UserAreaLocalization.Localization later has no effect on this instance.
            _ws.Init(UserAreaLocalization.Localization);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Gets static instance of UserAreaFunctions class.
        /// </summary>
        public static UserAreaFunctions Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Determines whether specified user exists on web service.
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User password.</param>
        /// <param name="userId">Assigns Id of user result.</param>
        /// <param name="hiddenLogin">Assigns hidding login of user result.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>True if user exists, otherwise false.</returns>
        public bool IsUserExists(string login, string password, out string userId, out string hiddenLogin, out ErrCode errCode)
        {
            userId  = null;
            hiddenLogin = null;
            // The credentials are remembered so that ReportBug can send them with a later bug
            // report. Every call that takes a login overwrites them.
            tbLogin = login;
            tbPassword = password;
            var answerStr = _ws.IsUserExists(login, password);
            errCode = ErrCode.None;
            // A successful answer has the form "ok:userId:hiddenLogin". Any other first part is an
            // error whose code sits in the second part.
            var result = answerStr.Split(':');
            if (result.Length > 1)
            {
                if (result[0] == "ok")
                {
                    userId = result[1];
                    hiddenLogin = result[2];
                    return true;
                }
                // если произошла ошибка
                errCode = Utils.ToErrCode(result[1]);
                return false;
            }
            // A one-part answer is not classified, so errCode stays None even though false is
            // returned.
            return false;
        }

        /// <summary>
        /// Resolves login by email on web service.
        /// </summary>
        /// <param name="login">User Email.</param>
        /// <param name="errCode">errCode.</param>
        /// <returns>User login.</returns>
        public string ResolveUserLogin(string login, out ErrCode errCode)
        {
            var answerStr = _ws.ResolveUserLogin(login);
            errCode = ErrCode.None;
            // A successful answer has the form "ok:login". An answer without a colon returns null
            // with errCode None.
            var result = answerStr.Split(':');
            if (result.Length > 1)
            {
                if (result[0] == "ok") return result[1];
                // если произошла ошибка
                errCode = Utils.ToErrCode(result[1]);
                return null;
            }
            return null;
        }

        /// <summary>
        /// Registers new user on web service.
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="userId">Assigns Id of user result.</param>
        /// <param name="hiddenLogin">Assigns hidding login of user result.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>Registered user password</returns>
        public string RegisterDemoUser(string login, string locale, string hash, out string userId, out string hiddenLogin, out ErrCode errCode)
        {
            var passwdStr = _ws.RegisterDemoUser(login, locale, hash);
            errCode = ErrCode.None;
            string passwd = "";
            userId = "";
            hiddenLogin = "";
            // The field order differs from IsUserExists: "ok:hiddenLogin:userId:password".
            var result = passwdStr.Split(':');
            if (result.Length > 1)
            {
                // если произошла ошибка
                if (result[0] != "ok")
                {
                    errCode = Utils.ToErrCode(result[1]);
                    return "";
                }

                userId = result[2];
                hiddenLogin = result[1];
                passwd = result[3];
            }
            // A one-part answer leaves every output empty and errCode None, so an empty password
            // is the only sign of failure.
            return passwd;
        }

        /// <summary>
        /// Gets all sales of specified user on web service (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User password.</param>
        /// <param name="product">Product.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>Sales description.</returns>
        public List<SaleDescription> GetSalesForUser(string login, string password, ProductDescription product, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = password;
            var list = new List<SaleDescription>();
            // ошибок нет
            errCode = ErrCode.None;

            // The version of this library, not of the product, is sent along so the server can
            // tell which client is asking.
            var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var xmlUserInfoString = _ws.GetSaleForUser(login, password, product.TypeID, product.Locale, product.Version, ver); // Получаем инфу об активации
            try
            {
                // входящие данные закодированы в формате utf-8 без BOM
                var bytes = Encoding.Default.GetBytes(xmlUserInfoString);
                xmlUserInfoString = Encoding.UTF8.GetString(bytes);
                // отсечем не нужные теги
                var pos = xmlUserInfoString.IndexOf('<');
                // Drops any text before the first '<' so LoadXml sees the root element first. A
                // pos of 0 needs no cut, and -1 (no '<' at all) leaves the string to fail in
                // LoadXml and land in the catch.
                if (pos > 0)
                    xmlUserInfoString = xmlUserInfoString.Substring(pos, xmlUserInfoString.Length - pos);
                Logger.Write("GetSalesForUser: RESPOPNSE: " + xmlUserInfoString);
                var res = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities named in the
                // response.
                res.XmlResolver = null;
                res.LoadXml(xmlUserInfoString); // Загружаем инфу об активации ,  интересует поля активации, их состояние и срок окончания.
                var xnall = res.SelectSingleNode("calog_results"); // Обрабатываем поля активации
                var result = xnall.Attributes["valid_code"].Value;
                // The valid_code attribute may itself carry an XML declaration in front of the
                // code. It is removed so that ToErrCode sees only the code.
                if (result.StartsWith(@"<?xml version=""1.0"" encoding=""UTF-8""?>")) result = result.Replace(@"<?xml version=""1.0"" encoding=""UTF-8""?>", "");
                // если произошла ошибка
                errCode = Utils.ToErrCode(result);
                if (errCode != ErrCode.None)
                    return null;

                var saleElements = res.SelectNodes("calog_results/sales/sale");
                // Having no sales is reported as NoSuchProduct rather than as an empty list, so
                // callers get either null or a non-empty list.
                if (saleElements == null || saleElements.Count == 0)
                {
                    errCode = ErrCode.NoSuchProduct;
                    return null;
                }
                // Dates are parsed with one fixed culture so the result does not depend on the
                // user's regional settings.
                var ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-CA");
                foreach (XmlElement saleElem in saleElements)
                {
                    var sale = new SaleDescription();
                    // Every one of these child elements is required. A missing one throws, and the
                    // catch turns the whole call into ErrorRequest.
                    sale.Id = saleElem.SelectSingleNode("id").InnerText;
                    sale.ProductPackName = saleElem.SelectSingleNode("product_pack_name").InnerText;
                    sale.SaleDate = DateTime.Parse(saleElem.SelectSingleNode("sale_date").InnerText, ci);
                    sale.HardwareLimit = Int32.Parse(saleElem.SelectSingleNode("hardware_limit").InnerText);
                    sale.ActivatedLimit = Int32.Parse(saleElem.SelectSingleNode("activated_limit").InnerText);
                    sale.CountOfAvailableRemovals = Int32.Parse(saleElem.SelectSingleNode("count_of_available_removals").InnerText);
                    // hardwares
                    var hardwaresElem = saleElem["hardwares"];
                    // The hardwares element is optional. When it is absent, the sale keeps an
                    // empty HardwareList.
                    if (hardwaresElem != null && hardwaresElem.ChildNodes.Count > 0)
                    {
                        // Every child must be an element with all four attributes present.
                        // Attribute names must match the server's spelling exactly, including
                        // "usgage_date".
                        foreach (XmlElement hardwareElem in hardwaresElem.ChildNodes)
                        {
                            var hw = new HardwareDescription();
                            hw.Id = hardwareElem.Attributes["id"].Value;
                            hw.Name = hardwareElem.Attributes["name"].Value;
                            hw.UsageDate = DateTime.Parse(hardwareElem.Attributes["usgage_date"].Value, ci);
                            hw.IsActivated = Boolean.Parse(hardwareElem.Attributes["is_activated"].Value);
                            sale.HardwareList.Add(hw);
                        }
                    }
                    list.Add(sale);
                }
                return list;
            }
            catch (Exception ex)
            {
                // Any parse or format failure lands here. The list built so far is discarded and
                // the stored credentials are sent along with the bug report.
                errCode = ErrCode.ErrorRequest;
                Logger.WriteE("GetSalesForUser failed: " + ex);
                ReportBug("GetSalesForUser failed: " + ex.Message + " STACK TRACE: " + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Gets sale Ids for specified user (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="productTypeId">Product type Id.</param>
        /// <param name="locale">Locale of product version.</param>
        /// <param name="version">Version of product.</param>
        /// <returns>List of sale Ids.</returns>
        public List<string> GetSaleIdsForUser(string login, string password, string productTypeId, string locale, string version)
        {
            // Unlike GetSalesForUser, this method neither checks valid_code nor catches
            // exceptions. Malformed XML throws to the caller, and an error response simply yields
            // an empty list.
            var idList = new List<string>();

            var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var xmlUserInfoString = _ws.GetSaleForUser(login, password, productTypeId, locale, version, ver); // Получаем инфу об активации
            // входящие данные закодированы в формате utf-8 без BOM
            var bytes = Encoding.Default.GetBytes(xmlUserInfoString);
            xmlUserInfoString = Encoding.UTF8.GetString(bytes);
            // отсечем не нужные теги
            var pos = xmlUserInfoString.IndexOf('<');
            if (pos > 0)
                xmlUserInfoString = xmlUserInfoString.Substring(pos, xmlUserInfoString.Length - pos);
            var res = new XmlDocument();
            res.XmlResolver = null;
            res.LoadXml(xmlUserInfoString); // Загружаем инфу об активации ,  интересует поля активации, их состояние и срок окончания.
            var nl = res.SelectNodes("calog_results/sales/sale");
            if (nl == null)
                return idList; // empty
            foreach (var sale in nl)
            {
                var idNode = ((XmlElement)sale).SelectSingleNode("id");
                // Sales without an id element are skipped rather than failing the call.
                if (idNode != null)
                {
                    idList.Add(idNode.InnerText);
                }
            }
            return idList;
        }

        /// <summary>
        /// Gets hardware for specified sale (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="sale">Purchase description.</param>
        /// <param name="base64HardwareIdFile">Base64 hardware file content.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>Hardware description result.</returns>
        public HardwareDescription GetHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = password;
            // The last argument is always sent empty from here.
            var answer = _ws.GetHardwareId(login, password, sale.Id, base64HardwareIdFile, "");
            errCode = ErrCode.None;
            var arr = answer.Split(':');
            // An answer with no colon is treated as a malformed response rather than as an error
            // code. A successful answer has the form "ok:hardwareId".
            if (arr.Length == 1)
            {
                errCode = ErrCode.ErrorResponseFormat;
                return null;
            }
            if (arr[0] != "ok") // если произошла ошибка
            {
                errCode = Utils.ToErrCode(arr[1]);
                return null;
            }
            // всё OK
            var hardware = new HardwareDescription();
            hardware.Id = arr[1];
            // The file content is kept so that later calls can reuse it without reading it again.
            hardware.Base64FileContent = base64HardwareIdFile;
            return hardware;
        }

        /// <summary>
        /// Adds hardware for specified purchase (sale) of user on web service (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="sale">Purchase description.</param>
        /// <param name="base64HardwareIdFile">Base64 hardware file content.</param>
        /// <param name="computerName">Computer name.</param>
        /// <param name="errCode">Assigns error code result.</param>
        public HardwareDescription AddHardware(string login, string password, SaleDescription sale, string base64HardwareIdFile, string computerName, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = password;
            var answer = _ws.AddHardware(login, password, sale.Id, base64HardwareIdFile, computerName);
            errCode = ErrCode.None;
            var arr = answer.Split(':');
            // An answer with no colon is treated as malformed. A successful answer has the form
            // "ok:hardwareId". The returned object carries only that Id.
            if (arr.Length == 1)
            {
                errCode = ErrCode.ErrorResponseFormat;
                return null;
            }
            if (arr[0] != "ok")
            {
                errCode = Utils.ToErrCode(arr[1]);
                return null;
            }
            // всё OK
            var hardware = new HardwareDescription();
            hardware.Id = arr[1];
            return hardware;
        }

        /// <summary>
        /// Removed hardware for purchase (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="sale">Purchase description.</param>
        /// <param name="hardware">Hardware description.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>True if removing finished successfully, otherwise false.</returns>
        public bool RemoveHardware(string login, string password, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
        {
            string ans;
            tbLogin = login;
            tbPassword = password;
            ans = _ws.RemoveHardware(login, password, sale.Id, hardware.Id);
            errCode = ErrCode.None;
            // Success is only the exact answer "ok". Any other answer with a colon is parsed as
            // "prefix:errorCode".
            if (ans == "ok")
                return true;
            var result = ans.Split(':');
            if (result.Length > 1)
            {
                // если получена ошибка - делаем парсинг просто строки
                errCode = Utils.ToErrCode(result[1]);
                return false;
            }
            // An unrecognised answer without a colon returns false with errCode still None.
            return false;
        }

        /// <summary>
        /// Sets activate status for hardware (synchronously).
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="sale">Purchase description.</param>
        /// <param name="hardware">Hardware description.</param>
        /// <param name="status">True if hardware is activate, otherwise false.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>True if setting finished successfully, otherwise false.</returns>
        public bool SetHardwareActivateStatus(string login, string password, SaleDescription sale, HardwareDescription hardware, bool status, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = password;
            // The cast requires the web service to return a string. Success is only the exact
            // answer "ok".
            var answer = (string)_ws.SetHardwareActivateStatus(login, password, sale.Id, hardware.Id, status);
            errCode = ErrCode.None;
            if (answer == "ok") // OK
                return true;
            var result = answer.Split(':');
            if (result.Length > 1)
            {
                // если получена ошибка - делаем парсинг просто строки
                errCode = Utils.ToErrCode(result[1]);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Downloads the license files. 
        /// </summary>
        /// <param name="login">User login.</param>
        /// <param name="password">User login.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="sale">Purchase description.</param>
        /// <param name="hardware">Hardware description.</param>
        /// <param name="errCode">Assigns error code result.</param>
        /// <returns>License.</returns>
        public License DownloadLiscenseFiles(string login, string password, string productVersion, SaleDescription sale, HardwareDescription hardware, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = password;
            var answer = (string)_ws.DownloadLiscenseFiles(login, password, sale.Id, productVersion, hardware.Id);
            errCode = ErrCode.None;
            // Only answers starting with "error" count as failures. Anything else is taken to be
            // Base64 license content.
            if (answer.StartsWith("error"))
            {
                var arr = answer.Split(':');
                if (arr.Length > 1)
                    errCode = Utils.ToErrCode(arr[1]);
                return null;
            }
            var license = new License();
            // FromBase64String throws FormatException on text that is not valid Base64, and that
            // exception is not caught here.
            license.Content = Convert.FromBase64String(answer);
            return license;
        }

        /// <summary>
        /// Adds demo sale for user'a account.
        /// </summary>
        /// <param name="login">login</param>
        /// <param name="pass">password</param>
        /// <param name="locale">locale</param>
        public bool AddDemoSale(string login, string pass, string locale, string productTypeId, out ErrCode errCode)
        {
            tbLogin = login;
            tbPassword = pass;
            string res = _ws.AddDemoSale(login, pass, locale, productTypeId);
            errCode = ErrCode.None;
            // Success is only the exact answer "ok". Any other answer with a colon carries the
            // error code in its second part. Without a colon, the method returns false with
            // errCode None.
            if (res == "ok")
                return true;
            string[] arr = res.Split(':');
            if (arr.Length > 1) // если произошла ошибка
            {
                errCode = Utils.ToErrCode(arr[1]);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Gets the special key to activate Proxifier product.
        /// </summary>
        public string GetProxifierLicenseKey(string login, string pass, SaleDescription sale)
        {
            // The answer is passed through unparsed, so error text from the service reaches the
            // caller as if it were a key.
            return (string)_ws.GetProxifierLicenseKey(login, pass, sale);
        }

        /// <summary>
        /// Sends a bug report on site.
        /// </summary>
        /// <param name="message">Bug message.</param>
        public void ReportBug(string message)
        {
            // Sends the credentials from the most recent call that took a login. Before any such
            // call, both are null.
            _ws.ReportBug(tbLogin, tbPassword, message);
        }
        #endregion

        #region Private fields

        /// <summary>
        /// Functions of the web service.
        /// </summary>
        private readonly WebServiceFunctions _ws;

        /// <summary>
        /// User login.
        /// </summary>
        private string tbLogin;

        /// <summary>
        /// User password.
        /// </summary>
        private string tbPassword;

        /// <summary>
        /// A static instance of UserAreaFunctions.
        /// </summary>
        private static UserAreaFunctions _instance;
        #endregion
    }
}
