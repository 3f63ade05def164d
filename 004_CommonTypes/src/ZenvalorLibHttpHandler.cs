using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Global.Network;

namespace CommonTypes
{
    /// <summary>
    /// The HTTP/1.1 client under the ZenvalorLib engine's HttpClient. It writes the request itself,
    /// so it keeps the caller's header order (HeadersOrder), reports the header block as sent, and
    /// goes through HTTP, SOCKS4 and SOCKS5 proxies. It follows redirects up to MaxRedirectCount,
    /// keeps the cookies of every response in CookieContainer, caps the body at MaxContentLength,
    /// and keeps one connection open for the next request to the same place.
    /// Server certificates are not checked: pages are fetched through proxies of any kind.
    /// </summary>
    public class ZenvalorLibHttpHandler : HttpMessageHandler
    {
        /// <summary>
        /// Cookies of this host (ResourceExecutorZL's default items) go to every host.
        /// </summary>
        internal const string EveryDomainHost = "cynerex-workaround-to-add-cookie-to-every-domain.fml";

        private Connection _connection;
        private TimeSpan _timeout = TimeSpan.FromSeconds(100);

        public CookieContainer CookieContainer { get; set; } = new CookieContainer();

        /// <summary>
        /// When set, the final response's body is written to this file and the response has an
        /// empty body.
        /// </summary>
        public string PathToDownloadFileTo { get; set; }

        /// <summary>
        /// Called with each request's header block as it is sent.
        /// </summary>
        public Action<string> InvokeWhenHeadersAreCreated { get; set; }

        public bool AllowAutoRedirects { get; set; } = true;

        public int MaxRedirectCount { get; set; } = 10;

        /// <summary>
        /// Largest response body in bytes; no limit when zero or less.
        /// </summary>
        public int MaxContentLength { get; set; }

        /// <summary>
        /// "Name: value" lines whose names give the order of the request's headers; headers not
        /// named there follow them.
        /// </summary>
        public string[] HeadersOrder { get; set; }

