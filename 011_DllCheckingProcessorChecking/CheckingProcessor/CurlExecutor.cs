using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonTypes;
using DllCheckingProcessor.Checking;
using Global.Network;

namespace CheckingProcessorHost
{
    /// <summary>
    /// Performs the requests the checking worker describes as CurlWrappers, as libcurl would with
    /// those options, through CommonTypes' ZenvalorLib handler, and fills in their results.
    /// </summary>
    public static class CurlExecutor
    {
        /// <summary>
        /// Performs every request at once, at most <paramref name="maxParallel"/> at a time when it
        /// is above zero, and returns when all have their results.
        /// </summary>
        public static void PerformAll(List<CurlWrapper> curls, int maxParallel)
        {
            using (var slots = new SemaphoreSlim(maxParallel > 0 ? maxParallel : Math.Max(1, curls.Count)))
            {
                var threads = curls.Select(curl => new Thread(() =>
                {
                    slots.Wait();
                    try
                    {
                        Perform(curl);
                    }
                    finally
                    {
                        slots.Release();
                    }
                }) {IsBackground = true}).ToList();
                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());
            }
        }

        public static void Perform(CurlWrapper curl)
        {
            if (curl.IsDnsbl)
            {
                LookUpDnsbl(curl);
                return;
            }

            var handler = new ZenvalorLibHttpHandler
            {
                ProxyAddress = curl.ProxyAddress,
                ProxyPort = curl.Port,
                ProxyProtocol = curl.ProxyType == 5 ? ProxyProtocolV4.Socks5 :
                    curl.ProxyType == 4 ? ProxyProtocolV4.Socks4 : ProxyProtocolV4.Http,
                ProxyLogin = curl.Login,
                ProxyPassword = curl.Pass,
                AllowAutoRedirects = curl.FollowLocation != 0,
                MaxContentLength = curl.MaxResultSize
            };
            if (curl.Timeout > 0)
                handler.SetTimeouts(TimeSpan.FromMilliseconds(curl.Timeout));

            var watch = Stopwatch.StartNew();
            byte[] body = new byte[0];
            try
            {
                using (var invoker = new HttpMessageInvoker(handler))
                {
                    HttpResponseMessage response = invoker.SendAsync(Request(curl), CancellationToken.None).GetAwaiter().GetResult();
                    body = response.Content.ReadAsByteArrayAsync().Result;
                    curl.Connected = true;
                    curl.ReturnCode = (int) response.StatusCode;
                    curl.Header = HeaderText(response, handler);
                }
            }
            catch (Exception e)
            {
                curl.IsError = true;
                curl.Connected = !NotConnected(e);
            }

            watch.Stop();
            curl.Latency = (int) watch.ElapsedMilliseconds;
            curl.Speed = body.Length / 1024d / Math.Max(watch.Elapsed.TotalSeconds, 0.001);
            curl.ResultBytes.AddRange(body);
            curl.ResultString = Encoding.UTF8.GetString(body);
            curl.ResultBytesOk = !curl.IsError &&
                                 (curl.ResultBytesMax == 0 || body.Length >= curl.ResultBytesMin && body.Length <= curl.ResultBytesMax);
        }

        private static HttpRequestMessage Request(CurlWrapper curl)
        {
            // As libcurl does, an address without a scheme is taken as http.
            var address = curl.TargetAddress.Contains("://") ? curl.TargetAddress : "http://" + curl.TargetAddress;
            var request = new HttpRequestMessage(curl.POST != null ? HttpMethod.Post : HttpMethod.Get, address);
            if (curl.POST != null)
            {
                request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(curl.POST));
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }

            if (!string.IsNullOrEmpty(curl.UserAgent))
                request.Headers.TryAddWithoutValidation("User-Agent", curl.UserAgent);
            if (!string.IsNullOrEmpty(curl.Referer))
                request.Headers.TryAddWithoutValidation("Referer", curl.Referer);
            if (!string.IsNullOrEmpty(curl.Cookie))
                request.Headers.TryAddWithoutValidation("Cookie", curl.Cookie);
            // Like libcurl, a line that is no "Name: value" header is not sent.
            foreach (var line in curl.AditionalHeaders ?? new List<string>())
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers.TryAddWithoutValidation(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
            }

            return request;
        }

        private static string HeaderText(HttpResponseMessage response, ZenvalorLibHttpHandler handler)
        {
            var text = new StringBuilder($"HTTP/{response.Version} {(int) response.StatusCode} {response.ReasonPhrase}\r\n");
            foreach (var header in response.Headers.Concat(response.Content.Headers))
                text.Append(header.Key).Append(": ").Append(string.Join(", ", header.Value)).Append("\r\n");
            foreach (var cookie in handler.LastRequestData.GetNewCookies())
                text.Append("Set-Cookie: ").Append(cookie).Append("\r\n");
            return text.ToString();
        }

        /// <summary>
        /// Whether the request failed before a connection to the proxy (or the target) was open:
        /// the handler's connect fails with a SocketException of its own or a TimeoutException
        /// without a cause, where a failure on an open connection comes as an IOException.
        /// </summary>
        private static bool NotConnected(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is IOException)
                    return false;
                if (e is SocketException || e is TimeoutException && e.InnerException == null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks the reversed address up in each zone at once; HasInDnsbl counts the zones that
        /// list it, and stays -1 when a zone gave no clear answer within DnsblTimeout and none
        /// listed it.
        /// </summary>
        private static void LookUpDnsbl(CurlWrapper curl)
        {
            if (!IPAddress.TryParse(curl.RealIP, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork)
            {
                curl.IsError = true;
                return;
            }

            var reversed = string.Join(".", Enumerable.Reverse(ip.GetAddressBytes()));
            var lookups = curl.DnsblBases.Select(zone => Dns.GetHostAddressesAsync(reversed + "." + zone.Trim().Trim('.'))).ToArray();
            try
            {
                Task.WaitAll(lookups, curl.DnsblTimeout > 0 ? curl.DnsblTimeout : Timeout.Infinite);
            }
            catch (AggregateException)
            {
                // Each lookup is judged below.
            }

            var listed = lookups.Count(l => l.Status == TaskStatus.RanToCompletion && l.Result.Length > 0);
            var unclear = lookups.Any(l => l.Status != TaskStatus.RanToCompletion &&
                                           !(l.Exception?.InnerException is SocketException s &&
                                             (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData)));
            curl.HasInDnsbl = listed > 0 || !unclear ? listed : -1;
            curl.IsError = unclear;
        }
    }
}
