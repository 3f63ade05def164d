/*
 * Sends one HTTP request described by a ParseData object and returns the response as text, bytes,
 * a saved file path, cookies and an error message. The singleton's DownloadDirectly passes its
 * arguments to the nested executor's static DownloadDirectly. That method creates a fresh
 * executor, runs Execute either inline or on a worker thread it polls, and then shapes the outputs
 * according to Data.Responce. Execute borrows a client pair from HttpConnectionPoolZenvalorLib and
 * turns the cookies, URL, headers and body into an HttpRequestMessage, which it sends
 * synchronously. It then parses the returned cookies back into the cookie store, stores the
 * header, body or downloaded file, and gives the client pair back to the pool. Static
 * RequestNotify and ResponseNotify events show observers each exchange, tagged with a traffic
 * index shared by all instances.
 */
using Global.Browser;
using CyneRex.EventArguments.TrafficMonitor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonTypes.Helpers;
using Extreme.Net;
using Global.FileSystem;
using CyneRex.InterfacesLibrary.Enums.Http;
using NLog;
using Global;
using CommonTypes.Helpers.HttpLog;
using HttpMultipartParser;
using CyneRex.InterfacesLibrary.ProjectModel;

namespace CommonTypes
{
    /// <summary>
    /// Holds no request state of its own; the one public method hands every call to the nested
    /// executor, so every call gets its own request state.
    /// </summary>
    public class ResourceExecutorZenvalorLib : IResourceExecutor
    {
        /// <summary>
        /// The only instance, because the constructor below is private.
        /// </summary>
        public static readonly ResourceExecutorZenvalorLib Instance = new ResourceExecutorZenvalorLib();

        private ResourceExecutorZenvalorLib()
        {
        }

        /// <summary>
        /// Every argument reaches ResourceExecutorZL.DownloadDirectly unchanged, including the
        /// optional polling callback and the multipart handler choice.
        /// </summary>
        public void DownloadDirectly(Global.Browser.ParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired, out string cookie, out string error,
                bool needThread = false, bool needDoEvents = false, Func<bool> checkFunc = null, bool useLegacyMultipartHandler=true)
        {
            ResourceExecutorZL.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
        }

        /// <summary>
        /// Each instance carries the state of a single request: Execute fills the result
        /// properties, and the static DownloadDirectly reads them after the request finishes.
        /// </summary>
        public class ResourceExecutorZL
        {
            private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();
            /// <summary>
            /// Charset used to encode request bodies. It starts as utf-8 and is overwritten by a
            /// charset= value found in a non-POST Content-Type header or in ContentPostingType for
            /// POST requests.
            /// </summary>
            private string _encoding = "utf-8";

            public ResourceExecutorZL()
            {
            }
            private static readonly HttpLogger HttpLog = new HttpLogger();
            /// <summary>
            /// Set once in the static constructor from settings, and true when no settings object
            /// exists.
            /// </summary>
            private static readonly bool UseVerboseLogging;
            public string TmpResultPath;
            private static readonly FileHelper FileHelper = new FileHelper();

            /// <summary>
            /// Chooses between the line-splitting multipart builder and the one based on
            /// MultipartFormDataParser in Execute; DownloadDirectly sets it from its
            /// useLegacyMultipartHandler argument.
            /// </summary>
            internal bool UseLegacyMultipart = true;

            /// <summary>
            /// Execute sets this in its finally block, and ExecuteThread polls it to learn that the
            /// worker thread has finished, whether by success, error or abort.
            /// </summary>
            private bool _isExecuted = false;
            private DateTime _startTime;
            private StringBuilder _requestStringBuilder;
            /// <summary>
            /// Holds name=value pairs taken from response cookies. Execute clears it before
            /// building each request, so after repeated calls only the last response's cookies
            /// remain.
            /// </summary>
            private readonly List<string> _resultCookie = new List<string>();
            public bool IsError { get; private set; }
            /// <summary>
            /// Counter shared by every executor. Each Execute takes the next value so that
            /// observers can pair a RequestNotify with its ResponseNotify.
            /// </summary>
            private static volatile int _indexTraffic;

            public ParseData Data { get; set; }
            public int ResponseCode { get; set; }
            public string ResultHeader { get; set; }
            public string ResultString { get; set; }
            public string ResultPath { get; set; }
            public string ResultError { get; set; }
            public byte[] ResultBytes { get; private set; }
            private byte[] HeaderBytes { get; set; }

            /// <summary>
            /// Returns an empty string until something assigns the builder.
            /// </summary>
            public string RequestString { get { return _requestStringBuilder != null ? _requestStringBuilder.ToString() : string.Empty; } }
            /// <summary>
            /// Joins the collected cookies with "; ". For example, ["a=1", "b=2"] gives "a=1; b=2",
            /// and an empty list gives "".
            /// </summary>
            public string ResultCookie
            {
                get
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var cookie in _resultCookie)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append("; ");
                        }
                        sb.Append(cookie);
                    }

