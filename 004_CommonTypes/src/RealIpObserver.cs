/*
 * Finds the outward IP of a proxy by fetching a check script through that proxy and taking the
 * last IPv4-shaped string in the reply. One lazily created instance reads the script list and
 * timeout from settings. ChooseServer picks the script to use. It prefers an address already held
 * in Variables; otherwise it probes every listed server over both http and https in parallel and
 * keeps the fastest one that returned an IP. A ManualResetEventSlim marks a selection in progress,
 * and _initialized tells GetRealIp when it may proceed. GetRealIp falls back to the given ip
 * whenever no server or no IP is available.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Global;
using Global.Browser;
using Global.Network;
using NLog;
using CyneRex.InterfacesLibrary.Enums.Http;

namespace CommonTypes
{
    public class RealIpObserver
    {
        public static RealIpObserver Instance
        {
            get { return Singleton.Value; }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lazy builds the instance once, on first access to Instance, and its default mode makes
        /// that construction thread-safe.
        /// </summary>
        private static readonly Lazy<RealIpObserver> Singleton = new Lazy<RealIpObserver>(() => new RealIpObserver());

        private readonly string _serversStr;
        private readonly int _timeout;
        private readonly ManualResetEventSlim _eventSlim;
        private long _bestTiming;
        private string _serverAddr;
        private bool _initialized;

        private RealIpObserver()
        {
            _serversStr =
                GlobalSettings.Settings.ReadSetting<string>("ZenviRex", "Instance",
                    "RealIpCheckScriptAddresses",
                    "check1.example/proxy.php\r\ncheck2.example/proxy.php\r\ncheck3.example/proxy.php");
            _timeout = GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Instance", "RealIpCheckScriptTimeoutMs", 10000);
            // The event starts set, so the first ChooseServer call proceeds. An unset event means
            // a selection is running.
            _eventSlim = new ManualResetEventSlim(true);
        }

        public async Task ChooseServerAsync()
        {
            // If a selection is already running, the call returns at once instead of queuing a
            // second one.
            if (!_eventSlim.IsSet)
                return;
            await Task.Run(() => { ChooseServer(); }).ConfigureAwait(false);
        }

        public void ChooseServer()
        {
            if (!_eventSlim.IsSet)
                return;
            try
            {
                _eventSlim.Wait(_timeout);
                // Reset makes concurrent callers return early. Clearing _initialized makes
                // GetRealIp wait until the finally block sets it again.
                _eventSlim.Reset();
                _initialized = false;

                // When Variables supplies a script address, that address is used and no probing
                // happens. The finally block still marks the observer initialized.
                if (CheckProxyCheckerAddresses())
                    return;
                // MaxValue lets the first successful probe win. For example, "a/p.php\r\nb/p.php"
                // yields four probes: http and https for each entry.
                _bestTiming = long.MaxValue;
                var servers = _serversStr.Split(new[]{ "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var tasks = new List<Task>();
                var sync = new object();
                foreach (var server in servers)
                {
                    tasks.Add(Task.Run(() => CheckIp("http://"+server, sync)));
                    tasks.Add(Task.Run(() => CheckIp("https://"+server, sync)));
                }
                // This blocks until every probe finishes, and each probe is bounded by _timeout.
                // If no probe returns an IP, _serverAddr keeps its previous value.
                Task.WaitAll(tasks.ToArray());
            }
            catch
            {
                // An empty address makes the next GetRealIp call start a new selection.
                _serverAddr = string.Empty;
            }
            finally
            {
                // This runs on every path, including the early return, so callers waiting in
                // GetRealIp are released.
                _initialized = true;
                _eventSlim.Set();
            }
        }

        private bool CheckProxyCheckerAddresses()
        {
            var addressHttps = Variables.CurrentScriptAddressHttps;
            var addressHttp = Variables.CurrentScriptAddressHttp;
            // A non-empty http address takes precedence over the https one.
            if (!string.IsNullOrEmpty(addressHttp))
            {
                _serverAddr = addressHttp;
                return true;
            }
            else if (!string.IsNullOrEmpty(addressHttps))
            {
                _serverAddr = addressHttps;
                return true;
            }
            return false;
        }

        private void CheckServer()
        {
            if (!_eventSlim.IsSet)
                return;
            // This revalidation is not awaited. It reruns ChooseServer only when the observer is
            // uninitialized or the current server no longer returns an IP.
            Task.Run(() =>
            {
                if (CheckProxyCheckerAddresses())
                    return;
                if (!_initialized || string.IsNullOrWhiteSpace(CheckIpRequest(_serverAddr, out _)))
                    ChooseServer();
            }).ConfigureAwait(false);
        }

        private void CheckIp(string address, object sync)
        {
            if (!string.IsNullOrWhiteSpace(CheckIpRequest(address, out var elaps)))
            {
                // The lock makes comparing and updating the best timing atomic across probes. For
                // example, http at 120 ms and https at 80 ms leave the https address chosen.
                lock (sync)
                {
                    if (elaps < _bestTiming)
                    {
                        _serverAddr = address;
                        _bestTiming = elaps;
                    }
                }
            }
        }

        public string CheckIpRequest(string address, out long elaps)
        {
            var result = string.Empty;
            // The value stays -1 if an exception occurs before the stopwatch stops. The result
            // stays empty on any failure.
            elaps = -1;
            try
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
				var parseData = new ParseData
				{
					TargetAddress = address,
					HttpMethod = HttpMethod.GET,
					Responce = DownloadType.Text,
					Timeout = _timeout,
                    IgnoreObserverEvents = true
				};
				// The request goes straight to the script with no proxy, through the ZenvalorLib
				// engine. The timing covers the whole download.
				ResourceExecutorZenvalorLib.Instance.DownloadDirectly(parseData, out var res, out _, out _, out var xceptionOccurred, out _, out _, false, false, null, true);
                stopwatch.Stop();
                elaps = stopwatch.ElapsedMilliseconds;

                var regex = new Regex(@"(\d{1,3}\.){3}\d{1,3}");
                var ip = regex.Matches(res);
                if (ip.Count > 0)
                    result = ip[ip.Count - 1].Value;
                else
                    Log.Trace($"RealIpObserver.CheckIpRequest no ip in {address}");
            }
            catch (Exception e)
            {
                Log.Trace(e, $"RealIpObserver.CheckIpRequest error get ip in {address}");
            }
            return result;
        }

        public string GetRealIp(string ip, int port, string type, string login, string password)
        {
            // This polls in 100 ms steps for at most _timeout. The 10000 ms default allows up to
            // 100 sleeps.
            for (var i = 0; i < _timeout / 100 && !_initialized; i++)
                Thread.Sleep(100);
            if (!_initialized)
                return ip;
            if (string.IsNullOrWhiteSpace(_serverAddr))
            {
                // Selection runs synchronously here, and this call still returns the unchanged
                // input ip.
                ChooseServer();
                return ip;
            }
            try
            {
                ProxyProtocolV4 protocol;
                // The type is matched case-insensitively. Anything other than socks4 or socks5,
                // such as "https", is treated as HTTP.
                switch (type.ToLowerInvariant())
                {
                    case "socks4":
                        protocol = ProxyProtocolV4.Socks4;
                        break;
                    case "socks5":
                        protocol = ProxyProtocolV4.Socks5;
                        break;
                    default:
                        protocol = ProxyProtocolV4.Http;
                        break;
                }
                
				var parseData = new ParseData
				{
					TargetAddress = _serverAddr,
					HttpMethod = HttpMethod.GET,
					Responce = DownloadType.Text,
					ProxyAddress = ip,
					ProxyPort = port,
					ProxyProtocol = protocol,
					ProxyRequiresAuthorization = !string.IsNullOrWhiteSpace(login),
					ProxyLogin = login,
					ProxyPassword = password,
					Timeout = _timeout,
                    IgnoreObserverEvents = true
				};
				// This request goes through the given proxy using the Chilkat engine, so the
				// script sees the proxy's outward address.
				ResourceExecutorChilkat.Instance.DownloadDirectly(parseData, out var res, out _, out var respCode, out _, out _, out _, false, false, null, true);
                var regex = new Regex(@"(\d{1,3}\.){3}\d{1,3}");
                var ips = regex.Matches(res);
                if (ips.Count > 0)
                {
                    res = ips[ips.Count - 1].Value;
                    return res;
                }

                // A 200 reply without an IP does not trigger a recheck; other status codes
                // schedule CheckServer. Either way the input ip is returned.
                if (respCode != 200)
                {
                    CheckServer();
                    Log.Trace($"RealIpObserver.GetRealIp no ip for {type}://{ip}:{port}");
                }
            }
            catch (Exception e)
            {
                // Exceptions also schedule a background recheck of the chosen server.
                CheckServer();
                Log.Trace(e, $"RealIpObserver.GetRealIp error get ip for {type}://{ip}:{port}");
            }
            return ip;
        }
    }
}
