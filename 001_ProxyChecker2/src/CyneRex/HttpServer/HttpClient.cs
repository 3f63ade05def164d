using System.Net;
using System.Net.Sockets;

namespace CyneRex.HttpServer
{
    /// <summary>
    /// A client connected to the HttpServer.
    /// </summary>
    public class HttpClient
    {
        public HttpClient(TcpClient tcpClient)
        {
            RemoteEndPoint = tcpClient.Client.RemoteEndPoint as IPEndPoint;
        }

        public IPEndPoint RemoteEndPoint { get; }
    }
}
