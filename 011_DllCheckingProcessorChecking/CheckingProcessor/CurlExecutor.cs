using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using DllCheckingProcessor.Checking;

namespace CheckingProcessorHost
{
    /// <summary>
    /// Performs the requests the checking worker describes as CurlWrappers, as libcurl would with
    /// those options, and fills in their results. Each request runs on a thread of its own with
    /// blocking sockets: Mono's thread pool does not grow while the machine is busy, so requests
    /// that waited on it for their connects would stall one another.
    /// </summary>
    public static class CurlExecutor
    {
        // libcurl's limit when redirects are followed.
        private const int MaxRedirects = 30;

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

            var watch = Stopwatch.StartNew();
            var body = new MemoryStream();
            try
            {
                // As libcurl does, an address without a scheme is taken as http.
                var uri = new Uri(curl.TargetAddress.Contains("://") ? curl.TargetAddress : "http://" + curl.TargetAddress);
                var post = curl.POST;
                for (var redirects = 0;; redirects++)
                {
                    body.SetLength(0);
                    string location;
                    using (var stream = Open(curl, uri, watch))
                    {
                        Write(stream, RequestHead(curl, uri, post));
                        int code = ReadResponse(stream, curl, body, watch, out location);
                        curl.ReturnCode = code;
                        if (curl.FollowLocation == 0 || location == null || redirects >= MaxRedirects ||
                            code != 301 && code != 302 && code != 303 && code != 307 && code != 308)
                            break;
                        if (code == 301 || code == 302 || code == 303)
                            post = null;
                    }

                    uri = new Uri(uri, location);
                }
            }
            catch (Exception)
            {
                curl.IsError = true;
                curl.ReturnCode = 0;
                body.SetLength(0);
            }

            watch.Stop();
            var bytes = body.ToArray();
            curl.Latency = (int) watch.ElapsedMilliseconds;
            curl.Speed = bytes.Length / 1024d / Math.Max(watch.Elapsed.TotalSeconds, 0.001);
            curl.ResultBytes.AddRange(bytes);
            curl.ResultString = Encoding.UTF8.GetString(bytes);
            curl.ResultBytesOk = !curl.IsError &&
                                 (curl.ResultBytesMax == 0 || bytes.Length >= curl.ResultBytesMin && bytes.Length <= curl.ResultBytesMax);
        }

        /// <summary>
        /// Connects to the proxy, sets Connected, asks the proxy for the target (SOCKS, or an
        /// HTTP CONNECT tunnel for https) and starts TLS for https.
        /// </summary>
        private static Stream Open(CurlWrapper curl, Uri uri, Stopwatch watch)
        {
            var socket = Connect(curl.ProxyAddress, curl.Port, Remaining(curl, watch));
            curl.Connected = true;
            try
            {
                socket.ReceiveTimeout = socket.SendTimeout = Remaining(curl, watch);
                var network = new NetworkStream(socket, true);
                Stream stream = new BufferedStream(network);
                var https = uri.Scheme == Uri.UriSchemeHttps;
                if (curl.ProxyType == 4)
                    Socks4(stream, curl, uri);
                else if (curl.ProxyType == 5)
                    Socks5(stream, curl, uri);
                else if (https)
                    Tunnel(stream, curl, uri);
                if (!https)
                    return stream;

                // The proxy sends nothing after its reply, so no byte is left in the buffer.
                var ssl = new SslStream(network, false, (sender, certificate, chain, errors) => true);
                ssl.AuthenticateAsClient(uri.DnsSafeHost, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                return new BufferedStream(ssl);
            }
            catch
            {
                socket.Close();
                throw;
            }
        }

        /// <summary>
        /// A connect that gives up after <paramref name="timeout"/> ms, waiting on the socket
        /// itself.
        /// </summary>
        private static Socket Connect(string host, int port, int timeout)
        {
            if (!IPAddress.TryParse(host, out var ip))
                ip = Dns.GetHostAddresses(host).OrderBy(a => a.AddressFamily != AddressFamily.InterNetwork).First();
            var socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp) {Blocking = false};
            try
            {
                socket.Connect(ip, port);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress)
            {
                if (!socket.Poll(timeout > 0 ? timeout * 1000 : -1, SelectMode.SelectWrite))
                {
                    socket.Close();
                    throw new TimeoutException($"Connecting to {host}:{port} timed out.");
                }

                var error = (int) socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
                if (error != 0)
                {
                    socket.Close();
                    throw new SocketException(error);
                }
            }

            socket.Blocking = true;
            return socket;
        }

        private static int Remaining(CurlWrapper curl, Stopwatch watch)
        {
            if (curl.Timeout <= 0)
                return 0;
            var left = curl.Timeout - (int) watch.ElapsedMilliseconds;
            if (left <= 0)
                throw new TimeoutException($"The request timed out after {curl.Timeout} ms.");
            return left;
        }

