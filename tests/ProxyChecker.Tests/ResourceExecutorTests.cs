using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommonTypes;
using CommonTypes.Helpers;
using CyneRex.InterfacesLibrary.Enums.Http;
using Global.Browser;
using Global.Network;
using Xunit;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Both request engines through ResourceExecutor.DownloadDirectly, against a web server and a
    /// proxy started on 127.0.0.1 by the test.
    /// </summary>
    public class ResourceExecutorTests : IDisposable
    {
        private const HttpClientSettings Chilkat = HttpClientSettings.AsInReqEditor;
        private const HttpClientSettings Zenvalor = HttpClientSettings.ZenvalorLib;

        private readonly TestWebServer _server = new TestWebServer();

        public void Dispose()
        {
            _server.Dispose();
        }

        private static Outcome Download(ParseData data)
        {
            ResourceExecutor.DownloadDirectly(data, out var result, out var bytes, out var code, out var timeout, out var cookie, out var error);
            return new Outcome { Result = result, Bytes = bytes, Code = code, TimedOut = timeout, Cookie = cookie, Error = error };
        }

        [Theory]
        [InlineData(Chilkat)]
        [InlineData(Zenvalor)]
        public void GetSendsHeadersAndCookiesAndDecodesThePageCharset(HttpClientSettings engine)
        {
            var outcome = Download(new ParseData
            {
                HttpClientSetting = engine,
                TargetAddress = _server.Url + "page",
                Responce = 3,
                UserAgent = "TestAgent/1.0",
                AdditionalHeaders = new[] { "X-Test: 42" },
                Cookies = "a=1",
                NeedReturnResultCookie = true
            });

            Assert.Equal(200, outcome.Code);
            Assert.StartsWith("HTTP/1.1 200", outcome.Result);
            Assert.Contains("Привет ua=TestAgent/1.0 x=42 cookie=a=1", outcome.Result);
            Assert.Equal("sid=abc", outcome.Cookie);
            Assert.Equal("", outcome.Error);
        }

        [Theory]
        [InlineData(Chilkat)]
        [InlineData(Zenvalor)]
        public void PostSendsTheBodyInItsEncodingAndContentType(HttpClientSettings engine)
        {
            var outcome = Download(new ParseData
            {
                HttpClientSetting = engine,
                TargetAddress = _server.Url + "echo",
                HttpMethod = HttpMethod.POST,
                Content = "name=Привет",
                Encoding = "windows-1251",
                ContentPostingType = "application/x-www-form-urlencoded; charset=windows-1251"
            });

            Assert.Equal(200, outcome.Code);
            Assert.Equal("POST application/x-www-form-urlencoded; charset=windows-1251 name=Привет", outcome.Result);
        }

        [Theory]
        [InlineData(Chilkat)]
        [InlineData(Zenvalor)]
        public void RedirectsAreFollowedWithTheirCookiesUpToRedirectCount(HttpClientSettings engine)
        {
            var followed = Download(new ParseData { HttpClientSetting = engine, TargetAddress = _server.Url + "redirect/3", RedirectCount = 3 });
            var stopped = Download(new ParseData { HttpClientSetting = engine, TargetAddress = _server.Url + "redirect/3", RedirectCount = 2 });
            var off = Download(new ParseData { HttpClientSetting = engine, TargetAddress = _server.Url + "redirect/3", UseRedirect = false, Responce = 2 });

            Assert.Equal(200, followed.Code);
            Assert.StartsWith("done cookie=", followed.Result);
            Assert.All(new[] { "hop3=1", "hop2=1", "hop1=1" }, c => Assert.Contains(c, followed.Result));
            Assert.NotEqual(200, stopped.Code);
            Assert.Equal(302, off.Code);
            Assert.Contains("Location: ", off.Result);
        }

        [Theory]
        [InlineData(Chilkat, false)]
        [InlineData(Chilkat, true)]
        [InlineData(Zenvalor, false)]
        [InlineData(Zenvalor, true)]
        public void ABodyOverMaxContentLengthFails(HttpClientSettings engine, bool chunked)
        {
            var url = _server.Url + "big?chunked=" + chunked;
            var small = Download(new ParseData { HttpClientSetting = engine, TargetAddress = url, MaxContentLength = 100001 });
            var big = Download(new ParseData { HttpClientSetting = engine, TargetAddress = url, MaxContentLength = 99999 });

            Assert.Equal(100000, small.Result.Length);
            Assert.Equal(0, big.Code);
            Assert.Equal("", big.Result);
            Assert.NotEqual("", big.Error);
        }

        [Theory]
        [InlineData(Chilkat)]
        [InlineData(Zenvalor)]
        public void ASlowServerTimesOut(HttpClientSettings engine)
        {
            var outcome = Download(new ParseData { HttpClientSetting = engine, TargetAddress = _server.Url + "slow", Timeout = 500 });

            Assert.True(outcome.TimedOut);
            Assert.Equal(0, outcome.Code);
            Assert.Equal("", outcome.Result);
        }

        [Theory]
        [InlineData(Chilkat)]
        [InlineData(Zenvalor)]
        public void ARefusedAddressGivesAnError(HttpClientSettings engine)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var outcome = Download(new ParseData { HttpClientSetting = engine, TargetAddress = $"http://127.0.0.1:{port}/", Timeout = 5000 });

            Assert.Equal(0, outcome.Code);
            Assert.Equal("", outcome.Result);
            Assert.False(outcome.TimedOut);
            Assert.NotEqual("", outcome.Error);
        }

        [Theory]
        [InlineData(Chilkat, ProxyProtocolV4.Http)]
        [InlineData(Chilkat, ProxyProtocolV4.Socks4)]
        [InlineData(Chilkat, ProxyProtocolV4.Socks5)]
        [InlineData(Zenvalor, ProxyProtocolV4.Http)]
        [InlineData(Zenvalor, ProxyProtocolV4.Socks4)]
        [InlineData(Zenvalor, ProxyProtocolV4.Socks5)]
        public void RequestsGoThroughTheProxy(HttpClientSettings engine, ProxyProtocolV4 protocol)
        {
            using (var proxy = new TestProxy())
            {
                var outcome = Download(new ParseData
                {
                    HttpClientSetting = engine,
                    TargetAddress = _server.Url + "page",
                    ProxyAddress = "127.0.0.1",
                    ProxyPort = proxy.Port,
                    ProxyProtocol = protocol,
                    ProxyRequiresAuthorization = true,
                    ProxyLogin = "user",
                    ProxyPassword = "secret"
                });

                Assert.Equal(200, outcome.Code);
                Assert.Contains("Привет", outcome.Result);
                Assert.Equal(protocol, proxy.LastProtocol);
                Assert.Equal(protocol == ProxyProtocolV4.Socks4 ? "user" : "user:secret", proxy.LastLogin);
            }
        }

        [Fact]
        public void ContainerCookiesGoToTheirDomainAndTheResponseCookiesComeBack()
        {
            var container = new CookieContainerBase();
            container.Add(new[]
            {
                new CookieItem { Name = "mine", Value = "1", Host = "127.0.0.1" },
                new CookieItem { Name = "other", Value = "2", Host = "example.org" },
                new CookieItem { Name = "old", Value = "3", Host = "127.0.0.1", Expires = DateTime.UtcNow.AddDays(-1) }
            });

            var outcome = Download(new ParseData { HttpClientSetting = Zenvalor, TargetAddress = _server.Url + "page", CookieContainer = container });

            Assert.EndsWith("cookie=mine=1", outcome.Result);
            Assert.Equal("abc", container.Get("127.0.0.1").Single(c => c.Name == "sid").Value);
            Assert.Equal(new[] { "example.org" }, container.Domains.Where(d => d != "127.0.0.1"));
        }

        [Fact]
        public void SetCookieRulesForDomainPathAndExpiry()
        {
            var parsed = new CookieContainerBase().ParseHeaders(new[]
            {
                "Set-Cookie: a=1",
                "Set-Cookie: b=2; Domain=.example.org; Path=/x; Secure; HttpOnly",
                "Set-Cookie: c=3; Domain=other.org",
                "Set-Cookie: d=4; Max-Age=0",
                "Content-Type: text/html"
            }, "http://www.example.org/dir/page").ToList();

            Assert.Equal(new[] { "a", "b", "d" }, parsed.Select(c => c.Name));
            Assert.Equal("www.example.org", parsed[0].Host);
            Assert.Equal("/dir", parsed[0].Path);
            Assert.Equal(".example.org", parsed[1].Host);
            Assert.True(parsed[1].IsSecure && parsed[1].IsHttpOnly);

            var container = new CookieContainerBase();
            container.Add(parsed);
            container.Refresh();
            Assert.DoesNotContain(container.Get("www.example.org"), c => c.Name == "d");
        }

        [Fact]
        public void TheCharsetComesFromTheHeaderThenTheByteOrderMarkThenTheMetaTag()
        {
            var cp1251 = Encoding.GetEncoding("windows-1251");

            Assert.Equal("Привет", Download(Page("charset=windows-1251", cp1251.GetBytes("Привет"))).Result);
            Assert.Equal("Привет", Download(Page("", Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("Привет")).ToArray())).Result);
            Assert.Equal("<meta charset=\"windows-1251\">Привет", Download(Page("", cp1251.GetBytes("<meta charset=\"windows-1251\">Привет"))).Result);
            Assert.Equal("Привет", Download(Page("", Encoding.UTF8.GetBytes("Привет"))).Result);
        }

        private ParseData Page(string charset, byte[] body)
        {
            _server.Raw = body;
            _server.RawCharset = charset;
            return new ParseData { HttpClientSetting = Zenvalor, TargetAddress = _server.Url + "raw" };
        }

        /// <summary>
        /// Servers block on their own threads, so they never wait for the thread pool the engines use.
        /// </summary>
        private static void Start(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        private class Outcome
        {
            public string Result;
            public byte[] Bytes;
            public int Code;
            public bool TimedOut;
            public string Cookie;
            public string Error;
        }

        /// <summary>
        /// The pages the tests ask for, on HttpListener at a free port of 127.0.0.1.
        /// </summary>
        private sealed class TestWebServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly ManualResetEvent _stopped = new ManualResetEvent(false);

            public string Url { get; }

            public byte[] Raw;
            public string RawCharset;

            public TestWebServer()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
                probe.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Start(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = _listener.GetContext();
                            Start(() => Serve(context));
                        }
                    }
                    catch (Exception)
                    {
                        // Stopped.
                    }
                });
            }

            private void Serve(HttpListenerContext context)
            {
                var request = context.Request;
                var response = context.Response;
                var path = request.Url.AbsolutePath;
                var cp1251 = Encoding.GetEncoding("windows-1251");
                byte[] body;
                try
                {
                    if (path == "/page")
                    {
                        response.AddHeader("Set-Cookie", "sid=abc; Path=/");
                        response.ContentType = "text/html";
                        body = cp1251.GetBytes($"<meta charset=\"windows-1251\">Привет ua={request.UserAgent} x={request.Headers["X-Test"]} cookie={request.Headers["Cookie"]}");
                    }
                    else if (path == "/echo")
                    {
                        var text = new StreamReader(request.InputStream, cp1251).ReadToEnd();
                        response.ContentType = "text/plain; charset=utf-8";
                        body = Encoding.UTF8.GetBytes($"{request.HttpMethod} {request.ContentType} {WebUtility.UrlDecode(text)}");
                    }
                    else if (path.StartsWith("/redirect/"))
                    {
                        var left = int.Parse(path.Substring(10));
                        if (left > 0)
                        {
                            response.StatusCode = 302;
                            response.AddHeader("Set-Cookie", $"hop{left}=1; Path=/");
                            response.AddHeader("Location", "/redirect/" + (left - 1));
                        }

                        body = Encoding.ASCII.GetBytes(left > 0 ? "" : "done cookie=" + request.Headers["Cookie"]);
                    }
                    else if (path == "/big")
                    {
                        response.SendChunked = request.QueryString["chunked"] == "True";
                        body = Encoding.ASCII.GetBytes(new string('x', 100000));
                    }
                    else if (path == "/slow")
                    {
                        _stopped.WaitOne(3000);
                        body = Encoding.ASCII.GetBytes("late");
                    }
                    else
                    {
                        response.ContentType = "text/html" + (RawCharset == "" ? "" : "; " + RawCharset);
                        body = Raw;
                    }

                    if (!response.SendChunked)
                        response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }
                catch (Exception)
                {
                    // The client went away.
                }
            }

            public void Dispose()
            {
                _stopped.Set();
                _listener.Close();
            }
        }

        /// <summary>
        /// A proxy speaking HTTP, SOCKS4 and SOCKS5 (the first byte tells which) that records the
        /// protocol and login of the last client and relays its connection.
        /// </summary>
        private sealed class TestProxy : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public int Port { get; }
            public ProxyProtocolV4? LastProtocol { get; private set; }
            public string LastLogin { get; private set; }

            public TestProxy()
            {
                _listener.Start();
                Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
                Accept();
            }

            private void Accept()
            {
                _listener.AcceptTcpClientAsync().ContinueWith(accepted =>
                {
                    if (accepted.IsFaulted)
                        return;
                    Accept();
                    Start(() => Serve(accepted.Result));
                });
            }

            private void Serve(TcpClient client)
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var first = stream.ReadByte();
                    TcpClient target;
                    if (first < 0)
                        return;
                    if (first == 5)
                    {
                        Read(stream, Read(stream, 1)[0]);
                        stream.Write(new byte[] { 5, 2 }, 0, 2);
                        Read(stream, 1);
                        var user = Encoding.ASCII.GetString(Read(stream, Read(stream, 1)[0]));
                        var password = Encoding.ASCII.GetString(Read(stream, Read(stream, 1)[0]));
                        stream.Write(new byte[] { 1, 0 }, 0, 2);
                        var request = Read(stream, 4);
                        var host = request[3] == 1 ? new IPAddress(Read(stream, 4)).ToString() : Encoding.ASCII.GetString(Read(stream, Read(stream, 1)[0]));
                        var port = Read(stream, 2);
                        target = new TcpClient(host, port[0] << 8 | port[1]);
                        stream.Write(new byte[] { 5, 0, 0, 1, 0, 0, 0, 0, 0, 0 }, 0, 10);
                        Record(ProxyProtocolV4.Socks5, user + ":" + password);
                    }
                    else if (first == 4)
                    {
                        var request = Read(stream, 7);
                        var user = new StringBuilder();
                        for (int b; (b = stream.ReadByte()) > 0;)
                            user.Append((char)b);
                        target = new TcpClient(new IPAddress(request.Skip(3).Take(4).ToArray()).ToString(), request[1] << 8 | request[2]);
                        stream.Write(new byte[] { 0, 0x5A, 0, 0, 0, 0, 0, 0 }, 0, 8);
                        Record(ProxyProtocolV4.Socks4, user.ToString());
                    }
                    else
                    {
                        var head = new StringBuilder(((char)first).ToString());
                        while (!head.ToString().EndsWith("\r\n\r\n"))
                            head.Append((char)Read(stream, 1)[0]);
                        var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                        var authorization = lines.FirstOrDefault(l => l.StartsWith("Proxy-Authorization: Basic "));
                        if (authorization == null)
                        {
                            var challenge = Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"test\"\r\nContent-Length: 0\r\n\r\n");
                            stream.Write(challenge, 0, challenge.Length);
                            Serve(client);
                            return;
                        }

                        var uri = new Uri(lines[0].Split(' ')[1]);
                        target = new TcpClient(uri.Host, uri.Port);
                        var forward = Encoding.ASCII.GetBytes(head.ToString().Replace(uri.GetLeftPart(UriPartial.Authority), ""));
                        target.GetStream().Write(forward, 0, forward.Length);
                        Record(ProxyProtocolV4.Http, Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(27))));
                    }

                    using (target)
                    {
                        var up = target.GetStream();
                        Task.WaitAny(stream.CopyToAsync(up), up.CopyToAsync(stream));
                    }
                }
            }

            private void Record(ProxyProtocolV4 protocol, string login)
            {
                LastProtocol = protocol;
                LastLogin = login;
            }

            private static byte[] Read(Stream stream, int count)
            {
                var buffer = new byte[count];
                for (var offset = 0; offset < count;)
                {
                    var read = stream.Read(buffer, offset, count - offset);
                    if (read <= 0)
                        throw new IOException("closed");
                    offset += read;
                }

                return buffer;
            }

            public void Dispose()
            {
                _listener.Stop();
            }
        }
    }
}
