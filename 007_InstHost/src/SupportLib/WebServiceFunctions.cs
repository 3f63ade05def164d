/*
 * Client for a site's licensing web service. Init turns a locale string into a localization, pings
 * the configured reserved servers to find the fastest one, and then probes candidate URLs over
 * HTTP until one answers with 200; that URL becomes AvailableUrl. Init also builds the RSA packer
 * used for request payloads and replies. Each method that calls the service posts a form-encoded
 * body to AvailableUrl plus a method path through DoPostRequest and reads a root Response element
 * from the XML reply; the licensing calls also check for an "Error" prefix before decrypting and
 * signature-checking the payload. These methods report failure through returned strings rather
 * than exceptions and log details through Logger. FastPingServer is static, so all instances share
 * it, and RSAEncryptor is only assigned near the end of a successful Init.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml;
using System.Web;
using InstInterface;
namespace SupportLib
{
    /// <summary>
    /// Локализация пользователя
    /// </summary>
    public enum LocalizationType
    {
        /// <summary>
        /// StrToLocalization returns this for any string it does not recognise; Init treats it as a
        /// failure and throws before any server search starts.
        /// </summary>
        None,
        Ru,
        En,
        Cn,
        
    }

    /// <summary>
    /// Бибилиотека поддрежки для взаимодействия с сервисом сайта
    /// </summary>
    public class WebServiceFunctions
    {

        #region Локальные члены

        /// <summary>
        /// Инструмент для подписи и шифрования данных
        /// </summary>
        private CyneRex.UniPacker.RsaUniPacker RSAEncryptor;
        #endregion

        #region Публичные члены

        /// <summary>
        /// Название использующего библиотеку приложения для вывода в журнал
        /// </summary>
        public string NameOfUsing;

        /// <summary>
        /// Флаг, указывающий нужно ли в журнала оставлять записи о всех запросах к сервису сайта
        /// </summary>
        public bool NeedTraceRequests = false;
        #endregion


        #region Локальные константы

        /// <summary>
        /// Сервер для русской локализации
        /// </summary>
        private const string RuServerUrl = "http://proxychecker1.example/service.asmx";

        /// <summary>
        /// Сервер для английской локализации
        /// </summary>
        private const string EnServerUrl = "http://proxychecker2.example/service.asmx";

        /// <summary>
        /// Сервер для китайской локализации
        /// </summary>
        private const string CnServerUrl = "http://proxychecker3.example/service.asmx";

        /// <summary>
        /// Начало ответа сервера, сообщающего об ошибке
        /// </summary>
        private const string ErrorResponsePrefix = "Error";

        /// <summary>
        /// Список исправных резервных серверов, на которые можно подключиться
        /// </summary>
        private readonly List<string> ReservedServers = new List<string>(SupportLibConf.Default.ReservedServers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        #endregion

        #region Приватные поля
        /// <summary>
        /// Используемая локализация
        /// </summary>
        private LocalizationType localization;

        /// <summary>
        /// Активный сервер
        /// </summary>
        private string availableUrl;

        /// <summary>
        /// Сервер с наибольшей скоростью подключения
        /// </summary>
        private static string fastPingServer;

        /// <summary>
        /// Результаты пингов серверов, на которые можно подключиться
        /// </summary>
        private Dictionary<string, long> serversPings;

        /// <summary>
        /// Был ли класс инициализирован
        /// </summary>
        private bool initialized = false;
        #endregion

        #region Публичные свойства

        /// <summary>
        /// Текущая активная локализация пользователя
        /// </summary>
        public LocalizationType Localization
        {
            get
            {
                return this.localization;
            }
            private set
            {
                this.localization = value;
            }
        }
        /// <summary>
        /// Текущий активный url для соединения с сервисом
        /// </summary>
        public string AvailableUrl
        {
            // Unlike the other properties, this setter is public, so a caller can replace the URL
            // that Init chose; every request method builds its endpoint from the current value at
            // call time.
            get
            {
                return this.availableUrl;
            }
            set
            {
                this.availableUrl = value;
            }
        }

        /// <summary>
        /// Наиболее быстрый сервер
        /// </summary>
        public static string FastPingServer
        {
            // Backed by a static field, so every instance reads the value that the most recent
            // Init of any instance left behind.
            get
            {
                return fastPingServer;
            }
            private set
            {
                fastPingServer = value;
            }


        }

        /// <summary>
        /// Результаты пингов серверов, доступных для подключения
        /// </summary>
        public Dictionary<string, long> ServersPings
        {
            // Replaced by a fresh dictionary on every server search; unreachable servers appear
            // with long.MaxValue as their time.
            get
            {
                return this.serversPings;
            }
            private set
            {
                this.serversPings = value;
            }
        }

        /// <summary>
        /// Был ли класс инициализирован
        /// </summary>
        public bool Initialized
        {
            get
            {
                return this.initialized;
            }
            // Set to true only on the last step of Init's try block and back to false in its
            // catch; the request methods never read it, so callers have to check it themselves.
            private set
            {
                this.initialized = value;
            }
        }
        #endregion

        #region Публичные методы

        /// <summary>
        /// Инициализировать клиента сервиса
        /// </summary>
        /// <param name="localization">Локализация пользователя ProxyChecker</param>
        public void Init(string localization)
        {
            try
            {
                // Cleared first so that a fastest server from an earlier run is not reused if this
                // search finds none; because the field is static, this also clears it for other
                // instances.
                FastPingServer = string.Empty;
                // A null argument makes ToLower inside StrToLocalization throw, which reaches the
                // catch below just as an unrecognised locale does.
                this.Localization = StrToLocalization(localization);
                if (this.Localization == LocalizationType.None)
                    throw new Exception("Не удалось определить локализацию пользователя");

                //ПОИСК СЕРВЕРА С НАИБОЛЬШЕЙ СКОРОСТЬЮ ОТКЛИКА
                this.UpdateAvailableServersFromConfig();

                //поиск доступного сервера
                Queue<String> availableServers = GetAvailableServers(this.Localization, this.ReservedServers);


                // FindAvailableServer tries FastPingServer before the queue, so the ping search
                // has to run before this call; the queue built above only serves as the fallback
                // order.
                this.AvailableUrl = FindAvailableServer(availableServers);
                if (string.IsNullOrEmpty(this.AvailableUrl))
                {
                    // Fallback when no server answered: the Ru URL is used even though it may be
                    // unreachable, so AvailableUrl is never empty after Init gets past this point
                    // and later requests fail at the HTTP level instead.
                    this.AvailableUrl = RuServerUrl;

                    //записать ошибку в журнал, если не удалось найти активный сайт
                    Logger.WriteE(string.Format("Ошибка: {0}\r\n{1}", "Отсутствует доступ к интернет!", "Используется сервер по умолчанию"));
                }
                //загрзка публичного ключа
                string puclicRsaKey = new CyneRex.UniPacker.RsaUniPacker((string)null).GenKeysPair().Split(new string[] { "#SPLITER#" }, StringSplitOptions.None)[0];

                // The packer takes the first piece of a freshly generated key-pair string, split
                // on the #SPLITER# marker, together with one fixed key in RSAKeyValue XML form.
                // Every EncryptData and DecryptData call in the request methods goes through this
                // single instance.
                this.RSAEncryptor = new CyneRex.UniPacker.RsaUniPacker(puclicRsaKey, new List<string> { "<RSAKeyValue><Modulus>u/zDw7Fzx3RfSqlW3o4dRscI1g+QPsMv1KsqjCMqvQjUXL2rFYG3gauHi2ajBQaTVkGiv+JYy0TBiLsZ/oUk5QKcHkV8+xKvu1YcP+cV7i9LpFyitw4OWJZeCNjchdnd5RvtKk4yfD7VQJ2+SLvKY55czZ7I25WdH5Mn+XmKijs=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>" });
                // Reached only after the localization, the server choice and the packer have all
                // been set up; any exception above skips this line.
                this.Initialized = true;
            }
            catch (Exception exc)
            {
                // Any failure is logged with its stack trace instead of being rethrown.
                // AvailableUrl and RSAEncryptor keep whatever they held before the failing step,
                // which on a new instance means the encryptor is still unset.
                Logger.WriteE(string.Format("Ошибка: {0}\r\n{1}", exc.Message, exc.StackTrace));
                this.Initialized = false;
                return;
            }
        }
        #region Работа с сисвом

        private long PingServer(string server) 
        {
            try
            {
                // A relative or malformed entry in the reserved-server configuration makes the Uri
                // constructor throw; the catch below logs it and reports the server as
                // unreachable.
                Uri uri = new Uri(server);
                Ping pingSender = new Ping();
                PingReply reply;

                reply = pingSender.Send(uri.Host);

                // Using long.MaxValue as the sentinel means any server that answered compares
                // lower in the minimum search, so the caller needs no separate reachability flag.
                if (reply == null || reply.Status != IPStatus.Success) return long.MaxValue;
                return reply.RoundtripTime;

                
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Не удалось отпинговать сервер {0}: {1}\r\n{2}", server, exc.Message, exc.StackTrace));
                return long.MaxValue;
            }

        }

        /// <summary>
        /// Pings every reserved server, records the times in ServersPings, and stores the fastest
        /// reachable one in the static FastPingServer. If no server answers or an exception occurs,
        /// FastPingServer keeps the empty value that Init set just before this call.
        /// </summary>
        private void UpdateAvailableServersFromConfig() 
        {
            try
            {
                Logger.Write("Начинаю поиск сервера с наибольшей скоростью отклика");
                // A new dictionary is built on each call, so times from a previous Init never mix
                // with the current ones.
                ServersPings = new Dictionary<string, long>();
                foreach (string server in ReservedServers)
                {
                    long roundTripTime = PingServer(server);
                    Logger.Write(string.Format("Пинг сервера {0} составил {1}", server, roundTripTime));
                    // A server listed twice in the configuration makes Add throw, which ends the
                    // search in the catch below with FastPingServer still empty.
                    ServersPings.Add(server, roundTripTime);
                }

                // The indexer needs RuServerUrl to be one of the configured reserved servers; if
                // it is missing, the lookup throws and the catch below ends the search. When the
                // Ru server answered, the En entry is removed so the En server cannot be chosen as
                // fastest; otherwise only a message is logged and every entry stays in the
                // dictionary.
                if (ServersPings[RuServerUrl] != long.MaxValue) ServersPings.Remove(EnServerUrl);
                else Logger.Write(string.Format("Сервер {0} не отвечает. Удаляю его из списка", RuServerUrl));


                // Seeded with an empty key and long.MaxValue, so the seed survives only when every
                // entry is unreachable.
                KeyValuePair<string, long> serverWithMinPing = new KeyValuePair<string, long>("", long.MaxValue);
                foreach (KeyValuePair<string, long> serverWithPing in ServersPings) 
                {
                    // Strict less-than keeps the first server met on a tie. For example, with
                    // pings Ru=40 and Cn=25, Cn is chosen; with Ru=30 and Cn=30, whichever the
                    // dictionary enumerates first wins.
                    if (serverWithPing.Value < serverWithMinPing.Value)
                        serverWithMinPing = serverWithPing;
                }

                // If every time is long.MaxValue, no server is chosen and FindAvailableServer goes
                // straight to the queue.
                if (serverWithMinPing.Value != long.MaxValue)
                {
                    FastPingServer = serverWithMinPing.Key;
                    Logger.Write(string.Format("Выбран сервер {0}", FastPingServer));
                }
                else 
                {
                    Logger.Write("Не удалось найти быстрый сервер. Добавлен сервер, на котором зарегистрирован пользователь");
                }

                Logger.Write("Поиск быстрого сервера окончен");
            }
            catch (Exception exc)
            {
                // Errors are only logged, so Init carries on to the queue-based search without a
                // fastest server.
                Logger.WriteE(string.Format("Ошибка при поиске быстрого сервера: {0}\r\n{1}", exc.Message, exc.StackTrace));
            }

        }




        /// <summary>
        /// Получить локализацию пользователя ProxyChecker
        /// </summary>
        /// <returns></returns>
        private static LocalizationType StrToLocalization(string s)
        {
            string locale = string.Empty;

            // Lower-casing makes the match case-insensitive, so "RU", "Ru-RU" and "ru-ru" all map
            // to the same value; a null argument throws here.
            locale = s.ToLower();

            // Products name their locale "RU" or "EN"; users' settings use the culture name.
            if (locale == "ru-ru" || locale == "ru") return LocalizationType.Ru;
            // For example, "EN-US" becomes "en-us" and maps to En.
            if (locale == "en-us" || locale == "en") return LocalizationType.En;
            // Only the exact text "cn" maps to Cn; a culture name such as "zh-cn" falls through to
            // None.
            if (locale == "cn") return LocalizationType.Cn;

            return  LocalizationType.None;
        }

        /// <summary>
        /// Получить очередь доступных серверов
        /// </summary>
        /// <param name="localization">Локализация. Ru, En, Cn</param>
        /// <param name="reservedServers">Лист исправных резервных серверов</param>
        /// <returns></returns>
        private static Queue<string> GetAvailableServers(LocalizationType localization, List<string> reservedServers)
        {
            // Builds the order in which FindAvailableServer probes servers: the server of the
            // user's localization first, then each reserved server not already queued.
            Queue<string> result = new Queue<string>();

            // None enqueues nothing here, so the queue would then hold only reserved servers; Init
            // never gets this far with None because it throws first.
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

            // For example, with En localization and reserved servers "Ru;En;Cn", the queue becomes
            // En, then Ru: En is skipped as a duplicate and Cn is left out.
            foreach (string reservedServer in reservedServers)
            {
                // The Cn URL is never taken from the reserved list, so it is probed only when the
                // localization itself is Cn; the Contains check keeps the localization's own
                // server from being queued twice.
                if ((reservedServer.Equals(CnServerUrl) == false) && (result.Contains(reservedServer) == false))
                {
                    result.Enqueue(reservedServer);
                }
            }

            return result;
        }

        /// <summary>
        /// Найти первый отвечающий сервер. Сначала проверяется наиболее быстрый сервер
        /// </summary>
        /// <param name="availableServers">Очередь серверов для проверки</param>
        /// <returns>Адрес отвечающего сервера или пустая строка</returns>
        private static string FindAvailableServer(Queue<string> availableServers)
        {
            // The fastest pinged server gets the first HTTP probe; an empty value means the ping
            // search chose nothing.
            if (string.IsNullOrEmpty(FastPingServer) == false) 
            {
                try
                {
                    // The Cn server is probed at its ?WSDL address, while the other servers are
                    // probed at the bare service URL.
                    HttpWebRequest fastPingSite = (HttpWebRequest)WebRequest.Create(FastPingServer == CnServerUrl ? string.Format("{0}?WSDL", FastPingServer) : FastPingServer);
                    // KeepAlive is off so each probe closes its connection, and the 20-second
                    // timeout bounds each attempt; a full failed search costs up to 20 seconds per
                    // server.
                    fastPingSite.KeepAlive = false;
                    fastPingSite.Timeout = 20000;

                    // HttpWebRequest.GetResponse throws a WebException for error statuses, so
                    // failures usually reach the catch from here.
                    HttpWebResponse webResponseFastPingSite = (HttpWebResponse)fastPingSite.GetResponse();
                    webResponseFastPingSite.Close();

                    // Rejects any other status that is not 200.
                    if (webResponseFastPingSite.StatusCode != System.Net.HttpStatusCode.OK)
                        throw new Exception(webResponseFastPingSite.StatusCode.ToString());

                    return FastPingServer;
                }
                catch (Exception exc)
                {
                    // A failed probe is logged only as a warning, and the search continues with
                    // the queue.
                    Logger.Write(string.Format("Сервер {0} для получения онлайн лицензий недоступен. Причина: {1}", FastPingServer, exc), Logger.MessageStatus.Warning);
                }
            }

            // Drains the queue, so each queued server is tried at most once; the first one that
            // answers 200 is returned.
            while (availableServers.Count > 0)
            {
                string checkingServer = availableServers.Dequeue();
                // The fastest server was already probed above and either answered, in which case
                // the method has returned, or failed, so it is not retried.
                if (checkingServer == FastPingServer) continue;
                try
                {
                    HttpWebRequest checkingSite = (HttpWebRequest)WebRequest.Create(checkingServer == CnServerUrl ? string.Format("{0}?WSDL", checkingServer) : checkingServer);
                    checkingSite.KeepAlive = false;
                    checkingSite.Timeout = 20000;

                    HttpWebResponse webResponseCheckingSite = (HttpWebResponse)checkingSite.GetResponse();
                    webResponseCheckingSite.Close();

                    if (webResponseCheckingSite.StatusCode != System.Net.HttpStatusCode.OK)
                        throw new Exception(webResponseCheckingSite.StatusCode.ToString());


                    return checkingServer;
                }
                catch (Exception exc)
                {
                    Logger.Write(string.Format("Сервер {0} для получения онлайн лицензий недоступен. Причина: {1}", checkingServer, exc), Logger.MessageStatus.Warning);
                }
            }

            // Empty means nothing answered; Init then falls back to the Ru server.
            return string.Empty;
        }

        /// <summary>
        /// Обратиться к сервису сайту через post с методом "POST" с указанным запросом
        /// </summary>
        /// <param name="url">Сайт для обращения</param>
        /// <param name="content">контент запроса</param>
        /// <param name="isError">флаг того, была ли обнаружена ошибка</param>
        /// <returns>контент ответа сервера</returns>
        private string DoPostRequest(string url, string content, out bool isError)
        {
            isError = false;
            HttpWebRequest httpWReq = (HttpWebRequest)WebRequest.Create(url);
            // ASCII is enough because callers pass every value through HttpUtility.UrlEncode, and
            // the method names and separators are plain ASCII.
            byte[] bytes = Encoding.ASCII.GetBytes(content);
            httpWReq.Method = "POST";
            httpWReq.ContentType = "application/x-www-form-urlencoded";
            // ContentLength has to equal the number of bytes written to the request stream below.
            httpWReq.ContentLength = bytes.Length;

            //timeout 90 sec to avoid "(503) Service Unavailable" exception
            httpWReq.Timeout = 90000;


            // Getting the request stream opens the connection, so DNS or connection errors throw
            // here and reach the calling method's catch.
            Stream requestStream = httpWReq.GetRequestStream();
            try
            {
                // The finally block disposes the stream even when Write fails, and this has to
                // happen before GetResponse is called.
                requestStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                if (requestStream != null)
                    requestStream.Dispose();

            }
            try
            {
                HttpWebResponse httpWResp = (HttpWebResponse)httpWReq.GetResponse();
                PostTrace(string.Format("Обращение к сайту: Статус ответа: {0}", httpWResp.StatusCode));
                // Success path: the raw body, normally the XML that callers parse for a Response
                // element.
                return new StreamReader(httpWResp.GetResponseStream()).ReadToEnd();
            }
            catch (WebException wex)
            {
                // Error statuses still carry a body from the server, which is returned so the
                // caller can pass it on as is. A WebException without a response, such as a
                // timeout, makes this read throw, and the caller's catch turns that into its fixed
                // error text.
                isError = true;
                return new StreamReader(wex.Response.GetResponseStream()).ReadToEnd();
            }
        }
        #endregion

        #region Аутентификация
        /// <summary>
        /// Проверка существования пользователя на сервере
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="password">Пароль</param>
        /// <returns>Результат проверки</returns>
        public string IsUserExists(string login, string password)
        {
            // Posts the login and password and returns the text of the Response element. A server
            // error body is returned unchanged; a missing Response element or any exception gives
            // "False".
            try
            {
                PostTrace("Обращаюсь к сайту: Проверка существвоания пользователя");
                PostTrace(string.Format("Обращаюсь к сайту: Пользователь {0}", login));
                //Формирую строку для отправки
                string content = string.Format("method=IsUserExists&userLogin={0}&userPass={1}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password));

                //Ответ сервера

                bool isError;
                string serverResponse = DoPostRequest(string.Format("{0}/IsUserExists", AvailableUrl), content, out isError);
                // On an error status the raw body, which may be any format, goes back to the
                // caller without XML parsing.
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                // A body that is not well-formed XML makes LoadXml throw, and the catch returns
                // "False".
                responseDocument.LoadXml(serverResponse);


                // The document indexer looks only at the root element, so the reply's root must be
                // named Response; any other root leads to the null branch.
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "False";
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                // The element text is returned without further checks; this call does not use the
                // RSA packer.
                return responseElement.InnerText;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("Ошибка при проверке пользователя: {0}\r\n{1}", ex.Message, ex.StackTrace));
                return "False";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }

        }

        /// <summary>
        /// Проверка существования пользователя на сервере
        /// </summary>
        /// <param name="login">Логин</param>
        /// <returns>True, если пользователь существует в системе</returns>
        public string ResolveUserLogin(string login)
        {
            // Asks the service about a login and returns the text of the Response element, or a
            // fixed Russian error message when the reply has no Response element or an exception
            // occurs. The request carries an encrypted payload, so RSAEncryptor has to be set by
            // Init.
            try
            {

                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Определяю пользователя");
                PostTrace(string.Format("Логин: {0}", login));
                //Формирую строку для отправки
                string requestContent = string.Format("{0}#{1}", Environment.TickCount, Environment.WorkingSet);
                // The payload is the tick count and the process working set joined by "#". For
                // example, 123456789 and 45678592 give "123456789#45678592", which is encrypted,
                // Base64-encoded and URL-encoded into the RequestData field.
                string content = string.Format("method=ResolveUserLogin&userLogin={0}&RequestData={1}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(requestContent))));

                //Ответ сервера
                bool isError;
                // Same endpoint pattern as the other calls, with ResolveUserLogin appended.
                string serverResponse = DoPostRequest(string.Format("{0}/ResolveUserLogin", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                // The root must be a Response element; its text is returned without decryption.
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при определении пользователя";
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                //Ответ считан корректно
                return responseElement.InnerText;

            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("Ошибка при определении пользователя: {0}\r\n{1}", ex.Message, ex.StackTrace));
                return "Ошибка при определении пользователя";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }
        #endregion

        #region Регистрация
        /// <summary>
        /// Регистрация нового пользователя
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="locale">Папка локлизации пользователя (ru-RU, en-US)</param>
        /// <param name="hash">Хэш пароля пользователя</param>
        /// <returns>Результат регистрации</returns>
        public string RegisterDemoUser(string login, string locale, string hash)
        {
            // Registers a demo user from the login, locale and password hash and returns the text
            // of the Response element. Failures come back as fixed Russian messages, with a
            // separate message when an exception's text contains "(400)".
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Регистрация нового пользователя");
                // The hash is masked in the trace, while the login and locale are written as
                // given.
                PostTrace(string.Format("Логин: {0}, Локаль: {1}, Хэш: {2}", login, locale, "***"));

                //Формирую строку для отправки
                string content = string.Format("method=RegisterDemoUser&userLogin={0}&userLocale={1}&userHash={2}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(hash));

                //Ответ сервера
                bool isError;
                // An error status returns the server's body unchanged, just as in the other calls.
                string serverResponse = DoPostRequest(string.Format("{0}/RegisterDemoUser", AvailableUrl), content, out isError);

                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при регистрации пользователя";
                }

                //Ошибок не обнаружено
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                return responseElement.InnerText;

            }
            catch (Exception exc)
            {
                // The exception is logged first; the message returned then depends on whether its
                // text mentions the 400 status code.
                Logger.WriteE(string.Format("Ошибка при регистрации пользователя: {0}\r\n{1}", exc.Message, exc.StackTrace));
                //Обнаружена ошибка при обработке запроса к серверу
                if ((string.IsNullOrEmpty(exc.Message) == false) && (exc.Message.Contains("(400)")))
                    return "Некорректный запрос к серверу";
                return "Ошибка при регистрации пользователя";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }
        #endregion
        #region Работа с лицензиями

        /// <summary>
        /// Requests an online licence. On success the Response text is a Base64 payload that is
        /// decrypted and signature-checked before its plain text is returned. A reply starting with
        /// "Error" is returned as is, and a server error body is returned unchanged. A missing
        /// element, a bad signature or any exception gives the fixed licence error message.
        /// </summary>
        public string GetSaleForUser(string login, string password, string productTypeID, string locale, string version, string supportLibVersion)
        {
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Получаю онлайн лицензию для пользователя");
                // The trace lists every parameter except the password.
                PostTrace(string.Format("Логин: {0}, Id типа продукта: {1}, Локаль: {2}, Версия: {3}, Версия библиотеки: {4}", login, productTypeID, locale, version, supportLibVersion));

                //Шифруем данные, чтобы передать их на сервер
                string encryptedData = Convert.ToBase64String(RSAEncryptor.EncryptData(string.Empty));

                //Формирую строку для отправки
                string content = string.Format("method=GetSaleForUser&userLogin={0}&userPass={1}&productTypeId={2}&locale={3}&productVersion={4}&supportLibVersion={5}&dmAVVGM15GLUcdDi6uD={6}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(productTypeID), HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(version), HttpUtility.UrlEncode(supportLibVersion), HttpUtility.UrlEncode(encryptedData));


                //Обращение к сайту
                bool isError;

                // An empty string is encrypted into the dmAVVGM15GLUcdDi6uD field, so even this
                // call needs RSAEncryptor to have been set by Init.
                string serverResponse = DoPostRequest(string.Format("{0}/GetSaleForUser", AvailableUrl), content, out isError);

                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);


                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при получении лицензии";
                }

                // A reply that begins with the "Error" prefix is plain text rather than an
                // encrypted payload; it is logged and returned without decryption.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при получении лицензии"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                //Ответ сервера зашифрован и подписан. Расшифровываю и проверяю подпись
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                // A payload that fails decryption or carries no valid signature throws, so the
                // catch returns the fixed error message and unverified content never reaches the
                // caller.
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                // Only the decrypted text is returned; the caller never sees the Base64 form.
                return descriptionResult.DecriptionResult;

            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при получении лицензии: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при получении лицензии";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Добавить компьютер в список доступных компьютеров для лицензии
        /// </summary>
        /// <param name="login">Логин</param>
        /// <param name="password">Пароль</param>
        /// <param name="saleId">Id лицензии</param>
        /// <param name="base64HardwareIdFile">XML - файла с информацией о конфигурации машины в формате Base64</param>
        /// <param name="computerName">Имя машины</param>
        /// <returns>Результат запроса</returns>
        public string AddHardware(string login, string password, string saleId, string base64HardwareIdFile, string computerName)
        {
            // Adds a machine to a licence. saleId goes out as the productId field and the hardware
            // file as Base64 text. The reply is handled like GetSaleForUser's, except that a
            // missing Response element or any exception returns "False" instead of a message.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Добавляю компьютер к лицензии");
                // Reading Length means a null hardware file throws here, before any request is
                // sent, and the catch returns "False".
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}, Имя компьютера: {2}, Размер файла: {3}", login, saleId, computerName, base64HardwareIdFile.Length));
                //Формирую строку для отправки
                string content = string.Format("method=AddHardware&userLogin={0}&userPass={1}&productId={2}&base64HardwareIdFile={3}&computerName={4}&dmAVVGM15GLUcdDi6uD={5}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(base64HardwareIdFile), HttpUtility.UrlEncode(computerName), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(string.Empty))));

                //Обращение к сайту
                bool isError;
                // The encrypted empty-string payload in the dmAVVGM15GLUcdDi6uD field makes this
                // call depend on a successful Init.
                string serverResponse = DoPostRequest(string.Format("{0}/AddHardware", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "False";
                }

                // A reply beginning with "Error" is logged and returned without decryption.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при добавлении компьютера к лицензии"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // Invalid Base64 makes FromBase64String throw, and that also ends in the catch
                // returning "False".
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));

                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при добавлении компьютера к лицензии: {0}\r\n{1}", exc.Message, exc.StackTrace));
                // The same "False" as the missing-element case, so callers cannot tell the two
                // apart from the return value.
                return "False";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Получить список доступных идентификаторов аппаратной конфигурации компьютера для лицензии
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="saleId"></param>
        /// <param name="base64HardwareIdFile"></param>
        /// <returns></returns>
        public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile, string authSeed)
        {
            // Requests hardware identifiers for a licence from the hardware file. The reply
            // follows the shared pattern: raw body on an error status, plain text for an "Error"
            // reply, and otherwise a decrypted and signature-checked payload. Every failure
            // returns one fixed message.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Получаю идентификатор аппаратной конфигурации");
                // Only the file's length is traced, not its contents; a null file throws here.
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}, Размер файла: {2}", login, saleId, base64HardwareIdFile.Length));
                //Формирую строку для отправки
                string content = string.Format("method=GetHardwareId&userLogin={0}&userPass={1}&productId={2}&base64HardwareIdFile={3}&dmAVVGM15GLUcdDi6uD={4}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(base64HardwareIdFile), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(string.Empty))));

                //Обращение к сайту
                bool isError;
                // The encrypted empty payload is built while the request body is assembled, so
                // RSAEncryptor must be set.
                string serverResponse = DoPostRequest(string.Format("{0}/GetHardwareId", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при получении идентификатора аппаратной конфигурации";
                }

                // An "Error" reply is logged with the hardware-id message and returned as plain
                // text.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при получении идентификатора аппаратной конфигурации"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // Decryption and signature checks follow, as in the other licensing calls.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при получении идентификатора аппаратной конфигурации: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при получении идентификатора аппаратной конфигурации";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Удалить указанный HardwareId из продукта
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="saleId"></param>
        /// <param name="hardwareId"></param>
        /// <returns></returns>
        public string RemoveHardware(string login, string password, string saleId, string hardwareId)
        {
            // Removes a hardware identifier from a licence; request and reply handling follow the
            // shared licensing pattern, and every failure returns one fixed message.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Удаляю аппаратную конфигурацию из лицензии");
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}, Id аппаратной конфигурации: {2}", login, saleId, hardwareId));
                //Формирую строку для отправки
                string content = string.Format("method=RemoveHardware&userLogin={0}&userPass={1}&productId={2}&hardwareId={3}&dmAVVGM15GLUcdDi6uD={4}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(hardwareId), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(string.Empty))));

                //Обращение к сайту
                bool isError;
                // The endpoint name matches the method field in the body, as it does for every
                // call.
                string serverResponse = DoPostRequest(string.Format("{0}/RemoveHardware", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при удалении аппаратной конфигурации";
                }

                // A reply starting with "Error" is logged and returned without decryption.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при удалении аппаратной конфигурации"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }


                // The reply must decrypt and carry a valid signature before its text is returned.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при удалении аппаратной конфигурации: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при удалении аппаратной конфигурации";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Задать статус аппаратной конфигурации для указанной лицензии
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="saleId"></param>
        /// <param name="hardwareId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public string SetHardwareActivateStatus(string login, string password, string saleId, string hardwareId, bool status)
        {
            // Sets the activation status of a hardware identifier for a licence. The bool goes out
            // as the text "True" or "False" from bool.ToString; the reply follows the shared
            // licensing pattern.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Изменяю статус аппаратной конфигурации");
                // The status is traced as True or False, together with the ids.
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}, Id аппаратной конфигурации: {2}, Статус: {3}", login, saleId, hardwareId, status));
                //Формирую строку для отправки
                string content = string.Format("method=SetHardwareActivateStatus&userLogin={0}&userPass={1}&productId={2}&hardwareId={3}&status={4}&dmAVVGM15GLUcdDi6uD={5}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleId), HttpUtility.UrlEncode(hardwareId), HttpUtility.UrlEncode(status.ToString()), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(string.Empty))));

                //Обращение к сайту
                bool isError;
                // Same endpoint pattern; an error status returns the server body unchanged.
                string serverResponse = DoPostRequest(string.Format("{0}/SetHardwareActivateStatus", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при изменении статуса аппаратной конфигурации";
                }

                // A reply starting with "Error" is logged and returned as plain text.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при изменении статуса аппаратной конфигурации"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // Decrypts and verifies the payload before returning its text.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при изменении статуса аппаратной конфигурации: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при изменении статуса аппаратной конфигурации";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }


        }

        /// <summary>
        /// Получить в зашифрованном виде контент указанного файла
        /// </summary>
        /// <param name="login"></param>
        /// <param name="password"></param>
        /// <param name="saleid"></param>
        /// <param name="productVersion"></param>
        /// <param name="hardwareId"></param>
        /// <returns></returns>
        public string DownloadLiscenseFiles(string login, string password, string saleid, string productVersion, string hardwareId)
        {
            // Downloads licence files. The product version is sent only inside the encrypted
            // payload, for example version "2.0" becomes the plain text "ver=2.0" before
            // encryption. The reply follows the shared licensing pattern.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Загружаю файлы лицензии");
                // The version appears in the local trace even though the request carries it only
                // in encrypted form.
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}, Id аппаратной конфигурации: {2}, Версия продукта: {3}", login, saleid, hardwareId, productVersion));
                //Формирую строку для отправки
                string content = string.Format("method=DownloadLiscenseFiles&userLogin={0}&userPass={1}&productId={2}&hardwareId={3}&dmAVVGM15GLUcdDi6uD={4}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(saleid), HttpUtility.UrlEncode(hardwareId), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData("ver=" + productVersion))));


                //Обращение к сайту
                bool isError;
                // Same endpoint pattern as the other calls.
                string serverResponse = DoPostRequest(string.Format("{0}/DownloadLiscenseFiles", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при загрузке файлов лицензии";
                }

                // A reply starting with "Error" is logged and returned without decryption.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при загрузке файлов лицензии"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // The decrypted text is the content of the licence files.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));

                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                // Only the length is traced, which keeps the file content out of the log.
                PostTrace(string.Format("Обращение к сайту: Получен ответ длиной {0}", descriptionResult.DecriptionResult.Length));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при загрузке файлов лицензии: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при загрузке файлов лицензии";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Добавить демонстрационную пользовательскую лицензию
        /// </summary>
        /// <param name="login">Пользовательский логин</param>
        /// <param name="password">Пользовательский пароль</param>
        /// <param name="locale">Пользовательская локализация</param>
        /// <param name="productTypeId">ID типа продукта</param>
        /// <returns></returns>
        public string AddDemoSale(string login, string password, string locale, string productTypeId)
        {
            // Adds a demo licence. The product type id travels only inside the encrypted payload,
            // while the login, password and locale go as plain form fields. The reply follows the
            // shared licensing pattern.
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Добавляю демонстрационную лицензию");
                // The trace includes the product type id, which the request itself sends only
                // encrypted.
                PostTrace(string.Format("Логин: {0}, Локаль: {1}, Id типа продукта: {2}", login, locale, productTypeId));


                //Формирую строку для отправки
                string content = string.Format("method=AddDemoSale&userLogin={0}&userPass={1}&locale={2}&dmAVVGM15GLUcdDi6uD={3}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(locale), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(productTypeId))));

                //Обращение к сайту
                bool isError;
                // An error status returns the server's body unchanged.
                string serverResponse = DoPostRequest(string.Format("{0}/AddDemoSale", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при добавлении демонстрационной лицензии";
                }

                // A reply starting with "Error" is logged and returned as plain text.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при добавлении демонстрационной лицензии"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // The reply must decrypt and carry a valid signature before it is returned.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при добавлении демонстрационной лицензии: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при добавлении демонстрационной лицензии";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }

        /// <summary>
        /// Requests a licence key for the given sale. The sale's Id is encrypted into the
        /// dmAVVGM15GLUcdDi6uD field and is the only sale data sent. A null sale throws in the
        /// trace call below, and the catch returns the fixed message.
        /// </summary>
        public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
        {
            try
            {
                //Формирую строку для отправки
                PostTrace("Обращаюсь к сайту: Получаю ключ лицензии Proxifier");
                // Reads sale.Id before any request is built.
                PostTrace(string.Format("Логин: {0}, Id лицензии: {1}", login, sale.Id));


                //Формирую строку для отправки
                string content = string.Format("method=GetProxifierLicenseKey&userLogin={0}&userPass={1}&dmAVVGM15GLUcdDi6uD={2}", HttpUtility.UrlEncode(login), HttpUtility.UrlEncode(password), HttpUtility.UrlEncode(Convert.ToBase64String(RSAEncryptor.EncryptData(sale.Id))));

                //Обращение к сайту
                bool isError;
                // Same endpoint pattern as the other calls.
                string serverResponse = DoPostRequest(string.Format("{0}/GetProxifierLicenseKey", AvailableUrl), content, out isError);
                if (isError)
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", serverResponse));
                    return serverResponse;
                }

                XmlDocument responseDocument = new XmlDocument();
                responseDocument.LoadXml(serverResponse);
                XmlElement responseElement = responseDocument["Response"];
                if (responseElement == null)
                {
                    return "Ошибка при получении ключа лицензии Proxifier";
                }

                // A reply starting with "Error" is logged and returned as plain text.
                if (CheckGetSaleResponseError(responseElement.InnerText, "Ошибка при получении ключа лицензии Proxifier"))
                {
                    PostTrace(string.Format("Обращение к сайту: Ответ: {0}", responseElement.InnerText));
                    return responseElement.InnerText;
                }

                // The decrypted and verified text is the key that is returned.
                InstUniPacker.RsaUniPackerResult descriptionResult = RSAEncryptor.DecryptData(Convert.FromBase64String(responseElement.InnerText));
                if (descriptionResult.IsErrorDecryption || (descriptionResult.IsSigned == false))
                {
                    throw new Exception("Ответ сервера не прошёл проверку подписи");
                }
                PostTrace(string.Format("Обращение к сайту: Ответ: {0}", descriptionResult.DecriptionResult));
                return descriptionResult.DecriptionResult;
            }
            catch (Exception exc)
            {
                Logger.WriteE(string.Format("Ошибка при получении ключа лицензии Proxifier: {0}\r\n{1}", exc.Message, exc.StackTrace));
                return "Ошибка при получении ключа лицензии Proxifier";
            }
            finally
            {
                PostTrace("Обращение к сайту окончено");
            }
        }
        #endregion
        #region Служебные методы


        public void ReportBug(string login, string pass, string message)
        {
            return;
        }

        /// <summary>
        /// Проверка ответа сервера на наличие ошибки
        /// </summary>
        /// <param name="response">Строковый ответ, полученный с сервера</param>
        /// <param name="message">Сообщение для записи в журнал при обнаружении ошибки</param>
        /// <returns>True - если сервер вернул ошибку. False - если ответ не содержит ошибки</returns>
        private bool CheckGetSaleResponseError(string response, string message)
        {
            // The match is against the start of the text only: "Error: no sale" counts as an
            // error, while "Sale error" or a Base64 payload does not. A true result makes the
            // caller skip decryption and return the text as is.
            if (response.StartsWith(ErrorResponsePrefix))
            {
                Logger.WriteE(string.Format("{0}: {1}", message, response));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Записать запрос/ответ сервера в журнал
        /// </summary>
        /// <param name="message"></param>
        private void PostTrace(string message)
        {
            // Tracing is off unless the caller sets NeedTraceRequests, so none of the request and
            // response details above reach the log by default.
            if (NeedTraceRequests == false) return;
            Logger.Write(string.Format("Трассировка: {0}", message));
        }
        #endregion
        #endregion
    }
}
