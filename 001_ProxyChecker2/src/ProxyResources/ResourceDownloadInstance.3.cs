/*
 * Downloads proxy lists from configured resources and pulls proxy addresses out of the returned
 * text. Each Main run takes one resource from the queue manager and gets its text from a local
 * file, a proxy service module, a direct download, or a separate browser process reached over a
 * WCF named pipe. The text then goes through every parsing structure's regexes via GrabProxies and
 * GetProxies, with optional RSS handling that can queue new resources. SetProxies applies the
 * resource's filters, and Main's finally block hands the proxies to the proxy manager and returns
 * the resource. All instances share the static RSS and link regexes, the ignore list and the
 * browser-process connection: a settings change swaps the regexes while _settingsSync is reset,
 * and the connection is created lazily under ResDownloadSync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonTypes;
using Global;
using Global.Browser;
using Global.Network;
using Global.SettingsManager;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Proxies;
using CyneRex.InterfacesLibrary.ProxyService;
using ProxyChecker2.Managers;
using ProxyChecker2.Configuration;
using System.Threading;
using ProxyChecker2.Utils;
using System.Threading.Tasks;
using CyneRex.StreamManager;
using ProxyChecker2.Statistics;
using System.Web;
using ProxyChecker2.Filters;


namespace ProxyChecker2.ProxyResources
{
    public partial class ResourceDownloadInstance : BaseStream
    {
        /// <summary>
        /// Connection to the browser-download helper process. It stays null until
        /// InitResourceDownloadInstance succeeds and is set back to null when that fails, so the
        /// next GetResDownloader call tries again.
        /// </summary>
        private static WcfKeeper<IResourceDownloadController> ResDownloader { get; set; }

        /// <summary>
        /// Builds the static state shared by all instances. The regexes and ignore list start from
        /// built-in defaults and are replaced only when a settings change event fires.
        /// </summary>
        static ResourceDownloadInstance()
        {
            Log = LogManager.GetCurrentClassLogger();

            GlobalRandom = new Random();

            ResDownloadSync = new object();

            ResDownloader = null;

            // Starts signaled, so GrabRss's Wait does not block until a settings change actually
            // begins.
            _settingsSync = new ManualResetEventSlim(true);

            _rssRegex = new Regex(ProxyCheckerSettings.DefaultRegexRss,
                RegexOptions.IgnoreCase);

            _urlRegex = new Regex(ProxyCheckerSettings.DefaultRegexUrl,
                RegexOptions.IgnoreCase);

            _extensionsIgnore = ProxyCheckerSettings.DefaultLinkExtensionsIgnore.ToList();

            // In project-maker mode no handler is attached, so the default regexes and ignore list
            // stay in use for the whole process lifetime.
            if (!Global.Variables.IsProjectMaker)
            {
                if (GlobalManager.PCSettings == null)
                {
                    Log.Debug("ResourceDownloadInstance: ProxyCheckerMain.PCSettings is null");
                }
                else
                {
                    GlobalManager.PCSettings.SettingsChanged += PCSettings_SettingsChanged;
                }
            }

            // Read once per process and passed as MaxContentLength to the direct downloads in
            // DownloadViaCurl and GrabRss. The default is 10485760 when the setting is absent.
            _resourceMaxContentLength = GlobalSettings.Settings.ReadSetting<int>("ProxyChecker", "DownloadFromBrowserMaxBytes", 
                "ResourceMaxContentLength", 10485760);
        }
        
        /// <summary>
        /// Rebuilds the shared RSS and URL regexes and the ignore list from current settings.
        /// Resetting the event first makes GrabRss wait rather than match during the swap. The
        /// finally block signals again even if a pattern fails to compile; fields assigned before
        /// the failure keep their new values and the rest keep their old ones.
        /// </summary>
        private static void PCSettings_SettingsChanged(object sender, object e)
        {
            try
            {
                _settingsSync.Reset();

                _rssRegex = new Regex(GlobalManager.PCSettings.RegexRss, 
                    RegexOptions.IgnoreCase);

                _urlRegex = new Regex(GlobalManager.PCSettings.RegexUrl, 
                    RegexOptions.IgnoreCase);

                _extensionsIgnore = GlobalManager.PCSettings.LinkExtensionsIgnore.ToList();
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "PCSettings_SettingsChanged");
            }
            finally
            {
                _settingsSync.Set();
            }
        }

        /// <summary>
        /// Creates the connection lazily under ResDownloadSync, so concurrent callers start at most
        /// one helper. If initialization throws, the exception reaches the caller and ResDownloader
        /// stays null.
        /// </summary>
        public static IResourceDownloadController GetResDownloader
        {
            get
            {
                lock (ResDownloadSync)
                {
                    if (ResDownloader == null)
                    {
                        InitResourceDownloadInstance();
                    }

                    // Service is read on every call, so a reconnect that replaces ResDownloader
                    // through AfterConnect is picked up by later callers.
                    return ResDownloader.Service;
                }
            }
        }

        /// <summary>
        /// One work cycle: return early when the application is closing or connection checking is
        /// running, otherwise take a resource, download it, parse it and hand back the results. The
        /// random pause of up to one second spreads out threads that start at the same moment.
        /// </summary>
        protected override void Main()
        {
            if (Global.Variables.IsClosePending)
            {
                return;
            }

            Thread.CurrentThread.Priority = ThreadPriority.Lowest;

            Thread.Sleep(Rnd.Next(0, 1000));

            // While the connection checker is working, no resource is taken, so there is nothing
            // to return to the queue.
            if (GlobalManager.ConnChecker.IsWorking)
            {
                return;
            }

            List<Proxy> curResProxies = null;
            Resource resource;

            resource = GetTask() as Resource;
            if (resource == null)
            {
                return;
            }

            // Marked busy here. The finally block clears the flag and returns the resource, so
            // every path after a successful GetTask goes through the try.
            resource.UsingState = true;

            try
            {
                // File branch: LastState starts at ConnectionFail, becomes NoProxies after parsing
                // and Success when proxies are found. An empty or unreadable file therefore leaves
                // ConnectionFail.
                if (resource.IsFile)
                {
                    lock (resource)
                    {
                        resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                    }

                    // Macros in the URI are expanded before the local path is taken. ReadFile
                    // returns empty text for a missing or unreadable file, which ends the run
                    // below.
                    string path = ReadFile(resource.URI.ExecuteMacroses().LocalPath);

                    // isStop is checked between every expensive step, so a stop request ends the
                    // run early while the finally block still returns the resource.
                    if (isStop)
                    {
                        return;
                    }

                    if (String.IsNullOrEmpty(path))
                    {
                        return;
                    }

                    List<Proxy> proxies = GrabProxies(path, resource);

                    if (isStop)
                    {
                        return;
                    }

                    lock (resource)
                    {
                        resource.LastState = Resource.LastDownloadResultState.NoProxies;
                    }

                    if (proxies.Count > 0)
                    {
                        SetProxies(resource, proxies, out curResProxies);

                        lock (resource)
                        {
                            resource.LastState = Resource.LastDownloadResultState.Success;
                            return;
                        }
                    }
                }
                else
                {
                    // Auto mode downloads through both the browser helper and the direct
                    // downloader, keeps whichever yields more proxies, and records that choice in
                    // ExecJSRule so later runs use one method. Example: browser finds 12 and
                    // direct finds 30, so the rule becomes No and the 30 direct proxies are
                    // stored. On a tie the direct result wins.
                    if (resource.ResourceSettings.ExecJSRule == ExecJS.Auto)
                    {
                        resource.IsJSTested = false;

                        string jsData = DownloadViaWebBrowser(resource);

                        if (isStop)
                        {
                            return;
                        }

                        List<Proxy> jsProxies = GrabProxies(jsData, resource);

                        if (isStop)
                        {
                            return;
                        }

                        // An empty browser result sets the rule to No at once, so a stop before
                        // the direct download still leaves the resource in No mode.
                        if (jsProxies.Count == 0)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.No;
                            resource.IsJSTested = true;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        string curlData = DownloadViaCurl(resource);

                        // Download volume is counted in characters of the returned text, not in
                        // raw bytes.
                        if (!String.IsNullOrEmpty(curlData))
                        {
                            ResourceQueueManager rqman = GlobalManager.RQManager;
                            rqman.BytesDownloaded += curlData.Length;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        List<Proxy> curlProxies = GrabProxies(curlData, resource);

                        if (isStop)
                        {
                            return;
                        }

                        // Neither method found anything: the rule becomes No and the run ends
                        // without calling SetProxies, so curResProxies stays null.
                        if (jsProxies.Count == 0 && curlProxies.Count == 0)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.No;
                            resource.IsJSTested = true;

                            return;
                        }

                        if (jsProxies.Count > curlProxies.Count)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.Yes;
                            SetProxies(resource, jsProxies, out curResProxies);
                        }
                        else
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.No;
                            SetProxies(resource, curlProxies, out curResProxies);
                        }

                        resource.IsJSTested = true;

                        return;
                    }
                    else
                    {
                        // Raised when the resource's own rule still reads Auto after testing. The
                        // exception is not caught in this method, but the finally block still
                        // returns the resource.
                        if (resource.ExecJSRule == ExecJS.Auto && resource.IsJSTested)
                        {
                            throw new Exception("Не могу определить источник для ресурса: ");
                        }
                    }

                    string data = null;

                    if (isStop)
                    {
                        return;
                    }

                    // With a rule other than Yes or No, data stays null and the run ends at the
                    // empty check without parsing.
                    if (resource.ResourceSettings.ExecJSRule == ExecJS.Yes)
                    {
                        data = DownloadViaWebBrowser(resource);

                    }
                    else if (resource.ResourceSettings.ExecJSRule == ExecJS.No)
                    {
                        data = DownloadViaCurl(resource);
                    }

                    if (data != null)
                    {
                        ResourceQueueManager rqman = GlobalManager.RQManager;
                        rqman.BytesDownloaded += data.Length;
                    }
                    
                    if (isStop)
                    {
                        return;
                    }

                    // Empty text ends the run here. The download methods have already set
                    // LastState for this case.
                    if (String.IsNullOrEmpty(data))
                    {
                        return;
                    }

                    List<Proxy> proxies = GrabProxies(data, resource);

                    if (isStop)
                    {
                        return;
                    }

                    if (proxies.Count > 0)
                    {
                        SetProxies(resource, proxies, out curResProxies);
                    }
                }
            }
            finally
            {
                // Proxies reach the proxy manager only when the run was not stopped, the resource
                // reports a positive proxy count, and the resource is not on the delete list. The
                // list is cleared afterwards in either case.
                if (!isStop && resource.ProxyCount > 0 && 
                    !GlobalManager.RQManager.IsContainsInDeleteList(resource))
                {
                    GlobalManager.PPManager.AddNewProxies(curResProxies);
                }
                if (curResProxies != null)
                {
                    curResProxies.Clear();
                }

                resource.UsingState = false;
                // The rating update runs after UsingState is cleared and before the resource goes
                // back to the queue.
                Statistics.ChangeRating.ResourceAfterDownload(resource);

                GlobalManager.RQManager.ReturnResource(resource);
            }
        }

        /// <summary>
        /// Supplies the base stream's tasks: the next resource from the queue manager.
        /// </summary>
        protected override object GetTaskByUserDefine()
        {
            return GlobalManager.RQManager.GetNextResource();
        }

        /// <summary>
        /// Extracts proxies from text using one parsing structure. ProxyParseRE finds candidate
        /// fragments; IpParseRE, PortParseRE and the optional login and password patterns then pull
        /// fields out of each fragment. ProxyOtherParseRE adds URL-only proxies. The result stays
        /// sorted by ProxyIdComparer without duplicates, because each proxy is placed through a
        /// binary search and insert.
        /// </summary>
        public List<Proxy> GetProxies(string text, Resource resource, ProxyParsingStructData ps)
        {
            List<Proxy> proxies = new List<Proxy>();
            if (String.IsNullOrEmpty(text))
            {
                return proxies;
            }

            // Caps the input at 500000000 characters before any regex runs.
            if (text.Length > 500000000)
            {
                text = text.Substring(0, 500000000);
            }

            string proxyPattern = ps.ProxyParseRE;
            if (!String.IsNullOrEmpty(proxyPattern))
            {
                if (isStop)
                {
                    return proxies;
                }

                // A pattern containing '@' is treated as unable to match text that has no '@', so
                // the structure is skipped. The skip does not apply when an other-pattern still
                // has to run.
                if (proxyPattern.Contains('@') && !text.Contains('@') &&
                    String.IsNullOrEmpty(ps.ProxyOtherParseRE))
                {
                    return proxies;
                }

                Regex proxyRegex = RegexStorage.Instance.GetRegex(proxyPattern);
                Match[] matches = new Match[0];

                // The main match runs as a task with a time limit of twice the shared regex
                // timeout, multiplied by 1000 for Wait. Example: RegexTimeout 5 gives a 10000 ms
                // wait. On expiry the token is cancelled and matches stays empty, so this
                // structure contributes nothing from the main pattern.
                using (CancellationTokenSource cts = new CancellationTokenSource())
                {
                    CancellationToken token = cts.Token;
                    Task<Match[]> parseTask = RegexStorage.Instance.Parse(text, proxyRegex, token);

                    try
                    {
                        int timeout = 2 * RegexStorage.Instance.RegexTimeout;
                        if (parseTask.Wait(timeout * 1000, token))
                        {
                            matches = parseTask.Result;
                        }
                        else
                        {
                            cts.Cancel();
                            Log.Debug("GetProxies: parse timeout {0}, queue {1}", timeout, RegexStorage.Instance.QueueSize);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(ex, "GetProxies");
                    }
                }

                int count = 0;
                if (matches != null)
                {
                    count = matches.Length;
                }

                if (count > 0)
                {
                    string login = null;
                    string password = null;

                    for (int i = 0; i < count; i++)
                    {
                        if (isStop)
                        {
                            return proxies;
                        }

                        // Each field is the whole match (group 0) of its own pattern inside the
                        // fragment. A fragment whose IP or port does not match or does not parse
                        // is dropped.
                        string value = matches[i].Value;

                        Match match = RegexStorage.Instance.GetRegex(ps.IpParseRE).Match(value);
                        IPAddress ip;
                        if (!match.Success || !IPAddress.TryParse(match.Groups[0].Value, out ip))
                        {
                            continue;
                        }

                        match = RegexStorage.Instance.GetRegex(ps.PortParseRE).Match(value);
                        int port;
                        if (!match.Success || !int.TryParse(match.Groups[0].Value, out port))
                        {
                            continue;
                        }

                        // When a login or password pattern is configured, a fragment with no match
                        // for it is dropped entirely.
                        if (!String.IsNullOrEmpty(ps.LoginParseRE))
                        {
                            match = RegexStorage.Instance.GetRegex(ps.LoginParseRE).Match(value);
                            if (!match.Success)
                            {
                                continue;
                            }

                            login = match.Groups[0].Value;
                        }

                        if (!String.IsNullOrEmpty(ps.PassParseRE))
                        {
                            match = RegexStorage.Instance.GetRegex(ps.PassParseRE).Match(value);
                            if (!match.Success)
                            {
                                continue;
                            }

                            password = match.Groups[0].Value;
                        }

                        byte[] bytes = ip.GetAddressBytes();

                        bool isLocal = bytes[0] == 10 ||
                                       (bytes[0] == 172 && bytes[1] >= 16 && bytes[1] <= 31) ||
                                       (bytes[0] == 192 && bytes[1] == 168);

                        if ((resource == null || resource.IsUseLocalAddresses != 1) && isLocal)
                        {
                            continue;
                        }

                        // Addresses whose first byte is 0 are rejected regardless of the
                        // local-address setting.
                        if (bytes[0] == 0)
                        {
                            continue;
                        }

                        Proxy proxy;
                        // Credentials are set only when both login and password are non-empty;
                        // otherwise both become empty strings.
                        if (!String.IsNullOrEmpty(login) && !String.IsNullOrEmpty(password))
                        {
                            proxy = new Proxy { Ip = ip, RealIp = ip, Port = port, Login = login, Password = password };
                        }
                        else
                        {
                            proxy = new Proxy { Ip = ip, RealIp = ip, Port = port, Login = String.Empty, Password = String.Empty };
                        }

                        string serviceName;
                        if (TryGetProxyServiceName(resource, out serviceName))
                        {
                            int start = matches[i].Index - 9;
                            string prefix = text.Substring(start < 0 ? 0 : start, 9);

                            if (prefix.EndsWith("socks4://", StringComparison.OrdinalIgnoreCase))
                            {
                                proxy.Data.ProxyType = ProxyProtocolV4.Socks4;
                            }
                            else if (prefix.EndsWith("socks5://", StringComparison.OrdinalIgnoreCase))
                            {
                                proxy.Data.ProxyType = ProxyProtocolV4.Socks5;
                            }
                            else
                            {
                                proxy.Data.ProxyType = ProxyProtocolV4.Http;
                            }
                        }

                        // DefineId runs before the binary search, which compares proxies with
                        // ProxyIdComparer.
                        proxy.DefineId();

                        // When the proxy is absent, BinarySearch returns the complement of the
                        // insertion point, so inserting at ~index keeps the list sorted. A
                        // non-negative index means a duplicate, which is skipped.
                        int index = proxies.BinarySearch(proxy, new ProxyIdComparer());
                        if (index < 0)
                        {
                            proxies.Insert(~index, proxy);
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(ps.ProxyOtherParseRE))
            {
                if (isStop)
                {
                    return proxies;
                }

                // Other-pattern matching runs directly, without the task time limit used for the
                // main pattern. Each match value becomes a proxy Url.
                MatchCollection otherMatches = RegexStorage.Instance.GetRegex(ps.ProxyOtherParseRE).Matches(text);
                int otherCount = otherMatches.Count;
                if (otherCount <= 0)
                {
                    return proxies;
                }

                for (int i = 0; i < otherCount; i++)
                {
                    if (isStop)
                    {
                        return proxies;
                    }

                    Proxy proxy = new Proxy { Url = otherMatches[i].Value, Login = String.Empty, Password = String.Empty };

                    int index = proxies.BinarySearch(proxy, new ProxyIdComparer());
                    if (index < 0)
                    {
                        proxies.Insert(~index, proxy);
                    }
                }
            }

            return proxies;
        }

        /// <summary>
        /// Gets resource text from its proxy service when one is named, or otherwise by a direct
        /// download. The download uses the resource timeout, a fresh cookie file in the trash
        /// folder and the shared size limit. Returns null with LastState ConnectionFail when no
        /// text arrived, or the text with LastState NoProxies.
        /// </summary>
        protected string DownloadViaCurl(Resource resource)
        {
            string data = String.Empty;
            byte[] bytes = null;
            int respCode = 0;
            bool timeoutExpired = false;
            string cookie = null;
            string error = null;

            try
            {
                // Without TimeOutOfTry nothing is fetched and data stays empty. The service lookup
                // runs first, and when it succeeds it fills data so no download happens.
                if (resource.TimeOutOfTry.HasValue && !TryGetProxyFromService(resource, out data))
                {
                    string target = GetResourceTargetUrl(resource);
                    if (target == null)
                    {
                        resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                        return null;
                    }

                    ParseData parseData = new ParseData
                    {
                        TargetAddress = target,
                        Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds,
                        CookieFile = String.Format(@"{0}\{1}.txt", GlobalSettings.TrashFolder, Guid.NewGuid()),
                        MaxContentLength = _resourceMaxContentLength,
                        IgnoreObserverEvents = true
                    };

                    // Only the text output is used afterwards; the byte, status, timeout, cookie
                    // and error outputs are discarded.
                    ResourceExecutorZenvalorLib.Instance.DownloadDirectly(parseData, ref data, ref bytes, ref respCode,
                        ref timeoutExpired, ref cookie, ref error, false, false, null, true);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(ex, "DownloadViaCurl");
            }

            // State is set to ConnectionFail first and raised to NoProxies only when text arrived;
            // Success is set later by SetProxies.
            lock (resource)
            {
                resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
            }

            if (String.IsNullOrEmpty(data))
            {
                return null;
            }

            lock (resource)
            {
                resource.LastState = Resource.LastDownloadResultState.NoProxies;
            }

            return data;
        }

        /// <summary>
        /// Makes up to three read attempts with a 5-second pause after each failure, including the
        /// last, so the worst case is about 15 seconds. Returns empty text when the path is null or
        /// missing, when every attempt fails, or when a stop is requested.
        /// </summary>
        private string ReadFile(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return "";
            }

            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    if (isStop)
                    {
                        return "";
                    }

                    return File.ReadAllText(path);
                }
                catch (Exception ex)
                {
                    Log.Debug("ReadFile: {0} {1}", ex.Message, ex.StackTrace);
                }

                Thread.Sleep(5000);
            }

            return "";
        }

        /// <summary>
        /// Runs entirely under ResDownloadSync, so only one browser download happens at a time
        /// across all instances. GetResDownloader's re-entry into the same lock succeeds because
        /// Monitor locks are re-entrant. The first loop submits the job or reads from the service,
        /// retrying on exceptions; the second loop polls GetResult every 100 ms until the helper
        /// reports completion.
        /// </summary>
        private string DownloadViaWebBrowser(Resource resource)
        {
            lock (ResDownloadSync)
            {
                string data = "";
                byte[] bytes = new byte[0];
                int respCode = 0;
                bool timeoutExpired = false;
                int taskId = 0;
                bool done = false;
                bool fromService = false;
                int tries = 0;

                while (!done)
                {
                    try
                    {
                        if (resource.TimeOutOfTry.HasValue)
                        {
                            if (TryGetProxyFromService(resource, out data))
                            {
                                fromService = true;
                                done = true;
                            }
                            else
                            {
                                string target = GetResourceTargetUrl(resource);
                                if (target == null)
                                {
                                    resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                                    return null;
                                }

                                ParseData parseData = new ParseData
                                {
                                    TargetAddress = target,
                                    Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds
                                };

                                taskId = GetResDownloader.DownloadViaBrowser(parseData);
                                done = true;
                            }
                        }
                        else
                        {
                            // Without TimeOutOfTry the loop ends with nothing submitted and taskId
                            // still 0.
                            done = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // tries rises to 30 over thirty failures with one-second pauses, so the
                        // thirty-first failure gives up. It logs at fatal level and returns an
                        // empty string, not null.
                        if (tries >= 30)
                        {
                            Log.Fatal(ex, "DownloadViaWebBrowser");

                            lock (resource)
                            {
                                resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                            }

                            return "";
                        }

                        tries++;
                        Log.Debug("DownloadViaWebBrowser: {0} {1}", ex.Message, ex.StackTrace);
                        Thread.Sleep(1000);
                    }
                }

                if (!fromService)
                {
                    try
                    {
                        done = false;
                        while (!done)
                        {
                            // Polls until GetResult returns true. An exception ends the polling
                            // and keeps whatever data held at that point.
                            done = GetResDownloader.GetResult(taskId, ref data, ref bytes, ref respCode, ref timeoutExpired);
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("DownloadViaWebBrowser GetResult: {0} {1}", ex.Message, ex.StackTrace);
                    }
                }

                lock (resource)
                {
                    resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                }

                // Only null counts as failure. data starts as an empty string, and empty text
                // still sets NoProxies.
                if (data == null)
                {
                    return null;
                }

                lock (resource)
                {
                    resource.LastState = Resource.LastDownloadResultState.NoProxies;
                }

                return data;
            }
        }

        /// <summary>
        /// Expands macros in the resource URI and doubles every backslash in its absolute form.
        /// </summary>
        private static string GetResourceTargetUrl(object resource)
        {
            return ((Resource)resource).URI.ExecuteMacroses().AbsoluteUri.
                Replace(@"\", @"\\");
        }

        /// <summary>
        /// A resource counts as service-backed when its lowercased absolute URI starts with
        /// "proxy2_". The name is the URI text from position 29 on. Any exception, such as a URI
        /// shorter than 29 characters, gives false with a null name.
        /// </summary>
        public static bool
                TryGetProxyServiceName(Resource resource, out string name)
        {
            bool result = false;

            try
            {
                if (resource != null &&
                    resource.URI.AbsoluteUri.ToLower().StartsWith("proxy2_"))
                {
                    name = resource.URI.AbsoluteUri.Substring(29);
                    result = true;
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.Trace(ex, "TryGetProxyServiceName");
            }

            name = null;
            return false;
        }

        /// <summary>
        /// Creates the service module named by the service name plus the "2ProxyService" suffix
        /// from the application folder, then blocks on GetProxyList's Result and joins the list
        /// with newlines. Failures are logged at trace level and return false with null data, so
        /// the callers fall back to downloading.
        /// </summary>
        private static bool TryGetProxyFromService(object resource, out string data)
        {
            ICommonProxyServiceInterface service = null;

            bool result = false;

            try
            {
                string name;
                if (TryGetProxyServiceName((Resource)resource, out name))
                {
                    service = ServiceModuleManager.Instance.
                        CreateService<ICommonProxyServiceInterface>(name + @"2ProxyService", Application.StartupPath);

                    if (service != null)
                    {
                        data = String.Join(Environment.NewLine, service.GetProxyList().Result);
                        result = true;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Trace(ex, "TryGetProxyFromService");
            }

            data = null;
            return false;
        }

        /// <summary>
        /// RSS handling: finds RSS page links in the HTML-decoded text with the shared regex and
        /// downloads each page. With IsParseRss set, each page is parsed for proxies with a null
        /// resource, which means no local addresses, no protocol prefix and no nested RSS. With
        /// IsParseRssLinks set, links found in the pages become new auto-added resources cloned
        /// from this one.
        /// </summary>
        private List<Proxy> GrabRss(string text,
                                   Resource resource)
        {
            List<Proxy> proxies = new List<Proxy>();
            if (String.IsNullOrEmpty(text))
            {
                return proxies;
            }

            if (resource == null ||
                (resource.IsParseRss != 1 && resource.IsParseRssLinks != 1))
            {
                return proxies;
            }

            // Blocks while a settings change is rebuilding the regexes and ignore list.
            _settingsSync.Wait();

            List<string> rssPages = _rssRegex.Matches(HttpUtility.HtmlDecode(text)).Cast<Match>().Where((match) => match.Success).
                Select((match) => match.Value).Distinct().ToList();

            List<Resource> unique_resources = new List<Resource>();

            byte[] bytes = null;
            int respCode = 0;
            bool timeoutExpired = false;
            string cookie = null;
            string error = null;

            foreach (string page in rssPages)
            {
                string path = page;

                string responseBody = String.Empty;

                // Without TimeOutOfTry pages are not downloaded and responseBody stays empty, so
                // both branches below do nothing.
                if (resource.TimeOutOfTry.HasValue)
                {
                    // Relative links are resolved against the resource URI. A link that cannot be
                    // resolved is skipped.
                    if (!path.StartsWith(@"http://") &&
                        !path.StartsWith(@"https://"))
                    {
                        try
                        {
                            path = new Uri(resource.URI, path).AbsoluteUri;
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    string target = path.Replace(@"\", @"\\");

                    ParseData data = new ParseData
                    {
                        TargetAddress = target,
                        Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds,
                        CookieFile = String.Format(@"{0}\{1}.txt", GlobalSettings.TrashFolder, Guid.NewGuid()),
                        MaxContentLength = _resourceMaxContentLength,
                        IgnoreObserverEvents = true
                    };

                    ResourceExecutorZenvalorLib.Instance.DownloadDirectly(data, ref responseBody, ref bytes, ref respCode,
                        ref timeoutExpired, ref cookie, ref error, false, false, null, true);
                }

                if (resource.IsParseRss == 1 && !String.IsNullOrEmpty(responseBody))
                {
                    List<Proxy> curRes = GrabProxies(responseBody, null);
                    if (curRes.Count > 0)
                    {
                        // Union drops proxies that Proxy's default equality treats as equal to
                        // ones already collected.
                        proxies = proxies.Union(curRes).ToList();
                    }
                }

                if (resource.IsParseRssLinks == 1 && !String.IsNullOrEmpty(responseBody))
                {
                    MatchCollection matches = _urlRegex.Matches(responseBody);

                    List<string> urlStrings = new List<string>();
                    List<Resource> uniqueResources = new List<Resource>();
                    foreach (Match match in matches)
                    {
                        try
                        {
                            string uriStr = match.Value;

                            // Links ending in an ignored extension, equal to the resource's own
                            // URI, or failing to parse as a Uri are skipped; parse exceptions are
                            // swallowed.
                            if (_extensionsIgnore.Any((ext) => uriStr.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                continue;
                            }

                            Uri uri = new Uri(uriStr);
                            if (resource.URI.Equals(uri))
                            {
                                continue;
                            }

                            urlStrings.Add(uriStr);
                        }
                        catch (Exception) { }
                    }

                    urlStrings = urlStrings.Distinct().ToList();
                    foreach (string str in urlStrings)
                    {
                        // Each clone has its RSS flags cleared, so it will not spawn further RSS
                        // work. Its state and statistics are reset, empty labels are removed and a
                        // marker label is added.
                        Resource newResource = (Resource)resource.Clone();
                        newResource.URI = new Uri(str);
                        newResource.UsingState = false;
                        newResource.AutoAdded = true;
                        newResource.RssAdded = true;
                        newResource.IsParseRss = 0;
                        newResource.IsParseRssLinks = 0;
                        newResource.LastState = Resource.LastDownloadResultState.None;
                        newResource.ParsingStatisticsString = String.Empty;
                        newResource.Labels.RemoveAll(String.IsNullOrEmpty);
                        newResource.Labels.Add("Прошёл через парсинг ссылок");

                        uniqueResources.Add(newResource);
                    }

                    // Removes resources whose RID already appeared earlier in this call.
                    // unique_resources spans all pages, while uniqueResources holds only the
                    // current page, so duplicates within a page are removed too. Iterating
                    // backwards keeps the RemoveAt indices valid.
                    for (int i = uniqueResources.Count - 1; i >= 0; i--)
                    {
                        Resource res = uniqueResources[i];
                        if (unique_resources.Any((o) => o.RID == res.RID))
                        {
                            uniqueResources.RemoveAt(i);
                            continue;
                        }

                        unique_resources.Add(res);
                    }

                    if (uniqueResources.Count > 0)
                    {
                        // Queues the new resources only when some survived deduplication.
                        GlobalManager.RQManager.AddAutoResources(uniqueResources);
                        uniqueResources.Clear();
                    }
                }
            }
            
            return proxies;
        }

        /// <summary>
        /// Runs every parsing structure over the text and merges the results, then adds RSS results
        /// when a resource is given. GrabRss passes null here, which stops RSS pages from
        /// triggering further RSS handling.
        /// </summary>
        private List<Proxy> GrabProxies(string text, Resource resource)
        {
            List<Proxy> proxies = new List<Proxy>();
            if (String.IsNullOrEmpty(text))
            {
                return proxies;
            }

            foreach (ProxyParsingStructData ps in GlobalManager.ParsingStructs.ParsingStructs.Clones())
            {
                if (isStop)
                {
                    return proxies;
                }

                List<Proxy> curRes = GetProxies(text, resource, ps);
                if (curRes.Count > 0)
                {
                    proxies = proxies.Union(curRes).ToList();
                }
            }

            if(resource != null)
            {
                List<Proxy> curRes = GrabRss(text, resource);
                if (curRes.Count > 0)
                {
                    proxies = proxies.Union(curRes).ToList();
                }
            }

            return proxies;
        }

        /// <summary>
        /// Under the resource lock, sets Success and tags each proxy with the resource id. It then
        /// keeps only proxies that pass every associated filter, where null filters count as
        /// passing. ProxyCount becomes the kept count and the input list is cleared. Example: 50
        /// parsed and 20 rejected gives ProxyCount 30. Null or empty input returns with
        /// curResProxies null and ProxyCount untouched.
        /// </summary>
        private static void SetProxies(object resource,
                                      List<Proxy> proxies,
                                      out List<Proxy> curResProxies)
        {
            Resource res = (Resource)resource;
            curResProxies = null;
            lock (res)
            {
                if (proxies == null ||
                    proxies.Count == 0)
                {
                    return;
                }

                res.LastState = Resource.LastDownloadResultState.Success;
                proxies.ForEach((proxy) => proxy.ParentResourceId = res.RID);
            }
            List<Filters.Filter> preFilters = res.GetAssociatedFilters();

            curResProxies = proxies.Select((proxy) => new
            {
                proxy,
                isPass = preFilters.All((preFilter) => preFilter == null || preFilter.IsPass(proxy))
            })
            .Where((a) => a.isPass).Select((a) => a.proxy).ToList();

            res.ProxyCount = curResProxies.Count;

            proxies.Clear();
        }

        /// <summary>
        /// Static wrapper that passes all arguments unchanged to ResourceExecutor.DownloadDirectly.
        /// </summary>
        public static void DownloadDirectly(ParseData data,
                                            out string result,
                                            out byte[] bytes,
                                            out int respCode,
                                            out bool timeoutExpired,
                                            out string cookie,
                                            out string error,
                                            bool needThread = false,
                                            bool needDoEvents = false,
                                            Func<bool> checkFunc = null,
                                            bool useLegacyMultipartHandler = true)
        {
            ResourceExecutor.DownloadDirectly(data,
                out result,
                out bytes,
                out respCode,
                out timeoutExpired,
                out cookie,
                out error,
                needThread,
                needDoEvents,
                checkFunc,
                useLegacyMultipartHandler);
        }

        /// <summary>
        /// Starts or attaches to the helper process and opens a named-pipe WCF channel to it. If a
        /// process with that name already runs, it only connects and records that process's id.
        /// Otherwise it launches the executable with the id, the parent process id and the settings
        /// location as arguments. After connecting it sends the parent id and trash folder, and
        /// AfterConnect repeats this on a clone of each reconnected keeper. Any failure sets
        /// ResDownloader to null and rethrows.
        /// </summary>
        private static void InitResourceDownloadInstance()
        {
            lock (ResDownloadSync)
            {
                try
                {
                    int id = 1;

                    string binaryName = @"ProxyService";

                    string binaryPath = String.Format(@"{0}\{1}.exe", Application.StartupPath, binaryName);

                    string channelName = "svc";

                    ChannelInfo channelInfo = new ChannelInfo
                    {
                        EndPointAdress = String.Format(@"net.pipe://localhost/ResourceDownloader/{0}/{1}", id, channelName),
                        ConnectTriesCount = 6,
                        CloseTimeout = new TimeSpan(0, 20, 0),
                        ReceiveTimeout = new TimeSpan(48, 0, 0),
                        SendTimeout = new TimeSpan(0, 20, 0),
                        MaxConnections = 500
                    };

                    ProcessStartInfo psi = new ProcessStartInfo(binaryPath, 
                        String.Format(@"{0} {1} {2}", id, Process.GetCurrentProcess().Id, SettingsLocationManager.Instance.BaseLocation));

                    ProcessInfo processInfo = new ProcessInfo
                    {
                        ProcessStartInfo = psi,
                        StartProcessCount = 3,
                        RestartProcessCount = 3,
                        Priority = ProcessPriorityClass.BelowNormal,
                        SearchByName = true
                    };

                    // Processes are looked up by name, not by path, so any running process with
                    // this name counts and the first one found is used.
                    Process[] processes = Process.GetProcessesByName(binaryName);

                    WcfKeeper<IResourceDownloadController> keeper = null;

                    if (processes.Length != 0)
                    {
                        if (!WcfHelper.CreateChannel(ref keeper, channelInfo, null))
                        {
                            // On failure the keeper is stored before the throw, but the catch
                            // below sets ResDownloader back to null.
                            ResDownloader = keeper;
                            throw new Exception(String.Format("Не удалось закрыть существующий процесс {0}", binaryPath));
                        }

                        ResDownloader = keeper;
                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);

                        processInfo.Pid = processes[0].Id;
                        processInfo.Name = processes[0].ProcessName;

                        ResDownloader.StartInfo = processInfo;
                    }
                    else
                    {
                        Process process;
                        if (!WcfHelper.RunAndConnectService(out process, processInfo, out keeper, channelInfo))
                        {
                            ResDownloader = keeper;
                            throw new Exception(String.Format("Не удалось закрыть существующий процесс {0}", binaryPath));
                        }

                        ResDownloader = keeper;
                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
                    }

                    ResDownloader.AfterConnect = (WcfKeeper<IResourceDownloadController> connected) =>
                    {
                        ResDownloader = (WcfKeeper<IResourceDownloadController>)connected.Clone();
                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
                    };
                }
                catch (Exception ex)
                {
                    ResDownloader = null;
                    Log.Debug("InitResourceDownloadInstance: {0} {1}", ex.Message, ex.StackTrace);
                    throw;
                }
            }
        }
    }
}
