/*
 * Wraps a ProxyData record and exposes its fields as settable properties and display-ready strings
 * and numbers, almost all read straight from the wrapped record. Only Ip0 to Ip3 hold state of
 * their own: a byte copy of the address, refreshed whenever Ip or Data is assigned. DefineId turns
 * protocol, host, port and credentials into the 64-bit Id. CompareTo orders by that Id, while
 * Equals and GetHashCode go through the wrapped record's hash instead.
 */
using CommonTypes;
using ProxyChecker2.Properties;
using System;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CyneRex.InterfacesLibrary.Enums.Http;
using Global.Network;
namespace ProxyChecker2.Proxies
{
	[StructLayout(LayoutKind.Sequential, Pack = 1), Serializable]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public class Proxy : IComparable
	{
		public long Id
		{
			get
			{
				return this._proxyData.Id;
			}
			set
			{
				this._proxyData.Id = value;
			}
		}

		public int ParentResourceId
		{
			get
			{
				return this._proxyData.ParentResourceId;
			}
			set
			{
				this._proxyData.ParentResourceId = value;
			}
		}

		/// <summary>
		/// Ip0 to Ip3 keep the address bytes in the order GetAddressBytes returns them. They change
		/// only through FillIpBytes and keep their old values when Ip is set to null.
		/// </summary>
		public byte Ip0
		{
			get;
			set;
		}

		public byte Ip1
		{
			get;
			set;
		}

		public byte Ip2
		{
			get;
			set;
		}

		public byte Ip3
		{
			get;
			set;
		}

		public string Url
		{
			get
			{
				return this._proxyData.Url;
			}
			set
			{
				this._proxyData.Url = value;
			}
		}

		public int Port
		{
			get
			{
				return this._proxyData.Port;
			}
			set
			{
				this._proxyData.Port = value;
			}
		}

		public string Login
		{
			get
			{
				return this._proxyData.Login;
			}
			set
			{
				this._proxyData.Login = value;
			}
		}

		public string Password
		{
			get
			{
				return this._proxyData.Password;
			}
			set
			{
				this._proxyData.Password = value;
			}
		}

		public ProxyData Data
		{
			get
			{
				return this._proxyData;
			}
			set
			{
				this._proxyData = value;
				this.FillIpBytes();
			}
		}

		public IPAddress Ip
		{
			get
			{
				return this._proxyData.Ip;
			}
			set
			{
				this._proxyData.Ip = value;
				this.FillIpBytes();
			}
		}

		/// <summary>
		/// Copies only the first four address bytes, so an IPv6 address fills the fields with the
		/// start of its sixteen bytes.
		/// </summary>
		private void FillIpBytes()
		{
			if (this.Ip != null)
			{
				byte[] addressBytes = this.Ip.GetAddressBytes();
				this.Ip0 = addressBytes[0];
				this.Ip1 = addressBytes[1];
				this.Ip2 = addressBytes[2];
				this.Ip3 = addressBytes[3];
			}
		}

		public IPAddress RealIp
		{
			get
			{
				return this._proxyData.RealIp;
			}
			set
			{
				this._proxyData.RealIp = value;
			}
		}

		public ProxyUsingData UsingData
		{
			get
			{
				return this._proxyData.UsingData;
			}
			set
			{
				this._proxyData.UsingData = value;
				// ParentProxyId is stamped with the Id current at assignment, so a later DefineId
				// does not update it.
				this._proxyData.UsingData.ParentProxyId = this._proxyData.Id;
			}
		}

		public ProxyProtocolV4 ProxyType
		{
			get
			{
				return this._proxyData.ProxyType;
			}
		}

		public int Rating
		{
			get
			{
				return this.UsingData.Rating;
			}
		}

		/// <summary>
		/// Buckets the rating into "1" to "5": below -10, -10 to -1, exactly 0, 1 to 10, above 10.
		/// For example, -10 gives "2" and 11 gives "5"; the ranges cover every int, so the empty
		/// start value is never returned.
		/// </summary>
		public string RatingStr
		{
			get
			{
				string result = "";
				bool veryLow = this.Rating < -10;
				if (veryLow)
				{
					result = "1";
				}
				bool low = this.Rating >= -10 && this.Rating < 0;
				if (low)
				{
					result = "2";
				}
				bool neutral = this.Rating == 0;
				if (neutral)
				{
					result = "3";
				}
				bool high = this.Rating > 0 && this.Rating <= 10;
				if (high)
				{
					result = "4";
				}
				bool veryHigh = this.Rating > 10;
				if (veryHigh)
				{
					result = "5";
				}
				return result;
			}
		}

		public string ProxyAddressStr
		{
			get
			{
				string address = string.Empty;
				ProxyProtocolV4 proxyType = this.ProxyType;
				if (proxyType != ProxyProtocolV4.Http)
				{
					if (proxyType != ProxyProtocolV4.Socks4)
					{
						if (proxyType == ProxyProtocolV4.Socks5)
						{
							string socks5Address;
							if (string.IsNullOrEmpty(this.Login))
							{
								socks5Address = "socks5://" + this.IpString + ":" + this.Port.ToString();
							}
							else
							{
								socks5Address = string.Concat(new string[]
								{
									"socks5://",
									this.Login,
									":",
									this.Password,
									"@",
									this.IpString,
									":",
									this.Port.ToString()
								});
							}
							address = socks5Address;
						}
					}
					else
					{
						string socks4Address;
						if (string.IsNullOrEmpty(this.Login))
						{
							socks4Address = "socks4://" + this.IpString + ":" + this.Port.ToString();
						}
						else
						{
							socks4Address = string.Concat(new string[]
							{
								"socks4://",
								this.Login,
								":",
								this.Password,
								"@",
								this.IpString,
								":",
								this.Port.ToString()
							});
						}
						address = socks4Address;
					}
				}
				else
				{
					string httpAddress;
					if (string.IsNullOrEmpty(this.Login))
					{
						httpAddress = this.IpString + ":" + this.Port.ToString();
					}
					else
					{
						httpAddress = string.Concat(new string[]
						{
							this.Login,
							":",
							this.Password,
							"@",
							this.IpString,
							":",
							this.Port.ToString()
						});
					}
					address = httpAddress;
				}
				return address;
			}
		}

		public string IpString
		{
			get
			{
				// Url wins over Ip; with an empty Url and a null Ip this throws.
				return string.IsNullOrEmpty(this._proxyData.Url) ? this._proxyData.Ip.ToString() : this._proxyData.Url;
			}
		}

		public string RealIpString
		{
			get
			{
				// Falls back to the proxy's own host text when no real address was recorded.
				return (this._proxyData.RealIp == null) ? this.IpString : this._proxyData.RealIp.ToString();
			}
		}

		public string IpPortString
		{
			get
			{
				return this.IpString + ":" + this.Port.ToString();
			}
		}

		public string LastCheckTimeString
		{
			get
			{
				string text = "";
				// Builds a 24-hour HH:mm:ss text by padding each part to two digits, so 9:05:03
				// becomes 09:05:03.
				DateTime dateTime = DateTimeUtil.ConvertToDateTime(this.UsingData.LastCheckTime);
				bool singleDigitHour = dateTime.Hour < 10;
				if (singleDigitHour)
				{
					text += "0";
				}
				text = text + dateTime.Hour.ToString() + ":";
				bool singleDigitMinute = dateTime.Minute < 10;
				if (singleDigitMinute)
				{
					text += "0";
				}
				text = text + dateTime.Minute.ToString() + ":";
				bool singleDigitSecond = dateTime.Second < 10;
				if (singleDigitSecond)
				{
					text += "0";
				}
				text += dateTime.Second.ToString();
				return text;
			}
		}

		public string ProxyTypeString
		{
			get
			{
				// The three known protocols map to lowercase names; any other value falls back to
				// the enum's own name.
				ProxyProtocolV4 proxyType = this._proxyData.ProxyType;
				string result;
				if (proxyType != ProxyProtocolV4.Http)
				{
					if (proxyType != ProxyProtocolV4.Socks4)
					{
						if (proxyType == ProxyProtocolV4.Socks5)
						{
							result = "socks5";
						}
						else
						{
							result = this._proxyData.ProxyType.ToString();
						}
					}
					else
					{
						result = "socks4";
					}
				}
				else
				{
					result = "http";
				}
				return result;
			}
		}

		public int IsAnonymous
		{
			get
			{
				return (int)this._proxyData.Anonymous;
			}
		}

		public int IsElite
		{
			get
			{
				return (int)this._proxyData.Elite;
			}
		}

		public int IsSuspect
		{
			get
			{
				return (int)this._proxyData.IsSuspect;
			}
		}

		public int RefererSupport
		{
			get
			{
				return (int)this._proxyData.RefererSupport;
			}
		}

		public int CookieSupport
		{
			get
			{
				return (int)this._proxyData.CookieSupport;
			}
		}

		public int POSTSupport
		{
			get
			{
				return (int)this._proxyData.PostSupport;
			}
		}

		public int HttpsSupport
		{
			get
			{
				return (int)this._proxyData.HttpsSupport;
			}
		}

		public string CountryCode
		{
			get
			{
				return this._proxyData.CountryCode ?? "";
			}
			set
			{
				this._proxyData.CountryCode = value;
			}
		}

		public string CountryName
		{
			get
			{
				return this._proxyData.CountryName ?? "";
			}
			set
			{
				this._proxyData.CountryName = value;
			}
		}

		public int CountryIconNumber
		{
			get
			{
				return this._proxyData.CountryIconNumber;
			}
			set
			{
				this._proxyData.CountryIconNumber = value;
			}
		}

		public string LastUsingTimeString
		{
			get
			{
				string result;
				if (this.UsingData.LastUsingTime == 0UL)
				{
					result = "-";
				}
				else
				{
					result = DateTimeUtil.ConvertToDateTime(this.UsingData.LastUsingTime).ToLongTimeString();
				}
				return result;
			}
		}

		public int Latency
		{
			get
			{
				// Suspect proxies report 999999, which puts them after ordinary values in an
				// ascending sort; the stored Latency is untouched.
				return (this._proxyData.IsSuspect == FeatureStatusEnum.Yes) ? 999999 : this._proxyData.Latency;
			}
			set
			{
				this._proxyData.Latency = value;
			}
		}

		public string LatencyString
		{
			get
			{
				// Reads the stored Latency, not the 999999 override, and shows it divided by 1000
				// with one decimal; for example, 1530 becomes 1.5 followed by the unit suffix.
				// Unchecked latency shows N/A, and the text is right-aligned in 10 characters.
				string text = (this._proxyData.Settings.CheckLatency == CheckState.Checked) ? (this._proxyData.Latency / 1000d).ToString("0.0") + " c" : "N/A";
				return text.PadLeft(10);
			}
		}

		public string WhiteListString
		{
			get
			{
				string result;
				// Any status other than Yes or No reads as NotSupported.
				if (this._proxyData.WhiteList == FeatureStatusEnum.Yes)
				{
					result = "True";
				}
				else
				{
					if (this._proxyData.WhiteList == FeatureStatusEnum.No)
					{
						result = "False";
					}
					else
					{
						result = "NotSupported";
					}
				}
				return result;
			}
		}

		public int ProxySpeed
		{
			get
			{
				// Same 999999 override for suspect proxies as Latency.
				return (this._proxyData.IsSuspect == FeatureStatusEnum.Yes) ? 999999 : this._proxyData.Speed;
			}
			set
			{
				// The setter writes Speed.
				this._proxyData.Speed = value;
			}
		}

		public string ProxySpeedString
		{
			get
			{
				string text;
				// With speed checking on, values of 1000 or more show a fixed resource text and
				// smaller ones the whole number plus a unit. The result is right-aligned in 10
				// characters, like LatencyString.
				if (this._proxyData.Settings.CheckSpeed == CheckState.Checked)
				{
					if (this._proxyData.Speed >= 1000)
					{
						text = ProxyChecker2StringResources._1000_кбс;
					}
					else
					{
						text = this._proxyData.Speed.ToString("0") + ProxyChecker2StringResources._кбс;
					}
				}
				else
				{
					text = "N/A";
				}
				return text.PadLeft(10);
			}
		}

		public int IsNotBanned
		{
			get
			{
				int result;
				// A captcha from Google overrides the Ban status and reports 3.
				if (this._proxyData.IsGoogleSentCaptcha)
				{
					result = 3;
				}
				else
				{
					result = (int)this._proxyData.Ban;
				}
				return result;
			}
		}

		public int WhiteList
		{
			get
			{
				return (int)this._proxyData.WhiteList;
			}
		}

		public void DefineId()
		{
			uint ipNumber = 0U;
			if (this.Ip != null)
			{
				byte[] addressBytes = this.Ip.GetAddressBytes();
				for (int i = 0; i < addressBytes.Length; i++)
				{
					// Packs the address bytes lowest first, shifting byte i by 8*i. For bytes a,
					// b, c, d the number is a + b*256 + c*65536 + d*16777216; a null Ip leaves it
					// 0.
					ipNumber |= (uint)((uint)addressBytes[i] << 8 * i);
				}
			}
			// Same key scheme as NewProxyData.DefineId: with equal protocol, port and credentials,
			// and NewProxyData.Ip holding this packed number, both produce the same 64-bit value.
			this.Id = (long)string.Format("{0}://{1}:{2}", this.ProxyType, string.IsNullOrEmpty(this.Url) ? (object)ipNumber : this.Url, this.Port).GetHashCode();
			this.Id += (long)(this.Login + ":" + this.Password).GetHashCode() << 32;
		}

		/// <summary>
		/// Delegates to the wrapped record, and a null Data hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			int result;
			if (this._proxyData == null)
			{
				result = 0;
			}
			else
			{
				result = this._proxyData.GetHashCode();
			}
			return result;
		}

		/// <summary>
		/// A null or non-Proxy argument sorts this instance after it.
		/// </summary>
		public int CompareTo(object obj)
		{
			Proxy proxy = obj as Proxy;
			int result;
			if (proxy == null)
			{
				result = 1;
			}
			else
			{
				result = this.Id.CompareTo(proxy.Id);
			}
			return result;
		}

		public override bool Equals(object obj)
		{
			// Two proxies count as equal when their wrapped records hash alike, independently of
			// the Id that CompareTo uses.
			return obj is Proxy && this.GetHashCode() == obj.GetHashCode();
		}

		public override string ToString()
		{
			return this.LastCheckTimeString + " " + this.IpString + ":" + this.Port.ToString();
		}

		
		/// <summary>
		/// Starts as an empty ProxyData so the delegating properties work before Data is assigned.
		/// </summary>
		private ProxyData _proxyData = new ProxyData();
	}
}
