using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CyneRex.HttpServer.EventAgrs;
using CyneRex.HttpServer.SupportClasses;
using NLog;

namespace CyneRex.HttpServer
{
    /// <summary>
    /// A small HTTP/1.1 server on a TCP port: each request is read, raised as RequestReceived
    /// and answered with what the handler wrote, 404 when it wrote nothing, or the status of an
    /// HttpRequestException it threw. One request per connection.
    /// </summary>
    public class HttpServer
    {
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        private const int MaxHeaderBytes = 65536;

        private readonly TcpListener _listener;

        private readonly Dictionary<string, Uri> _uriCache = new Dictionary<string, Uri>();

        private volatile bool _isRunning;

        /// <summary>
        /// Listens on 127.0.0.1 at <paramref name="port"/>.
        /// </summary>
        public HttpServer(int port) : this(IPAddress.Loopback, port)
        {
        }

        public HttpServer(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
        }

        /// <summary>
        /// How many parsed request addresses are kept for reuse.
        /// </summary>
        public int UriCacheMax { get; set; } = 100;

        public event EventHandler<RequestEventArgs> RequestReceived;

        public void Start()
        {
            _listener.Start();
            _isRunning = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "HttpServer" }.Start();
        }

        public void Stop()
        {
            _isRunning = false;
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (_isRunning)
            {
                TcpClient tcpClient;
                try
                {
                    tcpClient = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                ThreadPool.QueueUserWorkItem(state => Serve(tcpClient));
            }
        }

        private void Serve(TcpClient tcpClient)
        {
            using (tcpClient)
            {
                var client = new HttpClient(tcpClient);
                HttpResponse response = null;
                try
                {
                    var stream = tcpClient.GetStream();
                    stream.ReadTimeout = 30000;
                    response = new HttpResponse(stream);
                    var request = ReadRequest(stream, tcpClient, response);
                    if (request == null)
                        return;

                    RequestReceived?.Invoke(this, new RequestEventArgs(client, request));
                    if (!response.IsSent)
                        response.WriteStatus("404", "Not found: " + request.Uri.AbsolutePath);
                }
                catch (HttpRequestException ex)
                {
                    if (response != null && !response.IsSent)
                        response.WriteStatus(ex.ResponseCode, ex.Message);
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, "HttpServer request");
                    if (response != null && !response.IsSent)
                        response.WriteStatus("500", ex.Message);
                }
            }
        }

        private HttpRequest ReadRequest(Stream stream, TcpClient tcpClient, HttpResponse response)
        {
            var head = new MemoryStream();
            var matched = 0;
            while (matched < 4)
            {
                var b = stream.ReadByte();
                if (b < 0)
                    return null;
                head.WriteByte((byte) b);
                matched = b == "\r\n\r\n"[matched] ? matched + 1 : (b == '\r' ? 1 : 0);
                if (head.Length > MaxHeaderBytes)
                    throw new HttpRequestException("431", "Request header too large", true);
            }

            var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] {"\r\n"}, StringSplitOptions.None);
            var requestLine = lines[0].Split(' ');
            if (requestLine.Length != 3)
                throw new HttpRequestException("400", "Bad request line", true);

            var headers = new WebHeaderCollection();
            for (var i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                    headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }

            var host = headers["Host"];
            if (string.IsNullOrEmpty(host))
                host = ((IPEndPoint) tcpClient.Client.LocalEndPoint).ToString();
            return new HttpRequest(requestLine[0], GetUri("http://" + host + requestLine[1]), headers, response);
        }

        private Uri GetUri(string address)
        {
            lock (_uriCache)
            {
                if (_uriCache.TryGetValue(address, out var cached))
                    return cached;
                Uri uri;
                if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                    throw new HttpRequestException("400", "Bad request address", true);
                if (_uriCache.Count >= UriCacheMax)
                    _uriCache.Clear();
                if (UriCacheMax > 0)
                    _uriCache[address] = uri;
                return uri;
            }
        }
    }
}
