// Stand-in for the commercial Chilkat .NET library: the Http members that the request code calls
// (CommonTypes.HttpConnectionPoolChilkat, CommonTypes.ResourceExecutorChilkat). Requests go out
// through the framework's HttpWebRequest; SOCKS proxies through SocksBridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Chilkat
{
    public class Http : IDisposable
    {
        private readonly string _connectionGroup = Guid.NewGuid().ToString("N");
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly HashSet<ServicePoint> _servicePoints = new HashSet<ServicePoint>();
        private CookieContainer _cookies = new CookieContainer();
        private SocksBridge _bridge;

        /// <summary>
        /// HTTP proxy host; no HTTP proxy when empty.
        /// </summary>
        public string ProxyDomain { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyLogin { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// SOCKS proxy host; no SOCKS proxy when empty. SocksVersion is 4 or 5.
        /// </summary>
        public string SocksHostname { get; set; }
        public int SocksPort { get; set; }
        public int SocksVersion { get; set; }
        public string SocksUsername { get; set; }
        public string SocksPassword { get; set; }

        public bool FollowRedirects { get; set; } = true;

        /// <summary>
        /// Most redirects followed; a request needing more fails.
        /// </summary>
        public int MaxRedirects { get; set; } = 50;

        /// <summary>
        /// Largest response body in bytes; no limit when 0.
        /// </summary>
        public uint MaxResponseSize { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public int ConnectTimeout { get; set; } = 30;

        /// <summary>
        /// Seconds.
        /// </summary>
        public int ReadTimeout { get; set; } = 20;

        /// <summary>
        /// When set, the response body is written to this file instead of HttpResponse.Body.
        /// </summary>
        public string StreamResponseBodyPath { get; set; }

        public string LastErrorText { get; private set; } = string.Empty;

        public bool LastRequestTimedOut { get; private set; }

        /// <summary>
        /// Sent with every request until ClearHeaders. Cookie headers go into the cookie jar.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            _headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void ClearHeaders()
        {
            _headers.Clear();
        }

        public void ClearInMemoryCookies()
        {
            _cookies = new CookieContainer();
        }

        public HttpResponse HttpNoBody(string verb, string url)
        {
            return Send(verb, url, null, null);
        }

        public HttpResponse HttpBinary(string verb, string url, byte[] byteData, string contentType)
        {
            return Send(verb, url, byteData ?? new byte[0], contentType);
        }

        public void CloseAllConnections()
        {
            foreach (var servicePoint in _servicePoints)
                servicePoint.CloseConnectionGroup(_connectionGroup);
            _servicePoints.Clear();
            _bridge?.Dispose();
            _bridge = null;
        }

        public void Dispose()
        {
            CloseAllConnections();
        }

        private HttpResponse Send(string verb, string url, byte[] body, string contentType)
        {
            LastErrorText = string.Empty;
            LastRequestTimedOut = false;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = verb;
                request.ConnectionGroupName = _connectionGroup;
                request.CookieContainer = _cookies;
                request.AllowAutoRedirect = FollowRedirects && MaxRedirects > 0;
                if (request.AllowAutoRedirect)
                    request.MaximumAutomaticRedirections = MaxRedirects;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // Like the library, server certificates are not verified unless asked to.
                request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
                request.Timeout = request.ReadWriteTimeout = Math.Max(ConnectTimeout, ReadTimeout) * 1000;
                request.Proxy = CreateProxy();
                request.ServicePoint.Expect100Continue = false;
                if (request.Proxy != null && _bridge == null && !string.IsNullOrEmpty(ProxyLogin))
                    request.Headers["Proxy-Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxyLogin + ":" + ProxyPassword));
                if (_bridge != null)
                    request.KeepAlive = false;
                foreach (var header in _headers)
                    ApplyHeader(request, header.Key, header.Value);
                _servicePoints.Add(request.ServicePoint);

                if (body != null)
                {
                    if (!string.IsNullOrEmpty(contentType))
                        request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
                {
                    response = errorResponse;
                }

                using (response)
                    return Read(response);
            }
            catch (Exception e)
            {
                LastRequestTimedOut = (e as WebException)?.Status == WebExceptionStatus.Timeout;
                LastErrorText = e.Message;
                if (!string.IsNullOrEmpty(_bridge?.LastError))
                    LastErrorText += Environment.NewLine + _bridge.LastError;
                return null;
            }
        }

        private IWebProxy CreateProxy()
        {
            if (!string.IsNullOrEmpty(SocksHostname))
            {
                if (_bridge == null || !_bridge.IsFor(SocksHostname, SocksPort, SocksVersion, SocksUsername, SocksPassword))
                {
                    _bridge?.Dispose();
                    _bridge = new SocksBridge(SocksHostname, SocksPort, SocksVersion, SocksUsername, SocksPassword);
                }

                _bridge.TimeoutMs = Math.Max(ConnectTimeout, ReadTimeout) * 1000;
                return new Proxy(new Uri("http://127.0.0.1:" + _bridge.Port));
            }

            _bridge?.Dispose();
            _bridge = null;
            if (string.IsNullOrEmpty(ProxyDomain))
                return null;
            var proxy = new Proxy(new UriBuilder(Uri.UriSchemeHttp, ProxyDomain, ProxyPort).Uri);
            if (!string.IsNullOrEmpty(ProxyLogin))
                proxy.Credentials = new NetworkCredential(ProxyLogin, ProxyPassword);
            return proxy;
        }

        /// <summary>
        /// A proxy used for every address: WebProxy lets requests to this machine bypass it.
        /// </summary>
        private sealed class Proxy : IWebProxy
        {
            private readonly Uri _address;

            public Proxy(Uri address)
            {
                _address = address;
            }

            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination)
            {
                return _address;
            }

            public bool IsBypassed(Uri host)
            {
                return false;
            }
        }

        private void ApplyHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "cookie":
                    foreach (var pair in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var eq = pair.IndexOf('=');
                        if (eq > 0)
                            _cookies.Add(new Cookie(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim(), "/", request.RequestUri.Host));
                    }
                    break;
                case "user-agent": request.UserAgent = value; break;
                case "accept": request.Accept = value; break;
                case "referer": request.Referer = value; break;
                case "content-type": request.ContentType = value; break;
                case "host": request.Host = value; break;
                case "connection": request.KeepAlive = _bridge == null && !value.Equals("close", StringComparison.OrdinalIgnoreCase); break;
                // Set by the request itself.
                case "accept-encoding":
                case "content-length":
                case "expect":
                case "proxy-connection":
                case "transfer-encoding":
                    break;
                default:
                    request.Headers[name] = value;
                    break;
            }
        }

        private HttpResponse Read(HttpWebResponse response)
        {
            var header = new StringBuilder();
            foreach (string key in response.Headers.AllKeys)
            foreach (var value in response.Headers.GetValues(key) ?? new string[0])
                header.Append(key).Append(": ").Append(value).Append("\r\n");

            if (MaxResponseSize > 0 && response.ContentLength > MaxResponseSize)
                throw new InvalidDataException($"The response body ({response.ContentLength} bytes) is larger than MaxResponseSize ({MaxResponseSize}).");

            var toFile = !string.IsNullOrEmpty(StreamResponseBodyPath);
            var body = new MemoryStream();
            using (var source = response.GetResponseStream())
            using (var target = toFile ? File.Create(StreamResponseBodyPath) : null)
            {
                var buffer = new byte[16384];
                long total = 0;
                int read;
                while (source != null && (read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    total += read;
                    if (MaxResponseSize > 0 && total > MaxResponseSize)
                        throw new InvalidDataException($"The response body is larger than MaxResponseSize ({MaxResponseSize}).");
                    ((Stream)target ?? body).Write(buffer, 0, read);
                }
            }

            return new HttpResponse
            {
                StatusCode = (int)response.StatusCode,
                StatusLine = $"HTTP/{response.ProtocolVersion} {(int)response.StatusCode} {response.StatusDescription}",
                Header = header.ToString(),
                Body = body.ToArray()
            };
        }
    }
}
