/*
 * Holds IP ranges in "address/prefix" form, read one per line from a file, and answers whether an
 * IPv4 or IPv6 address falls in any of them. IPAddressRange parses one entry and compares the
 * leading prefix bits of an address with it; CloudflareList keeps a static, lock-guarded list of
 * these ranges shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NLog;

namespace ProxyChecker2.CloudflareLists
{
	public class CloudflareList
	{
		private readonly List<string> _resources = new List<string>
		{
			"https://www.cloudflare.com/ips-v4",
			"https://www.cloudflare.com/ips-v6"
		};

		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		private static List<IPAddressRange> Storage { get; } = new List<IPAddressRange>();

		public bool IsError { get; private set; }

		public void Load(string path)
		{
			lock (Storage)
			{
				if (String.IsNullOrEmpty(path) || !File.Exists(path))
				{
					return;
				}
				try
				{
					using (StreamReader sr = new StreamReader(path))
					{
						while (!sr.EndOfStream)
						{
							string line = sr.ReadLine();
							try
							{
								// A line without a slash, or with a bad address or prefix, throws
								// here and is logged and skipped, so one bad line does not stop
								// the rest.
								IPAddressRange range = new IPAddressRange(line);
								// Duplicates are judged by Equals below, that is by address text
								// and prefix, so repeated Loads add only new ranges.
								if (!Storage.Contains(range))
								{
									Storage.Add(range);
								}
							}
							catch (Exception exception)
							{
								_log.Debug(exception, "Error in CloudflareList.Load element");
							}
						}
					}
				}
				catch (Exception exception)
				{
					_log.Debug(exception, "Error in CloudflareList.Load");
				}
			}
		}

		public void Save(string path)
		{
		}

		public bool IsEntry(uint ipUint)
		{
			// IPAddress(long) takes the first octet from the lowest byte of the number, so ipUint
			// must be in that order; 0x0100007F is 127.0.0.1.
			IPAddress ip = new IPAddress(ipUint);
			lock (Storage)
			{
				if (Storage.Any(range => range.IsInRange(ip)))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsEntry(string ipstring)
		{
			IPAddress ip;
			if (!IPAddress.TryParse(ipstring, out ip))
			{
				return false;
			}
			lock (Storage)
			{
				if (Storage.Any(range => range.IsInRange(ip)))
				{
					return true;
				}
			}
			return false;
		}

		public void Download()
		{
		}
	}

	public class IPAddressRange : IEquatable<IPAddressRange>
	{
		private AddressFamily _ipAddressFamily;
		private readonly byte[] _ipAddressByte;
		private readonly int _ipPrefix;
		private readonly string _ipString;
		private readonly int _maskLength;

		public IPAddressRange(string ipWithMask)
		{
			string[] parts = ipWithMask.Split('/');

			_ipPrefix = Int32.Parse(parts[1]);

			_ipString = parts[0];

			IPAddress ip = IPAddress.Parse(parts[0]);

			_maskLength = (ip.AddressFamily == AddressFamily.InterNetworkV6) ? 128 : 32;

			_ipAddressFamily = ip.AddressFamily;
			_ipAddressByte = ip.GetAddressBytes();
		}

		public bool IsInRange(IPAddress address)
		{
			if (_ipAddressFamily != address.AddressFamily)
			{
				return false;
			}

			byte[] addressBytes = address.GetAddressBytes();

			int i = 0;
			int j = _ipPrefix;
			for (; j >= 8; j -= 8) // matching full bytes first
			{
				if (addressBytes[i] != _ipAddressByte[i])
				{
					return false;
				}

				i++;
			}

			if (j > 0)
			{
				// Example for prefix 20: the loop compares bytes 0 and 1 and leaves j at 4, so
				// mask is (byte)~(255 >> 4) = 0xF0 and only the top four bits of byte 2 are
				// compared.
				int mask = (byte)~(255 >> j);
				if ((addressBytes[i] & mask) != (_ipAddressByte[i] & mask)) // match last byte with mask
				{
					return false;
				}
			}

			return true;
		}

		public bool Equals(IPAddressRange other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Equals(other._ipString, _ipString) && Equals(other._ipPrefix, _ipPrefix);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IPAddressRange))
			{
				return false;
			}
			return Equals((IPAddressRange)obj);
		}

		/// <summary>
		/// Built from the same address text and prefix that Equals compares, so equal ranges hash
		/// alike.
		/// </summary>
		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public override string ToString()
		{
			return $"{_ipString}/{_ipPrefix}";
		}
	}
}