        public AdditionalRequestData LastRequestData { get; private set; } = new AdditionalRequestData();

        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public ProxyProtocolV4 ProxyProtocol { get; set; }
        public string ProxyLogin { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// The time a request may take, redirects included.
        /// </summary>
        public void SetTimeouts(TimeSpan timeout)
        {
            if (timeout > TimeSpan.Zero)
                _timeout = timeout;
        }

        public void CloseConnections()
        {
            Interlocked.Exchange(ref _connection, null)?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            CloseConnections();
            base.Dispose(disposing);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The request runs on the caller's thread: blocking sockets with timeouts need no pool
            // thread, which Mono's pool is slow to add under load.
            var result = new TaskCompletionSource<HttpResponseMessage>();
            try
            {
                result.SetResult(Send(request, cancellationToken));
            }
            catch (Exception e)
            {
                result.SetException(e);
            }

            return result.Task;
        }

        /// <summary>
        /// Each socket read and write waits at most until the request's deadline, so a timeout
        /// never needs another thread to close the connection.
        /// </summary>
        private HttpResponseMessage Send(HttpRequestMessage request, CancellationToken token)
        {
            LastRequestData = new AdditionalRequestData();
            var deadline = DateTime.UtcNow + _timeout;
            try
            {
                return Follow(request, deadline, token);
            }
            catch (Exception e)
            {
                // A connection left in the middle of a response can't carry the next request.
                CloseConnections();
                if (!IsTimeout(e))
                    throw;
                throw new TimeoutException($"The request timed out after {_timeout.TotalMilliseconds} ms.", e);
            }
        }

        private HttpResponseMessage Follow(HttpRequestMessage request, DateTime deadline, CancellationToken token)
        {
            var method = request.Method;
            var uri = request.RequestUri;
            var body = request.Content?.ReadAsByteArrayAsync().Result;
            var contentHeaders = request.Content?.Headers;
            for (var redirects = 0; ; redirects++)
            {
                var response = Exchange(method, uri, request.Headers, contentHeaders, body, deadline, token, out var connection);
                var setCookies = response.Values("Set-Cookie").ToList();
                foreach (var setCookie in setCookies)
                {
                    try
                    {
                        CookieContainer.SetCookies(uri, setCookie);
                    }
                    catch (CookieException)
                    {
                        // A cookie System.Net refuses is still reported with the response.
                    }
                }

                var location = response.Values("Location").FirstOrDefault();
                var isRedirect = response.StatusCode >= 300 && response.StatusCode <= 308 && response.StatusCode != 304 &&
                                 location != null && AllowAutoRedirects && redirects < MaxRedirectCount;
                response.Body = ReadBody(connection, response, method, isRedirect ? null : PathToDownloadFileTo);
                if (!isRedirect)
                {
                    foreach (var setCookie in setCookies)
                        LastRequestData.AddNewCookie(setCookie);
                    request.RequestUri = uri;
                    return response.ToMessage(request, PathToDownloadFileTo != null);
                }

                var next = new Uri(uri, location);
                LastRequestData.AddRedirect(response.StatusLine,
                    response.Headers.Select(h => h.Key.Equals("Location", StringComparison.OrdinalIgnoreCase)
                        ? "Location: " + next.AbsoluteUri
                        : h.Key + ": " + h.Value));
                if (response.StatusCode == 303 && method != HttpMethod.Head ||
                    (response.StatusCode == 301 || response.StatusCode == 302) && method == HttpMethod.Post)
                {
                    method = HttpMethod.Get;
                    body = null;
                    contentHeaders = null;
                }

                uri = next;
            }
        }

        /// <summary>
        /// Sends one request and reads the response's head. A kept connection that turns out to
        /// be closed is replaced once.
        /// </summary>
        private Response Exchange(HttpMethod method, Uri uri, HttpRequestHeaders headers, HttpContentHeaders contentHeaders,
            byte[] body, DateTime deadline, CancellationToken token, out Connection connection)
        {
            var key = $"{uri.Scheme}://{uri.Authority}|{ProxyProtocol}:{ProxyAddress}:{ProxyPort}:{ProxyLogin}";
            connection = Interlocked.Exchange(ref _connection, null);
            if (connection != null && connection.Key != key)
            {
                connection.Dispose();
                connection = null;
            }

            var reused = connection != null;
            var head = BuildHead(method, uri, headers, contentHeaders, body);
            InvokeWhenHeadersAreCreated?.Invoke(head);
            while (true)
            {
                token.ThrowIfCancellationRequested();
                try
                {
                    if (connection == null)
                        connection = Open(uri, key, deadline);
                    _connection = connection;
                    connection.Deadline = deadline;
                    connection.Write(Encoding.ASCII.GetBytes(head));
                    if (body != null)
                        connection.Write(body);
                    Response response;
                    do
                    {
                        response = Response.ReadHead(connection);
                    } while (response.StatusCode >= 100 && response.StatusCode < 200 && response.StatusCode != 101);

                    return response;
                }
                catch (IOException) when (reused && !token.IsCancellationRequested)
                {
                    connection.Dispose();
                    connection = null;
                    reused = false;
                }
            }
        }

        private string BuildHead(HttpMethod method, Uri uri, HttpRequestHeaders headers, HttpContentHeaders contentHeaders, byte[] body)
        {
            var viaHttpProxy = !string.IsNullOrEmpty(ProxyAddress) && ProxyProtocol == ProxyProtocolV4.Http;
            var target = RequestTarget(uri);
            if (viaHttpProxy && uri.Scheme == Uri.UriSchemeHttp)
                target = uri.Scheme + "://" + uri.Authority + target;

            var fields = Fields(headers).Where(f => !f.Key.Equals("Host", StringComparison.OrdinalIgnoreCase)).ToList();
            if (contentHeaders != null)
                fields.AddRange(Fields(contentHeaders).Where(f => !f.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)));
            if (body != null || method == HttpMethod.Post || method == HttpMethod.Put)
                fields.Add(new KeyValuePair<string, string>("Content-Length", (body?.Length ?? 0).ToString()));
            var cookies = CookieHeader(uri);
            if (cookies.Length > 0)
            {
                var index = fields.FindIndex(f => f.Key.Equals("Cookie", StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    fields.Add(new KeyValuePair<string, string>("Cookie", cookies));
                else
                    fields[index] = new KeyValuePair<string, string>(fields[index].Key, fields[index].Value + "; " + cookies);
            }

            if (viaHttpProxy && uri.Scheme == Uri.UriSchemeHttp && !string.IsNullOrEmpty(ProxyLogin))
                fields.Add(new KeyValuePair<string, string>("Proxy-Authorization", BasicAuthorization()));

            var order = (HeadersOrder ?? new string[0])
                .Select(line => line?.Split(':')[0].Trim())
                .Where(name => !string.IsNullOrEmpty(name))
                .ToList();
            var sorted = fields
                .Select((field, position) => new { field, position, rank = order.FindIndex(n => n.Equals(field.Key, StringComparison.OrdinalIgnoreCase)) })
                .OrderBy(f => f.rank < 0 ? int.MaxValue : f.rank)
                .ThenBy(f => f.position)
                .Select(f => f.field);

            var head = new StringBuilder($"{method.Method} {target} HTTP/1.1\r\nHost: {uri.Authority}\r\n");
            foreach (var field in sorted)
                head.Append(field.Key).Append(": ").Append(field.Value).Append("\r\n");
            return head.Append("\r\n").ToString();
        }

        /// <summary>
        /// The path and query as the caller wrote them when that text can go on the wire as it is,
        /// else as Uri escapes them.
        /// </summary>
        private static string RequestTarget(Uri uri)
        {
            var original = uri.OriginalString;
            var start = original.IndexOf("://", StringComparison.Ordinal);
            var end = start < 0 ? -1 : original.IndexOfAny(new[] { '/', '?' }, start + 3);
            var target = end < 0 ? "/" : original.Substring(end);
            var hash = target.IndexOf('#');
            if (hash >= 0)
                target = target.Substring(0, hash);
            if (target.StartsWith("?"))
                target = "/" + target;
            return target.All(c => c > ' ' && c < 127) ? target : uri.PathAndQuery;
        }

        private static IEnumerable<KeyValuePair<string, string>> Fields(HttpHeaders headers)
        {
            foreach (var line in headers.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                    yield return new KeyValuePair<string, string>(line.Substring(0, colon), line.Substring(colon + 1).Trim());
            }
        }

        private string CookieHeader(Uri uri)
        {
            var own = CookieContainer.GetCookieHeader(uri);
            var everyDomain = CookieContainer.GetCookieHeader(new Uri(uri.Scheme + "://" + EveryDomainHost + uri.AbsolutePath));
            return string.Join("; ", new[] { everyDomain, own }.Where(c => c.Length > 0));
        }

        private string BasicAuthorization()
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxyLogin + ":" + ProxyPassword));
        }

