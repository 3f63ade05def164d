/*
 * Per-stream worker of a StreamManager that also holds process-wide static state. That state
 * covers the RSS and URL regexes and the ignored link extensions, loaded from defaults and rebuilt
 * when the checker settings change, plus a lazily created WCF channel to a separate resource
 * downloader process. GetResDownloader calls InitResourceDownloadInstance on first use, which
 * attaches to a running ResourceDownloaderPC process or starts one, passes the service the current
 * process id and trash folder, and registers AfterConnect to repeat that setup. The private Parse
 * helpers pull login, password, port and host out of a proxy line with regexes and report whether
 * a part was found.
 */
using CommonTypes;
using CommonTypes.JobObjects;
using Global;
using Global.Browser;
using Global.SettingsManager;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Configuration;
using ProxyChecker2.Managers;
using ProxyChecker2.Properties;
using ProxyChecker2.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CyneRex.StreamManager;
namespace ProxyChecker2.ProxyResources
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public partial class ResourceDownloadInstance : BaseStream
	{
		private static readonly Logger _log;

		private const int MAX_PAGE_LENGTH = 500000000;

		private static readonly Random _globalRandom;

		private static readonly object _resDownloadSync;

		/// <summary>
		/// Starts signaled and is unsignaled only while PCSettings_SettingsChanged rebuilds the
		/// regexes and extension list.
		/// </summary>
		private static ManualResetEventSlim _settingsSync;

		private static Regex _rssRegex;

		private static Regex _urlRegex;

		private static List<string> _extensionsIgnore;

		/// <summary>
		/// Read once at type initialization with a default of 10485760 bytes (10 * 1024 * 1024);
		/// settings changes do not refresh it.
		/// </summary>
		private static int _resourceMaxContentLength;

		private static WcfKeeper<IResourceDownloadController> ResDownloader
		{
			get;
			set;
		}

		static ResourceDownloadInstance()
		{
			_log = LogManager.GetCurrentClassLogger();
			_globalRandom = new Random();
			_resDownloadSync = new object();
			ResDownloader = null;
			_settingsSync = new ManualResetEventSlim(true);
			_rssRegex = new Regex(ProxyCheckerSettings.DefaultRegexRss, RegexOptions.IgnoreCase);
			_urlRegex = new Regex(ProxyCheckerSettings.DefaultRegexUrl, RegexOptions.IgnoreCase);
			IEnumerable<string> defaultLinkExtensionsIgnore = ProxyCheckerSettings.DefaultLinkExtensionsIgnore;
			Func<IEnumerable<string>, List<string>> evaluator = (IEnumerable<string> __arg0) => __arg0.ToList<string>();
			_extensionsIgnore = evaluator(defaultLinkExtensionsIgnore);
			// Subscribes to settings changes only outside project-maker mode and only if
			// PCSettings already exists; otherwise nothing here replaces the defaults above.
			if (!Variables.IsProjectMaker)
			{
				if (GlobalManager.PCSettings == null)
				{
					_log.Debug("ResourceDownloadInstance couldnt subscribe for PCSettings.SettingsChanged");
				}
				else
				{
					GlobalManager.PCSettings.SettingsChanged += new EventHandler(PCSettings_SettingsChanged);
				}
			}
			
			_resourceMaxContentLength = GlobalSettings.Settings.ReadSetting<int>("ProxyChecker", "Parsing", "ResourceMaxContentLengthBytes", 10485760, false);
		}

        private static void PCSettings_SettingsChanged(object sender, EventArgs e)
        {
            try
            {
                // Replacements happen one field at a time, so if a later regex fails to build, the
                // earlier fields already hold new values and the rest keep the old ones. The
                // finally block signals the event on every path, including failures.
                ResourceDownloadInstance._settingsSync.Reset();
                ProxyCheckerSettings pcsettings = GlobalManager.PCSettings;
                RegexOptions options = RegexOptions.IgnoreCase;
                ResourceDownloadInstance._rssRegex = new Regex(pcsettings.RegexRss, options);
                ResourceDownloadInstance._urlRegex = new Regex(GlobalManager.PCSettings.RegexUrl, options);
                IEnumerable<string> linkExtensionsIgnore = GlobalManager.PCSettings.LinkExtensionsIgnore;
                Func<IEnumerable<string>, List<string>> evaluator = (IEnumerable<string> __arg0) => __arg0.ToList<string>();
                ResourceDownloadInstance._extensionsIgnore = evaluator(linkExtensionsIgnore);
            }
            catch (Exception exception)
            {
                ResourceDownloadInstance._log.Debug(exception, "ResourceDownloadInstance.PCSettings.SettingsChanged");
            }
            finally
            {
                ResourceDownloadInstance._settingsSync.Set();
            }
        }

		public ResourceDownloadInstance(CyneRex.StreamManager.StreamManager parentStreemManager) : base(parentStreemManager)
		{
			// Each instance gets its own Random seeded from the shared one; the lock is needed
			// because Random is not thread-safe.
			lock (_globalRandom)
			{
				base._rnd = new Random(_globalRandom.Next());
			}
		}

		/// <summary>
		/// Connects on first use under the lock. If initialization fails, the error reaches the
		/// caller and the next call tries to connect again.
		/// </summary>
		public static IResourceDownloadController GetResDownloader
		{
			get
			{
				IResourceDownloadController service;
				lock (_resDownloadSync)
				{
					if (ResDownloader == null)
					{
						// InitResourceDownloadInstance takes the same lock again, which works
						// because Monitor locks are re-entrant.
						ResourceDownloadInstance.InitResourceDownloadInstance();
					}
					service = ResourceDownloadInstance.ResDownloader.Service;
				}
				return service;
			}
		}

		public static void DownloadDirectly(ParseData data, out string result, out byte[] bytes, out int respCode, out bool timeoutExpired, out string cookie, out string error, bool needThread = false, bool needDoEvents = false, Func<bool> checkFunc = null, bool useLegacyMultipartHandler = true)
		{
			// Forwards every argument to ResourceExecutor.DownloadDirectly unchanged.
			ResourceExecutor.DownloadDirectly(data, out result, out bytes, out respCode, out timeoutExpired, out cookie, out error, needThread, needDoEvents, checkFunc, useLegacyMultipartHandler);
		}

		private static void InitResourceDownloadInstance()
		{
			lock (ResourceDownloadInstance._resDownloadSync)
			{
				try
				{
					int instanceNumber = 1;
					string processName = "ResourceDownloaderPC";
					string exePath;
					// Joined with the system's separator: given a path with backslashes, Mono takes
					// the wrong folder as the started program's own and misses its libraries.
					exePath = System.IO.Path.Combine(Application.StartupPath, "ServiceProcesses", processName + ".exe");
					string prefix = "PC_";
					ChannelInfo channelInfo = new ChannelInfo
					{
						EndPointAdress = string.Format("net.pipe://localhost/{1}RD{0}/{1}ResDownloader{0}", instanceNumber, prefix),
						ConnectTriesCount = 6,
						CloseTimeout = new TimeSpan(0, 20, 0),
						ReceiveTimeout = new TimeSpan(48, 0, 0),
						SendTimeout = new TimeSpan(0, 20, 0),
						MaxConnections = 500
					};
					// Command line: the instance number, this process's id, the quoted trash
					// folder, then -sp and the quoted settings base location.
					ProcessStartInfo startInfo = new ProcessStartInfo(exePath, string.Format("{0} {1} \"{2}\" -sp \"{3}\"", new object[]
					{
						instanceNumber,
						Process.GetCurrentProcess().Id,
						GlobalSettings.TrashFolder,
						SettingsLocationManager.Instance.BaseLocation
					}));
					ProcessInfo processInfo = new ProcessInfo
					{
						ProcessStartInfo = startInfo,
						StartProcessCount = 3,
						RestartProcessCount = 3,
						Priority = new ProcessPriorityClass?(ProcessPriorityClass.BelowNormal),
						SearchByName = true
					};
					// Any running process with the downloader's name is taken as the service host
					// and connected to instead of starting a new one; the first match supplies the
					// pid recorded in processInfo.
					Process[] processesByName = Process.GetProcessesByName(processName);
					WcfKeeper<IResourceDownloadController> connectedKeeper;
					if (processesByName.Length == 0)
					{
						Process processIfModeStart;
						if (WcfHelper.RunAndConnectService<IResourceDownloadController>(out processIfModeStart, processInfo, out connectedKeeper, channelInfo))
						{
							ResourceDownloadInstance.ResDownloader = connectedKeeper;
							// Once connected, the service is told this process's id and the trash
							// folder, and the started process is assigned to the child-process
							// job.
							ResourceDownloadInstance.ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
							ResourceDownloadInstance.ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
							ChildProcessJob.Instance.Assign(processIfModeStart);
						}
						else
						{
							// The keeper is stored even on failure before throwing. The catch
							// below clears it again and passes the error on.
							ResourceDownloadInstance.ResDownloader = connectedKeeper;
							throw new Exception(string.Format("Could not start process {0} and connect service.", exePath));
						}
					}
					else
					{
						if (WcfHelper.CreateChannel<IResourceDownloadController>(out connectedKeeper, channelInfo, default(int?)))
						{
							ResourceDownloadInstance.ResDownloader = connectedKeeper;
							ResourceDownloadInstance.ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
							ResourceDownloadInstance.ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
						}
						else
						{
							ResourceDownloadInstance.ResDownloader = connectedKeeper;
							throw new Exception(string.Format("Could not connect to service in process {0}.", exePath));
						}
						// Recording the found process's pid and name in the keeper's StartInfo
						// gives AfterConnect a pid to assign to the job later.
						processInfo.Pid = processesByName[0].Id;
						processInfo.Name = processesByName[0].ProcessName;
						ResourceDownloadInstance.ResDownloader.StartInfo = processInfo;
						ChildProcessJob.Instance.Assign(processesByName[0].Id);
					}
					// Whenever the keeper invokes AfterConnect, the stored keeper becomes a clone
					// of the one passed in and the same parent, folder and job setup is repeated.
					ResourceDownloadInstance.ResDownloader.AfterConnect = delegate(WcfKeeper<IResourceDownloadController> keeper)
					{
						ResourceDownloadInstance.ResDownloader = (WcfKeeper<IResourceDownloadController>)keeper.Clone();
						ResourceDownloadInstance.ResDownloader.Service.SetParent(Process.GetCurrentProcess().Id);
						ResourceDownloadInstance.ResDownloader.Service.SetFolder(GlobalSettings.TrashFolder);
						ChildProcessJob.Instance.Assign(keeper.StartInfo.Pid);
					};
				}
				catch (Exception ex)
				{
					ResourceDownloadInstance.ResDownloader = null;
					ResourceDownloadInstance._log.Error(ProxyChecker2StringResources.ошибка_инициализации_канала_для_r, new object[]
					{
						ex.Message,
						ex.StackTrace
					});
					throw;
				}
			}
		}

		/// <summary>
		/// An empty regex means there is nothing to extract, so the method succeeds and leaves pass
		/// unchanged. Otherwise the whole match, not a capture group, becomes the password.
		/// </summary>
		private static bool ParsePassword(string proxyStr, string regex, ref string pass)
		{
			bool result;
			if (!string.IsNullOrEmpty(regex))
			{
				Match match = RegexStorage.Instance.GetRegex(regex).Match(proxyStr);
				if (match.Success)
				{
					string value = match.Groups[0].Value;
					pass = value;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same rules as ParsePassword: an empty regex succeeds without touching login, and the
		/// whole match becomes the login.
		/// </summary>
		private static bool ParseLogin(string proxyStr, string regex, ref string login)
		{
			bool result;
			if (!string.IsNullOrEmpty(regex))
			{
				Match match = RegexStorage.Instance.GetRegex(regex).Match(proxyStr);
				if (match.Success)
				{
					string value = match.Groups[0].Value;
					login = value;
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Unlike the login and password helpers, this one always applies the regex; the whole
		/// match must then parse as an int.
		/// </summary>
		private static bool ParsePort(string proxyStr, string regex, ref int port)
		{
			Match match = RegexStorage.Instance.GetRegex(regex).Match(proxyStr);
			return match.Success && ResourceDownloadInstance.ParsePort(match.Groups[0].Value, ref port);
		}

		/// <summary>
		/// Accepts any text int.TryParse takes, with no port range check; port is left unchanged on
		/// failure.
		/// </summary>
		private static bool ParsePort(string portStr, ref int port)
		{
			int parsedPort = 0;
			bool result;
			if (!int.TryParse(portStr, out parsedPort))
			{
				result = false;
			}
			else
			{
				port = parsedPort;
				result = true;
			}
			return result;
		}

		private static bool ParseHost(string proxyStr, string regex, ref IPAddress ip, ref string url)
		{
			Match match = RegexStorage.Instance.GetRegex(regex).Match(proxyStr);
			return match.Success && ResourceDownloadInstance.ParseHost(match.Groups[0].Value, ref ip, ref url);
		}

		/// <summary>
		/// An IP literal goes to ip. Otherwise a name Uri.CheckHostName recognises, such as host-1,
		/// goes to url, and anything else sets neither.
		/// </summary>
		private static bool ParseHost(string host, ref IPAddress ip, ref string url)
		{
			bool result;
			if (string.IsNullOrEmpty(host))
			{
				result = false;
			}
			else
			{
				IPAddress parsedIp;
				if (IPAddress.TryParse(host, out parsedIp))
				{
					ip = parsedIp;
				}
				else
				{
					UriHostNameType uriHostNameType = Uri.CheckHostName(host);
					if (uriHostNameType != UriHostNameType.Unknown)
					{
						url = host;
					}
				}
				// Success is judged from ip and url as they now stand, so a value already present
				// before the call also counts as success.
				result = (!string.IsNullOrEmpty(url) || ip != null);
			}
			return result;
		}
    }
}
