using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;
using System.Net.Sockets;
using System.Threading;

namespace DllCheckingProcessor.Checking
{
	/// <summary>
	/// Holds one proxied request's settings and results; Dispose resets the instance to
	/// constructor-like defaults, so one object can serve request after request.
	/// </summary>
	public class CurlWrapper : IDisposable
	{
		public string TargetAddress { get; set; }

		public string ProxyAddress { get; set; }

		public int Port { get; set; }

		public int ProxyType { get; set; }

		public int Timeout { get; set; }

		public int FollowLocation { get; set; }

		public int MaxResultSize { get; set; }

		public string Referer { get; set; }

		public string Cookie { get; set; }

		public string POST { get; set; }

		public bool Connected { get; set; }

		public string UserAgent { get; set; }

		public List<string> AditionalHeaders { get; set; }

		public string Header { get; set; }

		public string ResultString { get; set; }

		public long ReturnCode { get; set; }

		public List<byte> ResultBytes { get; set; }

		public string RealIP { get; set; }

		public bool IsDnsbl { get; set; }

		public int HasInDnsbl { get; set; }

		public int DnsblTimeout { get; set; }

		public List<string> DnsblBases { get; set; }

		public bool ResultBytesOk { get; set; }

		public int ResultBytesMin { get; set; }

		public int ResultBytesMax { get; set; }

		public bool IsError { get; set; }

		public int Latency { get; set; }

		public int ProxySpeedLatency { get; set; }

		public double Speed { get; set; }

		public string Login { get; set; }

		public string Pass { get; set; }

		public bool IsSpeedTest { get; set; }

		public bool IsHttps
		{
			get
			{
				// Null or empty TargetAddress counts as not HTTPS instead of throwing; otherwise
				// the address must start with the given prefix.
				return !string.IsNullOrEmpty(TargetAddress) && TargetAddress.StartsWith("HWperpUiOWfHf7IQrxz6HPn2UMN20Vjc8jDpNfPyQxw=");
			}
		}

		public CurlWrapper()
		{
			this.DnsblBases = new List<string>();
			this.ResultBytes = new List<byte>();
			this.UserAgent = "------------";
			this.AditionalHeaders = new List<string>
			{
				"8ShvyGVn1gP3vXvWmSdx4w==",
				"OF6jtMrPV/ODx+BCljQvvw==",
				"5JgE6wU3jIzuG8xpB9f9kb9pIQ1HUFrDYw2O87PUpMCq/ZiRClRFw667kTbYsBDC"
			};
			// -1 marks the blacklist lookup as not yet done, keeping it distinct from any count a
			// lookup sets.
			this.HasInDnsbl = -1;
			this.IsDnsbl = false;
			this.IsSpeedTest = false;
		}

		public void Dispose()
		{
			this.UserAgent = "------------";
			this.ProxyAddress = null;
			this.Port = 0;
			this.ProxyType = 0;
			this.Login = null;
			this.Pass = null;
			this.Timeout = 0;
			this.IsSpeedTest = false;
			this.FollowLocation = 0;
			this.TargetAddress = null;
			this.Referer = null;
			this.Cookie = null;
			this.POST = null;
			this.ResultString = null;
			// ResultBytes and DnsblBases are cleared in place, so their list objects stay shared
			// with anyone holding them.
			this.ResultBytes.Clear();
			this.RealIP = string.Empty;
			this.ResultBytesMin = 0;
			this.ResultBytesMax = 0;
			this.ResultBytesOk = false;
			this.MaxResultSize = 0;
			this.IsError = false;
			this.Latency = 0;
			this.Speed = 0d;
			// AditionalHeaders gets a new list instead, so a list handed out earlier keeps its
			// added headers while this instance returns to the three defaults.
			this.AditionalHeaders = new List<string>
			{
				"8ShvyGVn1gP3vXvWmSdx4w==",
				"OF6jtMrPV/ODx+BCljQvvw==",
				"5JgE6wU3jIzuG8xpB9f9kb9pIQ1HUFrDYw2O87PUpMCq/ZiRClRFw667kTbYsBDC"
			};
			this.HasInDnsbl = -1;
			this.IsDnsbl = false;
			this.DnsblBases.Clear();
		}
	}
}
