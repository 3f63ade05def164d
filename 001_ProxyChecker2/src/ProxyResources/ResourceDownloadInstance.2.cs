/*
 * Downloads proxy-list resources and extracts proxies from them. A resource is read from a local
 * file, fetched by a direct HTTP downloader, rendered by a browser in a helper process reached
 * over a WCF named pipe, or taken from an internal proxy service module. Main takes a resource
 * from the queue and picks the download path from the resource's ExecJS rule. The text then goes
 * through GrabProxies (regex parse structures plus optional RSS follow-up) and SetProxies
 * (filters). In Main's finally block the proxies go to the proxy manager and the resource goes
 * back to the queue. Static state is shared by all instances: the helper-process connection,
 * guarded by ResDownloadSync, and the RSS/URL regexes and ignore list, which settings changes
 * replace behind _settingsSync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using CommonTypes;
using Global;
using Global.Browser;
using Global.Network;
using Global.SettingsManager;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Configuration;
using ProxyChecker2.Filters;
using ProxyChecker2.Managers;
using ProxyChecker2.Proxies;
using ProxyChecker2.Statistics;
using ProxyChecker2.Utils;
using CyneRex.InterfacesLibrary.ProxyService;
using CyneRex.StreamManager;

namespace ProxyChecker2.ProxyResources
{
    public partial class ResourceDownloadInstance : BaseStream
    {
        /// <summary>
        /// Connection to the helper process. It stays null until the first GetResDownloader call,
        /// is reset to null when initialisation fails, and is replaced by the AfterConnect handler
        /// whenever the channel reconnects.
        /// </summary>
        private static WcfKeeper<IResourceDownloadController> ResDownloader { get; set; }

        static ResourceDownloadInstance()
        {
            // Created signaled, so GrabRss never blocks before the first settings change has been
            // handled.
            _settingsSync = new ManualResetEventSlim(true);

            ResDownloader = null;

            ResDownloadSync = new object();

            Log = LogManager.GetCurrentClassLogger();

            GlobalRandom = new Random();

            _rssRegex = new Regex(ProxyCheckerSettings.DefaultRegexRss, RegexOptions.IgnoreCase);

            _urlRegex = new Regex(ProxyCheckerSettings.DefaultRegexUrl, RegexOptions.IgnoreCase);

            _extensionsIgnore = ProxyCheckerSettings.DefaultLinkExtensionsIgnore.ToList();

            // The settings-change handler is attached only when not running as project maker and
            // only if the settings object already exists. Otherwise the default regexes and ignore
            // list built above stay in use for the whole process.
            if (!Variables.IsProjectMaker)
            {
                if (ProxyChecker2.Managers.GlobalManager.PCSettings != null)
                    ProxyChecker2.Managers.GlobalManager.PCSettings.SettingsChanged += PCSettings_SettingsChanged;
                else
                    Log.Debug("GlobalSettings has not been Initialize yet in ResourceDownloadInstance");
            }

            // Falls back to 10485760 bytes (10 × 1024 × 1024) when the setting is absent. The
            // value caps every direct download made in DownloadViaCurl and GrabRss.
            _resourceMaxContentLength = GlobalSettings.Settings.ReadSetting(ProxyCheckerSettings.SettingsFileName,
                ProxyCheckerSettings.ResourceMaxContentLengthSectionName, ProxyCheckerSettings.ResourceMaxContentLengthKeyName, 10485760);
        }

        private static void PCSettings_SettingsChanged(object sender, EventArgs e)
        {
            try
            {
                // Unsignals the event so GrabRss waits while the regexes and ignore list are being
                // swapped.
                _settingsSync.Reset();
                _rssRegex = new Regex(ProxyChecker2.Managers.GlobalManager.PCSettings.RegexRss, RegexOptions.IgnoreCase);
                _urlRegex = new Regex(ProxyChecker2.Managers.GlobalManager.PCSettings.RegexUrl, RegexOptions.IgnoreCase);
                _extensionsIgnore = ProxyChecker2.Managers.GlobalManager.PCSettings.LinkExtensionsIgnore.ToList();
            }
            catch (Exception ex)
            {
                // An invalid new pattern lands here. Fields assigned before the failing one keep
                // their new values and later ones keep the old. For example, if only RegexUrl is
                // invalid, _rssRegex is updated but _urlRegex stays as before.
                Log.Debug(ex, "PCSettings_SettingsChanged error");
            }
            finally
            {
                // Always reopens the event, even after an exception, so waiting GrabRss calls are
                // never left blocked.
                _settingsSync.Set();
            }
        }

        /// <summary>
        /// Lazily starts or connects the helper process on first use. Any exception from
        /// InitResourceDownloadInstance reaches the caller, and because the field is reset to null,
        /// the next call tries initialisation again.
        /// </summary>
        public static IResourceDownloadController GetResDownloader
        {
            get
            {
                // The same lock is held by DownloadViaWebBrowser and InitResourceDownloadInstance.
                // Monitor locks are reentrant, so calling this getter from inside them does not
                // deadlock.
                lock (ResDownloadSync)
                {
                    if (ResDownloader == null)
                        InitResourceDownloadInstance();

                    return ResDownloader.Service;
                }
            }
        }

        /// <summary>
        /// Processes one resource per call. LastState starts at ConnectionFail, moves to NoProxies
        /// once text is obtained and to Success once proxies are set. Any state not upgraded
        /// remains as the result.
        /// </summary>
        protected override void Main()
        {
            List<Proxy> proxies = null;
            Resource resource = null;

            if (Variables.IsClosePending)
                return;

            // Download and parsing run at lowest thread priority.
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;

            // Waits a random 0–999 ms before taking a task, so parallel instances do not all start
            // at the same moment.
            Thread.Sleep(Rnd.Next(0, 1000));

            // No resource is taken while the connection checker is running.
            if (ProxyChecker2.Managers.GlobalManager.ConnChecker.IsWorking)
                return;

            resource = GetTask() as Resource;

            if (resource == null)
                return;

            // Marks the resource as in use. The finally block clears the mark on every exit path
            // after this point, including early returns and exceptions.
            resource.UsingState = true;

            try
            {
                // Local file resources skip the ExecJS logic entirely. An empty or unreadable file
                // returns while LastState is still ConnectionFail.
                if (resource.IsFile)
                {
                    lock (resource)
                        resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

                    var path = resource.URI.ExecuteMacroses().LocalPath;

                    var intext = ReadFile(path);

                    if (isStop)
                        return;

                    if (string.IsNullOrEmpty(intext))
                        return;

                    var PAC = GrabProxies(intext, resource);

                    if (isStop)
                        return;

                    lock (resource)
                        resource.LastState = Resource.LastDownloadResultState.NoProxies;

                    if (PAC.Count > 0)
                    {
                        SetProxies(resource, PAC, out proxies);

                        lock (resource)
                            resource.LastState = Resource.LastDownloadResultState.Success;
                    }

                    return;
                }

                // Only the ResourceSettings rule drives the choice here. DontUseIfNotFound runs
                // both download methods and keeps whichever finds more proxies, then stores that
                // choice so later runs take the default branch.
                switch (resource.ResourceSettings.ExecJSRule)
                {
                    case (ExecJS.DontUseIfNotFound):

                        resource.IsJSTested = false;

                        var browserRes = DownloadViaWebBrowser(resource);

                        if (isStop) return;

                        // GrabProxies may also fetch RSS feeds and queue new child resources, so
                        // this call can have side effects beyond the returned list.
                        var proB = GrabProxies(browserRes, resource);

                        if (isStop) return;

                        if (proB.Count == 0)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.DontUse;

                            resource.IsJSTested = true;
                        }

                        if (isStop) return;

                        var curlRes = DownloadViaCurl(resource);

                        // In this branch only the direct download counts toward BytesDownloaded;
                        // the browser result is not counted.
                        if (!string.IsNullOrEmpty(curlRes))
                            ProxyChecker2.Managers.GlobalManager.RQManager.BytesDownloaded +=
                                curlRes.Length;

                        if (isStop) return;

                        var proP = GrabProxies(curlRes, resource);

                        if (isStop) return;

                        // Ties go to the direct download. For example, 5 proxies from the browser
                        // and 5 from the direct download set DontUse and keep the direct-download
                        // list.
                        if (proB.Count == 0 && proP.Count == 0)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.DontUse;

                            resource.IsJSTested = true;
                        }
                        else if (proB.Count > proP.Count)
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.Use;

                            SetProxies(resource, proB, out proxies);
                        }
                        else
                        {
                            resource.ResourceSettings.ExecJSRule = ExecJS.DontUse;

                            SetProxies(resource, proP, out proxies);
                        }

                        resource.IsJSTested = true;

                        break;

                    default:

                        // This check reads the resource's own ExecJSRule rather than
                        // ResourceSettings. It throws when that rule still says DontUseIfNotFound
                        // after testing has completed.
                        if (resource.ExecJSRule == (ExecJS.DontUseIfNotFound) &&
                            resource.IsJSTested)
                            throw new Exception("WebBrowser case taked. WebBrowser is broken?!");

                        string tempresult = null;

                        if (isStop) return;

                        // With any rule other than Use or DontUse nothing is downloaded,
                        // tempresult stays null, and the method returns with no proxies.
                        if (resource.ResourceSettings.ExecJSRule == (ExecJS.Use))
                            tempresult = DownloadViaWebBrowser(resource);
                        else if (resource.ResourceSettings.ExecJSRule == (ExecJS.DontUse))
                            tempresult = DownloadViaCurl(resource);

                        if (tempresult != null)
                            ProxyChecker2.Managers.GlobalManager.RQManager.BytesDownloaded +=
                                tempresult.Length;

                        if (isStop) return;

                        if (string.IsNullOrEmpty(tempresult))
                            return;

                        var pac = GrabProxies(tempresult, resource);

                        if (isStop) return;

                        if (pac.Count > 0)
                            SetProxies(resource, pac, out proxies);

                        break;
                }
            }
            finally
            {
                // Proxies are handed on only if the run was not stopped, the resource reports a
                // non-zero count, and the resource is not queued for deletion.
                if (!isStop && resource.ProxyCount > 0 && !ProxyChecker2.Managers.GlobalManager.RQManager.IsContainsInDeleteList(resource))
                    ProxyChecker2.Managers.GlobalManager.PPManager.AddNewProxies(proxies);

                // Emptied after handing off, so this list is not reused in a later run.
                proxies?.Clear();

                resource.UsingState = false;

                ChangeRating.ResourceAfterDownload(resource);

                // Every resource taken by this run goes back to the queue manager, whatever the
                // outcome.
                ProxyChecker2.Managers.GlobalManager.RQManager.ReturnResource(resource);
            }
        }

        /// <summary>
        /// Provides the next resource from the resource queue manager. Main casts it to Resource
        /// and stops if the result is null.
        /// </summary>
        protected override object GetTaskByUserDefine()
        {
            return ProxyChecker2.Managers.GlobalManager.RQManager.GetNextResource();
        }

        /// <summary>
        /// Passes every argument unchanged to ResourceExecutor.DownloadDirectly.
        /// </summary>
        public static void DownloadDirectly(ParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired, out string cookie, out string error, bool needThread = false, bool needDoEvents = false, Func<bool> checkFunc = null, bool useLegacyMultipartHandler = true)
        {
            ResourceExecutor.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
        }

        /// <summary>
        /// Extracts proxies from text with one parse structure. Each ProxyParseRE match must
        /// contain an IP and a port, found by the IP and port sub-regexes. ProxyOtherParseRE
        /// matches become URL-only proxies. The result is kept sorted by ProxyIdComparer with no
        /// duplicate ids.
        /// </summary>
        public List<Proxy> GetProxies(string text, Resource resource, ProxyParsingStructData ps)
        {
            var result = new List<Proxy>();

            if (string.IsNullOrEmpty(text))
                return result;

            // Text longer than 500,000,000 characters is cut to that length before any regex runs.
            if (text.Length > 500_000_000)
                text = text.Substring(0, 500_000_000);

            var ParseRE = ps.ProxyParseRE;

            if (!string.IsNullOrEmpty(ParseRE))
            {
                if (isStop)
                    return result;

                // A pattern that expects an '@' separator cannot match text without one. Unless
                // the URL pattern still needs to run, the empty result is returned straight away.
                if (ParseRE.Contains('@') &&
                    !text.Contains('@') && string.IsNullOrEmpty(ps.ProxyOtherParseRE))
                    return result;

                var regex = RegexStorage.Instance.GetRegex(ParseRE);

                var matches = new Match[0];

                using (var tokenSource = new CancellationTokenSource())
                {
                    var token = tokenSource.Token;

                    var regexTask = RegexStorage.Instance.Parse(text, regex, token);

                    try
                    {
                        // RegexTimeout is in seconds and doubled here. For example, a RegexTimeout
                        // of 5 gives 10, and the wait is 10000 ms.
                        var timeout = 2 * RegexStorage.Instance.RegexTimeout;
                        if (regexTask.Wait(timeout * 1000, token))
                        {
                            matches = regexTask.Result;
                        }
                        else
                        {
                            // On timeout the regex task is cancelled and matches stays the empty
                            // array, so this structure yields no IP proxies.
                            tokenSource.Cancel();
                            Log.Debug($"RE completed with timeout = {timeout}, queue size = {RegexStorage.Instance.QueueSize}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A faulted or cancelled task ends here, and matches stays the empty
                        // array.
                        Log.Debug(ex, "RE stopped with exception:");
                    }
                }

                var matchesCount = 0;

                if (matches != null)
                    matchesCount = matches.Length;

                if (matchesCount > 0)
                {
                    string
                        login = null,
                        pass = null;

                    for (var mn = 0; mn < matchesCount; mn++)
                    {
                        if (isStop)
                            return result;

                        var value = matches[mn].Value;

                        var match = RegexStorage.Instance.GetRegex(ps.IpParseRE).Match(value);

                        // Matches without a parsable IPv4/IPv6 address or an integer port are
                        // skipped.
                        if (!match.Success ||
                            !IPAddress.TryParse(match.Groups[0].Value, out var ip))
                            continue;

                        match = RegexStorage.Instance.GetRegex(ps.PortParseRE).Match(value);

                        if (!match.Success ||
                            !int.TryParse(match.Groups[0].Value, out var port))
                            continue;

                        // When a login or password pattern is configured but does not match, the
                        // whole candidate is dropped rather than kept without credentials.
                        if (!string.IsNullOrEmpty(ps.LoginParseRE))
                        {
                            match = RegexStorage.Instance.GetRegex(ps.LoginParseRE).Match(value);

                            if (!match.Success)
                                continue;

                            login = match.Groups[0].Value;
                        }

                        if (!string.IsNullOrEmpty(ps.PassParseRE))
                        {
                            match = RegexStorage.Instance.GetRegex(ps.PassParseRE).Match(value);

                            if (!match.Success)
                                continue;

                            pass = match.Groups[0].Value;
                        }

                        var address = ip.GetAddressBytes();

                        if (resource?.IsUseLocalAddresses != 1 &&
                            (address[0] == 10 ||
                             (address[0] == 172 && address[1] >= 16 && address[1] <= 31) ||
                             (address[0] == 192 && address[1] == 168)))
                            continue;

                        // Addresses whose first byte is 0 are always dropped.
                        if (address[0] == 0)
                            continue;

                        Proxy pxy;

                        // Credentials are attached only when both login and password are
                        // non-empty. Otherwise both are set to empty strings.
                        if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(pass))
                            pxy = new Proxy
                            {
                                Ip = ip,
                                RealIp = ip,
                                Port = port,
                                Login = login,
                                Password = pass
                            };
                        else
                            pxy = new Proxy
                            {
                                Ip = ip,
                                RealIp = ip,
                                Port = port,
                                Login = string.Empty,
                                Password = string.Empty
                            };

                        // For internal proxy service resources, the protocol comes from the 9
                        // characters just before the match, which is the length of "---SOCKS4".
                        // For example, a match at index 20 checks characters 11–19. An index below
                        // 9 starts at 0. Anything other than a SOCKS4/SOCKS5 marker counts as
                        // HTTP.
                        if (TryGetProxyServiceName(resource, out var _))
                        {
                            var index = matches[mn].Index - 9;

                            var subString = text.Substring(index < 0 ? 0 : index, 9);

                            if (subString.EndsWith("---SOCKS4", StringComparison.OrdinalIgnoreCase))
                            {
                                pxy.Data.ProxyType = ProxyProtocolV4.Socks4;
                            }
                            else if (subString.EndsWith("---SOCKS5", StringComparison.OrdinalIgnoreCase))
                            {
                                pxy.Data.ProxyType = ProxyProtocolV4.Socks5;
                            }
                            else
                            {
                                pxy.Data.ProxyType = ProxyProtocolV4.Http;
                            }
                        }

                        // The id has to be set before the binary search, because ProxyIdComparer
                        // orders proxies by it.
                        pxy.DefineId();

                        var index2 = result.BinarySearch(pxy, new ProxyIdComparer());

                        // A negative BinarySearch result is the bitwise complement of the
                        // insertion point. For example, -3 inserts at 2, which keeps the list
                        // sorted. A non-negative result means the id already exists and the proxy
                        // is dropped.
                        if (index2 < 0)
                            result.Insert(~index2, pxy);
                    }
                }
            }

            if (!string.IsNullOrEmpty(ps.ProxyOtherParseRE))
            {
                if (isStop)
                    return result;

                var foundUrls = RegexStorage.Instance.GetRegex(ps.ProxyOtherParseRE).Matches(text);

                var count = foundUrls.Count;

                // If no URL matches, the result is returned as is, including any IP proxies found
                // above.
                if (count <= 0)
                    return result;

                for (var i = 0; i < count; i++)
                {
                    if (isStop)
                        return result;

                    var url = foundUrls[i].Value;

                    var pxy = new Proxy
                    {
                        Url = url,
                        Login = string.Empty,
                        Password = string.Empty
                    };

                    var index = result.BinarySearch(pxy, new ProxyIdComparer());

                    if (index < 0)
                        result.Insert(~index, pxy);
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the resource with the direct downloader, or from an internal proxy service when
        /// the URI names one. Returns null when no text is obtained, and sets LastState to
        /// NoProxies when some is. Nothing is fetched when TimeOutOfTry is null.
        /// </summary>
        protected string DownloadViaCurl(Resource resource)
        {
            var _out = string.Empty;

            try
            {
                string target;

                if (resource.TimeOutOfTry != null)
                {
                    if (!TryGetProxyFromService(resource, out _out))
                    {
                        if ((target = GetResourceTargetUrl(resource)) == null)
                        {
                            resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                            return null;
                        }

                        var pd = new ParseData { TargetAddress = target, Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds };

                        // Each download gets its own cookie file in the trash folder, named by a
                        // new GUID, so concurrent downloads never share cookies.
                        pd.CookieFile = $@"{ GlobalSettings.TrashFolder }\{ Guid.NewGuid() }";

                        pd.MaxContentLength = _resourceMaxContentLength;

                        pd.IgnoreObserverEvents = true;

                        ResourceExecutorZenvalorLib.Instance.DownloadDirectly(pd, out _out, out _, out _, out _, out _, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the method continues to the state logic below. _out is then
                // usually empty, so null is returned with ConnectionFail.
                Log.Debug(ex, "DownloadViaCurl error");
            }

            lock (resource)
                resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

            if (string.IsNullOrEmpty(_out))
                return null;

            lock (resource)
                resource.LastState = Resource.LastDownloadResultState.NoProxies;

            return _out;
        }

        /// <summary>
        /// Makes up to 3 attempts and pauses 5 s after each failed one, so a file that keeps
        /// failing takes about 15 s. A null path, a missing file or a stop request returns an empty
        /// string at once without retrying.
        /// </summary>
        private string ReadFile(string path)
        {
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    if (path == null)
                        return "";

                    if (!File.Exists(path))
                        return "";

                    if (isStop)
                        return "";

                    return File.ReadAllText(path);
                }
                catch (Exception ex)
                {
                    Log.Debug($"error in ReadFile = {ex.Message}\r\n{ex.StackTrace}");
                }

                Thread.Sleep(5000);
            }

            return "";
        }

        /// <summary>
        /// Runs entirely under ResDownloadSync, so only one browser download happens at a time
        /// across all instances. It starts the download in the helper process, then polls GetResult
        /// with the returned id until it reports completion.
        /// </summary>
        private string DownloadViaWebBrowser(Resource resource)
        {
            lock (ResDownloadSync)
            {
                var _out = "";

                var pid = 0;

                var failCount = 0;

                var failed = false;

                var logged = false;

                var byte_out = new byte[0];

                // In this loop 'failed' only means the loop should end: it is set after a
                // successful call as well as after a service hit. When TimeOutOfTry is null no
                // browser request is made and the loop ends with pid still 0.
                while (!failed)
                {
                    try
                    {
                        if (resource.TimeOutOfTry != null)
                        {
                            if (TryGetProxyFromService(resource, out _out))
                            {
                                // Set so the polling step below is skipped, because the service
                                // already supplied the text.
                                logged = true;
                                failed = true;
                                break;
                            }

                            string target;

                            if ((target = GetResourceTargetUrl(resource)) == null)
                            {
                                resource.LastState = Resource.LastDownloadResultState.ConnectionFail;
                                return null;
                            }

                            var pd = new ParseData
                            {
                                TargetAddress = target,
                                Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds
                            };

                            pid = GetResDownloader.DownloadViaBrowser(pd);

                            failed = true;
                        }
                        else
                        {
                            failed = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Each exception is followed by a 1 s pause and a retry. After 30 retries
                        // the 31st exception logs a fatal error and returns an empty string with
                        // ConnectionFail.
                        if (failCount >= 30)
                        {
                            Log.Fatal(ex, "GetResult method, while calling ResDownloader.Service.DownloadViaBrowser");

                            lock (resource)
                                resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

                            return "";
                        }
                        failCount++;

                        Log.Debug($"error ResDownloader.Service.DownloadViaBrowser = {ex.Message}\r\n{ex.StackTrace}");

                        Thread.Sleep(1000);
                    }
                }

                if (!logged)
                    try
                    {
                        var completed = false;
                        while (!completed)
                        {
                            // Polls every 100 ms with no upper limit until the helper reports the
                            // job complete. An exception stops polling and keeps whatever _out
                            // holds.
                            completed = GetResDownloader.GetResult(pid, out _out, out byte_out, out _, out _);

                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"error DownloadHelper.GetResDownloader.GetResult = {ex.Message}\r\n{ex.StackTrace}");
                    }

                lock (resource)
                    resource.LastState = Resource.LastDownloadResultState.ConnectionFail;

                // Unlike DownloadViaCurl, an empty string is not null here, so it is returned with
                // LastState set to NoProxies.
                if (_out == null)
                    return null;

                lock (resource)
                    resource.LastState = Resource.LastDownloadResultState.NoProxies;

                return _out;
            }
        }

        /// <summary>
        /// Expands macros in the resource URI and replaces the fixed marker token with '='. Returns
        /// null when the argument is not a Resource.
        /// </summary>
        private static string GetResourceTargetUrl(object resource)
        {
            return (resource as Resource)?.URI.ExecuteMacroses().AbsoluteUri.Replace("ZENNOEQUEQU", "=");
        }

        public static bool TryGetProxyServiceName(Resource resource, out string name)
        {
            try
            {
                // The prefix check is case-insensitive through ToLower. The service name is the
                // remainder of the absolute URI after a fixed offset.
                if (resource != null && resource.URI.AbsoluteUri.ToLower().StartsWith("internal-proxy://"))
                {
                    name = resource.URI.AbsoluteUri.Substring(29);
                    return true;
                }
            }
            catch (Exception ex) { Log.Trace(ex, "Service for Resource no found"); }

            name = null;

            return false;
        }

        /// <summary>
        /// Loads the proxy service module named after the resource from the application folder. Its
        /// proxy list is joined with newlines so it can be parsed like downloaded text.
        /// GetProxyList is awaited by blocking on Result.
        /// </summary>
        private static bool TryGetProxyFromService(object resource, out string data)
        {
            ICommonProxyServiceInterface proxyService = null;

            try
            {
                if (TryGetProxyServiceName((Resource)resource, out var serviceName))
                {
                    if (proxyService == null)
                        proxyService = ServiceModuleManager.Instance
                            .CreateService<ICommonProxyServiceInterface>(serviceName + "CommonProxyServiceModule",
                                System.Windows.Forms.Application.StartupPath);

                    if (proxyService != null)
                    {
                        // Returning true means the caller skips its own download, even when the
                        // list is empty.
                        data = string.Join(Environment.NewLine, proxyService.GetProxyList().Result);
                        return true;
                    }
                }
            }
            catch (Exception ex) { Log.Trace(ex, "Service for Resource no found"); }

            data = null;

            return false;
        }

        /// <summary>
        /// Follows RSS feeds found in already downloaded text. With IsParseRss it parses proxies
        /// from each feed. With IsParseRssLinks it queues each linked page as a new auto-added
        /// resource. Returns only the proxies found in the feeds.
        /// </summary>
        private List<Proxy> GrabRss(string text, Resource resource)
        {
            var result = new List<Proxy>();

            if (string.IsNullOrEmpty(text))
                return result;

            if (resource == null ||
                resource.IsParseRss != 1 && resource.IsParseRssLinks != 1)
                return result;

            // Blocks while a settings change is replacing _rssRegex, _urlRegex or
            // _extensionsIgnore, so a half-updated set is not used.
            _settingsSync.Wait();
            // HTML entities are decoded first so that encoded links such as "&amp;" still match.
            // Duplicate feed URLs are fetched once.
            var rssList = _rssRegex.Matches(HttpUtility.HtmlDecode(text)).Cast<Match>().Where(match => match.Success)
                .Select(match => match.Value).Distinct().ToList();

            var resources = new List<Resource>();

            foreach (var rss in rssList)
            {
                var url = rss;
                var txt = string.Empty;

                // Without TimeOutOfTry nothing is downloaded, txt stays empty, and neither parsing
                // step below runs for this feed.
                if (resource.TimeOutOfTry != null)
                {
                    // Relative feed links are resolved against the parent URI. A link that cannot
                    // be resolved is skipped.
                    if (!url.StartsWith("https://") &&
                        !url.StartsWith("http://"))
                    {
                        try
                        {
                            url = new Uri(resource.URI, url).AbsoluteUri;
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    var pData = new ParseData
                    {
                        TargetAddress = url.Replace("ZENNOEQUEQU", "="),
                        Timeout = (int)resource.TimeOutOfTry.Value.TotalMilliseconds
                    };

                    pData.CookieFile = $@"{GlobalSettings.TrashFolder}\{Guid.NewGuid()}";

                    pData.MaxContentLength = _resourceMaxContentLength;

                    pData.IgnoreObserverEvents = true;

                    ResourceExecutorZenvalorLib.Instance.DownloadDirectly(pData, out txt, out _, out _, out _, out _, out _);
                }

                if (resource.IsParseRss == 1 &&
                    !string.IsNullOrEmpty(txt))
                {
                    // Parsing uses a null resource, so feeds are not followed again and private
                    // addresses are always excluded.
                    var pr = GrabProxies(txt, null);

                    if (pr.Count > 0)
                        result = result.Union(pr).ToList();
                }

                if (resource.IsParseRssLinks == 1 &&
                    !string.IsNullOrEmpty(txt))
                {
                    var urls = _urlRegex.Matches(txt);

                    var list = new List<string>();

                    var resourcesBuf = new List<Resource>();

                    foreach (Match uriStr in urls)
                    {
                        try
                        {
                            // Links ending in an ignored extension, links equal to the parent URI
                            // and links that are not valid absolute URIs (the Uri constructor
                            // throws) are all skipped.
                            if (_extensionsIgnore.Any(ext =>
                                uriStr.Value.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase)))
                                continue;

                            var uri = new Uri(uriStr.Value);

                            if (resource.URI.Equals(uri))
                                continue;

                            list.Add(uriStr.Value);
                        }
                        catch (Exception) { }
                    }

                    list = list.Distinct().ToList();

                    foreach (var linkUrl in list)
                    {
                        // Each link becomes a clone of the parent with RSS parsing turned off, so
                        // child resources do not start their own feed crawling. The fixed label
                        // marks them as RSS-derived.
                        var newResource = (Resource)resource.Clone();

                        newResource.URI = new Uri(linkUrl);

                        newResource.UsingState = false;
                        newResource.AutoAdded = true;
                        newResource.RssAdded = true;
                        newResource.IsParseRss = 0;
                        newResource.IsParseRssLinks = 0;
                        newResource.LastState = Resource.LastDownloadResultState.None;
                        newResource.ParsingStatisticsString = string.Empty;
                        newResource.Labels.RemoveAll(string.IsNullOrEmpty);
                        newResource.Labels.Add("___RSSByParent___");

                        resourcesBuf.Add(newResource);
                    }

                    // Iterates backwards so RemoveAt does not shift entries not yet visited. Any
                    // clone whose RID was already queued from an earlier feed in this call is
                    // dropped.
                    for (var i = resourcesBuf.Count - 1; i >= 0; i--)
                    {
                        if (resources.Any(o => o.RID == resourcesBuf[i].RID))
                            resourcesBuf.RemoveAt(i);
                        else
                            resources.Add(resourcesBuf[i]);
                    }

                    if (resourcesBuf.Count > 0)
                    {
                        GlobalManager.RQManager.AddAutoResources(resourcesBuf);
                        resourcesBuf.Clear();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs every configured parse structure over the text and merges the results with Union,
        /// which removes duplicates by the Proxy type's equality. RSS follow-up runs only when a
        /// resource is given.
        /// </summary>
        private List<Proxy> GrabProxies(string text, Resource resource)
        {

            var result = new List<Proxy>();
            if (string.IsNullOrEmpty(text))
                return result;

            foreach (var ps in ProxyChecker2.Managers.GlobalManager.ParsingStructs.ParsingStructs.Clones())
            {
                if (isStop)
                    return result;

                var newProxies = GetProxies(text, resource, ps);

                if (newProxies.Count > 0)
                    result = result.Union(newProxies).ToList();
            }

            if (resource != null)
            {
                var newProxies = GrabRss(text, resource);

                if (newProxies.Count > 0)
                    result = result.Union(newProxies).ToList();
            }

            return result;
        }

        /// <summary>
        /// Marks the proxies with their parent resource and sets Success. It then keeps only those
        /// that pass every non-null associated filter; an empty filter list passes everything. The
        /// input list is cleared afterwards, so callers must not reuse it.
        /// </summary>
        private static void SetProxies(object resource, List<Proxy> proxies, out List<Proxy> curResProxies)
        {
            var resourceCurr = (Resource)resource;
            curResProxies = null;

            lock (resourceCurr)
            {
                // On a null or empty list curResProxies stays null, and neither LastState nor
                // ProxyCount is changed.
                if (proxies == null || proxies.Count == 0)
                    return;

                resourceCurr.LastState = Resource.LastDownloadResultState.Success;

                proxies.ForEach(proxy => proxy.ParentResourceId = resourceCurr.RID);
            }

            var preFilters = resourceCurr.GetAssociatedFilters();

            curResProxies = proxies.Select(proxy => new { proxy, isPass = preFilters.All(preFilter => preFilter == null || preFilter.IsPass(proxy)) })
                .Where(a => a.isPass).Select(a => a.proxy).ToList();

            // ProxyCount holds the filtered count, which Main's finally block checks before
            // handing the proxies on.
            resourceCurr.ProxyCount = curResProxies.Count;

            proxies.Clear();
        }

        /// <summary>
        /// Starts the helper executable if no process with its name is running, otherwise connects
        /// to the running one. Either way it tells the helper the parent process id and the trash
        /// folder. On any failure the field is reset to null and the exception is rethrown.
        /// </summary>
        private static void InitResourceDownloadInstance()
        {
            lock (ResDownloadSync)
            {
                try
                {
                    var version = 1;

                    var processName = "ResourceDownloadInstanceLocal-v1";

                    var fileName = $@"{System.Windows.Forms.Application.StartupPath}\{processName}.exe";

                    var serviceName = "ResourceDownloadController";

                    // The endpoint address embeds the version and service name, so it must match
                    // the address the helper process listens on.
                    var channelInfo = new ChannelInfo
                    {
                        EndPointAdress = $"net.pipe://localhost/v{version}/{serviceName}",

                        ConnectTriesCount = 6,

                        CloseTimeout = new TimeSpan(0, 20, 0),

                        ReceiveTimeout = new TimeSpan(48, 0, 0),

                        SendTimeout = new TimeSpan(0, 20, 0),

                        MaxConnections = 500
                    };

                    // The helper receives the version tag, this process's id and the settings base
                    // location as command-line arguments.
                    var processInfo = new ProcessStartInfo(fileName,
                        $"v{version} {Process.GetCurrentProcess().Id} {SettingsLocationManager.Instance.BaseLocation}");

                    ProcessInfo pi = new ProcessInfo
                    {
                        ProcessStartInfo = processInfo,
                        StartProcessCount = 3,
                        RestartProcessCount = 3,
                        Priority = ProcessPriorityClass.BelowNormal,
                        SearchByName = true
                    };

                    var proceses = Process.GetProcessesByName(processName);

                    WcfKeeper<IResourceDownloadController> keeper;

                    if (proceses.Length == 0)
                    {
                        Process process = null;

                        if (!WcfHelper.RunAndConnectService<IResourceDownloadController>(ref process, pi, out keeper, channelInfo))
                        {
                            // The keeper is stored before throwing, but the catch below resets it
                            // to null.
                            ResDownloader = keeper;
                            throw new Exception($"It was not possible to start the service \"{fileName}\"!");
                        }

                        ResDownloader = keeper;

                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
                    }
                    else
                    {
                        if (!WcfHelper.CreateChannel(out keeper, channelInfo))
                        {
                            ResDownloader = keeper;
                            throw new Exception($"It was not possible to create service \"{fileName}\"!");
                        }

                        ResDownloader = keeper;

                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);

                        // Records the running process in the start info so the keeper manages that
                        // process rather than starting a new one.
                        pi.Pid = proceses[0].Id;
                        pi.Name = proceses[0].ProcessName;

                        ResDownloader.StartInfo = pi;
                    }

                    // After each reconnect the field is replaced with a clone of the connected
                    // keeper, and the parent id and folder are sent again, because a restarted
                    // helper has lost them.
                    ResDownloader.AfterConnect = connectedKeeper =>
                    {
                        ResDownloader = (WcfKeeper<IResourceDownloadController>)connectedKeeper.Clone();
                        ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
                        ResDownloader.Service.SetFolder(Global.GlobalSettings.TrashFolder);
                    };
                }
                catch (Exception ex)
                {
                    // Resetting to null makes the next GetResDownloader call try initialisation
                    // again.
                    ResDownloader = null;
                    Log.Debug($"InitResourceDownloadInstance error = {ex.Message}\r\n{ex.StackTrace}");
                    throw;
                }
            }
        }
    }
}