        private Connection Open(Uri uri, string key, DateTime deadline)
        {
            var hasProxy = !string.IsNullOrEmpty(ProxyAddress);
            var client = new TcpClient();
            try
            {
                var host = hasProxy ? ProxyAddress : uri.DnsSafeHost;
                var port = hasProxy ? ProxyPort : uri.Port;
                ConnectBlocking(client.Client, host, port, deadline);
                var connection = new Connection(client, client.GetStream(), key) { Deadline = deadline };
                if (hasProxy && ProxyProtocol == ProxyProtocolV4.Socks4)
                    Socks4(connection, uri.DnsSafeHost, uri.Port);
                else if (hasProxy && ProxyProtocol == ProxyProtocolV4.Socks5)
                    Socks5(connection, uri.DnsSafeHost, uri.Port);
                else if (hasProxy && uri.Scheme == Uri.UriSchemeHttps)
                    Connect(connection, uri);
                if (uri.Scheme != Uri.UriSchemeHttps)
                    return connection;

                var ssl = new SslStream(client.GetStream(), false, (sender, certificate, chain, errors) => true);
                connection = new Connection(client, ssl, key) { Deadline = deadline };
                connection.Timed(() => ssl.AuthenticateAsClient(uri.DnsSafeHost, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false));
                return connection;
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        /// <summary>
        /// Opens a tunnel through the HTTP proxy with CONNECT.
        /// </summary>
        private void Connect(Connection connection, Uri uri)
        {
            var target = uri.DnsSafeHost + ":" + uri.Port;
            var request = new StringBuilder($"CONNECT {target} HTTP/1.1\r\nHost: {target}\r\n");
            if (!string.IsNullOrEmpty(ProxyLogin))
                request.Append("Proxy-Authorization: ").Append(BasicAuthorization()).Append("\r\n");
            connection.Write(Encoding.ASCII.GetBytes(request.Append("\r\n").ToString()));
            var response = Response.ReadHead(connection);
            if (response.StatusCode != 200)
                throw new HttpRequestException($"The proxy refused the tunnel to {target}: {response.StatusLine}");
        }

        /// <summary>
        /// SOCKS4, or SOCKS4a when the host is a name.
        /// </summary>
        private void Socks4(Connection connection, string host, int port)
        {
            var request = new List<byte> { 4, 1, (byte)(port >> 8), (byte)port };
            var isIp = IPAddress.TryParse(host, out var ip) && ip.AddressFamily == AddressFamily.InterNetwork;
            request.AddRange(isIp ? ip.GetAddressBytes() : new byte[] { 0, 0, 0, 1 });
            request.AddRange(Encoding.ASCII.GetBytes((ProxyLogin ?? string.Empty) + "\0"));
            if (!isIp)
                request.AddRange(Encoding.ASCII.GetBytes(host + "\0"));
            connection.Write(request.ToArray());
            var reply = connection.ReadExactly(8);
            if (reply[1] != 0x5A)
                throw new HttpRequestException($"The SOCKS4 proxy refused the connection to {host}:{port} (code {reply[1]}).");
        }

        private void Socks5(Connection connection, string host, int port)
        {
            var withLogin = !string.IsNullOrEmpty(ProxyLogin);
            connection.Write(withLogin ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
            var method = connection.ReadExactly(2)[1];
            if (method == 2 && withLogin)
            {
                var user = Encoding.UTF8.GetBytes(ProxyLogin);
                var password = Encoding.UTF8.GetBytes(ProxyPassword ?? string.Empty);
                var auth = new List<byte> { 1, (byte)user.Length };
                auth.AddRange(user);
                auth.Add((byte)password.Length);
                auth.AddRange(password);
                connection.Write(auth.ToArray());
                if (connection.ReadExactly(2)[1] != 0)
                    throw new HttpRequestException("The SOCKS5 proxy refused the login.");
            }
            else if (method != 0)
            {
                throw new HttpRequestException("The SOCKS5 proxy accepts none of the offered login methods.");
            }

            var request = new List<byte> { 5, 1, 0 };
            if (IPAddress.TryParse(host, out var ip))
            {
                request.Add(ip.AddressFamily == AddressFamily.InterNetwork ? (byte)1 : (byte)4);
                request.AddRange(ip.GetAddressBytes());
            }
            else
            {
                request.Add(3);
                request.Add((byte)host.Length);
                request.AddRange(Encoding.ASCII.GetBytes(host));
            }

            request.Add((byte)(port >> 8));
            request.Add((byte)port);
            connection.Write(request.ToArray());
            var reply = connection.ReadExactly(4);
            if (reply[1] != 0)
                throw new HttpRequestException($"The SOCKS5 proxy refused the connection to {host}:{port} (code {reply[1]}).");
            var length = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : connection.ReadExactly(1)[0];
            connection.ReadExactly(length + 2);
        }

        /// <summary>
        /// Reads the body as the head frames it (none, chunked, Content-Length, or up to the
        /// close), decodes gzip and deflate, and writes it to path when one is given. The
        /// connection is kept for the next request when the server allows it.
        /// </summary>
        private byte[] ReadBody(Connection connection, Response response, HttpMethod method, string path)
        {
            var raw = new MemoryStream();
            var keepAlive = response.KeepAlive;
            var lengthText = response.Values("Content-Length").FirstOrDefault();
            if (method == HttpMethod.Head || response.StatusCode == 204 || response.StatusCode == 304)
            {
            }
            else if (response.Values("Transfer-Encoding").Any(v => v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                int size;
                while ((size = Convert.ToInt32(connection.ReadLine().Split(';')[0].Trim(), 16)) > 0)
                {
                    Append(raw, connection.ReadExactly(size));
                    connection.ReadLine();
                }

                while (connection.ReadLine().Length > 0)
                {
                    // Trailer fields are skipped.
                }
            }
            else if (long.TryParse(lengthText, out var length))
            {
                if (MaxContentLength > 0 && length > MaxContentLength)
                    throw new HttpRequestException($"The response body ({length} bytes) is larger than the limit of {MaxContentLength} bytes.");
                for (long left = length; left > 0;)
                {
                    var part = connection.ReadSome((int)Math.Min(left, 65536));
                    if (part.Length == 0)
                        throw new IOException("The connection closed before the response body ended.");
                    Append(raw, part);
                    left -= part.Length;
                }
            }
            else
            {
                keepAlive = false;
                byte[] part;
                while ((part = connection.ReadSome(65536)).Length > 0)
                    Append(raw, part);
            }

            if (!keepAlive)
                CloseConnections();

            var body = Decode(raw.ToArray(), response);
            if (path == null)
                return body;
            File.WriteAllBytes(path, body);
            return new byte[0];
        }

        private void Append(MemoryStream raw, byte[] part)
        {
            raw.Write(part, 0, part.Length);
            if (MaxContentLength > 0 && raw.Length > MaxContentLength)
                throw new HttpRequestException($"The response body is larger than the limit of {MaxContentLength} bytes.");
        }

        private static byte[] Decode(byte[] body, Response response)
        {
            var encoding = response.Values("Content-Encoding").FirstOrDefault()?.Trim().ToLowerInvariant();
            if (body.Length == 0 || encoding != "gzip" && encoding != "deflate")
                return body;
            // A zlib header (deflate as most servers send it) is skipped for DeflateStream.
            var offset = encoding == "deflate" && body.Length > 2 && (body[0] & 0x0F) == 8 && (body[0] << 8 | body[1]) % 31 == 0 ? 2 : 0;
            var input = new MemoryStream(body, offset, body.Length - offset);
            using (var decoder = encoding == "gzip"
                       ? (Stream)new GZipStream(input, CompressionMode.Decompress)
                       : new DeflateStream(input, CompressionMode.Decompress))
            {
                var output = new MemoryStream();
                decoder.CopyTo(output);
                response.Headers.RemoveAll(h => h.Key.Equals("Content-Encoding", StringComparison.OrdinalIgnoreCase) ||
                                                h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase));
                return output.ToArray();
            }
        }

        /// <summary>
        /// The time left until the deadline; a TimeoutException once none is left.
        /// </summary>
        /// <summary>
        /// A non-blocking connect polled until the deadline; the socket is blocking again after it.
        /// </summary>
        private static void ConnectBlocking(Socket socket, string host, int port, DateTime deadline)
        {
            var address = IPAddress.TryParse(host, out var ip) ? ip
                : Dns.GetHostAddresses(host).First(a => a.AddressFamily == socket.AddressFamily || socket.AddressFamily == AddressFamily.Unspecified);
            socket.Blocking = false;
            try
            {
                socket.Connect(address, port);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress)
            {
                var micro = (int)Math.Min(int.MaxValue, Remaining(deadline).TotalMilliseconds * 1000);
                if (!socket.Poll(micro, SelectMode.SelectWrite))
                    throw new TimeoutException($"Connecting to {host}:{port} timed out.");
                var error = (SocketError)(int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
                if (error != SocketError.Success)
                    throw new SocketException((int)error);
            }

            socket.Blocking = true;
        }

        private static TimeSpan Remaining(DateTime deadline)
        {
            var left = deadline - DateTime.UtcNow;
            if (left <= TimeSpan.Zero)
                throw new TimeoutException("The request's time is up.");
            return left;
        }

        private static bool IsTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
                if (e is TimeoutException || e is SocketException s && s.SocketErrorCode == SocketError.TimedOut)
                    return true;
            return false;
        }

        /// <summary>
        /// A response's head, and its body once read.
        /// </summary>
        private class Response
        {
            public string StatusLine;
            public Version Version;
            public int StatusCode;
            public string Reason;
            public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
            public byte[] Body;

            public IEnumerable<string> Values(string name)
            {
                return Headers.Where(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value);
            }

            public bool KeepAlive =>
                Version >= new Version(1, 1)
                    ? !Values("Connection").Any(v => v.IndexOf("close", StringComparison.OrdinalIgnoreCase) >= 0)
                    : Values("Connection").Any(v => v.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) >= 0);

            public static Response ReadHead(Connection connection)
            {
                var statusLine = connection.ReadLine();
                var parts = statusLine.Split(new[] { ' ' }, 3);
                if (parts.Length < 2 || !parts[0].StartsWith("HTTP/") || !int.TryParse(parts[1], out var code))
                    throw new HttpRequestException($"The server sent no HTTP response: \"{statusLine}\".");
                var response = new Response
                {
                    StatusLine = statusLine,
                    Version = Version.TryParse(parts[0].Substring(5), out var version) ? version : new Version(1, 1),
                    StatusCode = code,
                    Reason = parts.Length > 2 ? parts[2] : string.Empty
                };
                string line;
                while ((line = connection.ReadLine()).Length > 0)
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0)
                        response.Headers.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
                }

                return response;
            }

            /// <summary>
            /// The response for HttpClient. Set-Cookie headers stay out of it: they are in
            /// CookieContainer and in AdditionalRequestData.GetNewCookies.
            /// </summary>
            public HttpResponseMessage ToMessage(HttpRequestMessage request, bool bodyInFile)
            {
                var message = new HttpResponseMessage((HttpStatusCode)StatusCode)
                {
                    ReasonPhrase = Reason,
                    Version = Version,
                    RequestMessage = request,
                    Content = new ByteArrayContent(Body)
                };
                foreach (var header in Headers)
                {
                    if (header.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase) ||
                        header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase) ||
                        bodyInFile && header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                return message;
            }
        }

