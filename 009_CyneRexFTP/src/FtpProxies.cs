/*
 * Holds the proxy address, port, optional credentials and protocol kind for an FTP connection, and
 * maps that kind to Rebex's ProxyType. Every field except the password is set only in
 * constructors, and only the constructor taking credentials plus a protocol checks its input
 * before enabling the proxy.
 */
using Global.Network;
using Rebex.Net;

namespace CyneRex.FTP
{
	public class FtpProxies
	{
		private readonly string login;

		private string password;

		private readonly string ip;

		private readonly int port;

		private readonly FtpProxyType type;

		private readonly bool enable;

		public string Login => login;

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public string IP => ip;

		public int Port => port;

		/// <summary>
		/// Requires both the stored flag and a non-blank ip, so FtpProxies("", 8080) sets enable to
		/// true but Enable still returns false.
		/// </summary>
		public bool Enable
		{
			get
			{
				if (enable)
				{
					return !string.IsNullOrWhiteSpace(ip);
				}
				return false;
			}
		}

		public FtpProxyType Type => type;

		public ProxyType ProxyType
		{
			get
			{
				// Any FtpProxyType value other than these three yields ProxyType.None.
				return type switch
				{
					FtpProxyType.HttpConnect => ProxyType.HttpConnect, 
					FtpProxyType.Socks4 => ProxyType.Socks4, 
					FtpProxyType.Socks5 => ProxyType.Socks5, 
					_ => ProxyType.None, 
				};
			}
		}

		public FtpProxies()
		{
			ip = string.Empty;
			// With port -1 and enable false, this instance reports Enable as false.
			port = -1;
			login = string.Empty;
			password = string.Empty;
			enable = false;
		}

		public FtpProxies(string ip, int port)
		{
			this.ip = ip;
			this.port = port;
			login = string.Empty;
			password = string.Empty;
			enable = true;
		}

		public FtpProxies(string ip, int port, ProxyProtocolV4 type)
		{
			this.ip = ip;
			this.port = port;
			login = string.Empty;
			password = string.Empty;
			// A ProxyProtocolV4 value outside these three cases leaves type at its default value.
			switch (type)
			{
			case ProxyProtocolV4.Http:
				this.type = FtpProxyType.HttpConnect;
				break;
			case ProxyProtocolV4.Socks4:
				this.type = FtpProxyType.Socks4;
				break;
			case ProxyProtocolV4.Socks5:
				this.type = FtpProxyType.Socks5;
				break;
			}
			enable = true;
		}

		public FtpProxies(string ip, int port, string login, string password)
		{
			this.ip = ip;
			this.port = port;
			this.login = login;
			this.password = password;
			enable = true;
		}

		public FtpProxies(string ip, int port, string login, string password, ProxyProtocolV4 type)
		{
			enable = false;
			this.ip = ip;
			this.port = port;
			this.login = login;
			this.password = password;
			switch (type)
			{
			case ProxyProtocolV4.Http:
				this.type = FtpProxyType.HttpConnect;
				break;
			case ProxyProtocolV4.Socks4:
				this.type = FtpProxyType.Socks4;
				break;
			case ProxyProtocolV4.Socks5:
				this.type = FtpProxyType.Socks5;
				break;
			}
			// Enables only when ip is non-blank, port is positive, and login and password are both
			// blank or both filled; for example, login "u" with an empty password leaves the proxy
			// disabled.
			if (!string.IsNullOrWhiteSpace(this.ip) && port > 0 && ((string.IsNullOrWhiteSpace(this.login) && string.IsNullOrWhiteSpace(this.password)) || (!string.IsNullOrWhiteSpace(this.login) && !string.IsNullOrWhiteSpace(this.password))))
			{
				enable = true;
			}
		}
	}
}
