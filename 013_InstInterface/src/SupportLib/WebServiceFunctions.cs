/*
 * Picks a reachable billing server and sends it form-encoded POST requests for login, demo
 * registration, sale lookup, hardware binding and license download. Init must run first. It maps
 * the locale and pings every default server. It stores the lowest round trip in the static
 * FastPingServer, probes servers over HTTP to set AvailableUrl, and builds the RSA packer. Each
 * request method then formats URL-encoded parameters, often adding a base64 value encrypted by the
 * packer, and hands them to SendQuery. It reads the text of the root response element and, for
 * most calls, decrypts it and checks its signature. Failures are not thrown to the caller; they
 * are logged and turned into fixed fallback texts or the server's own error body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using System.Xml;
using System.Net.NetworkInformation;
using System.Web;
using InstUniPacker;
using InstInterface;

namespace SupportLib
{
    /// <summary>
    /// Every public request method returns a string instead of throwing. The string is one of: the
    /// decrypted or plain text of the server's response element, a Warning-prefixed server message,
    /// the raw body of an HTTP error, or a fixed fallback text. Methods that use _packer depend on
    /// a successful Init. Before it, _packer is null, so those calls end in their catch block and
    /// return the fallback string.
    /// </summary>
    public class WebServiceFunctions
    {
	    // Имя пользователя продукта, для которого запрашивается лицензия
	    public string NameOfUsing;
		
	    // Нужно ли записывать в лог запросы и ответы от сервера
	    public bool NeedTraceRequests;

        // Заполняется в конструкторе
        private readonly List<string> _possibleServers;

        // Поставляемая локализация
        public LocalizationType Localization { get; private set; }

        // Используемый сервер
	    public string AvailableUrl { get; set; }

        // Сервер, для которого есть быстрый ответ
        // Если параметр не пустой, то он проверяется первым
        public static string FastPingServer { get; private set; }

        // Результаты первоначального пингования серверов, в мс
	    public Dictionary<string, long> ServersPings { get; private set; }

        // Инициализирован ли объект
        public bool Initialized { get; private set; }

	    /// <summary>
	    /// Built at the end of Init from a freshly generated key and a fixed server key. It
	    /// encrypts the packdata, authkey and typeid values, and decrypts and signature-checks
	    /// replies. It stays null if Init fails before reaching that step.
	    /// </summary>
	    private InstUniPacker.RsaUniPacker _packer;

        /// <summary>
        /// Order matters here. FillPossibleServerList treats index 0 as the main server, and the
        /// same first address is the fallback Init uses when no server answers a probe.
        /// </summary>
        public WebServiceFunctions()
        {
            // default список
            _possibleServers = new List<string> 
            {
                "http://billing-main.example/misc/request.php", 
                "http://billing-reserve.example/misc/request.php",
                "http://billing-asia.example/misc/request.php"
            };
        }

        // Устанавливает доступный сервер
	    public void Init(string localization)
	    {
		    // Any exception below, including a null locale reaching ToLower, lands in the catch
		    // and leaves Initialized false. Values already set before the failure, such as
		    // AvailableUrl or FastPingServer, keep what they had.
		    try
		    {
                // На случай неудачи
                FastPingServer = string.Empty;
                
                // определяем локализацию
			    Localization = GetLocalizationType(localization);

                // Only "ru", "en" and "cn", in any letter case, get past this check. Anything else
                // aborts Init through the catch, so no server is chosen and _packer is not built.
                if (Localization == LocalizationType.None)
                {
                    throw new Exception("Language is neither Russian nor English!");
                }

                // Убираем из списка серверов неактуальные
                FillPossibleServerList();

                // FillPossibleServerList only fills ServersPings and FastPingServer. The full
                // default list is still passed here, and the queue puts the locale's server first.
                // GetAvailableUrl tries FastPingServer before touching the queue.
                AvailableUrl = GetAvailableUrl(ConstructServerQueue(Localization, _possibleServers));
                if (string.IsNullOrEmpty(AvailableUrl))
                {
                    // When every probe fails, the first default address is used anyway. Init still
                    // succeeds, and each later request fails on its own and returns its fallback
                    // text.
                    AvailableUrl = "http://billing-main.example/misc/request.php";
                    Logger.WriteE(string.Format("Error Init: {0}  {1}", "No available server", "default server is used"));
                }

                // Генерируем ключи
                string key = new InstUniPacker.RsaUniPacker(null).GenKeysPair().Split(new[] {"#"}, StringSplitOptions.None)[0];

                // Подключаем packer с ключами
                _packer = new RsaUniPacker(key, new List<string> { "<BillingPublicKey><Modulus>m6EKmDQP4vAnDvGjjj48/5Hvz1zOA+sPXCrK0XqdkvyUG1IL/lFiBI2LYla8dtjA5QZ6vH9OFQLn+5c/K/kUJ3nf2g7fYL859rSpGXTWriHGXzDKOapitPMWZb0D/dJV9ZQEI1mpuuRAknekkSMSZEIcdsoXhYMF7Qzwky+6Awc=</Modulus><Exponent>AQAB</Exponent></BillingPublicKey>" });

                // Reached only after every step above succeeded, so callers can test Initialized
                // before using the request methods.
                Initialized = true;
		    }
		    catch (Exception e)
		    {
				Logger.WriteE("Error Init" + ": " + e.Message + "  " + e.StackTrace);
			    Initialized = false;
		    }
	    }

        // Пытается получить пинг по ресурсу
        private long GetActualPingTime(string serverUrl)
        {
            // long.MaxValue is the marker for an unreachable server that FillPossibleServerList
            // relies on. It is returned for a null reply, for any status other than Success, and
            // for any exception, such as a malformed URL or a failed host lookup.
            long time;
            try
            {
                var uri = new Uri(serverUrl);
                PingReply reply = null;
                
                // Sends one ICMP echo to the host part of the URL, so the scheme and path play no
                // part. A host that drops ICMP counts as unreachable here even if its web server
                // would answer the HTTP probe later.
                reply = new Ping().Send(uri.Host);
                
                if (reply == null)
                {
                    time = long.MaxValue;
                }
                else if (reply.Status != IPStatus.Success)
                {
                    time = long.MaxValue;
                }
                else
                {
                    // RoundtripTime is in milliseconds, which is the unit stored in ServersPings
                    // and compared when picking the fastest server.
                    time = reply.RoundtripTime;
                }
            }
            catch (Exception e)
            {
                // Only logged; the caller sees just the MaxValue result and keeps going with the
                // next server.
                Logger.WriteE(string.Format("Error in GetActualPingTime: url = {0}; exception = {1}; stackTrace = {2}", serverUrl, e.Message, e.StackTrace));
                time = long.MaxValue;
            }

            return time;
        }

        // Заполняет список серверов, основываясь на их быстродействии
        private void FillPossibleServerList() 
        {
            long time;
            try
            {
                Logger.Write("Start filling possible list of servers");
                // Recreated on every call, so running Init again starts from an empty map instead
                // of adding duplicate keys.
                ServersPings = new Dictionary<string, long>();
                foreach (string serverUrl in _possibleServers)
                {
                    time = GetActualPingTime(serverUrl);
                    Logger.Write("Server - " + serverUrl + ", ping - " + time);
                    // Dictionary.Add throws on a repeated URL. The catch below would then log it,
                    // leaving the map only partly filled and FastPingServer empty.
                    ServersPings.Add(serverUrl, time);
                }

                // Если основной сервер доступен, резервный не используем
                if (ServersPings[_possibleServers[0]] != long.MaxValue)
                {
                    ServersPings.Remove("http://billing-reserve.example/misc/request.php");
                }
                else
                {
                    Logger.Write("Default server " + _possibleServers[0] + " not available");
                }

                // Minimum search starting from an empty key with long.MaxValue. Because the test
                // is strictly less-than, unreachable servers never replace the start value, and on
                // equal pings the entry enumerated first wins.
                var maxValue = new KeyValuePair<string, long>("", long.MaxValue);
                foreach (KeyValuePair<string, long> value in ServersPings)
                {
                    if (value.Value < maxValue.Value)
                    {
                        maxValue = value;
                    }
                }

                // Для метода GetAvailableUrl
                if (maxValue.Value != long.MaxValue)
                {
                    FastPingServer = maxValue.Key;
                    Logger.Write(string.Format("Fast ping server with value {0} ms was found", FastPingServer));
                }
                else
                {
                    Logger.Write("Not found any fast server list");
                }

                Logger.Write("End of filling list of servers");
            }
            catch (Exception e)
            {
                // Swallowed so Init can still choose a server through the queue; ServersPings may
                // be missing entries afterwards.
                Logger.WriteE("Error in FillPossibleServerList: " + e.Message + "  " + e.StackTrace);
            }
        }

        // Определяет тип локализации по строке
        private static LocalizationType GetLocalizationType(string localization)
        {
            // ToLower uses the current culture, so "RU" and "Ru" map like "ru". A null argument
            // throws here, and Init's catch handles it.
            string lowered = localization.ToLower();
            if (lowered == "ru")
                return LocalizationType.Ru;
            if (lowered == "en")
                return LocalizationType.En;
            if (lowered == "cn")
                return LocalizationType.Cn;
            return LocalizationType.None;
        }

        // Создаёт очередь из серверов. Первым в очереди будет сервер локализации
        private static Queue<string> ConstructServerQueue(LocalizationType localization, List<string> servers)
        {
            // Example orders: Ru gives first, second; En gives second, first; Cn gives third,
            // first, second. The third server enters only as the locale's own server, because the
            // loop below skips it. Contains keeps the locale server from being queued twice.
            var resultqueue = new Queue<string>();
            switch (localization)
            {
                case LocalizationType.Ru:
                    resultqueue.Enqueue("http://billing-main.example/misc/request.php");
                    break;
                case LocalizationType.En:
                    resultqueue.Enqueue("http://billing-reserve.example/misc/request.php");
                    break;
                case LocalizationType.Cn:
                    resultqueue.Enqueue("http://billing-asia.example/misc/request.php");
                    break;
            }

            // Walks the default list in order, so servers after the locale's one keep their list
            // order.
            foreach (var server in servers)
            {
                if (server.Equals("http://billing-asia.example/misc/request.php") || resultqueue.Contains(server))
                {
                    continue;
                }
                resultqueue.Enqueue(server);
            }

            return resultqueue;
        }

	    // Проверяет, доступен ли сервер (загружается ли по запросу веб-страница)
		private static string GetAvailableUrl(Queue<string> servers)
        {
            // Если есть достаточно быстрый сервер, сразу его возвращаем, не проверяя другие
            if (!string.IsNullOrEmpty(FastPingServer))
            {
                HttpWebResponse response = null;
                try
                {
                    // The third server is probed with a "?ping=1" query, while the others are
                    // requested at their plain address. Both kinds of probe are GET requests with
                    // a 20-second timeout and no keep-alive.
                    var request =
                        (HttpWebRequest)
                        WebRequest.Create(FastPingServer == "http://billing-asia.example/misc/request.php"
                                              ? string.Format("{0}?ping=1", FastPingServer)
                                              : FastPingServer);
                    request.KeepAlive = false;
                    request.Timeout = 20000;
                    response = (HttpWebResponse)request.GetResponse();
                    response.Close();
                    // Only the status code is needed, so the response is closed before the check.
                    // Error statuses already raise WebException inside GetResponse. This test also
                    // turns any other non-200 code, even another success code, into a failure.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(response.StatusCode.ToString());
                    }

                    return FastPingServer;
                }
                catch (Exception e)
                {
                    // A failed fast probe only logs a warning, and control falls through to the
                    // queue.
                    Logger.Write(string.Format(" Server - {0}; Status - {1}", FastPingServer, e),
                                 Logger.MessageStatus.Warning);
                }
            }

            // Dequeue empties the queue passed in, so it cannot be reused after this call.
            while (servers.Count > 0)
		    {
                var url = servers.Dequeue();
                // When FastPingServer is empty no URL matches, so every queued entry is probed in
                // turn.
                if (url != FastPingServer)
                {
                    // Уже проверили FastPingServer, если он не работает, то что-то не так - сразу переходим к следующему
                    HttpWebResponse response = null;
                    try
                    {
                        // Same probe rules as the fast path: "?ping=1" only for the third server,
                        // a 20-second timeout, and no keep-alive.
                        var request = (HttpWebRequest)WebRequest.Create(url == "http://billing-asia.example/misc/request.php" ? string.Format("{0}?ping=1", url) : url);
                        request.KeepAlive = false;
                        request.Timeout = 20000;
                        response = (HttpWebResponse) request.GetResponse();
                        response.Close();
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new Exception(response.StatusCode.ToString());
                        }
                        
                        return url; 
                    }
                    catch (Exception e)
                    {
                        // Logged as a warning and the loop moves on. If the loop runs out, the
                        // empty-string result makes Init fall back to the first default address.
                        Logger.Write(string.Format(" Server - {0}; Status - {1}", url, e), Logger.MessageStatus.Warning);
                    }
                }

		    }
            return string.Empty; //Пустую строку распознает вызывающий метод, как отсутствие доступного сервера
	    }

        // Отправляет запрос серверу
	    private string SendQuery(string url, string parameters, out bool isFailed)
	    {
            // isFailed tells the caller that the returned text is an HTTP error body rather than a
            // normal reply. Callers store it in variables named requestResult or isRequestFailed;
            // in both cases true means failure.
            isFailed = false;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                // Every caller URL-encodes the values, and the field names are plain literals, so
                // ASCII covers the whole body. ContentLength must equal the byte count written to
                // the request stream.
                var bytesForTransfer = Encoding.ASCII.GetBytes(parameters);
                request.ContentLength = bytesForTransfer.Length;
                // 90 seconds, far longer than the 20-second probe used in GetAvailableUrl.
                request.Timeout = 90000;
                
                using (var stream = request.GetRequestStream())
                    stream.Write(bytesForTransfer, 0, bytesForTransfer.Length);

                // For a successful reply the status is traced, then the whole body is read as text
                // and returned.
                var response = (HttpWebResponse)request.GetResponse();
                TraceRequestsLogger(string.Format(" Response - {0}", response.StatusCode));
                return (new StreamReader(response.GetResponseStream()).ReadToEnd());
            }
            catch (WebException e)
            {
                isFailed = true;
                // For an HTTP error status, the server's error body becomes the result. When the
                // WebException carries no response, as on a timeout or failed name lookup,
                // e.Response is null and this line throws. That exception reaches the caller's
                // catch and its fallback text. Exception types other than WebException are not
                // caught here at all.
                var errorResponse = ((HttpWebResponse) e.Response).GetResponseStream();
                var data =  new StreamReader(errorResponse).ReadToEnd();
                return data;
            }
	    }

        // Проверка пользователя по логину и паролю. Возвращает AuthKey или ErrorString
	    public string IsUserExists(string login, string password)
	    {
		    try
		    {
                TraceRequestsLogger("Start IsUserExists...");
                TraceRequestsLogger("Login - " + login);

                // The password goes into the body URL-encoded but stays out of the trace log; only
                // the login is traced.
                string parameters = string.Format("action=login&login={0}&password={1}",
                                        HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password));
                
                bool requestResult;
			    // Before Init, AvailableUrl is null and this format turns it into an empty
			    // address. The request then cannot be created, and the catch returns "Invalid
			    // Response/".
			    string serverResponse = SendQuery(string.Format("{0}", AvailableUrl), parameters, out requestResult);

                // A true flag means the body is an HTTP error page; it is handed back unchanged as
                // the result.
                if (requestResult)
                {
                    TraceRequestsLogger("Error IsUserExists = " + serverResponse);
                    return serverResponse;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
			    // The indexer looks for a child of the document node, so it matches only when the
			    // root element is named response. Any other root gives null and the fixed "Invalid
			    // Response/" text.
			    var response = (XmlElement)xmlDoc["response"];
			    if (response == null)
				    return "Invalid Response/";

                TraceRequestsLogger("IsUserExists result = " + response.InnerText);
                // InnerText joins all text under the root. This call does no decryption and no
                // Warning check.
                return response.InnerText;
		    }
		    catch (Exception e)
		    {
			    Logger.WriteE("Error IsUserExists: " + e.Message + " " + e.StackTrace);
			    return "Invalid Response/";
		    }
		    finally
		    {
				TraceRequestsLogger("End IsUserExists");
		    }
	    }

        // Получает UserGuid по его Login. Возвращает UserGUID или ErrorString
        // В принципе, то же самое, что и IsUserExists
        public string ResolveUserLogin(string login)
        {
            try
            {
                TraceRequestsLogger("Start ResolveUserLogin...");
                TraceRequestsLogger("Login - " + login);

                // A per-call value built from TickCount and WorkingSet, for example
                // "5021344:41984000". It is encrypted by the packer, converted to base64,
                // URL-encoded, and sent as the authkey field.
                string time = string.Format("{0}:{1}", Environment.TickCount, Environment.WorkingSet);
                const string parameters = "action=tryauthkey&login={0}&authkey={1}";
                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(time)))), 
                                                  out requestResult);

                // As in the other calls, an HTTP error body is returned as is, before any XML
                // parsing.
                if (requestResult)
                {
                    TraceRequestsLogger("Error ResolveUserLogin = " + serverResponse);
                    return serverResponse;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                    return "Invalid Response/";

                TraceRequestsLogger("ResolveUserLogin result = " + response.InnerText);
                return response.InnerText;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error ResolveUserLogin = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Invalid Response/";
            }
            finally
            {
                TraceRequestsLogger("End ResolveUserLogin");
            }
        }

        // Регистрация пользователя DemoSale. Возвращает NewUser/AuthKey, Exists/UserGUID или ErrorString
        public string RegisterDemoUser(string login, string locale, string hash)
	    {
            try
            {
                TraceRequestsLogger("Start RegisterDemoUser...");
                TraceRequestsLogger(string.Format("login = {0}; local = {1}; hash = {2}", login, locale, hash));

                // hash is sent as the xmldata field. No packer is involved, so this call works
                // once AvailableUrl is set, even if Init failed at the key step.
                const string parameters = "action=registerdemo&login={0}&locale={1}&xmldata={2}";
                bool isRequestFailed;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(hash)), 
                                                  out isRequestFailed);

                if (isRequestFailed)
                {
                    TraceRequestsLogger("Error RegisterDemoUser = " + serverResponse);
                    return serverResponse;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement) xmlDoc["response"];
                if (response == null)
                {
                    return "Invalid Response/";
                }

                TraceRequestsLogger(string.Format("Result RegisterDemoUser... = {0}", response.InnerText));
                return response.InnerText;
            }
            catch (Exception e)
            {
                Logger.WriteE("Error RegisterDemoUser: " + e.Message + " " + e.StackTrace);
                // Any caught exception whose message contains that phrase becomes
                // "Warning/Exists", which starts with Warning like the server's own warnings. All
                // other exceptions give "Invalid Response/".
                if (!string.IsNullOrEmpty(e.Message) && e.Message.Contains("already an account registered with this login"))
                {
                    return "Warning/Exists";
                }
                
                return "Invalid Response/";
            }
            finally
            {
                TraceRequestsLogger("End RegisterDemoUser");
            }
	    }

        // Получение информации о продажах. Возвращает описание сейла или ErrorString
		public string GetSaleForUser(string login, string password, string productTypeID, string locale,
                                     string version, string supportLibVersion)
        {
            try
            {
                TraceRequestsLogger("Start GetSaleForUser...");
                TraceRequestsLogger(string.Format("login = {0}; productTypeID = {1}; locale = {2}; version = {3}, supportVersion = {4}", 
                        login, productTypeID, locale, version, supportLibVersion));

                // packdata carries an encrypted empty string. A normal reply is expected to be
                // base64 of packer output.
                const string parameters = "action=getsaleforuser&login={0}&pass={1}&typeid={2}&locale={3}&version={4}&slver={5}&packdata={6}";
                bool isRequestFailed;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), 
                                                                HttpUtility.UrlEncode(productTypeID), HttpUtility.UrlEncode(locale), 
                                                                HttpUtility.UrlEncode(version), HttpUtility.UrlEncode(supportLibVersion), HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData("")))), 
                                                  out isRequestFailed);
                if (isRequestFailed)
                {
                    TraceRequestsLogger("Error GetSaleForUser = " + serverResponse);
                    return serverResponse;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                XmlElement response = xmlDoc["response"];
                if (response == null)
                {
                    return "Информация о сделке не пришла";
                }

                // Replies starting with Warning are plain text and are returned before any
                // decryption attempt.
                if (IsWarningResponse(response.InnerText, "Warning")) 
                {
                    TraceRequestsLogger(string.Format("Error GetSaleForUser = {0}", response.InnerText));
                    return response.InnerText;
                }
                // FromBase64String throws on non-base64 text. That case, a failed decryption, and
                // an unsigned result all end in the catch with the fallback sentence. An unsigned
                // reply is therefore never returned.
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("GetSaleForUser result = {0}", result.DecriptionResult));
                return result.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error GetSaleForUser = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Информация о сделке не пришла";
            }
            finally
            {
                TraceRequestsLogger("End GetSaleForUser");
            }
        }

        // Добавление железяки. Возвращает Success, HardwareBinded, Limit или ErrorString
        public string AddHardware(string login, string password, string saleId, string base64HardwareIdFile,
                                  string computerName)
        {
            try
            {
                TraceRequestsLogger("Start AddHardware...");
                // Only the length of the hardware id is traced, never its content.
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}; computerName = {2}; hashCode = {3}", 
                                                  login, saleId, computerName, base64HardwareIdFile.Length));

                // Same envelope as the other hardware calls: credentials and ids as URL-encoded
                // fields plus an encrypted empty packdata.
                var result = string.Format(
                                       "action=addhardware&login={0}&pass={1}&saleid={2}&hardwareid={3}&computername={4}&packdata={5}",
                                       HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId),
                                       HttpUtility.UrlEncode(base64HardwareIdFile), HttpUtility.UrlEncode(computerName), 
                                       HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(""))));

                bool isRequestFailed;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl), result, out isRequestFailed);
                if (isRequestFailed)
                {
                    TraceRequestsLogger("Error AddHardware = " + serverResponse);
                    return serverResponse;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }
                // Warning texts from the server are passed through, so callers see them alongside
                // the success values in the method comment.
                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error AddHardware = {0}", response.InnerText));
                    return response.InnerText;
                }

                var dataResult = _packer.DecryptData(Convert.FromBase64String(response.InnerText));

                // The reply must both decrypt and carry a valid signature. Otherwise the thrown
                // exception is caught and the caller gets "Что-то пошло не так".
                if (dataResult.IsErrorDecryption || !dataResult.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("AddHardware result = {0}", dataResult.DecriptionResult));
                return dataResult.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE("Error AddHardware: " + e.Message + "  " + e.StackTrace);
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End AddHardware");
            }
        }

        // Проверка железяки. Возвращает Success, NotExists, NotActivated или ErrorString
        // base64HardwareId передается в base64 и в UrlEncode
        public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile, string authSeed)
        {
            try
            {
                TraceRequestsLogger("Start GetHardwareId...");
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}; hashCode = {2}", 
                                                  login, saleId, base64HardwareIdFile.Length));

                // The base64 hardware id is URL-encoded once more, so '+', '/' and '=' reach the
                // server intact inside the form body.
                var result = string.Format(
                                           "action=checkhardware&login={0}&pass={1}&saleid={2}&hardwareid={3}&packdata={4}",
                                           HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId),
                                           HttpUtility.UrlEncode(base64HardwareIdFile), 
                                           HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(""))));
                
                bool isRequestFailed;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl), result, out isRequestFailed);
                if (isRequestFailed)
                {
                    TraceRequestsLogger("Error GetHardwareId = " + serverResponse);
                    return serverResponse;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }

                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error GetHardwareId = {0}", response.InnerText));
                    return response.InnerText;
                }
                // Same check as the other hardware calls: the text must be base64, must decrypt,
                // and must be signed before it is returned.
                var dataResult = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                if (dataResult.IsErrorDecryption || !dataResult.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("GetHardwareId result = {0}", dataResult.DecriptionResult));
                return dataResult.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error GetHardwareId = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End GetHardwareId");
            }
        }

        // Удаление железяки. Возвращает строку Success, NotExists или ErrorString
        public string RemoveHardware(string login, string password, string saleId, string hardwareId)
        {
            try
            {
                TraceRequestsLogger("Start RemoveHardware...");
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}; hardwareId = {2}", 
                                                  login, saleId, hardwareId));

                // The hardware id is sent as given, only URL-encoded; packdata is again an
                // encrypted empty string.
                const string parameters = "action=deletehardware&login={0}&pass={1}&saleid={2}&hardwareid={3}&packdata={4}";
                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password),
                                                                HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(hardwareId), 
                                                                HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData("")))), 
                                                  out requestResult);
                if (requestResult)
                {
                    TraceRequestsLogger("Error RemoveHardware = " + serverResponse);
                    return serverResponse;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                // Without the cast the indexer still returns an XmlElement, so the null test and
                // InnerText work as in the other methods.
                var response = xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }

                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error RemoveHardware = {0}", response.InnerText));
                    return response.InnerText;
                }
                
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("RemoveHardware result = {0}", result.DecriptionResult));
                return result.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error RemoveHardware = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End RemoveHardware");
            }
        }

        // Установка статуса активации сейла. Возвращает Success, NotExists или ErrorString
        public string SetHardwareActivateStatus(string login, string password, string saleId, string hardwareId,
                                                bool status)
        {
            try
            {
                TraceRequestsLogger("Start SetHardwareActivateStatus...");
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}; hardwareId = {2}; status = {3}", 
                                                  login, saleId, hardwareId, status));

                // status is sent as bool.ToString, which gives "True" or "False", URL-encoded like
                // the other fields.
                const string parameters = "action=sethardwareactivatestatus&login={0}&pass={1}&saleid={2}&hardwareid={3}&status={4}&packdata={5}";
                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), 
                                                                HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(hardwareId), 
                                                                HttpUtility.UrlEncode(status.ToString()), HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData("")))),
                                                  out requestResult);

                if (requestResult)
                {
                    TraceRequestsLogger("Error SetHardwareActivateStatus = " + serverResponse);
                    return serverResponse;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }
                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error SetHardwareActivateStatus = {0}", response.InnerText));
                    return response.InnerText;
                }
                // The decrypted text is returned only if decryption succeeded and the signature
                // was valid.
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                
                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("SetHardwareActivateStatus result = {0}", result.DecriptionResult));
                return result.DecriptionResult;

            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error SetHardwareActivateStatus = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End SetHardwareActivateStatus");
            }
        }

        // Скачивание лицензионных файлов. Возвращает либо xmldata, либо ErrorString
        public string DownloadLiscenseFiles(string login, string password, string saleid, 
                                            string productVersion, string hardwareId)
        {
            try
            {
                TraceRequestsLogger("Start DownloadLiscenseFiles...");
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}; hardwareId = {2}; productVersion = {3}", 
                                                  login, saleid, hardwareId, productVersion));

                // productVersion is not a separate field. It is appended to
                // "DownloadLiscenceFiles" and encrypted into packdata, so version "5.2" gives
                // "DownloadLiscenceFiles5.2".
                string parameters = string.Format("action=downloadlicfiles&login={0}&pass={1}&saleid={2}&hardwareid={3}&packdata={4}",
                                                     HttpUtility.UrlEncode(login),
                                                     HttpUtility.UrlEncode(password),
                                                     HttpUtility.UrlEncode(saleid),
                                                     HttpUtility.UrlEncode(hardwareId),
                                                     HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(
                                                        "DownloadLiscenceFiles" + productVersion))));
                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl), 
                                                  parameters, 
                                                  out requestResult);
                if (requestResult)
                {
                    TraceRequestsLogger("Error DownloadLiscenseFiles = " + serverResponse);
                    return serverResponse;
                }
                
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }
                if (IsWarningResponse(response.InnerText, "Warning")) 
                {
                    TraceRequestsLogger(string.Format("Error DownloadLiscenseFiles = {0}", response.InnerText));
                    return response.InnerText;
                }
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                

                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                // Only the length of the decrypted license data is traced, because the data itself
                // can be large.
                TraceRequestsLogger(string.Format("DownloadLiscenseFiles result = {0}", result.DecriptionResult.Length));
                return result.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error DownloadLiscenseFiles = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End DownloadLiscenseFiles");
            }
        }

        // Добавление демо-сейла
        public string AddDemoSale(string login, string password, string locale, string productTypeId)
        {
            try
            {
                TraceRequestsLogger("Start AddDemoSale...");
                TraceRequestsLogger(string.Format("login = {0}; locale = {1}; productTypeId = {2}", login, locale, productTypeId));

                // There is no packdata field here. The typeid field carries productTypeId
                // encrypted by the packer, then base64 and URL-encoded.
                const string parameters = "action=add_demo_sale&login={0}&pass={1}&locale={2}&typeid={3}";
                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                string.Format(parameters, HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), 
                                                                           HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(productTypeId)))), 
                                                out requestResult);
                
                if (requestResult)
                {
                    TraceRequestsLogger("Error AddDemoSale = " + serverResponse);
                    return serverResponse;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }

                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error AddDemoSale = {0}", response.InnerText));
                    return response.InnerText;
                }
                // Same decrypt-and-verify step as the hardware calls; a failure falls into the
                // catch below.
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
                

                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("AddDemoSale result = {0}", result.DecriptionResult));
                return result.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE(string.Format("Error AddDemoSale = {0} \r\n stack trace {1}", e.Message, e.StackTrace));
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End AddDemoSale");
            }
        }

        // Получение лицензионного ключа. Возвращает ключ или ErrorString
        public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
        {
            try
            {
                TraceRequestsLogger("Start GetProxifierLicenseKey...");
                TraceRequestsLogger(string.Format("login = {0}; saleId = {1}", login, sale.Id));

                // The sale id travels only inside the encrypted packdata. A null sale throws
                // earlier, at the trace line, because its arguments are built before the trace
                // check, and ends in the catch.
                string parameters = string.Format("action=getprolicensekey&login={0}&pass={1}&packdata={2}",
                                                   HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password),
                                                   HttpUtility.UrlEncode(Convert.ToBase64String(_packer.EncryptData(sale.Id))));

                bool requestResult;
                string serverResponse = SendQuery(string.Format("{0}", AvailableUrl),
                                                  parameters, out requestResult);

                if (requestResult)
                {
                    TraceRequestsLogger("Error GetProxifierLicenseKey = " + serverResponse);
                    return serverResponse;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(serverResponse);
                var response = (XmlElement)xmlDoc["response"];
                if (response == null)
                {
                    return "Что-то пошло не так";
                }

                if (IsWarningResponse(response.InnerText, "Warning"))
                {
                    TraceRequestsLogger(string.Format("Error GetProxifierLicenseKey = {0}", response.InnerText));
                    return response.InnerText;
                }
                
                // The decrypted text is the key itself, returned only when signed.
                var result = _packer.DecryptData(Convert.FromBase64String(response.InnerText));
               
                if (result.IsErrorDecryption || !result.IsSigned)
                    throw new Exception("Error while Rsa pack.");

                TraceRequestsLogger(string.Format("GetProxifierLicenseKey result = {0}", result.DecriptionResult));
                return result.DecriptionResult;
            }
            catch (Exception e)
            {
                Logger.WriteE("Error GetProxifierLicenseKey: " + e.Message + "  " + e.StackTrace);
                return "Что-то пошло не так";
            }
            finally
            {
                TraceRequestsLogger("End GetProxifierLicenseKey");
            }
        }

        public void ReportBug(string login, string pass, string message)
		{
		}

        /// <summary>
        /// A case-sensitive prefix test. A match is logged as an error, labelled with source, and
        /// callers return the text untouched. Every call passes "Warning" as source.
        /// </summary>
        private bool IsWarningResponse(string response, string source)
        {
            if (response.StartsWith("Warning"))
            {
                Logger.WriteE(string.Format("Warning {0}: {1}", source, response));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Gates only the "WSF: "-prefixed trace lines. Callers still format their messages before
        /// this check runs, and Logger.WriteE errors are written regardless of the flag.
        /// </summary>
        private void TraceRequestsLogger(string message) 
        {
            if (!NeedTraceRequests)
                return;

            Logger.Write(string.Format("WSF: {0}", message));
        }
    }
}
