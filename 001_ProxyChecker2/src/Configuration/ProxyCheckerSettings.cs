/*
 * Holds the program's user settings in a ProxyCheckerSettingsData object and exposes each field
 * through a property, with defaults set in the constructor. Assigning Data swaps in a whole new
 * object, repairs out-of-range or empty fields to defaults in SafeSetFields, shuffles the
 * check-server list, rebuilds the compiled search regexes and raises SettingsChanged. Several
 * single-field setters silently ignore values outside the same ranges that SafeSetFields enforces,
 * so both places must change together when a limit changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonTypes;
using NLog;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Configuration
{
	public class ProxyCheckerSettings
	{
		/// <summary>
		/// Set only by Select; the GetMax methods branch on it.
		/// </summary>
		private bool _isFullZPC = false;
		private ProxyCheckerSettingsData _data = new ProxyCheckerSettingsData();

		/// <summary>
		/// Compiled from RegexGoogle in InitRegexes; null when that pattern fails to compile.
		/// </summary>
		public Regex RegexGoogleObj { get; private set; }

		/// <summary>
		/// Compiled from DefaultRegexGoogle only when RegexGoogleObj is missing or built from a
		/// different pattern, so callers have a fallback; otherwise null.
		/// </summary>
		public Regex DefaultRegexGoogleObj { get; private set; }
		
		[Obsolete("Bing doesn't work well")]
		public Regex RegexBingObj { get; private set; }

		[Obsolete("Bing doesn't work well")]
		public Regex DefaultRegexBingObj { get; private set; }

		/// <summary>
		/// InitRegexes runs last so the compiled regex properties exist before any Data assignment;
		/// SafeSetFields does not run here, so the default server list keeps its written order
		/// until Data is set.
		/// </summary>
		public ProxyCheckerSettings()
		{
			_data.CheckServerAddress = DefaultCheckServerAddress;
			_data.ProxyLiveTime = 600;
			_data.ProxiesLimitForPause = 100;
			_data.CheckServerInterval = 20;
			_data.SimpleCheckMode = false;
			_data.MinRecheckTime = 300;
			_data.DomainLockTime = 10;
			_data.LoadProxiesValueByUser = GetMaxDownloadThreadCount();
			_data.CheckProxiesValueByUser = 500;
			_data.OutputTaskLocalhostPort = 1000;
			_data.IsDeleteProxiesAfterExit = true;
			_data.IsDeleteNonAnonimousProxy = false;
			_data.IsMinimazeToTray = false;
			_data.IsCheckChannelBeforeStart = true;
			_data.MaxCheckProcValue = 500;
			_data.UserAgent = DefaultUserAgent;
			_data.CountProxiesAutoStop = 200000;
			_data.CountProxiesToCheckAutoStop = 10000;
			_data.CountResourcesAutoStop = 1000;
			_data.ResourceSettingsAuto = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.None);
			_data.ProxySettingsAuto = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.None);
			_data.CheckRules = new List<CheckRuleData>();
			_data.RegexRss = DefaultRegexRss;
			_data.RegexUrl = DefaultRegexUrl;
			_data.RegexGoogle = DefaultRegexGoogle;
			_data.RegexBing = DefaultRegexBing;
			_data.LinkExtensionsIgnore = DefaultLinkExtensionsIgnore.ToList();
			_data.RelaxTimeout = 900;
			_data.UseDotNet = false;
			InitRegexes();
		}

		public ProxyCheckerSettingsData Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Validation and the event both run under this lock, so SettingsChanged handlers
				// run on the setting thread while the lock is held.
				lock (this)
				{
					_data = value;
					// SafeSetFields edits the passed object itself, so the caller's instance also
					// carries the repaired values.
					SafeSetFields();
					OnSettingsChanged();
				}
			}
		}

		public int MaxCheckProcCount
		{
			get
			{
				return _data.MaxCheckProcValue;
			}
			set
			{
				_data.MaxCheckProcValue = value;
			}
		}

		public string UserAgent
		{
			get
			{
				return _data.UserAgent;
			}
			set
			{
				_data.UserAgent = value;
			}
		}

		public string CheckServerAddressList
		{
			get
			{
				// Stored comma-separated and shown one address per line: "a,b" reads as "a\r\nb",
				// and writing "a\r\nb" stores "a,b".
				return _data.CheckServerAddress.Replace(",", "\r\n");
			}
			set
			{
				_data.CheckServerAddress = value.Replace("\r\n", ",");
			}
		}

		public int ProxyLiveTime
		{
			get
			{
				return _data.ProxyLiveTime;
			}
			set
			{
				// Out-of-range values are dropped without error and the old value stays;
				// SafeSetFields uses the same bounds with a default of 600.
				if (value < 15 || value > 99999)
				{
					return;
				}
				_data.ProxyLiveTime = value;
			}
		}

		public int ProxiesLimitForPause
		{
			get
			{
				return _data.ProxiesLimitForPause;
			}
			set
			{
				if (value < 0 || value > 9999)
				{
					return;
				}
				_data.ProxiesLimitForPause = value;
			}
		}

		public int LoadProxiesValueByUser
		{
			get
			{
				return _data.LoadProxiesValueByUser;
			}
			set
			{
				_data.LoadProxiesValueByUser = value;
			}
		}

		public int CheckProxiesValueByUser
		{
			get
			{
				return _data.CheckProxiesValueByUser;
			}
			set
			{
				_data.CheckProxiesValueByUser = value;
			}
		}

		public int MaxProxyCheckValue
		{
			get
			{
				return _data.MaxProxyCheckValue;
			}
			set
			{
				_data.MaxProxyCheckValue = value;
			}
		}

		public int CheckServerInterval
		{
			get
			{
				return _data.CheckServerInterval;
			}
			set
			{
				if (value < 3 || value > 3600)
				{
					return;
				}
				_data.CheckServerInterval = value;
			}
		}

		public bool SimpleCheckMode
		{
			get
			{
				return _data.SimpleCheckMode;
			}
			set
			{
				_data.SimpleCheckMode = value;
			}
		}

		public uint MinRecheckTime
		{
			get
			{
				return _data.MinRecheckTime;
			}
			set
			{
				if (value < 3 || value > 86400)
				{
					return;
				}
				_data.MinRecheckTime = value;
			}
		}

		public int DomainLockTime
		{
			get
			{
				return _data.DomainLockTime;
			}
			set
			{
				if (value < 0 || value > 3600)
				{
					return;
				}
				_data.DomainLockTime = value;
			}
		}

		public int OutputTaskLocalhostPort
		{
			get
			{
				return _data.OutputTaskLocalhostPort;
			}
			set
			{
				if (value < 10 || value > 65535)
				{
					return;
				}
				_data.OutputTaskLocalhostPort = value;
			}
		}

		public bool IsDeleteProxiesAfterExit
		{
			get
			{
				return _data.IsDeleteProxiesAfterExit;
			}
			set
			{
				_data.IsDeleteProxiesAfterExit = value;
			}
		}

		public bool IsDeleteNonAnonimousProxy
		{
			get
			{
				return _data.IsDeleteNonAnonimousProxy;
			}
			set
			{
				_data.IsDeleteNonAnonimousProxy = value;
			}
		}

		public bool IsMinimazeToTray
		{
			get
			{
				return _data.IsMinimazeToTray;
			}
			set
			{
				_data.IsMinimazeToTray = value;
			}
		}

		public int CountResourcesAutoStop
		{
			get
			{
				return _data.CountResourcesAutoStop;
			}
			set
			{
				_data.CountResourcesAutoStop = value;
			}
		}

		public int CountProxiesAutoStop
		{
			get
			{
				return _data.CountProxiesAutoStop;
			}
			set
			{
				_data.CountProxiesAutoStop = value;
			}
		}

		public int CountProxiesToCheckAutoStop
		{
			get
			{
				return _data.CountProxiesToCheckAutoStop;
			}
			set
			{
				_data.CountProxiesToCheckAutoStop = value;
			}
		}

		public ResourceSettings ResourceSettingsAuto
		{
			get
			{
				return _data.ResourceSettingsAuto;
			}
			set
			{
				_data.ResourceSettingsAuto = value;
			}
		}

		public ProxySettings ProxySettingsAuto
		{
			get
			{
				return _data.ProxySettingsAuto;
			}
			set
			{
				_data.ProxySettingsAuto = value;
			}
		}

		public bool AutoAddingResources
		{
			get
			{
				return _data.AutoAddingResources;
			}
			set
			{
				_data.AutoAddingResources = value;
			}
		}

		public List<CheckRuleData> CheckRules
		{
			get
			{
				return _data.CheckRules;
			}
			set
			{
				_data.CheckRules = value;
			}
		}

		public bool AutoLoadChecked
		{
			get
			{
				return _data.AutoLoadChecked;
			}
			set
			{
				_data.AutoLoadChecked = value;
			}
		}

		public bool AutoCheckChecked
		{
			get
			{
				return _data.AutoCheckChecked;
			}
			set
			{
				_data.AutoCheckChecked = value;
			}
		}

		public bool ClearProxiesChecked
		{
			get
			{
				return _data.ClearProxiesChecked;
			}
			set
			{
				_data.ClearProxiesChecked = value;
			}
		}

		public bool IsShowStatusBarInResourcesControl
		{
			get
			{
				return _data.IsShowStatusBarInResourcesControl;
			}
			set
			{
				_data.IsShowStatusBarInResourcesControl = value;
			}
		}

		public bool IsLogAutoSearch
		{
			get
			{
				return _data.IsLogAutoSearch;
			}
			set
			{
				_data.IsLogAutoSearch = value;
			}
		}

		public string RegexRss
		{
			get { return _data.RegexRss; }
			set { _data.RegexRss = value; }
		}

		public string RegexUrl
		{
			get { return _data.RegexUrl; }
			set { _data.RegexUrl = value; }
		}

		public List<string> LinkExtensionsIgnore
		{
			get { return _data.LinkExtensionsIgnore; }
			set { _data.LinkExtensionsIgnore = value; }
		}

		public string RegexGoogle
		{
			get { return _data.RegexGoogle; }
			set { _data.RegexGoogle = value; }
		}

		public string RegexBing
		{
			get { return _data.RegexBing; }
			set { _data.RegexBing = value; }
		}

		public int RelaxTimeout
		{
			get { return _data.RelaxTimeout; }
			set { _data.RelaxTimeout = value; }
		}

		public bool UseDotNet
		{
			get { return _data.UseDotNet; }
			set { _data.UseDotNet = value; }
		}

		public static readonly string DefaultCheckServerAddress = "check1.example/proxy.php,check2.example/proxy.php,check3.example/proxy.php,ip0.example/proxy.php,ip1.example/proxy.php";

		public static readonly string DefaultUserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; rv:45.0) Gecko/20100101 Firefox/45.0";

		/// <summary>
		/// Captures the href value of a &lt;link rel="alternate" ...&gt; tag, up to the closing
		/// quote before "/&gt;".
		/// </summary>
		public static readonly string DefaultRegexRss = "(?<=<link\\s*rel=\"alternate\".*href=\").*?(?=\"\\s*/>)";

		public static readonly string DefaultRegexUrl = "http(s)?://([\\w-]+\\.)+[\\w-]+(:[a-zA-Z0-9]*)?(/[\\w- \\./?%&=]*?)(?=&amp;|&quot;|&lt;|&gt;|&|#|\\||</)";

		/// <summary>
		/// SafeSetFields restores a copy of this list when the setting is null or empty, so the
		/// shared default itself is not handed out.
		/// </summary>
		public static readonly List<string> DefaultLinkExtensionsIgnore = new List<string>
		{
			".jpg",
			".jpeg",
			".gif",
			".png",
			".dtd",
			".css",
			".js",
			".ts",
			".mp3",
			".mp4",
			".ogg",
			".wav",
			".mp4",
			".ogv",
			".webm"
		};

		/// <summary>
		/// Captures the target URL after "/url?q=" in a link inside a div, up to the first
		/// "&amp;amp;".
		/// </summary>
		public static readonly string DefaultRegexGoogle = "(?<=<div class=\".*\"><a href=\"/url\\?q=).*?(?=&amp;)";

		[Obsolete("Bing doesn't work well")]
		public static readonly string DefaultRegexBing = "(?<=<cite>).*?(?=</cite>)";

		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		public event EventHandler SettingsChanged;

		/// <summary>
		/// The delegate is copied to a local before invoking, so a handler removed on another
		/// thread between the check and the call cannot cause a null reference.
		/// </summary>
		protected virtual void OnSettingsChanged()
		{
			var handler = SettingsChanged;

			handler?.Invoke(this, EventArgs.Empty);
		}

		private void SafeSetFields()
		{
			if (_data.ProxyLiveTime < 15 || _data.ProxyLiveTime > 99999)
			{
				_data.ProxyLiveTime = 600;
			}
			if (_data.ProxiesLimitForPause < 0 || _data.ProxiesLimitForPause > 9999)
			{
				_data.ProxiesLimitForPause = 100;
			}
			// A negative MaxProxyCheckValue is raised to 0; there is no upper limit.
			if (_data.MaxProxyCheckValue < 0)
			{
				_data.MaxProxyCheckValue = 0;
			}
			// LoadProxiesValueByUser is fixed first because the next check bounds
			// LoadProxiesValueByUser1 by it: with 0 and 35, the first becomes 20 and the second,
			// now above 20, also becomes 20.
			if ((_data.LoadProxiesValueByUser < 1) || (_data.LoadProxiesValueByUser > GetMaxDownloadThreadCountForSettings()))
			{
				_data.LoadProxiesValueByUser = GetMaxDownloadThreadCount();
			}
			if (_data.LoadProxiesValueByUser1 < 1 || _data.LoadProxiesValueByUser1 > _data.LoadProxiesValueByUser )
			{
				_data.LoadProxiesValueByUser1 = _data.LoadProxiesValueByUser ;
			}
			if (_data.CheckProxiesValueByUser < 1 || _data.CheckProxiesValueByUser > GetMaxCheckThreadCount())
			{
				_data.CheckProxiesValueByUser = 500;
			}
			// Falls back to CheckProxiesValueByUser, which the step above has already brought into
			// 1..100000.
			if (_data.CheckProxiesValueByUser1 < 1 || _data.CheckProxiesValueByUser1 > 100000)
			{
				_data.CheckProxiesValueByUser1 = _data.CheckProxiesValueByUser;
			}
			_data.CheckServerAddress = _data.CheckServerAddress.Replace("https://", "").Replace("http://", "").Replace(" ", "");
			try
			{
				List<string> addresses = _data.CheckServerAddress.Split(',').ToList();
				List<string> shuffled = new List<string>();
				Random random = new Random();
				// Draws a random remaining entry until none are left, giving a new order each time
				// Data is set; with "a,b,c", a first draw of index 2 puts c first and leaves a and
				// b to draw from.
				while (addresses.Count > 0)
				{
					int index = random.Next(0, addresses.Count);
					shuffled.Add(addresses[index]);
					addresses.RemoveAt(index);
				}
				_data.CheckServerAddress = shuffled.JoinToString(",");
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2.Properties.ProxyChecker2StringResources.ошибка_в_proxycheckersettingssafe, ex.Message, ex.StackTrace);
			}
			if (_data.CheckServerInterval < 3 || _data.CheckServerInterval > 3600)
			{
				_data.CheckServerInterval = 20;
			}
			if (_data.MinRecheckTime < 3 || _data.MinRecheckTime > 86400)
			{
				_data.MinRecheckTime = 300;
			}
			if (_data.DomainLockTime < 0 || _data.DomainLockTime > 3600)
			{
				_data.DomainLockTime = 10;
			}
			if (_data.OutputTaskLocalhostPort < 10 || _data.OutputTaskLocalhostPort > 65535)
			{
				_data.OutputTaskLocalhostPort = 1000;
			}
			if (_data.CountResourcesAutoStop < 1 || _data.CountResourcesAutoStop > Int32.MaxValue)
			{
				_data.CountResourcesAutoStop = 1000;
			}
			if (_data.CountProxiesAutoStop < 1 || _data.CountProxiesAutoStop > Int32.MaxValue)
			{
				_data.CountProxiesAutoStop = 200000;
			}
			if (_data.CountProxiesToCheckAutoStop < 1 || _data.CountProxiesToCheckAutoStop > Int32.MaxValue)
			{
				_data.CountProxiesToCheckAutoStop = 10000;
			}
			// From here the properties are used instead of _data; their setters only assign, so
			// the effect is the same.
			if (ResourceSettingsAuto == null)
			{
				ResourceSettingsAuto = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.None);
			}
			if (ProxySettingsAuto == null)
			{
				ProxySettingsAuto = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.None);
			}
 			if (String.IsNullOrWhiteSpace(UserAgent))
			{
				UserAgent = DefaultUserAgent;
			}
			if (String.IsNullOrWhiteSpace(RegexRss))
			{
				RegexRss = DefaultRegexRss;
			}
			if (String.IsNullOrWhiteSpace(RegexUrl))
			{
				RegexUrl = DefaultRegexUrl;
			}
			if (LinkExtensionsIgnore == null || LinkExtensionsIgnore.Count == 0)
			{
				LinkExtensionsIgnore = DefaultLinkExtensionsIgnore.ToList();
			}
			// Besides blank values, either of the two listed patterns, compared ignoring case, is
			// replaced by DefaultRegexGoogle.
			if (String.IsNullOrWhiteSpace(RegexGoogle) ||
				RegexGoogle.Equals("(?<=<h3 class=\"r\"><a href=\").*?(?=\")", StringComparison.OrdinalIgnoreCase) ||
				RegexGoogle.Equals("(?<=<div class=\".*\"><a href=\".*?url\\=).*?(?=&amp;)", StringComparison.OrdinalIgnoreCase))
			{
				RegexGoogle = DefaultRegexGoogle;
			}
			if (String.IsNullOrWhiteSpace(RegexBing) || RegexBing.Equals("(?<=<h2><a href=\").*?(?=\")", StringComparison.OrdinalIgnoreCase))
			{
				RegexBing = DefaultRegexBing;
			}
			// Any timeout under 60 is reset to 900, so 59 becomes 900 while 60 is kept.
			if (RelaxTimeout < 60)
			{
				RelaxTimeout = 900;
			}
			// SimpleCheckMode is switched off whenever Data is assigned, whatever the incoming
			// value.
			_data.SimpleCheckMode = false;
			// Run last so the compiled regexes match the repaired pattern strings.
			InitRegexes();
		}

		private void InitRegexes()
		{
			if (!String.IsNullOrWhiteSpace(RegexGoogle))
			{
				try
				{
					// Compiled with IgnoreCase; an invalid user pattern leaves RegexGoogleObj null
					// and is only logged.
					RegexGoogleObj = new Regex(RegexGoogle, RegexOptions.IgnoreCase);
				}
				catch (Exception exception)
				{
					RegexGoogleObj = null;
					_log.Debug(exception, "Error in ProxyCheckerSettings init RegexGoogleObj " + RegexGoogle);
				}
			}

			if (!String.IsNullOrWhiteSpace(RegexBing))
			{
				try
				{
					RegexBingObj = new Regex(RegexBing, RegexOptions.IgnoreCase);
				}
				catch (Exception exception)
				{
					RegexBingObj = null;
					_log.Debug(exception, "Error in ProxyCheckerSettings init RegexBingObj " + RegexBing);
				}
			}

			// The default is compiled only when it is needed as a fallback: when the user pattern
			// failed to compile or is a different pattern; when they are equal, RegexGoogleObj
			// already is the default and this stays null.
			if (RegexGoogleObj == null || !String.Equals(RegexGoogle, DefaultRegexGoogle))
			{
				DefaultRegexGoogleObj = new Regex(DefaultRegexGoogle, RegexOptions.IgnoreCase);
			}
			else
			{
				DefaultRegexGoogleObj = null;
			}
			if (RegexBingObj == null || !String.Equals(RegexBing, DefaultRegexBing))
			{
				DefaultRegexBingObj = new Regex(DefaultRegexBing, RegexOptions.IgnoreCase);
			}
			else
			{
				DefaultRegexBingObj = null;
			}
		}

		/// <summary>
		/// Copies the current thread counts into the fields ending in 1 so RestoreThreadCounts can
		/// later put them back.
		/// </summary>
		public void BackupThreadCounts()
		{
			_data.CheckProxiesValueByUser1 = _data.CheckProxiesValueByUser;
			_data.LoadProxiesValueByUser1 =  _data.LoadProxiesValueByUser;
		}

		public void RestoreThreadCounts()
		{
			// A backup is applied only when it differs and is positive, so an unset backup of 0
			// leaves the current count.
			if (_data.CheckProxiesValueByUser != _data.CheckProxiesValueByUser1 && _data.CheckProxiesValueByUser1 > 0)
			{
				_data.CheckProxiesValueByUser = _data.CheckProxiesValueByUser1;
			}
			if (_data.LoadProxiesValueByUser != _data.LoadProxiesValueByUser1 && _data.LoadProxiesValueByUser1 >0)
			{
				_data.LoadProxiesValueByUser = _data.LoadProxiesValueByUser1;
			}
		}

		public void Select()
		{
			_isFullZPC = true;
		}

		public int GetMaxDownloadThreadCount()
		{
			// Returns 20 whether or not Select was called; the constructor and SafeSetFields use
			// it as the default download thread count.
			return _isFullZPC ? 20 : 20;
		}

		public int GetMaxDownloadThreadCountForSettings()
		{
			// Returns 2147483646 in both branches, the upper bound SafeSetFields accepts for
			// LoadProxiesValueByUser.
			return _isFullZPC ? Int32.MaxValue - 1 : 2147483646;
		}

		public int GetMaxCheckThreadCount()
		{
			// Upper bound for CheckProxiesValueByUser in SafeSetFields; 100000 in both branches.
			return _isFullZPC ? 100000 : 100000;
		}

		/// <summary>
		/// Clamps MaxCheckProcCount to 30..200 when UseDotNet is set and to 30..1000 otherwise: 5
		/// becomes 30, and 500 becomes 200 with UseDotNet but stays 500 without it.
		/// </summary>
		public void FixMaxCheckProcValue()
		{
			if (MaxCheckProcCount < 30)
			{
				MaxCheckProcCount = 30;
			}
			var maxProcCount = UseDotNet ? 200 : 1000;
			if (MaxCheckProcCount > maxProcCount)
			{
				MaxCheckProcCount = maxProcCount;
			}
		}
	}
}