        /// <summary>
        /// One open connection, with a read buffer over its stream.
        /// </summary>
        private sealed class Connection : IDisposable
        {
            private readonly TcpClient _client;
            private readonly Stream _stream;
            private readonly byte[] _buffer = new byte[65536];
            private int _position;
            private int _length;

            public string Key { get; }

            public DateTime Deadline { get; set; } = DateTime.MaxValue;

            public Connection(TcpClient client, Stream stream, string key)
            {
                _client = client;
                _stream = stream;
                Key = key;
            }

            public void Write(byte[] bytes)
            {
                Timed(() => _stream.Write(bytes, 0, bytes.Length));
            }

            /// <summary>
            /// Runs a blocking socket operation that may take at most the time left to the
            /// deadline; past it the connection is closed.
            /// </summary>
            public void Timed(Action operation)
            {
                var left = (int)Math.Max(1, Math.Min(int.MaxValue, Remaining(Deadline).TotalMilliseconds));
                _client.ReceiveTimeout = _client.SendTimeout = left;
                try
                {
                    operation();
                }
                catch (IOException e) when (e.InnerException is SocketException se &&
                                            (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock))
                {
                    Dispose();
                    throw new TimeoutException("The server did not answer in time.", e);
                }
            }

            /// <summary>
            /// Up to count bytes; none at the end of the stream.
            /// </summary>
            public byte[] ReadSome(int count)
            {
                if (_position == _length)
                {
                    _position = 0;
                    Timed(() => _length = _stream.Read(_buffer, 0, _buffer.Length));
                    if (_length <= 0)
                    {
                        _length = 0;
                        return new byte[0];
                    }
                }

                var result = new byte[Math.Min(count, _length - _position)];
                Array.Copy(_buffer, _position, result, 0, result.Length);
                _position += result.Length;
                return result;
            }

            public byte[] ReadExactly(int count)
            {
                var result = new byte[count];
                for (var offset = 0; offset < count;)
                {
                    var part = ReadSome(count - offset);
                    if (part.Length == 0)
                        throw new IOException("The connection closed unexpectedly.");
                    Array.Copy(part, 0, result, offset, part.Length);
                    offset += part.Length;
                }

                return result;
            }

            /// <summary>
            /// One line without its CRLF (or LF).
            /// </summary>
            public string ReadLine()
            {
                var line = new StringBuilder();
                while (true)
                {
                    var b = ReadSome(1);
                    if (b.Length == 0)
                        throw new IOException("The connection closed unexpectedly.");
                    if (b[0] == '\n')
                        return line.ToString().TrimEnd('\r');
                    line.Append((char)b[0]);
                }
            }

            public void Dispose()
            {
                _stream.Dispose();
                _client.Close();
            }
        }
    }
}
