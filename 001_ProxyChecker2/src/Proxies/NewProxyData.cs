/*
 * A mutable proxy record with address, credentials, check times and rating, whose identity is the
 * 64-bit IpPort key. DefineId derives that key from the protocol, host, port and credentials.
 * Equals and GetHashCode look at nothing else, so set the address fields and call DefineId before
 * records are compared or put in hashed collections. Clone copies every stored field, while Update
 * copies only part of them.
 */
using CommonTypes;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using CyneRex.InterfacesLibrary.Enums.Http;
using Global.Network;
namespace ProxyChecker2.Proxies
{
	[StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class NewProxyData : ICloneable, IEquatable<NewProxyData>
	{
		public int Rid
		{
			get;
			set;
		}

		public virtual ushort Port
		{
			get;
			set;
		}

		public virtual uint Ip
		{
			get;
			set;
		}

		/// <summary>
		/// Identity key written by DefineId or copied by Clone and Update; it stays 0 until one of
		/// them runs.
		/// </summary>
		public long IpPort
		{
			get;
			set;
		}

		public uint RealIp
		{
			get;
			set;
		}

		public bool IsProcessing
		{
			get;
			set;
		}

		public ulong NextCheckTime
		{
			get;
			set;
		}

		public ulong LastCheckTime
		{
			get;
			set;
		}

		public ulong LastUsingTime
		{
			get;
			set;
		}

		public ulong LastUsingTimeUsed
		{
			get;
			set;
		}

		public int Rating
		{
			get;
			set;
		}

		public string Login
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		/// <summary>
		/// Builds a new object on every read, so changes to the returned value never reach this
		/// record; ParentProxyId carries IpPort.
		/// </summary>
		public ProxyUsingData ProxyUsingData
		{
			get
			{
				ProxyUsingData result = new ProxyUsingData();
				ProxyUsingData result2 = result;
				result2.IsProcessing = this.IsProcessing;
				result2.LastCheckTime = this.LastCheckTime;
				result2.LastUsingTime = this.LastUsingTime;
				result2.LastUsingTimeUsed = this.LastUsingTimeUsed;
				result2.ParentProxyId = this.IpPort;
				result2.Rating = this.Rating;
				return result2;
			}
		}

		public ProxyProtocolV4 ProxyType
		{
			get;
			set;
		}

		public string Url { get; set; } = string.Empty;

		/// <summary>
		/// ProxyType is copied so clones keep the source protocol.
		/// </summary>
		public virtual object Clone()
		{
			NewProxyData result = new NewProxyData();
			NewProxyData result2 = result;
			result2.Rid = this.Rid;
			result2.Ip = this.Ip;
			result2.Port = this.Port;
			result2.RealIp = this.RealIp;
			result2.Url = this.Url;
			result2.ProxyType = this.ProxyType;
			result2.Login = this.Login;
			result2.Password = this.Password;
			result2.IsProcessing = this.IsProcessing;
			result2.NextCheckTime = this.NextCheckTime;
			result2.LastCheckTime = this.LastCheckTime;
			result2.LastUsingTime = this.LastUsingTime;
			result2.LastUsingTimeUsed = this.LastUsingTimeUsed;
			result2.Rating = this.Rating;
			result2.IpPort = this.IpPort;
			return result2;
		}

		/// <summary>
		/// Leaves Login, Password, ProxyType, Rating and LastCheckTime as they were; a null
		/// argument throws.
		/// </summary>
		public void Update(NewProxyData proxyData)
		{
			this.Rid = proxyData.Rid;
			this.Ip = proxyData.Ip;
			this.Port = proxyData.Port;
			this.RealIp = proxyData.RealIp;
			this.Url = proxyData.Url;
			this.IpPort = proxyData.IpPort;
			this.IsProcessing = proxyData.IsProcessing;
			this.NextCheckTime = proxyData.NextCheckTime;
			this.LastUsingTime = proxyData.LastUsingTime;
			this.LastUsingTimeUsed = proxyData.LastUsingTimeUsed;
		}

		public bool Equals(NewProxyData other)
		{
			bool result;
			if (other == null)
			{
				result = false;
			}
			else
			{
				// Records with the same IpPort are equal even when every other field differs.
				result = ((object)this == other || this.IpPort == other.IpPort);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return this.IpPort.GetHashCode();
		}

		public void DefineId()
		{
			this.IpPort = string.Format("{0}://{1}:{2}", this.ProxyType, string.IsNullOrEmpty(this.Url) ? (object)this.Ip : this.Url, this.Port).GetHashCode();
			// The credential hash fills the upper 32 bits, and a null Login and Password hash as
			// ":". The lower hash is sign-extended to long, so when it is negative the upper half
			// ends up as the credential hash minus one.
			this.IpPort += (long)(this.Login + ":" + this.Password).GetHashCode() << 32;
		}
	}
}
