/*
 * Client for a licensing web service: Init picks a reachable server and builds the RSA packer, and
 * each public request method then posts a URL-encoded form to that server's "/api/default.ashx"
 * handler and reads back an XML "result" element. Init first pings every server in Urls through
 * GetServerPing and keeps the fastest in the static FastPingServer, then GetAvailableUrl probes
 * that server and a localization-ordered queue over HTTP until one answers with status 200. All
 * request methods share ProccessWebRequest, CheckErrorResult and TraceRequest; most also encrypt
 * an EncData field with cryptor, and those that decrypt the reply accept only data that decrypts
 * and is marked signed. Init must run before any request method, since AvailableUrl and cryptor
 * are set only there, and the request methods report failure by returning a marker string instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Xml;
using Microsoft.Win32;
using InstInterface;
using System.Management;
using System.Windows.Forms;
using InstUniPacker;

namespace SupportLib
{
    /// <summary>
    /// Фнукции для работы с веб-сервером<br/>
    /// Web server functions
    /// </summary>
    public class WebServiceFunctions
    {
        #region --- Поля и свойства ---

        /// <summary>
        /// Сервер для русской локализации
        /// </summary>
        private const string RuServerUrl = "http://server-ru.example";
        /// <summary>
        /// Сервер для английской локализации
        /// </summary>
        private const string EnServerUrl = "http://server-en.example";
        /// <summary>
        /// Сервер для китайской локализации
        /// </summary>
        private const string CnServerUrl = "http://www.server-cn.example";

        /// <summary>
        /// Класс с ключами
        /// </summary>
        private RsaUniPacker cryptor;
        /// <summary>
        /// Имя, для кого создается этот класс
        /// </summary>
        public string NameOfUsing;
        /// <summary>
        /// Использовать ли отладку запросов в веб функциях
        /// </summary>
        public bool NeedTraceRequests = false;
        
        /// <summary>
        /// Список серверов проверки
        /// </summary>
        private readonly List<string> Urls = new List<string>() { RuServerUrl, EnServerUrl, CnServerUrl };

        /// <summary>
        /// Локализация библиотеки
        /// </summary>
        public LocalizationType Localization { get; private set; }

        /// <summary>
        /// Доступный веб-сервис
        /// </summary>
        public string AvailableUrl { get; set; }
        /// <summary>
        /// Сервер с самым быстрым пингом
        /// </summary>
        public static string FastPingServer { get; private set; }
        /// <summary>
        /// Пинги до серверов
        /// </summary>
        public Dictionary<string, long> ServersPings { get; private set; }
        /// <summary>
        /// Проинициализировано ли
        /// </summary>
        public bool Initialized { get; private set; }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор (обязательно вызвать Init)
        /// </summary>
        public WebServiceFunctions() { }

        /// <summary>
        /// Инициализация класса
        /// </summary>
        /// <param name="localization"></param>
        public void Init(string localization)
        {
            // All setup sits in one try, so any failure, including an unknown localization, is
            // logged instead of thrown and leaves Initialized false; callers have to check
            // Initialized themselves.
            try
            {
            	// FastPingServer is static and therefore shared by every instance. Resetting it
            	// here means a ping pass that finds nothing leaves it empty, so GetAvailableUrl
            	// skips its fast-server probe instead of reusing a value left by an earlier Init.
            	FastPingServer = string.Empty;
                // StringToLocalization lowercases its input, so "RU" and "ru" both give Ru; a null
                // argument throws inside ToLower and ends up in the catch below.
                Localization = StringToLocalization(localization);

                // Throwing here sends this case through the same catch as every other failure,
                // which logs it and sets Initialized to false.
                if (Localization == LocalizationType.None)
                    throw new Exception("[WebServiceFunctions_UnknownLocalization]");

                // ищем сервер с самым быстрым пингом
                GetFastPingServer();

                // пытаемся получить доступный сервер
                AvailableUrl = GetAvailableUrl(GetUrlsQueue(Localization, Urls));

                // если мы не нашли доступный сервер, то берем первый из списка
                if (string.IsNullOrEmpty(AvailableUrl))
                {
                    // Fallback when no probe answered: the first entry of Urls is used anyway and
                    // Initialized still becomes true, so later requests go to that server and fail
                    // there if it is really down.
                    AvailableUrl = Urls[0];
                    InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_InitError]",
                        "[WebServiceFunctions_SupportLibIsNotActiveForYouWillBeAutoswitchedToRussianVersion]",
                        "[WebServiceFunctions_PleaseContactUsByMailToInfoCynerexEq]"));
                }

                // инициализируем кодирующие/декодирующие ключи
                string clientKey = new RsaUniPacker((string)null).GenKeysPair().Split(new string[] { "[WebServiceFunctions_KeysSeparator]" }, StringSplitOptions.None)[0];
                // The client key is the first part of a freshly generated key pair string, split
                // on the separator string. cryptor combines it with the fixed server key and is
                // used afterwards by the request methods for EncryptData on outgoing EncData and
                // DecryptData on replies. A new pair is generated on every Init call.
                cryptor = new RsaUniPacker(clientKey, new List<string>() { "[WebServiceFunctions_ServerKey]" });

                // Set only after every step above has completed, so true means the server choice
                // and the cryptor both exist.
                Initialized = true;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_InitError]", exc.Message, exc.StackTrace));
                // The exception message and stack trace are logged first; nothing is rethrown, so
                // the caller sees the failure only through Initialized.
                Initialized = false;
            }
        }

        /// <summary>
        /// Получает пинг до сервера (в милисекундах)
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private long GetServerPing(string url)
        {
            // Returns the round-trip time in milliseconds, or long.MaxValue meaning "unreachable".
            // GetFastPingServer relies on that value both to decide whether the second server is
            // dropped and to tell whether any server answered at all.
            long result;
            PingReply pingReply;
            
            try
            {
                // Only the host part of the URL is pinged, so scheme and path play no role; a
                // malformed URL throws UriFormatException here and the catch turns it into
                // long.MaxValue.
                Uri uri = new Uri(url);
                // A new Ping per call; Send with only a host name uses the default timeout of the
                // Ping class.
                Ping pingSender = new Ping();
                
                // проверяем пинг c хоста указанного в ссылке
                pingReply = pingSender.Send(uri.Host);
                
                // если пинг до сервера равен null, то выходим
                if (pingReply == null)
                {
                    // A missing reply and, below, any status other than Success, such as a
                    // timeout, are both mapped to long.MaxValue, the same value an exception
                    // produces.
                    result = long.MaxValue;
                }
                else
                {
                    // если статус успешно то вернем пинг
                    if (pingReply.Status == IPStatus.Success)
                        result = pingReply.RoundtripTime;
                    else
                        result = long.MaxValue;
                }
            }
            catch (Exception exc)
            {
                // Failures such as an unresolvable host name are logged and turned into
                // long.MaxValue, so one bad host never stops the loop in GetFastPingServer.
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_GetServerPingError]", url, exc.Message, exc.StackTrace));
                result = long.MaxValue;
            }
            
            // Example: a reply with status Success and a round trip of 42 ms gives 42; a timed-out
            // reply gives long.MaxValue.
            return result;
        }

        #endregion

        #region --- Методы получения параметров одиночного сервера ---

        /// <summary>
        /// Получить сервер с самым быстрым до него пингом
        /// </summary>
        private void GetFastPingServer()
        {
            // Fills ServersPings with one ping per URL, trims the candidates, then stores the
            // fastest remaining server in FastPingServer; if none answers, FastPingServer stays
            // empty as Init left it.
            long currentPing;
            
            try
            {
                InstInterface.Logger.Write("[WebServiceFunctions_GetingFastPinForServers]");
                
                // A fresh dictionary on each call; Add would throw on a duplicate URL in Urls, and
                // the outer catch would then log it and leave FastPingServer empty.
                ServersPings = new Dictionary<string, long>();
                
                // складываем пинги для серверов
                foreach (string url in Urls)
                {
                    // The pings run one after another, so with unreachable servers this loop can
                    // take the sum of their ping timeouts.
                    currentPing = GetServerPing(url);
                    InstInterface.Logger.Write(string.Format("[WebServiceFunctions_GetUrlParams]", url, currentPing));
                    // ServersPings is public, so after this method callers can read every ping,
                    // including the long.MaxValue entries, minus any entry removed below.
                    ServersPings.Add(url, currentPing);
                }
                
                // если первый сервер пингуется, то второй исключаем из выбора
                if (ServersPings[Urls[0]] != long.MaxValue)
                {
                    // When the first server answers, the second entry is removed from the
                    // candidates, so it cannot become FastPingServer; it stays in Urls and may
                    // still be chosen through the queue in GetAvailableUrl. Example: pings 80, 30
                    // and 200 leave 80 and 200, and the first server wins although the second was
                    // faster.
                    ServersPings.Remove(Urls[1]);
                }
                else
                {
                    // Only a log entry; in this branch all servers stay candidates, so the second
                    // one can win.
                    InstInterface.Logger.Write(string.Format("[WebServiceFunctions_UrlContainsMaxValuePing]", Urls[0]));
                }
                
                // Пытаемся подобрать наиболее быстрый сервис
                var minPingServer = new KeyValuePair<string, long>("", long.MaxValue);
                
                // The search starts from long.MaxValue and takes an entry only when its ping is
                // strictly smaller, so unreachable servers never win and, on equal pings, the
                // entry met first in enumeration stays.
                foreach (var ping in ServersPings)
                {
                    if (ping.Value < minPingServer.Value)
                        minPingServer = ping;
                }
                
                // Если в списке нашелся хотя бы один доступный нам сервер
                if (minPingServer.Value != long.MaxValue)
                {
                    // Example: pings long.MaxValue, 120 and long.MaxValue keep all three entries,
                    // since the first server did not answer, and the second server with 120 ms
                    // becomes FastPingServer.
                    FastPingServer = minPingServer.Key;
                    InstInterface.Logger.Write(string.Format("[WebServiceFunctions_GetServerWithMinimalPingET]", FastPingServer));
                }
                else
                {
                    // FastPingServer stays empty here, which makes GetAvailableUrl skip the fast
                    // probe and go straight to its queue.
                    InstInterface.Logger.Write("[WebServiceFunctions_PingToAllServersEqualsMaxValue]");
                }
                
                InstInterface.Logger.Write("[WebServiceFunctions_FastPingServerSearchIsAtEnd]");
            }
            catch (Exception exc)
            {
                // An exception here leaves ServersPings partly filled and FastPingServer as Init
                // reset it; Init continues with the HTTP probes either way.
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_ErrorDetectingFastestPingServerError]", exc.Message, exc.StackTrace));
            }
        }
        #endregion

        /// <summary>
        /// Конвертирование локализации из строки
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static LocalizationType StringToLocalization(string s)
        {
            // Matching is case-insensitive through ToLower; any other text, including an empty
            // string, gives None, which Init treats as an error.
            string localization = s.ToLower();

            if (localization == "ru")   // русская локализация
                return LocalizationType.Ru;
            if (localization == "[english]")   // английская локализация
                return LocalizationType.En;
            if (localization == "cn")  // китайская локализация
                return LocalizationType.Cn;

            return LocalizationType.None;
        }

        /// <summary>
        /// Получить очередь серверов для проверки, начиная с сервера локализации
        /// </summary>
        /// <param name="localization"></param>
        /// <param name="urls"></param>
        /// <returns></returns>
        private static Queue<string> GetUrlsQueue(LocalizationType localization, List<string> urls)
        {
            // Builds the probe order: the server of the given localization first, then the other
            // URLs of the list in list order, each at most once.
            Queue<string> result = new Queue<string>();

            switch (localization)
            {
                case LocalizationType.Ru:
                    result.Enqueue(RuServerUrl);
                    break;
                case LocalizationType.En:
                    result.Enqueue(EnServerUrl);
                    break;
                case LocalizationType.Cn:
                    result.Enqueue(CnServerUrl);
                    break;
            }

            // китайский сервер добавляется только для китайской локализации
            foreach (string url in urls)
            {
                // The Cn server is skipped in this loop, so it is queued only when the
                // localization is Cn and it was already enqueued above. Examples: Ru gives Ru then
                // En, En gives En then Ru, Cn gives Cn, Ru, En.
                if (!url.Equals(CnServerUrl) && !result.Contains(url))
                    result.Enqueue(url);
            }

            // The queue is handed to GetAvailableUrl, which consumes it with Dequeue, so it is
            // built anew on every Init.
            return result;
        }

        /// <summary>
        /// Получить доступный для нас сервер
        /// </summary>
        /// <param name="urls"></param>
        /// <returns></returns>
        private static string GetAvailableUrl(Queue<string> urls)
        {
            //пытаемся проверить быстрый сервер
            if (!string.IsNullOrEmpty(FastPingServer))
            {
                // When GetFastPingServer found a server, it is probed first, and a status 200
                // returns it at once without touching the queue.
                HttpWebResponse response;
                try
                {
                    // The Cn server is probed at its "/api/default.ashx" path and the other
                    // servers at their base URL; keep-alive is off and each probe may wait up to
                    // 20 seconds.
                    var request = (HttpWebRequest)WebRequest.Create(FastPingServer == CnServerUrl ? string.Format("{0}/api/default.ashx", FastPingServer) : FastPingServer);
                    request.KeepAlive = false;
                    request.Timeout = 20000;
                    response = (HttpWebResponse)request.GetResponse();

                    response.Close();
                    // Any status other than 200 is turned into an exception so it takes the same
                    // warning path as a network failure; GetResponse itself already throws
                    // WebException for error statuses.
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(response.StatusCode.ToString());
                    return FastPingServer;
                }
                catch (Exception exc)
                {
                    // A failed fast probe is only a warning; control falls through to the queue
                    // below.
                    InstInterface.Logger.Write(string.Format("[WebServiceFunctions_QuickTestingOfTheConnectionFailedErrorAsNoInternetConnectionIsAvailable]", FastPingServer, exc), InstInterface.Logger.MessageStatus.Warning);
                }
            }

            //Иначе проверяем серверы по очереди
            while (urls.Count > 0)
            {
                // FastPingServer is skipped in the queue since it was already probed; when it is
                // empty, no real URL equals it and nothing is skipped.
                string url = urls.Dequeue();
                if (url == FastPingServer)
                    continue;

                try
                {
                    // Same URL rule, keep-alive setting and 20-second timeout as the fast probe,
                    // so the worst case is one timeout per queued server plus one for the fast
                    // server.
                    var request = (HttpWebRequest)WebRequest.Create(url == CnServerUrl ? string.Format("{0}/api/default.ashx", url) : url);
                    request.KeepAlive = false;
                    request.Timeout = 20000;
                    var response = (HttpWebResponse)request.GetResponse();

                    response.Close();
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(response.StatusCode.ToString());
                    // The first queued server that answers with 200 wins, so queue order from
                    // GetUrlsQueue decides among working servers.
                    return url;
                }
                catch (Exception exc)
                {
                    InstInterface.Logger.Write(string.Format("[WebServiceFunctions_QuickTestingOfTheConnectionFailedErrorAsNoInternetConnectionIsAvailable]", url, exc), InstInterface.Logger.MessageStatus.Warning);
                }
            }
            
            // Empty means no server answered; Init then falls back to the first entry of Urls.
            return string.Empty;
        }
        
        /// <summary>
        /// Обаботать запрос к веб серверу
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="requestString"></param>
        /// <param name="haveError"></param>
        /// <returns></returns>
        private string ProccessWebRequest(string uri, string requestString, out bool haveError)
        {
            // Sends requestString as a form POST to uri and returns the response body; haveError
            // tells the caller whether that body came from an error response instead of a
            // successful one.
            haveError = false;

            //отправляем запрос на сервер
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            // 90-second timeout for real requests, longer than the 20-second availability probes.
            request.Timeout = 90000;
            request.Method = "POST";

            // The body is encoded as ASCII; callers URL-encode every value with
            // HttpUtility.UrlEncode first, which escapes non-ASCII characters, so no text is lost
            // here.
            byte[] requestBytes = Encoding.ASCII.GetBytes(requestString);

            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength has to be set before the request stream is opened below.
            request.ContentLength = requestBytes.Length;

            // Opening and writing the request stream lies outside the try, so a connection failure
            // here throws straight to the calling method, whose catch returns its own error
            // marker.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(requestBytes, 0, requestBytes.Length);
            }

            try
            {
                // GetResponse throws WebException both for network failures and for error status
                // codes; the success path below therefore only sees successful responses.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                
                // Traced only when NeedTraceRequests is set, like every TraceRequest call.
                TraceRequest(string.Format("[WebServiceFunctions_StatusCodeS]", response.StatusCode));

                // The whole body is read into one string, which callers then parse as XML.
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            catch (WebException exc)
            {
                // haveError is set before reading so callers know the returned text is an error
                // body; they pass it back unparsed.
                haveError = true;
                return new StreamReader(exc.Response.GetResponseStream()).ReadToEnd();
            }
        }
        #region --- Методы веб-сервиса ---

        /// <summary>
        /// Проверяем существует ли пользователь
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public string IsUserExists(string login, string password)
        {
            try
            {
                // Only the login is traced; the password is sent in the form but never written to
                // the trace.
                TraceRequest("IsUserExists:");
                TraceRequest("Login=" + login);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password));
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                // An error response body goes back to the caller as it is, without XML parsing.
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                // A successful body must be XML whose root element is "result"; LoadXml throws on
                // anything else, and the catch turns that into the error marker.
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                // SelectSingleNode with a plain name, evaluated on the document, can only match
                // the root element.
                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                    return "[WebServiceFunctions_ErrorInOuput]";

                TraceRequest("result: " + xe.InnerText);

                // The result text is returned unprocessed: this call sends no EncData and decrypts
                // nothing.
                return xe.InnerText;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_ErrorExistUserError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the end
                // marker is traced once per call.
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Проверить зарегистрировано ли имя пользователя(login)
        /// </summary>
        /// <param name="login"></param>
        /// <returns></returns>
        public string ResolveUserLogin(string login)
        {
            try
            {
                // Same request and reply handling as IsUserExists, with an added EncData field.
                TraceRequest("ResolveUserLogin:");
                TraceRequest("Login=" + login);

                //формируем строку запроса
                var randomKey = Environment.TickCount;
                // EncData plaintext is the tick count and the working set in bytes joined by "|".
                var pid = Environment.WorkingSet;
                // Example: tick count 123456 and working set 40960000 give the plaintext
                // "123456|40960000", which is encrypted, base64-encoded and then URL-encoded, the
                // last step being needed because base64 text can hold "+", "/" and "=".
                string requestString = string.Format("Login={0}&EncData={1}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(randomKey + "|" + pid))));
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                    return "[WebServiceFunctions_ErrorInOuput]";

                TraceRequest("result: " + xe.InnerText);

                // Unlike the later methods, the reply is neither checked for "error:" nor
                // decrypted; its text is returned as it is.
                return xe.InnerText;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_ErrorResolveUserLogin]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Регистрация демо-пользователя
        /// </summary>
        public string RegisterDemoUser(string login, string locale, string hash)
        {
            try
            {
                TraceRequest("RegisterDemoUser:");
                // This trace also writes the hash in plain text when tracing is on.
                TraceRequest("Login=" + login + " Locale=" + locale + " Hash=" + hash);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Locale={1}&Hash={2}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(hash));
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                // This method uses its own markers: "error" instead of the marker string returned
                // by the other methods.
                if (xe == null)
                    return "error";

                TraceRequest("result: " + xe.InnerText);

                return xe.InnerText;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_RegisterDemoUser_Error]", exc.Message, exc.StackTrace));

                // Any caught exception whose message contains "already exists" becomes
                // "already_exists", every other one becomes "error"; the message is logged first
                // in both cases.
                if (exc.Message != null && exc.Message.Contains("already exists"))
                    return "already_exists";

                return "error";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Получить продажи данного пользователя
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="productTypeID"></param>
        /// <param name="locale"></param>
        /// <param name="version"></param>
        /// <param name="supportLibVersion"></param>
        /// <returns></returns>
        public string GetSaleForUser(string login, string password, string productTypeID, string locale, string version, string supportLibVersion)
        {
            try
            {
                TraceRequest("GetSaleForUser:");
                // The trace lists every field except the password.
                TraceRequest(string.Format("Login={0}&ProductTypeID={1}&Locale={2}&Version={3};SupportLibVersion={4}", login, productTypeID, locale, version, supportLibVersion));

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&ProductTypeID={2}&Locale={3}&Version={4}&SupportLibVersion={5}&EncData={6}", 
                    HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(productTypeID), HttpUtility.UrlEncode(locale), 
                    HttpUtility.UrlEncode(version), HttpUtility.UrlEncode(supportLibVersion), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(""))));
                // EncData here is the encryption of an empty string, so it carries no field of its
                // own.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);
                // The document indexer returns the first child element named "result", which is
                // the root element, the same node the SelectSingleNode calls in other methods
                // return.
                XmlElement xe = xd["result"];
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }

                // A reply starting with "error:" is plain text; CheckErrorResult logs it and it is
                // returned to the caller. Any other text is expected to be base64 of an encrypted
                // package.
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // FromBase64String throws FormatException on text that is not base64, and the
                // catch turns that into the error marker.
                var packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                // A reply that fails decryption or is not marked signed is rejected by throwing,
                // so the caller gets the error marker and never the package content.
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                // On success the decrypted text is returned, and it is traced in full when tracing
                // is on.
                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_GetingSalesForUserError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Добавить рабочее место
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="saleId"></param>
        /// <param name="base64HardwareIdFile"></param>
        /// <param name="computerName"></param>
        /// <returns></returns>
        public string AddHardware(string login, string password, string saleId, string base64HardwareIdFile, string computerName)
        {
            try
            {
                TraceRequest("AddHardware:");
                // Only the length of the hardware-id file is traced; a null file makes Length
                // throw here, before any request, and the catch returns the error marker.
                TraceRequest(string.Format("Login={0}&SaleId={1}&ComputerName={2}&Base64HardwareIdFile.Length={3}", login, saleId, computerName, base64HardwareIdFile.Length));

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&SaleId={2}&Base64HardwareIdFile={3}&ComputerName={4}&EncData={5}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(base64HardwareIdFile), HttpUtility.UrlEncode(computerName), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(""))));
                // Same shape as GetSaleForUser: empty EncData, "error:" text passed through,
                // signed decryption required for anything else.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                // Root element lookup as in GetSaleForUser; a reply with another root gives the
                // error marker.
                XmlElement xe = xd["result"];
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_AddHardwareError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Получить уникальный ключ пользователя из файла
        /// </summary>
        public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile, string authSeed)
        {
            try
            {
                TraceRequest("GetHardwareId:");
                // As in AddHardware, a null file throws on Length and returns the error marker
                // without a request.
                TraceRequest("Login=" + login + "; SaleId=" + saleId + "; Base64HardwareIdFile.Length=" + base64HardwareIdFile.Length);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&SaleId={2}&Base64HardwareIdFile={3}&EncData={4}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(base64HardwareIdFile), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(""))));

                // The form carries login, password, sale id, hardware-id file and an empty
                // EncData.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = xd["result"];
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser; the decrypted text is the
                // returned value.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_WebServ_GetHardwareIdError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Удаление рабочего места
        /// </summary>
        public string RemoveHardware(string login, string password, string saleId, string hardwareId)
        {
            try
            {
                TraceRequest("RemoveHardware");
                // The trace leaves out the password; hardware id and sale id are written as given.
                TraceRequest("Login=" + login + "; SaleId=" + saleId + "; HardwareId=" + hardwareId);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&SaleId={2}&HardwareId={3}&EncData={4}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(hardwareId), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(""))));
                // EncData again encrypts an empty string; the hardware id travels as a plain form
                // field.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                // SelectSingleNode on the document matches only a root element named "result".
                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_WebServ_RemoveHardwareError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Установить статус активации рабочего места
        /// </summary>
        public string SetHardwareActivateStatus(string login, string password, string saleId, string hardwareId, bool status)
        {
            try
            {
                TraceRequest("SetHardwareActivateStatus:");
                // The bool is traced with its default text form, "True" or "False".
                TraceRequest(string.Format("Login={0}&SaleId={1}&HardwareId={2}&Status={3}", login, saleId, hardwareId, status));

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&SaleId={2}&HardwareId={3}&Status={4}&EncData={5}",
                    HttpUtility.UrlEncode(login),
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId),
                    HttpUtility.UrlEncode(hardwareId),
                    HttpUtility.UrlEncode(status.ToString()),
                    HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(""))));

                // status.ToString() sends "True" or "False" with a capital first letter; URL
                // encoding leaves both unchanged.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_SetHardwareActivateStatusError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Скачать файлы лицензии
        /// </summary>
        public string DownloadLiscenseFiles(string login, string password, string saleid, string productVersion, string hardwareId)
        {
            try
            {
                TraceRequest("DownloadLiscenseFiles:");
                // The product version is traced here, though in the request it appears only inside
                // EncData.
                TraceRequest("Login=" + login + "; SaleId=" + saleid + "; HardwareId=" + hardwareId + "; ProductVersion=" + productVersion);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&SaleId={2}&HardwareId={3}&EncData={4}",
                    HttpUtility.UrlEncode(login),
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleid),
                    HttpUtility.UrlEncode(hardwareId),
                    HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData("[WebServiceFunctions_ProductVersionPrefix]" + productVersion))));

                // productVersion is not a plain form field: it is appended to the prefix string
                // and sent only inside the encrypted EncData.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    // Only the trace wording differs from the other methods; the error body is
                    // still returned unparsed.
                    TraceRequest(string.Format("API wasn't created: {0}", result));
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = xd["result"];
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest(string.Format("API wasn't created: {0}", xe.InnerText));

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                // Only the length of the decrypted text is traced, not its content.
                TraceRequest("result.length: " + ((string)packageResult.DecriptionResult).Length);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_DownloadLiscenseFilesError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Добавляем демо продажу
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="locale"></param>
        /// <param name="productTypeId"></param>
        /// <returns></returns>
        public string AddDemoSale(string login, string password, string locale, string productTypeId)
        {
            try
            {
                TraceRequest("AddDemoSale:");
                // The trace omits the password.
                TraceRequest("Login=" + login + "; locale=" + locale + "; productTypeId=" + productTypeId);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&Locale={2}&EncData={3}",
                    HttpUtility.UrlEncode(login),
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(locale),
                    HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(productTypeId))));

                // productTypeId is sent only inside the encrypted EncData, while locale is a plain
                // form field.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);

                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                TraceRequest("result: " + packageResult.DecriptionResult);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_AddDemoSaleError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }

        /// <summary>
        /// Получить ключ лицензии для проксифаера
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="sale"></param>
        /// <returns></returns>
        public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
        {
            try
            {
                TraceRequest("GetProxifierLicenseKey:");
                // A null sale throws here on sale.Id before any request, and the catch returns the
                // error marker.
                TraceRequest("Login=" + login + "; sale.Id=" + sale.Id);

                //формируем строку запроса
                string requestString = string.Format("Login={0}&Password={1}&EncData={2}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(Convert.ToBase64String(cryptor.EncryptData(sale.Id))));

                // The sale id is sent only inside the encrypted EncData; login and password are
                // the plain form fields.
                bool haveError;

                //обработываем запрос на сервере
                string result = ProccessWebRequest(string.Format("{0}/api/default.ashx", AvailableUrl), requestString, out haveError);
                if (haveError)
                {
                    TraceRequest("HaveError: " + result);
                    return result;
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(result);
                
                XmlElement xe = (XmlElement)xd.SelectSingleNode("result");
                if (xe == null)
                {
                    return "[WebServiceFunctions_ErrorInOuput]";
                }
                if (CheckErrorResult(xe.InnerText, "error:"))
                {
                    TraceRequest("HaveError: " + xe.InnerText);

                    return xe.InnerText;
                }

                // Decrypt and signature rules as in GetSaleForUser.
                InstUniPacker.RsaUniPackerResult packageResult = cryptor.DecryptData(Convert.FromBase64String(xe.InnerText));
                if (packageResult.IsErrorDecryption || !packageResult.IsSigned)
                    throw new Exception("[WebServiceFunctions_CriptokeyError]");

                // The null-coalescing keeps a null result from throwing in the trace, which
                // records length 0; the null itself is still returned.
                TraceRequest("Result.Length: " + (packageResult.DecriptionResult ?? string.Empty).Length);

                return packageResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_GetProxifierLicenseKeyError]", exc.Message, exc.StackTrace));
                return "[WebServiceFunctions_ErrorInOuput]";
            }
            finally
            {
                TraceRequest("EndThisMethod");
            }
        }
        /// <summary>
        /// Отправка информации об ошибке
        /// </summary>
        /// <param name="login"></param>
        /// <param name="pass"></param>
        /// <param name="message"></param>
        public void ReportBug(string login, string pass, string message)
        {
        }
        #endregion

        #region --- Вспомогательные методы класса ---

        /// <summary>
        /// Вывести проблему, если она присутствует
        /// </summary>
        /// <param name="result"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private bool CheckErrorResult(string result, string context)
        {
            // The prefix tested is always the literal "error:", whatever context holds; context
            // only goes into the log message. The test is case-sensitive, so text starting with
            // "Error:" counts as a normal reply and goes on to base64 decoding.
            if (result.StartsWith("error:"))
            {
                InstInterface.Logger.WriteE(string.Format("[WebServiceFunctions_ErrorWhileCallingMethodS]", context, result));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Трассировать запрос
        /// </summary>
        /// <param name="text"></param>
        private void TraceRequest(string text)
        {
            // NeedTraceRequests starts out false, so every trace call returns here and nothing is
            // written until a caller turns tracing on.
            if (!NeedTraceRequests)
                return;
            InstInterface.Logger.Write(string.Format("[WebServiceFunctions_TraceRequestName{0}", text));
        }
        #endregion
    }
}