        private static string RequestHead(CurlWrapper curl, Uri uri, string post)
        {
            var viaHttpProxy = curl.ProxyType != 4 && curl.ProxyType != 5 && uri.Scheme == Uri.UriSchemeHttp;
            var head = new StringBuilder($"{(post == null ? "GET" : "POST")} {(viaHttpProxy ? uri.AbsoluteUri : uri.PathAndQuery)} HTTP/1.1\r\n");
            head.Append($"Host: {uri.Authority}\r\n");
            if (viaHttpProxy && !string.IsNullOrEmpty(curl.Login))
                head.Append($"Proxy-Authorization: {BasicAuthorization(curl)}\r\n");
            if (!string.IsNullOrEmpty(curl.UserAgent))
                head.Append($"User-Agent: {curl.UserAgent}\r\n");
            if (!string.IsNullOrEmpty(curl.Referer))
                head.Append($"Referer: {curl.Referer}\r\n");
            if (!string.IsNullOrEmpty(curl.Cookie))
                head.Append($"Cookie: {curl.Cookie}\r\n");
            // Like libcurl, a line that is no "Name: value" header is not sent.
            foreach (var line in (curl.AditionalHeaders ?? new List<string>()).Where(l => l.IndexOf(':') > 0))
                head.Append(line.Trim()).Append("\r\n");
            if (post != null)
                head.Append($"Content-Type: application/x-www-form-urlencoded\r\nContent-Length: {Encoding.UTF8.GetByteCount(post)}\r\n");
            head.Append("Connection: close\r\n\r\n");
            return post == null ? head.ToString() : head + post;
        }

