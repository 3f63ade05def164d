// Stand-in for the commercial Chilkat .NET library: its SOCKS4/SOCKS5 proxy support. HttpWebRequest
// knows HTTP proxies only, so Http points it at this local HTTP proxy on 127.0.0.1, which opens
// each connection through the SOCKS proxy.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Chilkat
{
    internal sealed class SocksBridge : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _host;
        private readonly int _port;
        private readonly int _version;
        private readonly string _user;
        private readonly string _password;

        public int Port { get; }

        public int TimeoutMs { get; set; } = 30000;

        /// <summary>
        /// Why the last connection through the SOCKS proxy failed.
        /// </summary>
        public string LastError { get; private set; }

        public SocksBridge(string host, int port, int version, string user, string password)
        {
            _host = host;
            _port = port;
            _version = version;
            _user = user;
            _password = password;
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Accept();
        }

        public bool IsFor(string host, int port, int version, string user, string password)
        {
            return _host == host && _port == port && _version == version && _user == user && _password == password;
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        /// <summary>
        /// Accepts the next connection; stopping the listener ends the chain.
        /// </summary>
        private void Accept()
        {
            _listener.AcceptTcpClientAsync().ContinueWith(accepted =>
            {
                if (accepted.IsFaulted)
                    return;
                Accept();
                new Thread(() => Serve(accepted.Result)) { IsBackground = true }.Start();
            });
        }

        /// <summary>
        /// Takes one proxy request (CONNECT, or a request with an absolute URL), opens the target
        /// through the SOCKS proxy and relays the bytes both ways until either side closes.
        /// </summary>
        private void Serve(TcpClient client)
        {
            TcpClient upstream = null;
            try
            {
                LastError = null;
                var clientStream = client.GetStream();
                var head = ReadHead(clientStream);
                var lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                var parts = lines[0].Split(' ');
                if (parts[0] == "CONNECT")
                {
                    var colon = parts[1].LastIndexOf(':');
                    upstream = Connect(parts[1].Substring(0, colon), int.Parse(parts[1].Substring(colon + 1)));
                    Write(clientStream, "HTTP/1.1 200 Connection established\r\n\r\n");
                }
                else
                {
                    var uri = new Uri(parts[1]);
                    upstream = Connect(uri.Host, uri.Port);
                    var forward = new StringBuilder($"{parts[0]} {uri.PathAndQuery} {parts[2]}\r\n");
                    for (var i = 1; i < lines.Length; i++)
                        if (!lines[i].StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase))
                            forward.Append(lines[i]).Append("\r\n");
                    Write(upstream.GetStream(), forward.ToString());
                }

                var up = upstream.GetStream();
                var toTarget = clientStream.CopyToAsync(up);
                var toClient = up.CopyToAsync(clientStream);
                Task.WaitAny(toTarget, toClient);
            }
            catch (Exception e)
            {
                LastError = $"SOCKS{_version} proxy {_host}:{_port}: {e.Message}";
            }
            finally
            {
                upstream?.Close();
                client.Close();
            }
        }

        /// <summary>
        /// Reads up to and including the blank line that ends the request head, byte by byte so
        /// that nothing of the body is taken.
        /// </summary>
        private static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("The request ended before its headers did.");
                head.Append((char)b);
            }

            return head.ToString(0, head.Length - 2);
        }

        private TcpClient Connect(string host, int port)
        {
            var client = new TcpClient();
            if (!client.ConnectAsync(_host, _port).Wait(TimeoutMs))
                throw new TimeoutException("Connecting to the SOCKS proxy timed out.");
            var stream = client.GetStream();
            stream.ReadTimeout = stream.WriteTimeout = TimeoutMs;
            if (_version == 4)
                Socks4(stream, host, port);
            else
                Socks5(stream, host, port);
            return client;
        }

        /// <summary>
        /// SOCKS4, or SOCKS4a when the host is a name.
        /// </summary>
        private void Socks4(Stream stream, string host, int port)
        {
            var request = new MemoryStream();
            request.Write(new byte[] { 4, 1, (byte)(port >> 8), (byte)port }, 0, 4);
            var isIp = IPAddress.TryParse(host, out var ip) && ip.AddressFamily == AddressFamily.InterNetwork;
            request.Write(isIp ? ip.GetAddressBytes() : new byte[] { 0, 0, 0, 1 }, 0, 4);
            var user = Encoding.ASCII.GetBytes((_user ?? string.Empty) + "\0");
            request.Write(user, 0, user.Length);
            if (!isIp)
            {
                var name = Encoding.ASCII.GetBytes(host + "\0");
                request.Write(name, 0, name.Length);
            }

            stream.Write(request.ToArray(), 0, (int)request.Length);
            var reply = ReadExactly(stream, 8);
            if (reply[1] != 0x5A)
                throw new IOException($"The SOCKS4 proxy refused the connection (code {reply[1]}).");
        }

        private void Socks5(Stream stream, string host, int port)
        {
            var withLogin = !string.IsNullOrEmpty(_user);
            stream.Write(withLogin ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, 0, withLogin ? 4 : 3);
            var method = ReadExactly(stream, 2)[1];
            if (method == 2)
            {
                var user = Encoding.UTF8.GetBytes(_user ?? string.Empty);
                var password = Encoding.UTF8.GetBytes(_password ?? string.Empty);
                var auth = new MemoryStream();
                auth.WriteByte(1);
                auth.WriteByte((byte)user.Length);
                auth.Write(user, 0, user.Length);
                auth.WriteByte((byte)password.Length);
                auth.Write(password, 0, password.Length);
                stream.Write(auth.ToArray(), 0, (int)auth.Length);
                if (ReadExactly(stream, 2)[1] != 0)
                    throw new IOException("The SOCKS5 proxy refused the login.");
            }
            else if (method != 0)
            {
                throw new IOException("The SOCKS5 proxy accepts none of the offered login methods.");
            }

            var request = new MemoryStream();
            request.Write(new byte[] { 5, 1, 0 }, 0, 3);
            if (IPAddress.TryParse(host, out var ip))
            {
                request.WriteByte(ip.AddressFamily == AddressFamily.InterNetwork ? (byte)1 : (byte)4);
                var address = ip.GetAddressBytes();
                request.Write(address, 0, address.Length);
            }
            else
            {
                var name = Encoding.ASCII.GetBytes(host);
                request.WriteByte(3);
                request.WriteByte((byte)name.Length);
                request.Write(name, 0, name.Length);
            }

            request.WriteByte((byte)(port >> 8));
            request.WriteByte((byte)port);
            stream.Write(request.ToArray(), 0, (int)request.Length);
            var reply = ReadExactly(stream, 4);
            if (reply[1] != 0)
                throw new IOException($"The SOCKS5 proxy refused the connection (code {reply[1]}).");
            var rest = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReadExactly(stream, 1)[0];
            ReadExactly(stream, rest + 2);
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var offset = 0; offset < count;)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    throw new IOException("The SOCKS proxy closed the connection.");
                offset += read;
            }

            return buffer;
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