                    return sb.ToString();
                }
            }

            /// <summary>
            /// Read from settings in the static constructor with a default of true; it stays false
            /// when no settings object exists.
            /// </summary>
            static bool _useHttpConnectionPool = false;
            /// <summary>
            /// The lookbehind captures everything after "charset=". For example, "text/html;
            /// charset=windows-1251" yields "windows-1251"; callers trim the match.
            /// </summary>
            static Regex CharsetRegex = new Regex(@"(?<=.*charset\s*=).*");
            /// <summary>
            /// Captures the text between filename=" and the next quote.
            /// </summary>
            static Regex RegexpFileName = new Regex(@"(?<=filename=\"").*?(?=\"")");
            /// <summary>
            /// Captures the text between name=" and the next quote. Callers take the first match,
            /// which in a normal Content-Disposition line is the name attribute, since it comes
            /// before filename.
            /// </summary>
            static Regex RegexpName = new Regex(@"(?<=name=\"").*?(?=\"")");
            /// <summary>
            /// Captures what follows "Content-Type:" and any spaces or quotes, greedily, up to the
            /// last whitespace, quote or line break it can reach.
            /// </summary>
            static Regex RegexpType = new Regex(@"(?<=Content-Type:[\s\""]*).*(?=[\s\""\r\n])");
            /// <summary>
            /// Captures the rest of a Set-Cookie line, accepting either case for the S and the C.
            /// </summary>
            static Regex RegexSetCoolie = new Regex(@"(?<=[Ss]et-[Cc]ookie:\s*).*");
            /// <summary>
            /// Captures everything before the first '=', which is the cookie name in a Set-Cookie
            /// value.
            /// </summary>
            static Regex RegexName = new Regex(@".*?(?==)");

            /// <summary>
            /// Runs once per process before first use. Without a settings object, verbose logging
            /// is on and the connection pool flag stays false; otherwise both flags come from
            /// settings with defaults of false and true.
            /// </summary>
            static ResourceExecutorZL()
            {
                if (GlobalSettings.Settings != null)
                    UseVerboseLogging = GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Log", "LogHTTP", false);
                else
                    UseVerboseLogging = true;
                if (GlobalSettings.Settings != null)
                    _useHttpConnectionPool = GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Http", "ConnectionPool", true);
            }

            /// <summary>
            /// The event is static, so subscribers hear from every executor; the sender is the
            /// instance that raised it.
            /// </summary>
            public static event EventHandler<RequestNotifyEventArgs> RequestNotify;
            /// <summary>
            /// Execute calls this only when a subscriber exists and the request is not marked to
            /// ignore observer events.
            /// </summary>
            protected virtual void OnRequestNotify(RequestNotifyEventArgs e)
            {
                RequestNotify?.Invoke(this, e);
            }

            /// <summary>
            /// Static like RequestNotify; it is raised once per Execute after the response headers
            /// and cookies are known.
            /// </summary>
            public static event EventHandler<ResponseNotifyEventArgs> ResponseNotify;
            protected virtual void OnResponseNotify(ResponseNotifyEventArgs e)
            {
                ResponseNotify?.Invoke(this, e);
            }

            /// <summary>
            /// Runs one request and fills every out value on every path. On success the outputs
            /// come from the executor; on an empty or failed result they are "", null, 0 and "".
            /// The error text is always copied, and a thrown exception becomes its message.
            /// </summary>
            public static void DownloadDirectly(ParseData data, out string result, out byte[] bytes, out int respCode,
                out bool timeoutExpired, out string cookie, out string error, bool needThread = false, bool needDoEvents = false, Func<bool> fCheckFunc = null, bool useLegacyMultipartHandler=true)
            {
                // ExecuteThread takes the DownloadCheck delegate type, so the caller's Func<bool>
                // is wrapped. A null function stays null, which means the thread wait never stops
                // early.
                DownloadCheck checkFunc = null;
                if (fCheckFunc != null)
                    checkFunc = () =>
                    {
                        return fCheckFunc();
                    };
                try
                {
                    timeoutExpired = false;
                    // A new executor per call means no result properties or cookie lists are
                    // shared between concurrent downloads.
                    var executor = new ResourceExecutorZL { Data = data, UseLegacyMultipart = useLegacyMultipartHandler };
                    if (needThread)
                    {
                        // BeginInvoke runs ExecuteThread asynchronously while this thread polls.
                        // EndInvoke later rethrows any exception from that call into the catch
                        // block below.
                        AsyncMethodCallerThread methodCall = executor.ExecuteThread;

                        var annCall = methodCall.BeginInvoke(needDoEvents, checkFunc, null, null);

                        // Checks every 50 ms. Execute sets Data.IsAborted when the send times out
                        // or is cancelled, and that flag ends the wait before the call completes.
                        while (!annCall.IsCompleted && !timeoutExpired)
                        {
                            Thread.Sleep(50);
                            timeoutExpired = (executor.Data.IsAborted);
                        }

                        // EndInvoke is skipped when the abort flag ended the wait, so no exception
                        // from the asynchronous call reaches this method in that case.
                        if (!timeoutExpired)
                        {
                            methodCall.EndInvoke(annCall);
                        }
                    }
                    else
                    {
                        executor.Execute();
                        timeoutExpired = executor.Data.IsAborted;
                    }

                    // Success needs no error flag and at least one non-empty result among header,
                    // string and path. A response with an empty body in mode 1 therefore counts as
                    // no result and returns zeros.
                    if (!executor.IsError &&
                        (!string.IsNullOrEmpty(executor.ResultHeader) ||
                         !string.IsNullOrEmpty(executor.ResultString) ||
                         !string.IsNullOrEmpty(executor.ResultPath)))
                    {
                        // Builds the text result by mode. Mode 4 returns the file path only; mode
                        // 5 returns the header, CRLF and the path; every other mode returns the
                        // body, preceded by the header and CRLF when a header exists. For example,
                        // mode 3 with header "HTTP/1.1 200 OK" and body "<html>" gives "HTTP/1.1
                        // 200 OK\r\n<html>".
                        switch (executor.Data.Responce)
                        {
                            case 4:
                                result = executor.ResultPath;
                                break;
                            case 5:
                                result = $"{executor.ResultHeader}\r\n{executor.ResultPath}";
                                break;
                            default:
                                result = string.IsNullOrEmpty(executor.ResultHeader)
                                    ? executor.ResultString
                                    : $"{executor.ResultHeader}\r\n{executor.ResultString}";
                                break;
                        }

                        // Execute already filled ResultBytes with the body. Modes 2 and 5 replace
                        // it with the encoded header, mode 3 puts the header and CRLF before the
                        // body, and any other mode keeps the body alone.
                        if (data.NeedReturnResultBytes)
                        {
                            switch (executor.Data.Responce)
                            {
                                // only header
                                case 2:
                                case 5:
                                    executor.ResultBytes = executor.HeaderBytes.ToArray();
                                    break;
                                // header + content
                                case 3:
                                    executor.ResultBytes = executor.HeaderBytes
                                        .Concat(Encoding.ASCII.GetBytes("\r\n"))
                                        .Concat(executor.ResultBytes).ToArray();
                                    break;
                            }
                        }

                        bytes = executor.ResultBytes;
                        respCode = executor.ResponseCode;
                        // When cookies are not requested the output is null, which is different
                        // from the "" returned on failure.
                        cookie = data.NeedReturnResultCookie ? executor.ResultCookie : null;
                    }
                    else
                    {
                        result = "";
                        bytes = null;
                        respCode = 0;
                        cookie = "";
                    }
                    error = executor.ResultError;
                }
                catch (Exception ex)
                {
                    // Any exception leaves empty outputs. timeoutExpired reports the abort flag,
                    // or true when data itself is null.
                    timeoutExpired = data == null || data.IsAborted;;
                    result = "";
                    bytes = null;
                    respCode = 0;
                    cookie = "";
                    error = ex.Message;
                }
            }

            /// <summary>
            /// Signature used with BeginInvoke/EndInvoke in DownloadDirectly to run ExecuteThread
            /// asynchronously.
            /// </summary>
            public delegate void AsyncMethodCallerThread(bool needDoEvents, DownloadCheck checkFunc);
            /// <summary>
            /// Polled by ExecuteThread; returning true stops the wait.
            /// </summary>
            public delegate bool DownloadCheck();

            public delegate void AsyncMethodCaller();

            /// <summary>
            /// Starts Execute on a dedicated thread and waits by polling _isExecuted. With
            /// needDoEvents it sleeps 50 ms and pumps the Windows Forms message queue on each turn,
            /// so a UI thread stays responsive; otherwise it sleeps 15 ms. When checkFunc returns
            /// true the wait ends, but the worker thread keeps running Execute.
            /// </summary>
            public void ExecuteThread(bool needDoEvents=false, DownloadCheck checkFunc=null)
            {
                _isExecuted = false;
                var th = new Thread(Execute);
                th.Start();

                int sleepTime = needDoEvents ? 50 : 15;
                while (!_isExecuted)
                {
                    Thread.Sleep(sleepTime);
                    if (needDoEvents)
                    {
                        Application.DoEvents();
                    }
                    if (checkFunc != null && (checkFunc.Invoke()))
                        break;
                }
            }

            /// <summary>
            /// Runs the whole request on this instance. It borrows a client pair, converts the
            /// cookies, URL, headers and body, sends synchronously, and builds ResultHeader and the
            /// cookies. It then fills ResultString, ResultPath and ResultBytes by Data.Responce.
            /// Errors are recorded in IsError and ResultError instead of being thrown.
            /// </summary>
            public void Execute()
            {
                // The pair is obtained before the try block so the finally block can always return
                // it. Item1 is the client that sends the request and owns Timeout; Item2 carries
                // per-request handler settings such as cookies, redirects, the download path and
                // timeouts.
                var clientTuple = HttpConnectionPoolZenvalorLib.Instance.GetHttp(Data);
                try
                {
                    DateTime curTime = DateTime.Now;
                    _startTime = curTime;
                    ResponseCode = 0;
                    int countOfTry = 0;

                    string tmpPath = string.Empty;
                    // Clears the results of any earlier run, because Execute(int) and the
                    // file-path helpers reuse the same instance.
                    ResultPath = string.Empty;
                    ResultString = string.Empty;
                    ResultHeader = string.Empty;
                    Data.IsAborted = false;
                    IsError = false;
                    ResultError = "";
                    int timeout = 0;
                    var url = Data.TargetAddress;
                    // Normalizes the charset name. Null, empty and "utf8" in any case become
                    // "UTF-8", and anything else passes through, for example "windows-1251". This
                    // name encodes the multipart text parts and HeaderBytes, while _encoding
                    // encodes the plain bodies.
                    var encoding = string.IsNullOrEmpty(Data.Encoding) ? "UTF-8" : Data.Encoding.Equals("utf8", StringComparison.OrdinalIgnoreCase) ? "UTF-8" : Data.Encoding;
                    // Read once here. When nobody listens to RequestNotify, the copy of the
                    // request body in statReqBody is never built.
                    bool observerEventDisabled = (RequestNotify == null);
                    StringBuilder statReqBody = new StringBuilder();
                    // Wraps the counter before it would overflow. Interlocked.Increment then gives
                    // this request its index atomically.
                    if (_indexTraffic == Int32.MaxValue)
                    {
                        _indexTraffic = 0;
                    }
                    int indexTraffic = Interlocked.Increment(ref _indexTraffic);
                    // With a shared container, its content is refreshed and wrapped. Otherwise a
                    // local container is built from Data.Cookies split on ';', so "a=1; b=2" gives
                    // two entries.
                    Data.CookieContainer?.Refresh();

                    var cookies = Data.CookieContainer != null ? new CookieContainerBase(Data.CookieContainer) : new CookieContainerLocal(Data.Cookies?.Split(new string[]{";"}, StringSplitOptions.RemoveEmptyEntries));
                    string domain = string.Empty;

                        System.Uri uri;
                        try {
                            uri = new System.Uri(url);
                        }
                        catch {
                            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                            {
                                url = "http://" + url;
                            }
                            uri = new System.Uri(url);
                        }
                        // IdnMapping turns non-ASCII host labels into punycode, so the request
                        // goes to an ASCII host; the authority includes any port.
                        System.Globalization.IdnMapping mapping = new System.Globalization.IdnMapping();
                        var punycodeAuthority = mapping.GetAscii(uri.Authority);
                        if(Data.UseOriginalUrl) {
                          url = uri.Scheme + "://" + punycodeAuthority + url.Substring((uri.Scheme+"://"+uri.Authority).Length);
                        }
                        else {
                          url = uri.Scheme + "://" + punycodeAuthority + uri.PathAndQuery;
                        }
                        // The host comes from the URI parsed before the rebuild. RequestNotify
                        // reports it as the domain.
                        domain = uri.Host;
                        uri = new System.Uri(url);

                        HttpRequestMessage httpWebRequest = null;

                        // Defaults to GET, so an enum value the switch does not list is sent as
                        // GET. PATCH has no static property on HttpMethod and is built from its
                        // name.
                        var httpMethod = System.Net.Http.HttpMethod.Get;
                    if (countOfTry > 0)
                    {
                        httpMethod = System.Net.Http.HttpMethod.Get;
                    }

                    else
                        switch (Data.HttpMethod)
                        {
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.HEAD:
                                httpMethod = System.Net.Http.HttpMethod.Head;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.DELETE:
                                httpMethod = System.Net.Http.HttpMethod.Delete;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.GET:
                                httpMethod = System.Net.Http.HttpMethod.Get;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST:
                                httpMethod = System.Net.Http.HttpMethod.Post;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.TRACE:
                                httpMethod = System.Net.Http.HttpMethod.Trace;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.OPTIONS:
                                httpMethod = System.Net.Http.HttpMethod.Options;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PUT:
                                httpMethod = System.Net.Http.HttpMethod.Put;
                                break;
                            case CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PATCH:
                                httpMethod = new System.Net.Http.HttpMethod("PATCH");
                                break;
                        }
                        httpWebRequest = new System.Net.Http.HttpRequestMessage(httpMethod, uri);

                        // Copies every cookie of every domain into a new
                        // System.Net.CookieContainer. If a cookie is rejected by the Cookie
                        // constructor or by Add, it is logged at Trace level and left out, so one
                        // bad cookie does not fail the request.
                        var container = new System.Net.CookieContainer();
                    _resultCookie.Clear();
                    foreach (string domainIndex in cookies.Domains)
                        {
                            var cookieCollection = cookies.Get(domainIndex).ToList();
                        if (cookieCollection != null && cookieCollection.Any())
                        {
                            foreach (var c in cookieCollection)
                            {
                                try
                                {
                                    container.Add(new System.Net.Cookie(c.Name, c.Value, c.Path, c.Host){Secure = c.IsSecure, HttpOnly = c.IsHttpOnly});
                                }
                                catch (Exception ex)
                                {
                                    Log.Trace(ex, "Corrupted cookie in ResourceExecutorZL http request");
                                }
                            }
                            
                        }
                        }

                        // DefaultItems of a local container are added with the fixed host string
                        // below instead of a host of their own.
                        if (cookies is CookieContainerLocal cookieContainer)
                        {
                            foreach (var defaultItem in cookieContainer.DefaultItems)
                            {
                          container.Add(new System.Net.Cookie(
                              defaultItem.Name, defaultItem.Value, defaultItem.Path, 
                              "cynerex-workaround-to-add-cookie-to-every-domain.fml") {
                            Secure = defaultItem.IsSecure,
                            HttpOnly = defaultItem.IsHttpOnly
                          });
                            }
                        }

                    // Replaces whatever container the pooled handler held for an earlier borrower.
                    clientTuple.Item2.CookieContainer = container;

                    

                        // Modes 4 and 5 make the handler stream the body into a temporary file.
                        // Other modes clear the path so a pooled handler does not write into a
                        // file left by an earlier request.
                        if (Data.Responce == 4 || Data.Responce == 5)
                        {
                            if (!String.IsNullOrEmpty(tmpPath))
                            {
                                try
                                {
                                    File.Delete(tmpPath);
                                }
                                catch (Exception ex)
                                {
                                    Log.Trace(ex, "Remove old file");
                                }
                            }
                            // A name derived from the URL with ".download" appended, in the
                            // downloads directory.
                            tmpPath = GetTmpFilePath();
                            clientTuple.Item2.PathToDownloadFileTo = tmpPath;

                        }
                        else
                        {
                            clientTuple.Item2.PathToDownloadFileTo = null;
                        }

                        if (Data.UserAgent != null)
                        {
                            var _ua = Data.UserAgent.Split(new string[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                            if (_ua.Length > 1)
                            {
                                List<string> lst = _ua.ToList();
                                Data.UserAgent = lst[0];
                                
                                lst.RemoveAt(0);

                                if (Data.AdditionalHeaders != null)
                                {
                                    // Walks backwards so that RemoveAt does not shift entries that
                                    // have not been visited yet. The name match with StartsWith is
                                    // case-sensitive.
                                    for (int i = lst.Count - 1; i >= 0; i--)
                                    {
                                        var l = lst[i];
                                        string[] parts = l.Split(new string[] {":"}, StringSplitOptions.RemoveEmptyEntries);
                                        if (Data.AdditionalHeaders.Any((h => h.StartsWith(parts[0]))))
                                        {
                                            lst.RemoveAt(i);
                                        }
                                    }

                                    lst.AddRange(Data.AdditionalHeaders);
                                }

                                Data.AdditionalHeaders = lst.ToArray();
                            }

                            // An explicit User-Agent header in AdditionalHeaders, matched
                            // case-insensitively, takes precedence, and the UserAgent property is
                            // then ignored.
                            var addUA = true;
                            if (Data.AdditionalHeaders != null)
                            {
                                if (Data.AdditionalHeaders.FirstOrDefault(h => h.ToLower().StartsWith("user-agent:")) != null)
                                addUA = false;
                            }

                            if (addUA)
                            {
                                // Removes a "User-Agent:" prefix, so "User-Agent: Foo" becomes
                                // "Foo". The value starts after the first colon, with leading
                                // spaces trimmed.
                                if ((Data.UserAgent != System.String.Empty) && (Data.UserAgent.ToLower().StartsWith("user-agent:")))
                                {
                                    var UAHelp = Data.UserAgent;
                                    var progressHelp = UAHelp.Split(new string[] {":"}, StringSplitOptions.None);
                                    string Name1 = progressHelp[0];
                                    string Value1 = UAHelp.Substring(Name1.Length + 1).TrimStart(' ');
                                    Data.UserAgent = Value1;
                                }

                                // A non-empty agent goes through the validating Add, which throws
                                // on an invalid value, and that ends the request in the generic
                                // catch. An empty agent is added without validation.
                                if (Data.UserAgent != "")
                                    httpWebRequest.Headers.Add("User-Agent", Data.UserAgent);
                                else
                                    httpWebRequest.Headers.TryAddWithoutValidation("User-Agent", Data.UserAgent);
                            }

                        }


                        // Unless RemoveDefaultHeaders is set, a null header list becomes the three
                        // defaults below. Otherwise each missing Accept, Accept-Encoding or
                        // Accept-Language, judged by a case-insensitive name prefix, is appended
                        // after the caller's headers.
                        if (!Data.RemoveDefaultHeaders)
                        {
                            if (Data.AdditionalHeaders == null)
                            {
                                Data.AdditionalHeaders = new []
                                {
                                    "Accept: text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8",
                                    "Accept-Encoding: gzip, deflate",
                                    "Accept-Language: en-US,en;q=0.5"
                                };
                            }
                            else
                            {
                                var headers = Data.AdditionalHeaders.ToList();
                                if(!headers.Any(h => h.StartsWith("accept:", StringComparison.OrdinalIgnoreCase)))
                                    headers.Add("Accept: text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                                if (headers.FindIndex(h => h.StartsWith("accept-encoding:", StringComparison.OrdinalIgnoreCase)) < 0)
                                    headers.Add("Accept-Encoding: gzip, deflate");
                                if (!headers.Any(h => h.StartsWith("accept-language:", StringComparison.OrdinalIgnoreCase)))
                                    headers.Add("Accept-Language: en-US,en;q=0.5");
                                Data.AdditionalHeaders = headers.ToArray();
                            }
                        }

                        


                        // Collects headers that the request header collection rejects, such as
                        // content headers like Content-Type. They are moved onto the body content
                        // later, if there is a body.
                        var notDefaultHeaders = new List<(string name, string value)>();

                        if (Data.AdditionalHeaders != null
                            || Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST)
                        {
                            if (Data.AdditionalHeaders != null)
                            {
                                foreach (var header in Data.AdditionalHeaders)
                                {
                                    if (!String.IsNullOrEmpty(header))
                                    {
                                        // For POST the Content-Type header is skipped because
                                        // ContentPostingType decides it. For other methods its
                                        // charset goes into _encoding, and the header is still
                                        // offered to Add below.
                                        if (header.ToLower().StartsWith("content-type:"))
                                        {
                                            if (Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST)
                                            {
                                                continue;
                                            }
                                            var contentTypeArr = header.ToLower().Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
                                            foreach (string s in contentTypeArr)
                                            {
                                                if (CharsetRegex.IsMatch(s))
                                                {
                                                    _encoding = CharsetRegex.Match(s).Value.Trim();
                                                }
                                            }
                                        }
                                        // The name is the text before the first ':' and the value
                                        // is everything after it, with leading spaces trimmed. For
                                        // example, "X-Token: a:b" gives name "X-Token" and value
                                        // "a:b". A header without any colon makes Substring throw,
                                        // and the generic catch records that as the request error.
                                        string[] progress = header.Split(new string[] {":"}, StringSplitOptions.None);
                                        string Name = progress[0];

                                        string Value = header.Substring(progress[0].Length + 1).TrimStart(' ');
                                        try
                                        {
                                            httpWebRequest.Headers.Add(Name, Value);
                                        }
                                        catch
                                        {
                                            notDefaultHeaders.Add((Name, Value));
                                        }
                                    }
                                }
                            }
                            // For POST the charset comes from ContentPostingType. For example,
                            // "application/x-www-form-urlencoded; charset=windows-1251" sets
                            // _encoding to "windows-1251".
                            if (Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST)
                            {
                                var contentTypeArr = Data.ContentPostingType.ToLower().Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string s in contentTypeArr)
                                {
                                    if (CharsetRegex.IsMatch(s))
                                    {
                                        _encoding = CharsetRegex.Match(s).Value.Trim();
                                    }
                                }

                            }

                        }

                        HttpContent content = null;

                    // POST, PUT and PATCH always get a body. DELETE gets one only when string or
                    // byte content is non-empty, and other methods never do.
                    if (Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.POST
                         || Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PUT
                         || Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.PATCH
                         || (Data.HttpMethod == CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.DELETE &&
                        (!string.IsNullOrEmpty(Data.Content) || (Data.BytesContent != null && Data.BytesContent.Length > 0))))
                    {
                            #region Add content

                            // The content type prefix is compared case-insensitively to choose the
                            // multipart builder, then octet-stream, then the generic body.
                            if (Data.ContentPostingType.ToLower().StartsWith("multipart/form-data"))
                        {
                            if (UseLegacyMultipart)
                            {
                                // The legacy multipart builder reads parts from text, so byte-only
                                // content is rejected with an exception.
                                if (string.IsNullOrEmpty(Data.Content) && Data.BytesContent != null) throw new Exception("Http request with multipart/form-data content type needs string as content.");

                                if (!String.IsNullOrEmpty(Data.Content))
                                {
                                    var masWord = Data.Content.Split(new string[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                                    string[] progressType = Data.ContentPostingType.Split(';');
                                    string bound = string.Empty;
                                    // The boundary is the value after '=' in the second ';'
                                    // segment of ContentPostingType, so "multipart/form-data;
                                    // boundary=XyZ" gives "XyZ". Without one, the first content
                                    // line must start with "--": "--XyZ" gives "XyZ", and any
                                    // other first line throws.
                                    if (progressType.Length > 1)
                                    {
                                        string[] progress = progressType[1].Split(new char[] {'='}, 2);

                                        if (progress.Length > 1)
                                        {
                                            bound = progress[1].Trim();
                                        }
                                    }
                                    if (String.IsNullOrEmpty(bound))
                                    {
                                        var str = masWord.First();
                                        if (!str.StartsWith("--"))
                                            throw new Exception("The request has the wrong Boundary value");

                                        bound = str.Substring(2, str.Length - 2);
                                    }
                                    var formContent = new MultipartFormDataContent(bound);
                                    content = formContent;
                                    // The boundary parameter is rewritten without quotes, so the
                                    // Content-Type header shows the same boundary text that the
                                    // parts are built around.
                                    var commaFirstParameter = content.Headers.ContentType.Parameters.First(o => o.Name == "boundary");
                                    commaFirstParameter.Value = commaFirstParameter.Value.Replace("\"", String.Empty);

                                    // Splitting on "--boundary" and on the bare boundary gives one
                                    // piece per part. Leftover pieces such as the closing "--"
                                    // contain no name and are skipped by the checks below.
                                    var splitedContent = Data.Content.Split(new[] {"--" + bound, bound}, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (var s in splitedContent)
                                    {


                                        var WordName = RegexpName.Match(s);
                                        var WordPath = RegexpFileName.Match(s);

                                        // The first name="..." value has its line breaks removed
                                        // and is wrapped in double quotes, then used as the part
                                        // name.
                                        string stringContentName =
                                            @"""" +
                                            WordName.Value
                                                .Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Trim() + @"""";


                                        // A filename part is treated as a reference to a local
                                        // file. The last non-empty line after the Content-Type
                                        // line is read as a path on disk, and that file's bytes
                                        // are sent under its own file name. When that line is
                                        // blank, an empty MultipartContent carrying only the
                                        // content type is added instead. A part with a filename
                                        // but no single Content-Type split adds nothing.
                                        if (WordPath.Success)
                                        {
                                            string[] strContentType = Regex.Split(s, @"(?<=Content-Type:).*(?=[\r\n])");

                                            if (strContentType.Length == 2)
                                            {
                                                string[] bufContentType = strContentType[1]
                                                    .Split(new string[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);

                                                string buf = null;
                                                if (bufContentType.Length != 0)
                                                {
                                                    buf = bufContentType[bufContentType.Length - 1];
                                                }


                                                if (buf != null)
                                                {
                                                    buf = buf.Trim();
                                                    string contetType = RegexpType.Match(s).Value
                                                    .Replace("\r", "").Replace("\n", "").Replace("\r\n", "").Trim();

                                                    if (string.IsNullOrEmpty(buf))
                                                    {
                                                        formContent.Add(new MultipartContent(contetType), stringContentName);
                                                        if (!observerEventDisabled)
                                                        {
                                                            statReqBody.AppendLine("--"+bound);
                                                            statReqBody.AppendLine("Content-Disposition: form-data; name=" + stringContentName);
                                                            statReqBody.AppendLine();
                                                            statReqBody.AppendLine(contetType);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var file = new FileInfo(buf);

                                                        // A missing file aborts the whole request with an
                                                        // IOException, which becomes ResultError.
                                                        if (!file.Exists)
                                                            throw new IOException("File not found exception: " + file.FullName);

                                                        var fName = file.Name;
                                                        var fileBytes = File.ReadAllBytes(buf);
                                                        var fileContent = new ByteArrayContent(fileBytes);

                                                        if (!string.IsNullOrEmpty(contetType))
                                                            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contetType);

                                                        formContent.Add(fileContent, stringContentName, fName);

                                                        if (!observerEventDisabled)
                                                        {
                                                            statReqBody.AppendLine("--"+bound);
                                                            statReqBody.AppendLine("Content-Disposition: form-data; name=" + stringContentName + "; filename=\"" + fName + "\"");
                                                            statReqBody.AppendLine("Content-Type: " + contetType);
                                                            statReqBody.AppendLine();
                                                            // At most 1,000,000 bytes of the file, decoded as
                                                            // UTF-8, go into the observer's copy of the request
                                                            // body.
                                                            statReqBody.AppendLine(Encoding.UTF8.GetString(fileBytes,0, Math.Min(fileBytes.Length, 1000000)));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else if (WordName.Success)
                                        {
                                            string strContent = s.Substring(WordName.Index + WordName.Length + 1).Trim();
                                            string addedParam = @"Content-Disposition: form-data; name=" + stringContentName;
                                            Encoding partEncoding = Encoding.GetEncoding(encoding);
                                            if (partEncoding.Equals(Encoding.UTF8))
                                            {
                                                formContent.Add(new CleanUtf8HttpContent(strContent),
                                                stringContentName);
                                            }
                                            else
                                            {
                                                formContent.Add(new StringContent(strContent, partEncoding), stringContentName);
                                            }
                                            if (!observerEventDisabled)
                                            {
                                                statReqBody.AppendLine("--"+bound);
                                                statReqBody.AppendLine(addedParam);
                                                statReqBody.AppendLine();
                                                statReqBody.AppendLine(strContent);
                                            }
                                        }
                                    }
                                    // Closes the observer's copy of the body with the final
                                    // boundary marker.
                                    statReqBody.AppendLine("--" + bound + "--");
                                }

                            }
                            else
                            {
                                // Unlike the legacy path, quotes are removed from the declared
                                // boundary. If no boundary is declared and the content has no
                                // first line, hasBoundary turns false, no content is created, and
                                // the request is sent without a body.
                                string[] progressType = Data.ContentPostingType.Split(';');
                                string bound = string.Empty;
                                var hasBoundary = true;
                                if (progressType.Length > 1)
                                {
                                    string[] progress = progressType[1].Split(new char[] {'='}, 2);

                                    if (progress.Length > 1)
                                    {
                                        bound = progress[1].Trim();
                                        bound = bound.Replace("\"", "");
                                    }
                                }

                                if (String.IsNullOrEmpty(bound))
                                {
                                    var str = Data.Content.Split(new string[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                    if (String.IsNullOrEmpty(str))
                                        hasBoundary = false;
                                    else
                                    {
                                        if (!str.StartsWith("--"))
                                            throw new Exception("The request has the wrong Boundary value");

                                        bound = str.Substring(2, str.Length - 2);
                                    }
                                }

                                if (hasBoundary)
                                {
                                    var formContent = new MultipartFormDataContent(bound);
                                    content = formContent;
                                    var commaFirstParameter = content.Headers.ContentType.Parameters.First(o => o.Name == "boundary");
                                    commaFirstParameter.Value = commaFirstParameter.Value.Replace("\"", String.Empty);

                                    // get content bytes
                                    var fArr = Data.BytesContent == null; 
                                    // Raw bytes are preferred. Otherwise the string is encoded
                                    // with _encoding, and MultipartFormDataParser decodes the
                                    // result using the charset from Data.Encoding.
                                    var cArr = Data.BytesContent ?? Encoding.GetEncoding(_encoding).GetBytes(Data.Content);
                                    if (cArr.Length != 0)
                                    {
                                        MultipartFormDataParser parser = new MultipartFormDataParser(new MemoryStream(cArr), Encoding.GetEncoding(encoding));

                                        // Each parsed field is added again with its name in
                                        // quotes, using CleanUtf8HttpContent for UTF-8 and
                                        // StringContent for other charsets.
                                        foreach (ParameterPart kvp in parser.Parameters)
                                        {
                                            string key = @"""" + kvp.Name + @"""";
                                            Encoding partEncoding = Encoding.GetEncoding(encoding);
                                            if (partEncoding.Equals(Encoding.UTF8))
                                            {
                                                formContent.Add(new CleanUtf8HttpContent(kvp.Data),
                                                key);
                                            }
                                            else
                                            {
                                                formContent.Add(new StringContent(kvp.Data, partEncoding), key);
                                            }
                                        }

                                        foreach (FilePart file in parser.Files)
                                        {
                                            string ext = Path.GetExtension(file.FileName);
                                            var fileContentType = ext != "" && file.ContentType != "text/plain"
                                                ? file.ContentType
                                                : MimeTypeMap.GetMimeType(ext);
                                            using (var ms = new MemoryStream())
                                            {
                                                file.Data.CopyTo(ms);
                                                byte[] fileBytes = ms.ToArray();

                                                // When the body came from a string, each file part's
                                                // data is read as a path and the bytes of that file
                                                // are sent; a missing file throws IOException. When
                                                // the body came from BytesContent, the parsed file
                                                // data is sent unchanged.
                                                if (fArr)
                                                {
                                                    var fPath = Encoding.GetEncoding(_encoding).GetString(fileBytes);
                                                    if (!File.Exists(fPath))
                                                        throw new IOException("File not found exception: " + fPath);;
                                                    fileBytes = File.ReadAllBytes(fPath);
                                                }

                                                formContent.Add(new ByteArrayContent(fileBytes), file.Name, file.FileName);
                                            }
                                        }
                                    }
                                }
                            }
                            
                        }

                        else if (Data.ContentPostingType.ToLower().StartsWith("application/octet-stream"))
                        {
                            // get content bytes
                            byte[] cArr = Data.BytesContent ?? Encoding.GetEncoding(_encoding).GetBytes(Data.Content);

                            // if content is path
                            if (!String.IsNullOrEmpty(Data.Content))
                            {
                                string path = String.Empty;
                                try
                                {
                                    path = Path.GetFullPath(Data.Content);
                                }
                                catch {}
                                if (!String.IsNullOrEmpty(path))
                                {
                                    if(File.Exists(path))
                                        try
                                        {
                                            cArr = File.ReadAllBytes(path);
                                        }
                                        catch { }
                                }
                            }

                            content = new ByteArrayContent(cArr);
                            if (!observerEventDisabled)
                            {
                                statReqBody.Append(Encoding.UTF8.GetString(cArr,0, Math.Min(cArr.Length, 1000000)));
                            }

                            // The whole ContentPostingType string is used as the media type.
                            content.Headers.ContentType = new MediaTypeHeaderValue(Data.ContentPostingType);
                        }
                        else
                        {
                            // get content bytes
                            byte[] cArr = Data.BytesContent ?? Encoding.GetEncoding(_encoding).GetBytes(Data.Content);

                            if (Data.BytesContent != null)
                            {
                                content = new ByteArrayContent(Data.BytesContent);
                            }
                            else {
                                content = new StringContent(Data.Content, Encoding.GetEncoding(_encoding));

                            }
                            if (!observerEventDisabled)
                            {
                                statReqBody.Append(Encoding.UTF8.GetString(cArr,0, Math.Min(cArr.Length, 1000000)));
                            }


                            // If ContentPostingType cannot be parsed, only a warning is logged and
                            // the content keeps the Content-Type it was created with.
                            try
                            {
                                content.Headers.ContentType = MediaTypeHeaderValue.Parse(Data.ContentPostingType);
                                
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex);
                            }
                        }
                        #endregion
                    }
                    // Rejected request headers move to the content. Content-Length is left out
                    // because the content reports its own length. Without a body, these headers
                    // are dropped.
                    if (content != null)
                    {
                        foreach ((string Name, string Value) in notDefaultHeaders)
                        {
                            if(Name.ToLower() != "content-length")
                                content.Headers.Add(Name, Value);
                        }

                        httpWebRequest.Content = content;
                    }

                    // The handler calls InvokeWhenHeadersAreCreated with the header text it
                    // builds. The alreadySent flag makes sure only one RequestNotify is raised
                    // even if that callback runs more than once. The Cookie header value is
                    // captured before sending.
                    if (!observerEventDisabled && RequestNotify != null)
                    {
                        if (!Data.IgnoreObserverEvents)
                        {
                            bool alreadySent = false;
                            var cookieStr = container.GetCookieHeader(uri);
                            clientTuple.Item2.InvokeWhenHeadersAreCreated = (s) =>
                            {
                                if (!alreadySent)
                                {
                                    alreadySent = true;
                                    OnRequestNotify(new RequestNotifyEventArgs(
                                        indexTraffic,
                                        TimeUtils.ToSecondsSinceEpoch(DateTime.Now),
                                        Data.HttpMethod.ToString(),
                                        url,
                                        domain,
                                        uri.Query,
                                        s,
                                        statReqBody.ToString(),
                                        cookieStr,
                                        Data.ProxyProtocol.ToString(),
                                        Data.ProxyLogin,
                                        Data.ProxyPassword,
                                        Data.ProxyAddress,
                                        Data.ProxyPort.ToString()));
                                }
                            };
                        }
                        observerEventDisabled = true;
                    }

                    // A RedirectCount of zero or less turns redirects off whatever UseRedirect
                    // says. Otherwise the count becomes the limit and UseRedirect decides whether
                    // redirects are followed.
                    if (Data.RedirectCount <= 0) 
                    {
                        clientTuple.Item2.AllowAutoRedirects = false;

                    }
                    else
                    {
                        clientTuple.Item2.MaxRedirectCount = Data.RedirectCount;
                        clientTuple.Item2.AllowAutoRedirects = Data.UseRedirect;

                    }


                    // The client's Timeout setter can throw, for example once a client has already
                    // sent a request. The exception is swallowed, and the handler-level timeouts
                    // set next still apply.
                    timeout = Data.Timeout;
                    try
                    {
                        clientTuple.Item1.Timeout = TimeSpan.FromMilliseconds(timeout);
                    }
                    catch { }
                    clientTuple.Item2.SetTimeouts(TimeSpan.FromMilliseconds(timeout));
                    clientTuple.Item2.MaxContentLength = Data.MaxContentLength;

                    // The header list is passed to the handler as HeadersOrder.
                    clientTuple.Item2.HeadersOrder = Data.AdditionalHeaders;

                    HttpResponseMessage httpWebResponse = null;
                    try
                    {
                        // The send blocks on .Result, so failures come wrapped in an
                        // AggregateException, which is why InnerException is checked. A timeout or
                        // cancellation sets IsAborted and disposes both parts of the pair. The
                        // pair is then set to null so the finally block does not return it to the
                        // pool. Any other failure is rethrown to the catch blocks below.
                        httpWebResponse = clientTuple.Item1.SendAsync(httpWebRequest).Result;
                    }
                    catch (Exception ex1)
                    {
                        if (ex1.InnerException is TaskCanceledException || ex1.InnerException is TimeoutException || ex1 is TaskCanceledException || ex1 is TimeoutException)
                        {
                            Data.IsAborted = true;
                            clientTuple.Item1?.Dispose();
                            clientTuple.Item2?.Dispose();
                            clientTuple.Item1 = null;
                            clientTuple.Item2 = null;
                        }
                        else throw;
                    }

                    if (httpWebResponse != null)
                    {
                        // ResultHeader is built from the human-readable request lines of
                        // LastRequestData. Then comes the status line and the response and content
                        // headers, with each header's values joined without a separator, for
                        // example "HTTP/1.1 200 OK\r\nServer: x\r\nContent-Type: text/html". Last
                        // come Set-Cookie lines for the new cookies.
                        ResponseCode = (int)httpWebResponse.StatusCode;
                        var amagicalwebheaders = string.Join(Environment.NewLine,  httpWebResponse.Headers.Select(h => h.Key + ": " + string.Join("", h.Value)));

                        if (httpWebResponse.Content != null)
                        {
                            var headerMagic = string.Join(Environment.NewLine,  httpWebResponse.Content.Headers.Select(h => h.Key + ": " + string.Join("", h.Value)));
                            if (!string.IsNullOrWhiteSpace(headerMagic))
                            {
                                amagicalwebheaders += Environment.NewLine + headerMagic;

                            }
                        }

                        AdditionalRequestData lastRequestData = clientTuple.Item2.LastRequestData;
                        var lastRequestHumanString = lastRequestData.GetHumanReadableData();
                        ResultHeader += string.Join(Environment.NewLine,  lastRequestHumanString);
                        if(lastRequestHumanString.Count>0) {
                          ResultHeader += "\r\n";
                        }
                        ResultHeader += string.Format("HTTP/{0} {1} {2}\r\n{3}\r\n", httpWebResponse.Version, ResponseCode, httpWebResponse.ReasonPhrase, amagicalwebheaders);

                        

                        foreach (var setCookie in lastRequestData.GetNewCookies())
                            ResultHeader+="Set-Cookie: " + setCookie + Environment.NewLine;


                        // The header bytes use the charset from Data.Encoding. DownloadDirectly
                        // uses them for modes 2, 3 and 5.
                        HeaderBytes = Encoding.GetEncoding(encoding).GetBytes(ResultHeader);

                        // Cookies are parsed one response block at a time, and each "HTTP/" line
                        // starts a new block. A Location line sets the URL of the next block, so
                        // redirect hops get the right URL. For lines "HTTP/1.1 302", "Location:
                        // /b", "HTTP/1.1 200", "Set-Cookie: x=1", the first block is parsed
                        // against the request URL and the second against "/b". Request lines
                        // before the first status line are discarded.
                        if (!String.IsNullOrWhiteSpace(amagicalwebheaders))
                        {

                            var lines = ResultHeader.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            string currentUrl = null;
                            string finalUrl = url;
                            var httpResponseLines = new List<string>();
                            string locationHeader = "location:";
                            var curStepCookies = new List<ICookieItem>();
                            foreach (var line in lines)
                            {
                                if(line.StartsWith("HTTP/"))
                                {
                                    if (currentUrl != null)
                                    {
                                        curStepCookies.AddRange(cookies.ParseHeaders(httpResponseLines, currentUrl));
                                    }
                                    httpResponseLines.Clear();
                                    currentUrl = finalUrl;
                                }
                                else if (line.ToLower().StartsWith(locationHeader))
                                {
                                    finalUrl = line.Substring(locationHeader.Length).Trim(' ');
                                }
                                httpResponseLines.Add(line);
                            }
                            if (currentUrl != null)
                            {
                                curStepCookies.AddRange(cookies.ParseHeaders(httpResponseLines, currentUrl));
                            }


                            // The parsed cookies feed ResultCookie and are also merged back into
                            // the working cookie store.
                            foreach (var cookieItem in curStepCookies)
                            {
                                _resultCookie.Add(cookieItem.Name + "=" + cookieItem.Value);
                            }

                            
                            cookies.Add(curStepCookies);
                        }

                    }
                    else
                    {
                        ResultHeader = string.Empty;
                    }
                    // Only a caller-supplied shared container receives the new cookies;
                    // Data.Cookies is not updated.
                    Data.CookieContainer?.Add(cookies);

                        // Set-Cookie values are deduplicated by cookie name, with the last one
                        // winning, and kept in name order by the SortedList. For example, "a=1",
                        // "b=2", "a=3" gives "a=3" and "b=2". The response body is included only
                        // for modes other than 4 and 5, whose bodies go to a file.
                        if (ResponseNotify != null)
                        {
                            MatchCollection setCookies = RegexSetCoolie.Matches(ResultHeader);
                            SortedList<string, string> sortCookie = new SortedList<string, string>();
                            foreach (Match match in setCookies)
                            {
                                if (match.Success)
                                {
                                    var mv = match.Value.Trim();
                                    Match matchName = RegexName.Match(mv);
                                    if (matchName.Success)
                                    {
                                        var mpre = matchName.Value.Trim();
                                        if (sortCookie.ContainsKey(mpre)) sortCookie[mpre] = mv;
                                        else sortCookie.Add(mpre, mv);
                                    }
                                }
                            }
                            var cookieeee = string.Join(Environment.NewLine, sortCookie.Values);

                            var headCount = httpWebResponse?.Headers?.Count() ?? 0;
                            StringBuilder resHeaders = new StringBuilder();
                            if (headCount != 0)
                            {
                                foreach (var header in httpWebResponse.Headers)
                                {
                                    resHeaders.Append(header.Key + ": ");
                                    var value = Extreme.Net.Http.GetHeaderValue(header);
                                    resHeaders.Append(value);
                                    resHeaders.AppendLine();

                                }
                            }

                            if ((httpWebResponse?.Content?.Headers?.Count() ?? 0) != 0)
                                foreach (var header in httpWebResponse.Content.Headers)
                                {
                                    resHeaders.Append(header.Key + ": ");
                                    var value = Extreme.Net.Http.GetHeaderValue(header);
                                    resHeaders.Append(value);
                                    resHeaders.AppendLine();

                                }
                            if (!Data.IgnoreObserverEvents)
                            {
                              OnResponseNotify(new ResponseNotifyEventArgs(indexTraffic, (uint)ResponseCode,
                                                                           resHeaders.ToString(), httpWebResponse?.Content != null && (Data.Responce != 4 && Data.Responce != 5) ? httpWebResponse.Content.ReadAsByteArrayAsync().Result : null, cookieeee));
                            }

                        }

                        

                        // Mode 4 must compute ResultPath while ResultHeader is still filled,
                        // because GetFilePath reads it, and only then clear the header. Modes 4
                        // and 5 move the temporary download to that path when the file exists.
                        switch (Data.Responce)
                        {
                            // Content only
                            case 1:
                                ResultHeader = string.Empty;
                                ResultString = EncodingHelper.ReadAsString(httpWebResponse?.Content);
                                ResultPath = string.Empty;
                                break;
                            // Header only
                            case 2:
                                ResultString = string.Empty;
                                ResultPath = string.Empty;
                                break;
                            // Header + content
                            case 3:
                                ResultString = EncodingHelper.ReadAsString(httpWebResponse?.Content);
                                ResultPath = string.Empty;
                                break;
                            // Path
                            case 4:
                                if(httpWebResponse != null)
                                    ResultPath = GetFilePath();
                                if (File.Exists(tmpPath))
                                    File.Move(tmpPath, ResultPath);
                                ResultHeader = string.Empty;
                                ResultString = string.Empty;
                                break;
                            // headers + content in file
                            case 5:
                                if (httpWebResponse != null)
                                    ResultPath = GetFilePath();
                                if (File.Exists(tmpPath))
                                    File.Move(tmpPath, ResultPath);
                                ResultString = string.Empty;
                                break;
                        }
                        if (Data.NeedReturnResultBytes)
                        {
                            // The body is read again from the response content; with no response
                            // the result is an empty array.
                            ResultBytes = httpWebResponse != null ? httpWebResponse.Content.ReadAsByteArrayAsync().Result : new byte[0];
                        }

                        return;

                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (UriFormatException ex)
                {
                    // Invalid URLs also log the target address from the request.
                    Log.Warn(ex + Environment.NewLine + "Url: " + Data.TargetAddress);
                    IsError = true;
                    ResultError = UnwrapException(ex);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex.ToString());
                    IsError = true;
                    ResultError = UnwrapException(ex);
                }
                finally
                {
                    // Setting _isExecuted releases ExecuteThread's loop. A client pair disposed
                    // after a timeout has a null Item1 and is not returned to the pool.
                    _isExecuted = true;
                    if (clientTuple.Item1 != null)
                        HttpConnectionPoolZenvalorLib.Instance.ReturnHttp(clientTuple.Item1, clientTuple.Item2, Data);
                }
            }

            /// <summary>
            /// Puts the message of the exception and of each inner exception on separate lines,
            /// with "======" lines between them. For example, an outer "One or more errors" with
            /// inner "Timeout" gives "One or more errors\n======\nTimeout\n".
            /// </summary>
            private string UnwrapException(Exception e)
            {
                var sb = new StringBuilder();

                sb.AppendLine(e.Message);
                while (e.InnerException != null)
                {
                    e = e.InnerException;

                    sb.AppendLine("======");
                    sb.AppendLine(e.Message);
                }
                return sb.ToString();
            }

            /// <summary>
            /// Runs Execute the given number of times in a row on this instance. Each run resets
            /// the results, so only the last run's results remain; zero or a negative count does
            /// nothing.
            /// </summary>
            public void Execute(int countOfTry)
            {
                for (int i = 0; i < countOfTry; i++)
                {
                    Execute();
                }
            }

            /// <summary>
            /// Removes the characters Windows forbids in file names, along with line breaks. For
            /// example, "a/b:c?.txt" becomes "abc.txt".
            /// </summary>
            private string ConvertToWinFormat(string text)
            {
                return text.Replace("\\", "")
                        .Replace("/", "")
                        .Replace(":", "")
                        .Replace("*", "")
                        .Replace("?", "")
                        .Replace("<", "")
                        .Replace(">", "")
                        .Replace("\"", "")
                        .Replace("|", "")
                        .Replace("\r", "")
                        .Replace("\r\n", "")
                        .Replace("\n", "");
            }

            /// <summary>
            /// Chooses the download file name. A Content-Disposition attachment filename is taken
            /// from the lowercased header and cleaned, so 'attachment; filename="Report.pdf"' gives
            /// "report.pdf". If the header has no content-disposition at all, the last Content-Type
            /// value is split on "/" and looked up in FileExtensions for an extension. Otherwise
            /// the name comes from the URL.
            /// </summary>
            private string GetFilePath()
            {
                var dir = PrepareDir();
                string p = string.Empty;
                var t = "";
                bool ready = false;
                if (!string.IsNullOrEmpty(ResultHeader))
                {
                    string lower = ResultHeader.ToLowerInvariant();
                    if (lower.Contains("content-disposition"))

                    {
                        var regexp =
                            new Regex(
                                @"(?<=\s*content\s*-\s*disposition\s*:\s*attachment\s*;\s*filename\s*=\s*).*(?=\r\n|\r|\n|\s*|)");
                        Match match = regexp.Match(lower);
                        if (match.Success)
                        {
                            string bufPath = ConvertToWinFormat(match.Value);
                            p += dir + bufPath;
                            ready = true;

                        }
                    }

                    else if (lower.Contains("content-type"))
                    {
                        var regexp =
                            new Regex(
                                @"(?<=\s*content\s*-\s*type\s*:\s*).*(?=\r\n|\r|\n|\s*|)");
                        MatchCollection matches = regexp.Matches(lower);
                        if (matches.Count > 0)
                        {
                            // The last match is used because ResultHeader lists the request lines
                            // before the response headers.
                            Match match = matches[matches.Count - 1];
                            if (match.Success)
                            {
                                var resultArr = match.Value.Trim().Split(new[] {"/"}, StringSplitOptions.RemoveEmptyEntries);

                                if (resultArr.Length == 2 && FileExtensions.Extensions.ContainsKey(resultArr[0]))
                                {
                                    var res = FileExtensions.Extensions[resultArr[0]].Find((o => o.Item1.Equals(resultArr[1])));
                                    if (res != null)
                                    {
                                        t = res.Item2;
                                    }
                                }
                            }
                        }

                    }
                }

                return FormatPath(ready, t, p, dir);
            }

            /// <summary>
            /// Always adds ".download" to the URL-derived name, because isTempPath forces the
            /// extension even when the name already has a dot.
            /// </summary>
            private string GetTmpFilePath()
            {
                var dir = PrepareDir();
                return FormatPath(false, ".download", string.Empty, dir, true);
            }

            /// <summary>
            /// Uses DownloadsPath when set, else the system temp directory. It makes sure the path
            /// ends with a backslash and creates the directory if needed.
            /// </summary>
            private string PrepareDir()
            {
                string dir = Path.GetTempPath();
                if (!string.IsNullOrEmpty(Data.DownloadsPath))
                {
                    dir = Data.DownloadsPath;
                }

                if (!dir.EndsWith("\\")) dir += "\\";

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir;
            }

            /// <summary>
            /// When no name is ready, the last URL segment is URL-decoded and cleaned; for example,
            /// "a%20b.zip" becomes "a b.zip". If the segment is empty or "/", the whole address is
            /// used, with dots removed for "/". The extension is added when the name has no dot, or
            /// always for a temporary path. Paths of 260 characters or more are cut from the front
            /// of the name to 259; with a 20-character directory and a 250-character name, 11
            /// characters are dropped. The final path comes from FileHelper.CreatePath.
            /// </summary>
            private string FormatPath(bool pathReady, string extension, string tempPath, string dirPath, bool isTempPath = false)
            {
                if (!pathReady)
                {
                    Uri url = new Uri(Data.TargetAddress);
                    var last = url.Segments.LastOrDefault();
                    var og = last;
                    if (String.IsNullOrEmpty(last) || (last == "/")) og = Data.TargetAddress;
                    og = ConvertToWinFormat(System.Web.HttpUtility.UrlDecode(og));
                    if ((last == "/")) og = og.Replace(".", "");

                    if (!og.Contains(".") | isTempPath)
                    {
                        og += extension;
                    }
                    tempPath = dirPath + og;
                    if (tempPath.Length >= 260)
                    {
                        og = og.Substring(tempPath.Length - 259);
                        tempPath = dirPath + og;
                    }
                }
                return FileHelper.CreatePath(tempPath, dirPath, "RDSync");
            }

            /// <summary>
            /// Null or whitespace text is returned unchanged. Otherwise five XML entities are
            /// replaced, so "a &amp;lt; b" becomes "a &lt; b".
            /// </summary>
            private static string UnescapeXmlSymbols(string text)
            {
                if (string.IsNullOrWhiteSpace(text)) return text;
                return text.Replace("&amp;", "&")
                    .Replace("&apos;", "'")
                    .Replace("&quot;", "\"")
                    .Replace("&lt;", "<")
                    .Replace("&gt;", ">");
            }
        }
    }
}