        private static string BasicAuthorization(CurlWrapper curl)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(curl.Login + ":" + curl.Pass));
        }

        /// <summary>
        /// Reads the response into <paramref name="body"/>, its head into Header, and returns the
        /// status. A body over MaxResultSize (when above zero) fails the request, as libcurl's
        /// size limit does.
        /// </summary>
        private static int ReadResponse(Stream stream, CurlWrapper curl, MemoryStream body, Stopwatch watch, out string location)
        {
            int code;
            List<string> headers;
            do
            {
                var statusLine = ReadLine(stream);
                var parts = statusLine.Split(' ');
                if (parts.Length < 2 || !parts[0].StartsWith("HTTP/") || !int.TryParse(parts[1], out code))
                    throw new IOException($"No HTTP response: \"{statusLine}\".");
                headers = new List<string>();
                for (var line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    headers.Add(line);
                curl.Header = statusLine + "\r\n" + string.Join("", headers.Select(h => h + "\r\n"));
            } while (code >= 100 && code < 200);

            string Value(string name) => headers.Where(h => h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                .Select(h => h.Substring(name.Length + 1).Trim()).FirstOrDefault();

            location = Value("Location");
            var cap = curl.MaxResultSize;
            if (code == 204 || code == 304)
                return code;
            if ((Value("Transfer-Encoding") ?? "").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                for (var size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16);
                     size > 0;
                     size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16))
                {
                    Copy(stream, body, size, cap, curl, watch);
                    ReadLine(stream);
                }
            }
            else if (long.TryParse(Value("Content-Length"), out var length))
            {
                if (cap > 0 && length > cap)
                    throw new IOException($"The answer ({length} bytes) is over the limit of {cap} bytes.");
                Copy(stream, body, length, cap, curl, watch);
            }
            else
            {
                Copy(stream, body, -1, cap, curl, watch);
            }

            return code;
        }

        /// <summary>
        /// Copies <paramref name="count"/> bytes, or up to the end of the stream when it is -1.
        /// </summary>
        private static void Copy(Stream from, MemoryStream to, long count, int cap, CurlWrapper curl, Stopwatch watch)
        {
            var buffer = new byte[65536];
            while (count != 0)
            {
                Remaining(curl, watch);
                var read = from.Read(buffer, 0, count < 0 ? buffer.Length : (int) Math.Min(count, buffer.Length));
                if (read <= 0)
                {
                    if (count < 0)
                        return;
                    throw new IOException("The connection closed before the answer ended.");
                }

                to.Write(buffer, 0, read);
                if (cap > 0 && to.Length > cap)
                    throw new IOException($"The answer is over the limit of {cap} bytes.");
                if (count > 0)
                    count -= read;
            }
        }

        /// <summary>
        /// Opens a tunnel through the HTTP proxy with CONNECT.
        /// </summary>
        private static void Tunnel(Stream stream, CurlWrapper curl, Uri uri)
        {
            var target = uri.DnsSafeHost + ":" + uri.Port;
            var request = new StringBuilder($"CONNECT {target} HTTP/1.1\r\nHost: {target}\r\n");
            if (!string.IsNullOrEmpty(curl.Login))
                request.Append($"Proxy-Authorization: {BasicAuthorization(curl)}\r\n");
            Write(stream, request.Append("\r\n").ToString());
            var status = ReadLine(stream);
            while (ReadLine(stream).Length > 0)
            {
                // The proxy's header lines.
            }

            if (status.Split(' ').ElementAtOrDefault(1) != "200")
                throw new IOException($"The proxy refused the tunnel to {target}: {status}");
        }

        /// <summary>
        /// SOCKS4, or SOCKS4a when the host is a name.
        /// </summary>
        private static void Socks4(Stream stream, CurlWrapper curl, Uri uri)
        {
            var request = new List<byte> {4, 1, (byte) (uri.Port >> 8), (byte) uri.Port};
            var isIp = IPAddress.TryParse(uri.DnsSafeHost, out var ip) && ip.AddressFamily == AddressFamily.InterNetwork;
            request.AddRange(isIp ? ip.GetAddressBytes() : new byte[] {0, 0, 0, 1});
            request.AddRange(Encoding.ASCII.GetBytes((curl.Login ?? string.Empty) + "\0"));
            if (!isIp)
                request.AddRange(Encoding.ASCII.GetBytes(uri.DnsSafeHost + "\0"));
            Write(stream, request.ToArray());
            var reply = ReadExactly(stream, 8);
            if (reply[1] != 0x5A)
                throw new IOException($"The SOCKS4 proxy refused the connection (code {reply[1]}).");
        }

        private static void Socks5(Stream stream, CurlWrapper curl, Uri uri)
        {
            var withLogin = !string.IsNullOrEmpty(curl.Login);
            Write(stream, withLogin ? new byte[] {5, 2, 0, 2} : new byte[] {5, 1, 0});
            var method = ReadExactly(stream, 2)[1];
            if (method == 2 && withLogin)
            {
                var user = Encoding.UTF8.GetBytes(curl.Login);
                var password = Encoding.UTF8.GetBytes(curl.Pass ?? string.Empty);
                var auth = new List<byte> {1, (byte) user.Length};
                auth.AddRange(user);
                auth.Add((byte) password.Length);
                auth.AddRange(password);
                Write(stream, auth.ToArray());
                if (ReadExactly(stream, 2)[1] != 0)
                    throw new IOException("The SOCKS5 proxy refused the login.");
            }
            else if (method != 0)
            {
                throw new IOException("The SOCKS5 proxy accepts none of the offered login methods.");
            }

            var request = new List<byte> {5, 1, 0};
            if (IPAddress.TryParse(uri.DnsSafeHost, out var ip))
            {
                request.Add(ip.AddressFamily == AddressFamily.InterNetwork ? (byte) 1 : (byte) 4);
                request.AddRange(ip.GetAddressBytes());
            }
            else
            {
                request.Add(3);
                request.Add((byte) uri.DnsSafeHost.Length);
                request.AddRange(Encoding.ASCII.GetBytes(uri.DnsSafeHost));
            }

            request.Add((byte) (uri.Port >> 8));
            request.Add((byte) uri.Port);
            Write(stream, request.ToArray());
            var reply = ReadExactly(stream, 4);
            if (reply[1] != 0)
                throw new IOException($"The SOCKS5 proxy refused the connection (code {reply[1]}).");
            ReadExactly(stream, (reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReadExactly(stream, 1)[0]) + 2);
        }

        private static void Write(Stream stream, string text)
        {
            Write(stream, Encoding.UTF8.GetBytes(text));
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var offset = 0; offset < count;)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    throw new IOException("The proxy closed the connection.");
                offset += read;
            }

            return buffer;
        }

        /// <summary>
        /// One line without its CRLF (or LF).
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (var b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                    throw new IOException("The connection closed in the middle of a line.");
                line.Append((char) b);
            }

            return line.ToString().TrimEnd('\r');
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
            var answers = new bool?[curl.DnsblBases.Count];
            var lookups = curl.DnsblBases.Select((zone, i) => new Thread(() =>
            {
                try
                {
                    answers[i] = Dns.GetHostAddresses(reversed + "." + zone.Trim().Trim('.')).Length > 0;
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.HostNotFound || e.SocketErrorCode == SocketError.NoData)
                {
                    answers[i] = false;
                }
                catch (Exception)
                {
                    // No clear answer.
                }
            }) {IsBackground = true}).ToList();
            lookups.ForEach(t => t.Start());
            var deadline = Stopwatch.StartNew();
            foreach (var lookup in lookups)
                lookup.Join(curl.DnsblTimeout > 0 ? Math.Max(0, curl.DnsblTimeout - (int) deadline.ElapsedMilliseconds) : Timeout.Infinite);

            var listed = answers.Count(a => a == true);
            var unclear = answers.Any(a => a == null);
            curl.HasInDnsbl = listed > 0 || !unclear ? listed : -1;
            curl.IsError = unclear;
        }
    }
}
