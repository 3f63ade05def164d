/*
 * Keeps a per-thread pool of Chilkat Http objects so that a thread can reuse one for the same
 * proxy, target host and user agent. Pooling applies only to threads that called
 * AllowPoolToCurrentThread; for other threads GetHttp gives a new Http and ReturnHttp closes and
 * disposes it. GetHttp takes a pooled object out of _https, and ReturnHttp puts it back with a
 * timestamp. A timer evicts entries left idle past a configured timeout, and
 * CloseConnectionsForCurrentThread evicts all of the calling thread's entries. _tokens records
 * which tokens each thread created, so its entries can be found.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Chilkat;
using Global.Browser;
using NLog;

namespace CommonTypes
{
    public class HttpConnectionPoolChilkat
    {
        private readonly bool _useHttpConnectionPool;
        private readonly Timer _timer;

        /// <summary>
        /// Pooled objects keyed by token; an entry exists only while its Http is idle, because
        /// GetHttp removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, HttpConnectionObject> _https =
            new ConcurrentDictionary<string, HttpConnectionObject>();

        /// <summary>
        /// Tokens per managed thread id, each list guarded by locking the list itself.
        /// </summary>
        private readonly ConcurrentDictionary<int, List<string>> _tokens =
            new ConcurrentDictionary<int, List<string>>();

        /// <summary>
        /// Thread ids allowed to pool; only the keys are read.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> _threads = new ConcurrentDictionary<int, bool>();

        private HttpConnectionPoolChilkat()
        {
            _useHttpConnectionPool =
                Global.GlobalSettings.Settings.ReadSetting<bool>("ZenviRex", "Http", "ConnectionPool", true);
            var connectionPoolTimeout =
                Global.GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Http", "ConnectionPoolTimeoutSec",
                    120);

            _timer = new Timer(state =>
            {
                try
                {
                    // Stops the timer while this pass runs so passes cannot overlap; the finally
                    // block re-arms it.
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);

                    // Cutoff in seconds: with a timeout of 120 and now at 1000, entries with
                    // LastUsage 870 are evicted and those at 900 are kept.
                    double now = ToSecondsSinceEpoch(DateTime.Now) - connectionPoolTimeout;

                    var old = new List<HttpConnectionObject>();

                    foreach (var pair in _https)
                    {
                        if (pair.Value.LastUsage < now)
                        {
                            old.Add(pair.Value);
                        }
                    }

                    foreach (var ht in old)
                    {
                        HttpConnectionObject httpConnectionObject;
                        // TryRemove makes sure that only entries still in the pool are disposed;
                        // one taken by GetHttp after the scan stays with its caller.
                        if (_https.TryRemove(ht.Token, out httpConnectionObject))
                        {
                            httpConnectionObject.Http.CloseAllConnections();
                            httpConnectionObject.Http.Dispose();
                        }
                    }

                    foreach (var ht in old)
                    {
                        var threadId = ht.ThreadId;

                        List<string> tokens;
                        if (_tokens.TryGetValue(threadId, out tokens))
                        {
                            // The same list is changed by CreateToken on its owning thread, so
                            // both sides lock it.
                            lock (tokens)
                            {
                                tokens.Remove(ht.Token);
                            }
                        }
                    }

                    old.Clear();
                }
                catch (Exception e)
                {
                    Log.Trace(e, "Error in HttpConnectionPoolChilkat check thread");
                }
                finally
                {
                    _timer.Change(30000, 30000);
                }
            }, null, 30000, 30000);
        }

        public static HttpConnectionPoolChilkat Instance
        {
            get { return _instance.Value; }
        }

        public Http GetHttp(ParseData data)
        {
            try
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;

                // An unregistered thread, or pooling turned off in settings, gets a fresh object
                // that is never pooled.
                if (!_useHttpConnectionPool || !_threads.TryGetValue(threadId, out _))
                {
                    return new Http();
                }

                var token =
                    CreateToken(
                        data.ProxyAddress +
                        data.ProxyPort,
                        data.TargetAddress,
                        data.UserAgent);

                // Removing the entry hands the object to the caller alone; it goes back to the
                // pool only through ReturnHttp.
                return _https.TryRemove(token, out var connection)
                    ? connection.Http
                    : new Http();
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolChilkat.GetHttp");
            }

            return new Http();
        }

        public void ReturnHttp(Http http, ParseData data)
        {
            try
            {
                // Clears cookies and the stream path so that a reused object carries no response
                // state into its next request.
                http.ClearInMemoryCookies();
                if (!string.IsNullOrEmpty(http.StreamResponseBodyPath))
                {
                    http.StreamResponseBodyPath = null;
                }
                int threadId = Thread.CurrentThread.ManagedThreadId;

                // Must give the same decision as GetHttp for this thread, otherwise a pooled
                // object would be disposed or a fresh one pooled.
                if (!_useHttpConnectionPool || !_threads.TryGetValue(threadId, out _))
                {
                    http.CloseAllConnections();
                    http.Dispose();

                    return;
                }

                var token =
                    CreateToken(
                        data.ProxyAddress +
                        data.ProxyPort,
                        data.TargetAddress,
                        data.UserAgent);

                // A second object for a token already in the pool is rejected, and the catch
                // closes and disposes it.
                if (_https.TryGetValue(token, out var _))
                {
                    throw new Exception("Http object with same token already exists.");
                }

                // The return time becomes LastUsage, so the idle timeout counts from here.
                _https.TryAdd(token,
                    new HttpConnectionObject(http, ToSecondsSinceEpoch(DateTime.Now), threadId, token));
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolChilkat.ReturnHttp");
                try
                {
                    http.CloseAllConnections();
                    http.Dispose();
                }
                catch
                {
                    // ignored
                }
            }
        }


        /// <summary>
        /// Calls the other pool's method first, then registers this thread; TryAdd keeps a repeat
        /// call harmless.
        /// </summary>
        public void AllowPoolToCurrentThread()
        {
            HttpConnectionPoolZenvalorLib.Instance.AllowPoolToCurrentThread();
            try
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;
                _threads.TryAdd(threadId, true);
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolChilkat.AllowPoolToCurrentThread");
            }
        }

        public void CloseConnectionsForCurrentThread()
        {
            HttpConnectionPoolZenvalorLib.Instance.CloseConnectionsForCurrentThread();
            try
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;
                // Removing the list first stops CreateToken and the timer from finding it again
                // for this pass.
                if (!_tokens.TryRemove(threadId, out var tokens))
                {
                    tokens = null;
                }

                if (tokens == null)
                {
                    return;
                }

                // Loops over a copy so that the removals below do not change the list being
                // enumerated.
                tokens = tokens.ToList();

                foreach (var token in tokens)
                {
                    if (_https.TryRemove(token, out var connection))
                    {
                        connection.Http.CloseAllConnections();
                        connection.Http.Dispose();
                    }
                }

                tokens.Clear();
            }
            catch (Exception e)
            {
                Log.Debug(e, "Error in HttpConnectionPoolChilkat.CloseConnectionsForCurrentThread");
            }
        }

        /// <summary>
        /// Builds the key as thread id + proxy + host + first user-agent line. For example, thread
        /// 7, proxy "px8080", host "h" and agent "UA1\r\nX" give "7px8080hUA1". It also records the
        /// key under the thread.
        /// </summary>
        private string CreateToken(string proxy, string domain, string useragent)
        {
            try
            {
                try
                {
                    var uri = new Uri(domain);
                    domain = uri.Host;
                }
                catch
                {
                    if (!domain.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    {
                        domain = "http://" + domain;
                    }

                    var uri = new Uri(domain);
                    domain = uri.Host;
                }


                useragent = useragent.Split(new[] {"\r", "\n", "\r\n"}, StringSplitOptions.RemoveEmptyEntries)[0];
            }
            catch (Exception e)
            {
                // On failure, whatever domain and useragent hold at that point go into the token.
                Log.Trace(e, "Error in HttpConnectionPoolChilkat.CreateToken");
            }

            int threadId = Thread.CurrentThread.ManagedThreadId;
            var token = threadId + proxy + domain + useragent;

            // One list per thread, created on the thread's first token.
            var list = _tokens.GetOrAdd(threadId, new List<string>());

            lock (list)
            {
                if (!list.Contains(token))
                {
                    list.Add(token);
                }
            }

            return token;
        }


        /// <summary>
        /// Immutable pool entry; Token and ThreadId let the timer remove it from both dictionaries.
        /// </summary>
        private class HttpConnectionObject
        {
            internal Http Http { get; }
            internal double LastUsage { get; }

            internal int ThreadId { get; }

            internal string Token { get; }

            internal HttpConnectionObject(Http http, double time, int threadId, string token)
            {
                Http = http;
                LastUsage = time;
                ThreadId = threadId;
                Token = token;
            }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static readonly DateTime _utcLinuxStartEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly Lazy<HttpConnectionPoolChilkat> _instance =
            new Lazy<HttpConnectionPoolChilkat>(() => new HttpConnectionPoolChilkat());

        /// <summary>
        /// Seconds since 1970 UTC; the local time is converted to UTC first, so the local time zone
        /// offset does not change the result.
        /// </summary>
        private static double ToSecondsSinceEpoch(DateTime time)
        {
            return (time.ToUniversalTime() - _utcLinuxStartEpoch).TotalSeconds;
        }
    }
}
