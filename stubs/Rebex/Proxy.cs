// Stand-in for the commercial Rebex library (README, "Stand-ins"): the proxy settings of its FTP and
// SFTP clients. FluentFTP and SSH.NET do the proxy work.
using System.Net;

namespace Rebex.Net
{
    /// <summary>
    /// None: the client connects directly.
    /// </summary>
    public enum FtpProxyType
    {
        None,
        HttpConnect,
        Socks4,
        Socks5
    }

    public class FtpProxy
    {
        public FtpProxyType ProxyType { get; }
        public string Host { get; }
        public int Port { get; }
        public NetworkCredential Credentials { get; }

        public FtpProxy(FtpProxyType proxyType, string host, int port) : this(proxyType, host, port, null)
        {
        }

        public FtpProxy(FtpProxyType proxyType, string host, int port, NetworkCredential credentials)
        {
            ProxyType = proxyType;
            Host = host;
            Port = port;
            Credentials = credentials;
        }
    }

    public enum ProxyType
    {
        None,
        HttpConnect,
        Socks4,
        Socks5
    }

    public enum ProxyAuthentication
    {
        Basic
    }

    public class Proxy
    {
        public ProxyType ProxyType { get; }
        public string Host { get; }
        public int Port { get; }
        public NetworkCredential Credentials { get; }

        public Proxy(ProxyType proxyType, string host, int port) : this(proxyType, ProxyAuthentication.Basic, host, port, null)
        {
        }

        public Proxy(ProxyType proxyType, ProxyAuthentication authentication, string host, int port, NetworkCredential credentials)
        {
            ProxyType = proxyType;
            Host = host;
            Port = port;
            Credentials = credentials;
        }
    }
}
