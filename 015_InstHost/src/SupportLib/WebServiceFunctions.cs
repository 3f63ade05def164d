/*
 * Client for a remote activation service: it picks a reachable server, then sends form-encoded
 * POST requests for account, sale, hardware and license operations. Init must run first. It parses
 * the locale, pings the three servers, orders them by locale and probes them over HTTP to set
 * AvailableUrl, then builds _rsaPacker, which the request methods use for their Sign or Seed field
 * and to decrypt replies. Each request method sends its body through MakeRequest to AvailableUrl
 * plus an operation path, returns the raw body when hasError is set, and otherwise reads the text
 * of the XML "root" element. Most failures are logged and come back as the string "0".
 * FastPingServer is static, so every instance shares it and each Init resets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Xml;
using InstInterface;
using InstUniPacker;
namespace SupportLib
{
    /// <summary>
    /// The request methods return strings rather than throwing. The result is either the server's
    /// payload, a "0-" prefixed error string passed through from the server, the body of an HTTP
    /// error response, or "0" when the reply was missing, malformed or failed verification.
    /// </summary>
    public class WebServiceFunctions
    {
        #region Fields

        /// <summary>
        /// Set only at the end of a successful Init. Every method that builds a Sign or Seed field
        /// dereferences it, so calling them before Init makes them fail inside their try and return
        /// "0".
        /// </summary>
        private RsaUniPacker _rsaPacker;
		public String NameOfUsing;
        /// <summary>
        /// Gates the Trace helper. It defaults to false, so the per-request start, end and payload
        /// lines are not logged unless a caller turns this on. Error logging through Logger.WriteE
        /// happens regardless.
        /// </summary>
        public bool NeedTraceRequests = false;

        /// <summary>
        /// The order of these three entries is part of the logic. PingServers and ProcessLogic
        /// address them by index 0, 1 and 2, and the third is the only one probed with a "?wsdl"
        /// suffix in GetFastServerUrl. The entries must also stay distinct, because PingServers
        /// adds them to a dictionary with Add.
        /// </summary>
        private readonly List<string> _servers = new List<string>
                                                     {
                                                         "http://service.example/wcfactivationservice/WcfActivation.svc",
                                                         "http://203.0.113.10/wcfactivationservice/WcfActivation.svc",
                                                         "https://activation.example/wcfactivationservice/WcfActivation.svc"
                                                     };
        #endregion

        #region Properties

        /// <summary>
        /// Parsed from the string passed to Init. Init refuses to continue when it is None.
        /// </summary>
        public LocalizationType Localization { get; private set; }

        /// <summary>
        /// Base URL that every request method appends its operation path to, for example
        /// AvailableUrl + "/AddHardware". Init fills it, and the public setter lets a caller point
        /// requests elsewhere afterwards.
        /// </summary>
        public String AvailableUrl { get; set; }

        /// <summary>
        /// Lowest-latency reachable server found by the last PingServers call, or empty when none
        /// answered. Because it is static, a second instance's Init overwrites the value seen by
        /// the first.
        /// </summary>
        public static String FastPingServer { get; private set; }

        /// <summary>
        /// Round-trip times in milliseconds keyed by server URL, with long.MaxValue marking a
        /// failed ping. It stays null until PingServers runs.
        /// </summary>
        public Dictionary<string, long> ServersPings { get; private set; }

        /// <summary>
        /// True only when Init reached its last step without throwing. Any failure along the way
        /// leaves it false.
        /// </summary>
        public bool Initialized { get; private set; }

        #endregion

        public WebServiceFunctions()
        {
		}
        /// <summary>
        /// Initialize ws-client variables/params and support library
        /// </summary>
        /// <param name="localization">Localization ID</param>
        public void Init(string localization)
        {
            // Every step below depends on the one before it. The ping result feeds
            // GetFastServerUrl, and the key setup comes last, so any exception aborts the rest and
            // is logged with Initialized set to false.
            try
            {
                // Cleared before pinging, so a stale value from an earlier Init cannot be probed
                // if this round's pings all fail.
                FastPingServer = string.Empty;
                // A null localization throws inside GetLocalizationFromStr. The catch below turns
                // that into Initialized = false.
                Localization = GetLocalizationFromStr(localization);

                // Unknown codes stop Init here, so ProcessLogic never receives None.
                if (Localization == LocalizationType.None) { throw new Exception("Ошибка запроса локали"); }

                PingServers();

                // The queue holds the fallback order used when the fastest pinged server does not
                // answer over HTTP.
                Queue<string> serversQueue = ProcessLogic(Localization, _servers);

                // Returns an empty string when neither the fastest pinged server nor any queued
                // URL answered with HTTP 200.
                AvailableUrl = GetFastServerUrl(serversQueue);

                if (string.IsNullOrEmpty(AvailableUrl))
                {
                    // The first list entry is used as a last resort so that AvailableUrl is never
                    // left empty after a successful Init, even though no server was confirmed
                    // reachable.
                    AvailableUrl = _servers[0];
                    Logger.WriteE(string.Format("{0}\r{1}", "", ""));
                }

                // Builds a temporary packer with a null argument, calls GenKeysPair, splits the
                // returned string on Environment.NewLine and keeps only the first line.
                string rsaPublicKey =
                    ((RsaUniPacker)new RsaUniPacker(null)).GenKeysPair().Split(
                        new[] { Environment.NewLine },
                        StringSplitOptions.None)[0];

                // The packer that all request methods share. It is built from the first line taken
                // above plus a one-element list of key strings.
                _rsaPacker = new RsaUniPacker(
                    rsaPublicKey,
                    new List<string>
                        {"RSA_KEY_PLACEHOLDER"});
                Initialized = true;
            }
            catch (Exception ex) { Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace)); Initialized = false; }
        }
        private long GetServerResponseTime(string server)
        {
            try
            {
                Uri tmpHost = new Uri(server);

                // Ping.Send uses its default timeout here, so each unreachable host can delay Init
                // by that timeout.
                PingReply tmpPing = new Ping().Send(tmpHost.Host);

                if (tmpPing == null) { return long.MaxValue; }

                // Only an IPStatus.Success reply counts. Time-outs and unreachable statuses map to
                // long.MaxValue so that they never win the fastest-server comparison.
                return tmpPing.Status != IPStatus.Success ? long.MaxValue : tmpPing.RoundtripTime;
            }
            catch (Exception ex) { Logger.WriteE(String.Format("Server - {0}\r{1}\r{2}", server, ex.Message, ex.StackTrace)); }

            return long.MaxValue;
        }

        /// <summary>
        /// Ping all available servers
        /// </summary>
        private void PingServers()
        {
            try
            {
                Logger.Write("Ping servers");

                // Rebuilt on every call, so the dictionary only reflects the latest round of
                // pings.
                ServersPings = new Dictionary<string, long>();

                foreach (string server in _servers)
                {
                    long time = GetServerResponseTime(server);
                    Logger.Write("Ping server - " + server + "; " + time);
                    // Add throws on a repeated key. A duplicate URL in _servers would land in the
                    // outer catch, leaving FastPingServer empty.
                    ServersPings.Add(server, time);
                }


                // When the first server answers a ping, the second is dropped from the candidates,
                // so only the first and third compete for fastest. Example: pings of 40, 10 and 80
                // ms for entries 0, 1 and 2 leave {0: 40, 2: 80}, and entry 0 wins. If entry 0
                // failed, entry 1 stays in and can win with 10.
                if (ServersPings[_servers[0]] != long.MaxValue)
                {
                    ServersPings.Remove(_servers[1]);
                }
                else { Logger.Write(_servers[0] + " is not available - disable proxifier/antivirus"); }

                // The seed value long.MaxValue means only a successful ping can replace it.
                var fastServer = new KeyValuePair<string, long>("", long.MaxValue);

                foreach (var responseElement in ServersPings)
                {
                    // The comparison is strict, so on equal times the entry reached first in
                    // enumeration is kept.
                    if (responseElement.Value >= fastServer.Value) { continue; }
                    fastServer = responseElement;
                }

                // When every ping failed, FastPingServer stays empty. GetFastServerUrl then skips
                // its fast probe and goes straight to the queue.
                if (fastServer.Value != long.MaxValue)
                {
                    FastPingServer = fastServer.Key;
                    Logger.Write(string.Format("Server [{0}] - Available", FastPingServer));
                }
                else { Logger.Write("Fast server is not found"); }

                Logger.Write("END ping servers");
            }
            catch (Exception ex) { Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace)); }
        }
        /// <summary>
        /// Maps a locale code case-insensitively to LocalizationType. For example "RU" becomes "ru"
        /// and then Ru. Anything other than ru, en or cn returns None.
        /// </summary>
        private static LocalizationType GetLocalizationFromStr(string name)
        {
            // ToLower uses the current culture, and a null name throws NullReferenceException to
            // the caller.
            string tmpLoc = name.ToLower();

            if (tmpLoc == "ru") { return LocalizationType.Ru; }
            if (tmpLoc == "en") { return LocalizationType.En; }
            if (tmpLoc == "cn") { return LocalizationType.Cn; }

            return LocalizationType.None;
        }

        /// <summary>
        /// Build queue of servers ordered by localization
        /// </summary>
        /// <param name="localization">Localization</param>
        /// <param name="servers">List of servers</param>
        /// <returns>Queue of servers</returns>
        private static Queue<string> ProcessLogic(LocalizationType localization, List<string> servers)
        {
            // Builds the probe order: the locale's preferred server first, then the remaining
            // servers in list order.
            var serversTmp = new Queue<string>();

            // Each locale has its own preferred index: Ru takes entry 0, En entry 1 and Cn entry
            // 2.
            if (localization == LocalizationType.Ru) { serversTmp.Enqueue(servers[0]); }
            if (localization == LocalizationType.En) { serversTmp.Enqueue(servers[1]); }
            if (localization == LocalizationType.Cn) { serversTmp.Enqueue(servers[2]); }

            foreach (string itm in servers)
            {
                // The third entry is never appended by this loop, so it appears in the queue only
                // for Cn. Worked results: Ru gives [0, 1], En gives [1, 0], and Cn gives [2, 0,
                // 1]. The Contains check stops the preferred server from being queued twice.
                if (!itm.Equals(servers[2]) && !serversTmp.Contains(itm)) { serversTmp.Enqueue(itm); }
            }

            return serversTmp;
        }

        /// <summary>
        /// Returns the first server that answers a plain HTTP request with status 200.
        /// FastPingServer is tried first, then the queue in order, and an empty string means none
        /// answered. The queue is drained as a side effect.
        /// </summary>
        private static string GetFastServerUrl(Queue<string> serversTmp)
        {
            // Skipped when PingServers found no reachable host or threw, because FastPingServer is
            // then empty.
            if (!string.IsNullOrEmpty(FastPingServer))
            {
                try
                {
                    // The third server's URL is requested with "?wsdl" appended. The other two are
                    // requested exactly as listed.
                    var webRequestFast = (HttpWebRequest)WebRequest.Create(FastPingServer == "https://activation.example/wcfactivationservice/WcfActivation.svc" ? string.Format("{0}?wsdl", FastPingServer) : FastPingServer);
                    // With keep-alive off and a 20-second timeout, a dead server costs at most
                    // about 20 seconds of Init time per probe.
                    webRequestFast.KeepAlive = false;
                    webRequestFast.Timeout = 20000;

                    // GetResponse throws WebException for error status codes, so most failures
                    // arrive in the catch below. The explicit check that follows rejects any other
                    // status that is not exactly 200.
                    var webResponseFast = (HttpWebResponse)webRequestFast.GetResponse();
                    webResponseFast.Close();

                    if (webResponseFast.StatusCode != HttpStatusCode.OK)
                    {
                        HttpStatusCode statusCode = webResponseFast.StatusCode;
                        throw new Exception(statusCode.ToString());
                    }
                    return FastPingServer;
                }
                catch (Exception ex)
                {
                    // A failed fast probe is only a warning, and control falls through to the
                    // queued servers.
                    Logger.Write(
                        string.Format(
                            "Server [{0}] - Not available for connection - service link - may be proxifier active\r{1}",
                            FastPingServer,
                            ex), Logger.MessageStatus.Warning);
                }
            }

            while (serversTmp.Count > 0)
            {
                var url = serversTmp.Dequeue();

                // Skips the server already probed above, so no URL is requested twice in one call.
                if (url != FastPingServer)
                {
                    try
                    {
                        // Uses the same "?wsdl" rule and 20-second timeout as the fast probe.
                        var webRequest = (HttpWebRequest)WebRequest.Create(url == "https://activation.example/wcfactivationservice/WcfActivation.svc" ? string.Format("{0}?wsdl", url) : url);
                        webRequest.KeepAlive = false;
                        webRequest.Timeout = 20000;

                        var webResponse = (HttpWebResponse)webRequest.GetResponse();
                        webResponse.Close();

                        if (webResponse.StatusCode != HttpStatusCode.OK)
                        {
                            HttpStatusCode statusCode = webResponse.StatusCode;
                            throw new Exception(statusCode.ToString());
                        }

                        // The first queued URL that returns 200 wins, and later entries are not
                        // probed.
                        return url;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(
                            string.Format(
                                "Server [{0}] - Not available for connection - service link - may be proxifier active\r{1}",
                                url,
                                ex), Logger.MessageStatus.Warning);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends content as an application/x-www-form-urlencoded POST to url and returns the
        /// response body. When the server answers with an error status, hasError is set and the
        /// error response's body is returned instead. Exceptions raised while writing the body
        /// propagate to the caller's catch.
        /// </summary>
        private string MakeRequest(string url, string content,out bool hasError)
        {
            hasError = false;

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.Method = "POST";

            // ASCII encoding is sufficient because every caller URL-encodes each value, which
            // leaves only ASCII characters in the body.
            byte[] bytes = Encoding.ASCII.GetBytes(content);

            // ContentLength must be set before GetRequestStream opens the stream and must equal
            // the number of bytes written.
            webRequest.ContentLength = bytes.Length;
            // The 90-second timeout for real requests is longer than the 20-second probes in
            // GetFastServerUrl.
            webRequest.Timeout = 90000;

            // Disposing the stream completes the request body before GetResponse is called.
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }


            try
            {
                // An error status code raises WebException rather than returning a response, which
                // sends it to the catch below.
                var webResponse = (HttpWebResponse)webRequest.GetResponse();

                Trace(string.Format("Response status code = {0}", webResponse.StatusCode));

                using (var sr = new StreamReader(webResponse.GetResponseStream()))
                {
                    return sr.ReadToEnd();
                }

            }
            catch (WebException ex)
            {
                // hasError tells callers to return the text as-is instead of parsing it as XML.
                hasError = true;
                // The body of the error response becomes the return value, so callers can pass the
                // server's error text through.
                using (var streamReaderResponse = new StreamReader(ex.Response.GetResponseStream()))
                {
                    return streamReaderResponse.ReadToEnd();
                }
            }
        }
        #region Functions

        /// <summary>
        /// Asks the service whether the login and password match and returns the text of the
        /// reply's root element as an id. The reply is not decrypted. The password is sent
        /// URL-encoded but not passed through _rsaPacker.
        /// </summary>
        public string IsUserExists(string login, string password)
        {
            try
            {

                Trace("WS - IsUserExists - start");
                Trace("WS - IsUserExists - Login = " + login);

                // The values are URL-encoded individually so that characters like '&' or '=' in a
                // password cannot break the form fields.
                string requestString = string.Format("RequestMode=IsUserExists&Login={0}&Password={1}",
                                                     HttpUtility.UrlEncode(login),
                                                     HttpUtility.UrlEncode(password));
                bool hasError;
                string response = MakeRequest(string.Format("{0}/IsUserExists", AvailableUrl), requestString,out hasError);

                // On an HTTP error status, the raw error body goes back to the caller instead of
                // "0".
                if (hasError)
                {
                    Trace("WS - IsUserExists - response is error - " + response); 
                    return response;
                }

                // LoadXml throws on a body that is not XML, and the catch turns that into "0".
                var document = new XmlDocument();
                document.LoadXml(response);

                // document["root"] finds a top-level element named root. A reply whose outer
                // element has another name yields null and so "0".
                XmlElement id = document["root"];

                if (id != null)
                {
                    Trace("WS - IsUserExists - user id = " + id.InnerText);
                    return id.InnerText;
                }

                // "0" doubles as the 'not found' answer and the failure answer, so callers cannot
                // tell the two apart.
                return "0";
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - IsUserExists - end"); }
        }

        /// <summary>
        /// Looks up an existing user id for a login and returns the root text undecrypted. Unlike
        /// IsUserExists, it sends a Seed field encrypted by _rsaPacker, so Init must have succeeded
        /// first.
        /// </summary>
        public string ResolveUserLogin(string login)
        {
            try
            {

                Trace("WS - ResolveUserLogin - start");
                Trace("WS - ResolveUserLogin - Login = " + login);

                // TickCount is an int and WorkingSet.ToString() a string, so + concatenates their
                // digits. A tick count of 123456 and a working set of 5000000 give
                // "1234565000000".
                string seed = Environment.TickCount + Environment.WorkingSet.ToString();

                // The seed travels as Base64 of EncryptData's output, and is then URL-encoded
                // because Base64 can contain '+', '/' and '='.
                string requestString = string.Format("RequestMode=ResolveUserLogin&Login={0}&Seed={1}",
                                                     HttpUtility.UrlEncode(login),
                                                     HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(seed))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/ResolveUserLogin", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - ResolveUserLogin - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                // The root text is passed back unchanged as the user id.
                XmlElement user = document["root"];

                if (user != null)
                {
                    Trace("WS - ResolveUserLogin - existing user id = " + user.InnerText);
                    return user.InnerText;
                }

                // A reply without a root element counts as no user.
                return "0";
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - ResolveUserLogin - end"); }
        }

        /// <summary>
        /// Registers a demo account and returns the root text as the new id, undecrypted. The
        /// login, locale and hash are sent URL-encoded with no signature field.
        /// </summary>
        public string RegisterDemoUser(string login, string locale, string hash)
        {
            try
            {

                Trace("WS - RegisterDemoUser - start");
                Trace("WS - RegisterDemoUser - Login = " + login + "; Locale = " + locale + "; Hash = " + hash);

                // All three values are URL-encoded one by one before being placed into the form
                // body.
                string requestString = string.Format("RequestMode=RegisterDemoUser&Login={0}&Locale={1}&Hash={2}",
                                                     HttpUtility.UrlEncode(login),
                                                     HttpUtility.UrlEncode(locale),
                                                     HttpUtility.UrlEncode(hash));

                bool hasError;
                string response = MakeRequest(string.Format("{0}/RegisterDemoUser", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - RegisterDemoUser - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement id = document["root"];

                if (id != null)
                {
                    Trace("WS - RegisterDemoUser - new user  - id = " + id.InnerText);
                    return id.InnerText;
                }

                return "0";
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                // This is the only method with a distinct failure code: an exception whose message
                // contains "404" returns "0-404" instead of "0". The "0-" prefix matches the form
                // that ResolveErrorResponse treats as an error.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains("404"))
                    return "0-404";
                else
                    return "0";
            }
            finally { Trace("WS - RegisterDemoUser - end"); }
        }

        /// <summary>
        /// Requests the user's sale data for a product and version, and returns the decrypted
        /// payload. The reply passes through four gates: HTTP error, missing root, a "0-" error
        /// string, and failed decryption or signature.
        /// </summary>
        public string GetSaleForUser(string login, string password, string productTypeID, string locale, string version,
                                     string supportLibVersion)
        {
            try
            {
                Trace("WS - GetSaleForUser - start");
                Trace(string.Format(
                    "Login = {0}, ProductID = {1}, Locale = {2}, Version = {3}, LibVersion = {4}", login, productTypeID,
                    locale, version, supportLibVersion));

                // Sign carries EncryptData("") Base64-encoded, so every call sends a fresh
                // signature field even though the plaintext is empty.
                string requestString = string.Format("RequestMode=GetSaleForUser&Login={0}&Password={1}" +
                                                     "&ProductTypeID={2}&Locale={3}&Version={4}&LibVersion={5}&Sign={6}",
                                                     HttpUtility.UrlEncode(login),
                                                     HttpUtility.UrlEncode(password),
                                                     HttpUtility.UrlEncode(productTypeID),
                                                     HttpUtility.UrlEncode(locale),
                                                     HttpUtility.UrlEncode(version),
                                                     HttpUtility.UrlEncode(supportLibVersion),
                                                     HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(""))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/GetSaleForUser", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - GetSaleForUser - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement sales = document["root"];

                if (sales == null)
                {
                    Trace("WS - GetSaleForUser - invalid count of root nodes");
                    return "0";
                }

                // Server-side errors arrive as plain text starting with "0-". They are returned
                // before the Base64 decode, which would otherwise throw on them.
                if (ResolveErrorResponse(sales.InnerText, ""))
                {
                    Trace("WS - GetSaleForUser - response is error - " + sales.InnerText);
                    return sales.InnerText;
                }

                // Root text that is not valid Base64 makes FromBase64String throw, and the catch
                // turns it into "0".
                var result = _rsaPacker.DecryptData(Convert.FromBase64String(sales.InnerText));

                // The payload is used only when decryption succeeded and IsSigned is true.
                // Anything else throws and the caller gets "0".
                if (result.IsErrorDecryption || !result.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - GetSaleForUser - response - DecriptionResult - {0}", result.DecriptionResult));
                // The decrypted text is returned as-is, and its format is up to the caller.
                return result.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - GetSaleForUser - end"); }
        }

        /// <summary>
        /// Registers this machine's hardware file under a sale and returns the decrypted reply. It
        /// follows the same request, error and decryption gates as GetSaleForUser.
        /// </summary>
        public string AddHardware(string login, string password, string saleId, string base64HardwareIdFile, string computerName)
        {
            try
            {
                Trace("WS - AddHardware - start");
                // Only the length of the hardware file is traced, not its content. A null file
                // throws here, before any request is sent, and the call returns "0".
                Trace(string.Format("Login = {0}, SaleID = {1}, PC name = {2}, File length = {3}",
                                    login,
                                    saleId,
                                    computerName,
                                    base64HardwareIdFile.Length));

                // The Base64 hardware file is URL-encoded again because Base64's '+', '/' and '='
                // are special in form bodies.
                string requestString = string.Format(
                    "RequestMode=AddHardware&Login={0}&Password={1}&SaleID={2}&Hardware={3}&ComputerName={4}&Sign={5}",
                    HttpUtility.UrlEncode(login),
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(saleId),
                    HttpUtility.UrlEncode(base64HardwareIdFile),
                    HttpUtility.UrlEncode(computerName),
                    HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(""))));

                bool hasError;
                string response = MakeRequest(string.Format("{0}/AddHardware", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - AddHardware - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement currentHardware = document["root"];

                if (currentHardware == null)
                {
                    Trace("WS - AddHardware - invalid count of root nodes");
                    return "0";
                }

                // An empty caller label is passed, so the error log line shows an empty tag.
                if (ResolveErrorResponse(currentHardware.InnerText, ""))
                {
                    Trace("WS - AddHardware - response is error - " + currentHardware.InnerText);
                    return currentHardware.InnerText;
                }

                // Only text that did not start with "0-" reaches the decode step.
                var result = _rsaPacker.DecryptData(Convert.FromBase64String(currentHardware.InnerText));

                if (result.IsErrorDecryption || !result.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - AddHardware - response - DecriptionResult - {0}", result.DecriptionResult));
                return result.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - AddHardware - end"); }
        }

        /// <summary>
        /// Asks the server for the hardware id matching a hardware file within a sale, and returns
        /// the decrypted reply. The authSeed parameter is not used. The Seed field carries
        /// EncryptData("") instead.
        /// </summary>
        public string GetHardwareId(string login, string password, string saleId, string base64HardwareIdFile,
                                    string authSeed)
        {
            try
            {
                Trace("WS - GetHardwareId - start");
                Trace(string.Format("GetHardwareId - Login = {0}, SaleID = {1}, File length = {2}", login, saleId,
                                    base64HardwareIdFile.Length));

                // This request uses the field name Seed where the other hardware calls use Sign,
                // and the value is the same kind of empty-string encryption.
                string requestString =
                    string.Format(
                        "RequestMode=GetHardwareId&Login={0}&Password={1}&SaleID={2}&Hardware={3}&Seed={4}",
                        HttpUtility.UrlEncode(login),
                        HttpUtility.UrlEncode(password),
                        HttpUtility.UrlEncode(saleId),
                        HttpUtility.UrlEncode(base64HardwareIdFile),
                        HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(""))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/GetHardwareId", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - GetHardwareId - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement currentHardware = document["root"];

                if (currentHardware == null)
                {
                    Trace("WS - GetHardwareId - invalid count of root nodes");
                    return "0";
                }

                // A "0-" reply is returned to the caller unchanged, without decryption.
                if (ResolveErrorResponse(currentHardware.InnerText, ""))
                {
                    Trace("WS - GetHardwareId - response is error - " + currentHardware.InnerText);
                    return currentHardware.InnerText;
                }

                var result = _rsaPacker.DecryptData(Convert.FromBase64String(currentHardware.InnerText));

                if (result.IsErrorDecryption || !result.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - GetHardwareId - response - DecriptionResult - {0}", result.DecriptionResult));

                return result.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - GetHardwareId - end"); }
        }

        /// <summary>
        /// Removes a hardware entry from a sale and returns the decrypted reply, through the same
        /// gates as the other signed calls.
        /// </summary>
        public string RemoveHardware(string login, string password, string saleId, string hardwareId)
        {
            try
            {

                Trace("WS - RemoveHardware - start");
                Trace(string.Format("Login = {0}, SaleID = {1}, PC name = {2}", login, saleId, hardwareId));

                // hardwareId is sent in the Hardware field, the same name AddHardware uses for the
                // whole file.
                string requestString =
                    string.Format(
                        "RequestMode=RemoveHardware&Login={0}&Password={1}&SaleID={2}&Hardware={3}&Sign={4}",
                        HttpUtility.UrlEncode(login),
                        HttpUtility.UrlEncode(password),
                        HttpUtility.UrlEncode(saleId),
                        HttpUtility.UrlEncode(hardwareId),
                        HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(""))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/RemoveHardware", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - RemoveHardware - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement result = document["root"];

                if (result == null)
                {
                    Trace("WS - RemoveHardware - invalid count of root nodes");
                    return "0";
                }

                // A "0-" error string is passed back unchanged, skipping decryption.
                if (ResolveErrorResponse(result.InnerText, ""))
                {
                    Trace("WS - RemoveHardware - response is error - " + result.InnerText);
                    return result.InnerText;
                }

                var decryptedResult = _rsaPacker.DecryptData(Convert.FromBase64String(result.InnerText));

                if (decryptedResult.IsErrorDecryption || !decryptedResult.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - RemoveHardware - response - DecriptionResult - {0}",
                                    decryptedResult.DecriptionResult));

                return decryptedResult.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - RemoveHardware - end"); }
        }

        /// <summary>
        /// Enables or disables a hardware entry on a sale. It posts to the SetHardwareEnabled
        /// endpoint and returns the decrypted reply.
        /// </summary>
        public string SetHardwareActivateStatus(string login, string password, string saleId, string hardwareId,
                                                bool status)
        {
            try
            {
                Trace("WS - SetHardwareActivateStatus - start");
                Trace(string.Format("Login = {0}, SaleID = {1}, Status = {2}",
                                    login,
                                    saleId,
                                    hardwareId,
                                    status));

                // The mode and path are SetHardwareEnabled, not the method's own name.
                string requestString =
                    string.Format(
                        "RequestMode=SetHardwareEnabled&Login={0}&Password={1}&SaleID={2}&Hardware={3}&Status={4}&Sign={5}",
                        HttpUtility.UrlEncode(login),
                        HttpUtility.UrlEncode(password),
                        HttpUtility.UrlEncode(saleId),
                        HttpUtility.UrlEncode(hardwareId),
                        HttpUtility.UrlEncode(status.ToString()),
                        HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(""))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/SetHardwareEnabled", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - SetHardwareActivateStatus - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement result = document["root"];

                if (result == null)
                {
                    Trace("WS - SetHardwareActivateStatus - invalid count of root nodes");
                    return "0";
                }

                // "0-01" is only the label written into the error log line, and has no effect on
                // which replies are treated as errors.
                if (ResolveErrorResponse(result.InnerText, "0-01"))
                {
                    Trace("WS - SetHardwareActivateStatus - response is error - " + result.InnerText);
                    return result.InnerText;
                }

                var decryptedResult = _rsaPacker.DecryptData(Convert.FromBase64String(result.InnerText));

                if (decryptedResult.IsErrorDecryption || !decryptedResult.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - SetHardwareActivateStatus - response - DecriptionResult - {0}",
                                    decryptedResult.DecriptionResult));
                return decryptedResult.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - SetHardwareActivateStatus - end"); }
        }

        /// <summary>
        /// Fetches license data for a sale's hardware entry through the GetHardwareInfo endpoint
        /// and returns the decrypted payload.
        /// </summary>
        public string DownloadLiscenseFiles(string login, string password, string saleid, string productVersion,
                                            string hardwareId)
        {
            try
            {

                Trace("WS - DownloadLiscenseFiles - start");
                Trace(string.Format("Login = {0}, SaleId = {1}, HardwareId = {2}, ProductVersion = {3}",
                                    login,
                                    saleid,
                                    hardwareId,
                                    productVersion));

                // productVersion is not sent as a plain field. It rides inside Sign as the
                // encryption of "1" followed by the version, so a version of "2.5" encrypts
                // "12.5".
                string requestString =
                    string.Format(
                        "RequestMode=GetHardwareInfo&Login={0}&Password={1}&SaleID={2}&Hardware={3}&Sign={4}",
                        HttpUtility.UrlEncode(login),
                        HttpUtility.UrlEncode(password),
                        HttpUtility.UrlEncode(saleid),
                        HttpUtility.UrlEncode(hardwareId),
                        HttpUtility.UrlEncode(
                            Convert.ToBase64String(_rsaPacker.EncryptData("1" + productVersion))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/GetHardwareInfo", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - DownloadLiscenseFiles - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement result = document["root"];

                if (result == null)
                {
                    Trace("WS - DownloadLiscenseFiles - invalid count of root nodes");
                    return "0";
                }

                // As elsewhere, the second argument only labels the log line.
                if (ResolveErrorResponse(result.InnerText, "0-04"))
                {
                    Trace("WS - DownloadLiscenseFiles - response is error - " + result.InnerText);
                    return result.InnerText;
                }

                var decryptedResult = _rsaPacker.DecryptData(Convert.FromBase64String(result.InnerText));

                if (decryptedResult.IsErrorDecryption || !decryptedResult.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                // Only the payload's length is traced, unlike the other methods, which trace the
                // decrypted text itself.
                Trace(string.Format("WS - DownloadLiscenseFiles - response - DecriptionResult - {0}",
                                    decryptedResult.DecriptionResult.Length));
                return decryptedResult.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - DownloadLiscenseFiles - end"); }
        }

        /// <summary>
        /// Create new sale for TRIAL - version of product
        /// </summary>
        public string AddDemoSale(string login, string password, string locale, string productTypeId)
        {
            // Creates a trial sale for the product type and returns the decrypted reply. The
            // product type id is sent only inside the encrypted Sign field, not as a plain form
            // field.
            try
            {
                Trace("WS - AddDemoSale - start");
                Trace(string.Format("Login = {0}, Locale = {1}, ProductTypeID = {2}", login, locale, productTypeId));

                // Login, password and locale travel as plain URL-encoded fields, and the product
                // type id is packed into Sign.
                string requestString =
                    string.Format(
                        "RequestMode=AddDemoSale&Login={0}&Password={1}&Locale={2}&ProductTypeID={3}&Sign={4}",
                        HttpUtility.UrlEncode(login),
                        HttpUtility.UrlEncode(password),
                        HttpUtility.UrlEncode(locale),
                        HttpUtility.UrlEncode(
                            Convert.ToBase64String(_rsaPacker.EncryptData(productTypeId))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/AddDemoSale", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - AddDemoSale - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement result = document["root"];

                if (result == null)
                {
                    Trace("WS - AddDemoSale - invalid count of root nodes");
                    return "0";
                }

                // A "0-" reply is passed back without decryption, and "0-10" only labels the log
                // line.
                if (ResolveErrorResponse(result.InnerText, "0-10"))
                {
                    Trace("WS - AddDemoSale - response is error - " + result.InnerText);
                    return result.InnerText;
                }

                var decryptedResult = _rsaPacker.DecryptData(Convert.FromBase64String(result.InnerText));

                if (decryptedResult.IsErrorDecryption || !decryptedResult.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - AddDemoSale - response - DecriptionResult - {0}",
                                    decryptedResult.DecriptionResult));

                return decryptedResult.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - AddDemoSale - end"); }
        }

        /// <summary>
        /// Requests a license key for a sale and returns the decrypted payload. The sale's Id goes
        /// only into the encrypted Sign field, so a null sale throws while tracing and the call
        /// returns "0".
        /// </summary>
        public string GetProxifierLicenseKey(string login, string password, SaleDescription sale)
        {
            try
            {

                Trace("WS - GetProxifierLicenseKey - start");
                Trace(string.Format("Login = {0}, SaleId = {1}", login, sale.Id));

                // No sale or product field is sent in plain text, and the server gets the sale id
                // only through Sign.
                string requestString = string.Format(
                    "RequestMode=GetProxifierLicenseKey&Login={0}&Password={1}&Sign={2}",
                    HttpUtility.UrlEncode(login),
                    HttpUtility.UrlEncode(password),
                    HttpUtility.UrlEncode(Convert.ToBase64String(_rsaPacker.EncryptData(sale.Id))));

                bool hasError;

                string response = MakeRequest(string.Format("{0}/GetProxifierLicenseKey", AvailableUrl), requestString,out hasError);

                if (hasError)
                {
                    Trace("WS - GetProxifierLicenseKey - response is error - " + response);
                    return response;
                }

                var document = new XmlDocument();
                document.LoadXml(response);

                XmlElement result = document["root"];

                if (result == null)
                {
                    Trace("WS - GetProxifierLicenseKey - invalid count of root nodes");
                    return "0";
                }

                // Same error-prefix gate as the other signed calls, with "0-10" written to the log
                // line as the caller label.
                if (ResolveErrorResponse(result.InnerText, "0-10"))
                {
                    Trace("WS - GetProxifierLicenseKey - response is error - " + result.InnerText);
                    return result.InnerText;
                }

                var decryptedResult = _rsaPacker.DecryptData(Convert.FromBase64String(result.InnerText));

                if (decryptedResult.IsErrorDecryption || !decryptedResult.IsSigned)
                {
                    throw new Exception("Не удалось расшифровать ответы с сервера");
                }

                Trace(string.Format("WS - GetProxifierLicenseKey - response - DecriptionResult - {0}",
                                    decryptedResult.DecriptionResult));

                return decryptedResult.DecriptionResult;
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("{0}\r{1}", ex.Message, ex.StackTrace));
                return "0";
            }
            finally { Trace("WS - GetProxifierLicenseKey - end"); }
        }

        public void ReportBug(string login, string pass, string message)
        {

        }
        #endregion

        #region Resolvers

        /// <summary>
        /// Treats any text starting with "0-" as a server error and logs it with the caller label.
        /// It returns true so the calling method passes the text through instead of decrypting it.
        /// A null response throws NullReferenceException into the caller's catch.
        /// </summary>
        private bool ResolveErrorResponse(string response, string caller)
        {
            // StartsWith(string) compares using the current culture. Replies such as "0-04" match,
            // while "0" alone or a Base64 payload that does not begin with those two characters
            // does not.
            if (response.StartsWith("0-"))
            {
                Logger.WriteE(string.Format("Found error response on - [{0}]; response - {1}", caller, response));
                return true;
            }
            return false;
        }
        #endregion

        #region Trace
        /// <summary>
        /// Writes a message only when NeedTraceRequests is true, so tracing costs nothing but the
        /// string building at the call site when it is off.
        /// </summary>
        private void Trace(string mes)
        {
            // The flag is read on every call, so changing NeedTraceRequests takes effect for the
            // next message without re-running Init.
            if (!NeedTraceRequests) return;

            Logger.Write(string.Format("{0}", mes));
        }


        #endregion
    }
}
