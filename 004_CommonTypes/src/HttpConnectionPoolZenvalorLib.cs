using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Global.Browser;
using NLog;

namespace CommonTypes
{
    /// <summary>
    /// The ZenvalorLib engine's clients, pooled per thread like HttpConnectionPoolChilkat's: a
    /// thread that called AllowPoolToCurrentThread gets back the client it returned for the same
    /// proxy, host and user agent, with its open connection; other threads get a new client each
    /// time. Clients unused for ZenviRex/Http/ConnectionPoolTimeoutSec are closed.
    /// </summary>
    public class HttpConnectionPoolZenvalorLib
    {
        private readonly bool _useHttpConnectionPool;
        private readonly Timer _timer;

        private readonly ConcurrentDictionary<string, HttpConnectionObject> _https =
            new ConcurrentDictionary<string, HttpConnectionObject>();

        private readonly ConcurrentDictionary<int, List<string>> _tokens =
            new ConcurrentDictionary<int, List<string>>();

        private readonly ConcurrentDictionary<int, bool> _threads = new ConcurrentDictionary<int, bool>();

        private HttpConnectionPoolZenvalorLib()
        {
            _useHttpConnectionPool =
                Global.GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Http", "ConnectionPool", true);
            var connectionPoolTimeout =
                Global.GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Http", "ConnectionPoolTimeoutSec", 120);

            _timer = new Timer(state =>
            {
                try
                {
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                    var now = DateTime.UtcNow.AddSeconds(-connectionPoolTimeout);
                    foreach (var old in _https.Values.Where(c => c.LastUsage < now).ToList())
                    {
                        if (_https.TryRemove(old.Token, out var connection))
                            Close(connection.Client, connection.Handler);
                        if (_tokens.TryGetValue(old.ThreadId, out var tokens))
                            lock (tokens)
                                tokens.Remove(old.Token);
                    }
                }
                catch (Exception e)
                {
                    Log.Trace(e, "Error in HttpConnectionPoolZenvalorLib check thread");
                }
                finally
                {
                    _timer.Change(30000, 30000);
                }
            }, null, 30000, 30000);
        }

        public static HttpConnectionPoolZenvalorLib Instance => _instance.Value;

        /// <summary>
        /// A client and its handler, set to the request's proxy.
        /// </summary>
        public (HttpClient, ZenvalorLibHttpHandler) GetHttp(ParseData data)
        {
            (HttpClient, ZenvalorLibHttpHandler) http = (null, null);
            try
            {
                if (_useHttpConnectionPool && _threads.ContainsKey(Thread.CurrentThread.ManagedThreadId) &&
                    _https.TryRemove(CreateToken(data), out var connection))
                    http = (connection.Client, connection.Handler);
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolZenvalorLib.GetHttp");
            }

            if (http.Item1 == null)
            {
                var handler = new ZenvalorLibHttpHandler();
                http = (new HttpClient(handler, true), handler);
            }

            var proxy = http.Item2;
            proxy.ProxyAddress = data.ProxyAddress;
            proxy.ProxyPort = data.ProxyPort;
            proxy.ProxyProtocol = data.ProxyProtocol;
            proxy.ProxyLogin = data.ProxyRequiresAuthorization ? data.ProxyLogin : null;
            proxy.ProxyPassword = data.ProxyRequiresAuthorization ? data.ProxyPassword : null;
            return http;
        }

        /// <summary>
        /// Takes a client back, without the request's cookies, download path and observer. It is
        /// closed unless the thread pools its clients.
        /// </summary>
        public void ReturnHttp(HttpClient client, ZenvalorLibHttpHandler handler, ParseData data)
        {
            try
            {
                handler.CookieContainer = new CookieContainer();
                handler.PathToDownloadFileTo = null;
                handler.InvokeWhenHeadersAreCreated = null;
                var threadId = Thread.CurrentThread.ManagedThreadId;
                if (!_useHttpConnectionPool || !_threads.ContainsKey(threadId))
                {
                    Close(client, handler);
                    return;
                }

                var token = CreateToken(data);
                if (!_https.TryAdd(token, new HttpConnectionObject(client, handler, DateTime.UtcNow, threadId, token)))
                    throw new Exception("Http object with same token already exists.");
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolZenvalorLib.ReturnHttp");
                Close(client, handler);
            }
        }

        public void AllowPoolToCurrentThread()
        {
            _threads.TryAdd(Thread.CurrentThread.ManagedThreadId, true);
        }

        public void CloseConnectionsForCurrentThread()
        {
            try
            {
                if (!_tokens.TryRemove(Thread.CurrentThread.ManagedThreadId, out var tokens))
                    return;
                List<string> copy;
                lock (tokens)
                    copy = tokens.ToList();
                foreach (var token in copy)
                    if (_https.TryRemove(token, out var connection))
                        Close(connection.Client, connection.Handler);
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolZenvalorLib.CloseConnectionsForCurrentThread");
            }
        }

        /// <summary>
        /// The pool key: thread, proxy, host and first user-agent line, recorded under the thread.
        /// </summary>
        private string CreateToken(ParseData data)
        {
            var domain = data.TargetAddress ?? string.Empty;
            var userAgent = data.UserAgent ?? string.Empty;
            try
            {
                if (!domain.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    domain = "http://" + domain;
                domain = new Uri(domain).Host;
                userAgent = userAgent.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            }
            catch (Exception e)
            {
                Log.Trace(e, "Error in HttpConnectionPoolZenvalorLib.CreateToken");
            }

            var threadId = Thread.CurrentThread.ManagedThreadId;
            var token = threadId + data.ProxyAddress + data.ProxyPort + domain + userAgent;
            var list = _tokens.GetOrAdd(threadId, _ => new List<string>());
            lock (list)
                if (!list.Contains(token))
                    list.Add(token);
            return token;
        }

        private static void Close(HttpClient client, ZenvalorLibHttpHandler handler)
        {
            try
            {
                handler?.CloseConnections();
                client?.Dispose();
            }
            catch
            {
                // ignored
            }
        }

        private class HttpConnectionObject
        {
            internal HttpClient Client { get; }
            internal ZenvalorLibHttpHandler Handler { get; }
            internal DateTime LastUsage { get; }
            internal int ThreadId { get; }
            internal string Token { get; }

            internal HttpConnectionObject(HttpClient client, ZenvalorLibHttpHandler handler, DateTime time, int threadId, string token)
            {
                Client = client;
                Handler = handler;
                LastUsage = time;
                ThreadId = threadId;
                Token = token;
            }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private static readonly Lazy<HttpConnectionPoolZenvalorLib> _instance =
            new Lazy<HttpConnectionPoolZenvalorLib>(() => new HttpConnectionPoolZenvalorLib());
    }
}
