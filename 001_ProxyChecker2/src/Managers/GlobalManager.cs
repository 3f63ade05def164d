/*
 * Holds the process-wide objects of the proxy checker: settings, the resource queue, processing
 * and checking managers, the pre- and post-filter managers, the IP and resource lists, and the
 * output web server. Most are wrapped in Lazy and built on first access through their properties,
 * while PreFilterManager, ProxiesProvider and ParsingStructs are built when the class is first
 * touched. Start must run first: it loads the lists and parsing structures, starts three managers
 * on their own threads, then configures the filters and reads Configuration.xml. Stop aborts those
 * managers and writes the filters, lists, output tasks and configuration back to the paths Start
 * read them from.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using NLog;

using ProxyChecker2.Managers.Database;
using ProxyChecker2.Utils;
using ProxyChecker2.BlackLists;
using ProxyChecker2.CoDeenLists;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Filters.Pre;
using ProxyChecker2.Properties;
using ProxyChecker2.Factories;
using ProxyChecker2.Configuration;
using System.Xml.Serialization;
using System.IO;
using ProxyChecker2.Interfaces;
using ProxyChecker2.ProxyResources;

using CommonTypes;
using CyneRex.HttpServer;
using System.Text;
using ProxyChecker2.CloudflareLists;



namespace ProxyChecker2.Managers
{
	public static class GlobalManager   
	{
		/// <summary>
		/// Shared by every static method here; the shutdown and configuration routines log their
		/// failures at Debug level and carry on.
		/// </summary>
		private readonly static Logger _log = LogManager.GetCurrentClassLogger();		
		/// <summary>
		/// Set only by StartOutputTasks. Stop reads it to decide whether OutputTasks.xml is written
		/// back.
		/// </summary>
		private static bool _isOutputTasksStarted;
		/// <summary>
		/// Assigned once in the static constructor, which runs after all field initializers, and
		/// read by both LoadConfiguration and SaveConfiguration.
		/// </summary>
		public static readonly string ConfigPath;		
		/// <summary>
		/// Configuration of ProxyChecker
		/// </summary>
		///
		public static Lazy<ProxyCheckerSettings> PCSettingsInternal =
			new Lazy<ProxyCheckerSettings>(() => 
		{
			// Built with constructor defaults. LoadConfiguration later replaces its Data when
			// Configuration.xml exists and deserializes.
			return new ProxyCheckerSettings();
		});
		/// <summary>
		/// Manager for taking a resource
		/// </summary>
		public static Lazy < ResourceQueueManager> RQManagerInternal =
			new Lazy<ResourceQueueManager>(() => 
		{
			// Each of the three pipeline managers gets its own new StreamManager instance rather
			// than a shared one.
			return new ResourceQueueManager(new CyneRex.StreamManager.StreamManager());
		});
		/// <summary>
		/// Manager for filtering subsequent parsing resource
		/// </summary>
		public readonly static FilterManager PreFilterManager = new FilterManager();
		/// <summary>
		/// Manager proxy processing
		/// </summary>
		public static Lazy < ProxyProcessingManager> PPManagerInternal =
			new Lazy<ProxyProcessingManager>(() => 
		{
			return new ProxyProcessingManager(new CyneRex.StreamManager.StreamManager());
		});
		/// <summary>
		/// Manager inspection proxy
		/// </summary>
		public static Lazy<ProxyCheckingManager> PCManagerInternal =
			new Lazy<ProxyCheckingManager>(() => 
		{
			return new ProxyCheckingManager(new CyneRex.StreamManager.StreamManager());
		});
		/// <summary>
		/// Manager filtering proxies after parsing
		/// </summary>
		public static Lazy<FilterManager> PostFilterManagerInternal =
			new Lazy<FilterManager>(() => 
		{
			// Unlike PreFilterManager, this instance is created lazily, so Stop creates it if
			// nothing touched it earlier.
			return new FilterManager();
		});
		/// <summary>
		/// Checking and proxy manager
		/// </summary>
		public readonly static IProxyProvider ProxiesProvider =
		     ProxyProviderFactoryDecorator.Instance.CreateProvider(SettingsPathPC.GetLocation() + "\\OutputTasks.xml");
		/// <summary>
		/// Black list proxies
		/// </summary>
		public static Lazy<BlackList> BlackIPListInternal =
			new Lazy<BlackList>(() => 
		{
			return new BlackList();
		});
		/// <summary>
		/// Black list of addresses used in CoDeens
		/// </summary>
		public static Lazy<CoDeenList> CoDeenListInternal =
			new Lazy<CoDeenList>(() => 
		{
			return new CoDeenList();
		});
		/// <summary>
		/// Manager of blacklist of resources URLs
		/// </summary>
		public static Lazy<CloudflareList> CloudflareListInternal =
			new Lazy<CloudflareList> (() => 
		{
			return new CloudflareList();
		});
        /// <summary>
        /// Веб-Сервер. Режим OutputTasks -> Localhost
        /// </summary>
        public static WebServer WServer;
        /// <summary>
        /// Параметры парсинга
        /// </summary>
        /// 
        public static ProxyResources.ProxyParsingStructs ParsingStructs = new ProxyResources.ProxyParsingStructs
        {
            StorePath = Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.Common, "ProxyParsingStructs.xml")
        };
		/// <summary>
		/// Filled by Start from the embedded proxyspeedtest2 resource: the lowercase hex MD5 of its
		/// bytes, with the bytes themselves kept in StaticFile.
		/// </summary>
		public static string Md5HashOfStaticFile;
		public static byte[] StaticFile;

			/// <summary>
			/// Start sets its FilePath before any other code in this class uses it.
			/// </summary>
			public static Lazy<DataManager> NewDataManagerInternal = new Lazy<DataManager>(
		 delegate ()
		 {
			 return new DataManager();
		 });

		public static Lazy<ConnectionChecker> ConnCheckerInternal = new Lazy<ConnectionChecker>(
		delegate ()
		{
			return new ConnectionChecker();
		});

		/// <summary>
		/// Manager of the source download threads
		/// </summary>
		public static Lazy<ResourceThreadManager> RTManagerInternal = new Lazy<ResourceThreadManager>(() => new ResourceThreadManager());

		/// <summary>
		/// Plan of the source download threads, carried out on RTManager
		/// </summary>
		public static Lazy<ResourceDownloadThreadController> RDThreadControllerInternal = new Lazy<ResourceDownloadThreadController>(() => new ResourceDownloadThreadController());

		/// <summary>
		/// Thread count of the proxy check, handed on to PCManager's workers
		/// </summary>
		public static Lazy<ProxyChecker2.Proxies.ProxyCheckThreadController> PCThreadControllerInternal = new Lazy<ProxyChecker2.Proxies.ProxyCheckThreadController>(() => new ProxyChecker2.Proxies.ProxyCheckThreadController());

		public static Lazy<ResourceBlackList> ResourceBlackListInternal = new Lazy<ResourceBlackList>(
		delegate ()
		{
			return new ResourceBlackList();
		});

		/// <summary>
		/// Runs after the field initializers above, so ProxiesProvider and ParsingStructs already
		/// exist when ConfigPath is assigned.
		/// </summary>
		static GlobalManager()
		{
			ConfigPath = Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.Common, "Configuration.xml");
		}

		/// <summary>
		/// Путь по которому распологается приложение
		/// </summary>
		public static string AppPath
		{
            get
            {
				// Always ends with a backslash, so callers can append a file name directly.
				return Application.StartupPath + "\\";

			}
		}

		/// <summary>
		/// Конфигурация ProxyChecker
		/// </summary>
		public static ProxyCheckerSettings PCSettings
		{
			get
			{
				// The first read builds the settings object. Lazy<T> in its default mode does this
				// once, even under concurrent first access.
				return PCSettingsInternal.Value;
			}
		}

		/// <summary>
		/// Менеджер взятия ссылки на ресурс
		/// </summary>
		public static ResourceQueueManager RQManager
		{
			get
			{
				return RQManagerInternal.Value;
			}
		}
		/// <summary>
		/// Менеджер обработки прокси
		/// </summary>
		public static ProxyProcessingManager PPManager
		{
			get
			{
				return PPManagerInternal.Value;
			}
		}
		/// <summary>
		/// Менеджер проверки
		/// </summary>
		public static ProxyCheckingManager PCManager
		{
			get
			{
				return PCManagerInternal.Value;
			}
		}
		
		/// <summary>
		/// Менеджер фильтрации после парсинга прокси
		/// </summary>
		public static FilterManager PostFilterManager
		{
			get
			{
				return PostFilterManagerInternal.Value;
			}
		}

		/// <summary>
		/// Black list прокси
		/// </summary>
		public static BlackList BlackIPList
		{
			get
			{
                return BlackIPListInternal.Value;
            }
		}

		/// <summary>
		/// Black list адресов, использующихся в CoDeens
		/// </summary>
		public static CoDeenList CoDeenIPList
		{
			get
			{
				return CoDeenListInternal.Value;
			}
		}

		/// <summary>
		/// Менеджер blacklist URL ресурсов
		/// </summary>
		public static CloudflareList CloudflareIPList
		{
			get
			{
				return CloudflareListInternal.Value;
			}
		}
		
		public static DataManager NewDataManager =>
			NewDataManagerInternal.Value;

		public static ConnectionChecker ConnChecker =>
			ConnCheckerInternal.Value;	
			
		public static ResourceThreadManager RTManager => RTManagerInternal.Value;

		public static ResourceDownloadThreadController RDThreadController => RDThreadControllerInternal.Value;

		public static ProxyChecker2.Proxies.ProxyCheckThreadController PCThreadController => PCThreadControllerInternal.Value;

		public static ResourceBlackList ResourceBlackList =>
			ResourceBlackListInternal.Value;

		/// <summary>
		/// Перед запуском приложения загрузка списка фильтров
		/// </summary>
		public static void Start()
		{
			// The proxy storage path is the None-type settings location with "Proxies" appended
			// directly, with no separator added here.
			NewDataManager.FilePath = $"{Global.SettingsManager.SettingsLocationManager.Instance.GetLocation(Global.SettingsManager.Enums.SettingsType.None)}" + "Proxies"; // Loaded proxies location is here

			// Both values come from the same resource, so the hash always matches StaticFile.
			Md5HashOfStaticFile = HashString(Resources.proxyspeedtest2);
			StaticFile = Properties.Resources.proxyspeedtest2;

            // StorePath was fixed when the field was initialized, so this reads
            // ProxyParsingStructs.xml from the Common settings location.
            ParsingStructs.Load();

						// The lists are read before the manager threads start, so those threads
						// see them already filled. Every path here uses the None settings type,
						// the same as the saves in Stop.
						BlackIPList.Load(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "BlackList.dat"));
						CoDeenIPList.Load(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CoDeenList.dat"));
						// The CoDeenResList.dat path passed here is the same second path that Stop
						// hands to CoDeenIPList.Save.
						CoDeenIPList.Download(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CoDeenResList.dat"));
						CloudflareIPList.Load(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CloudflareList.dat"));
						ConnChecker.Load(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "Channel.dat"));
						ResourceBlackList.Load(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "ResourceBlackList.dat"));

			// Reading RQManager to build the delegate forces the Lazy to create the manager on
			// this thread. Only its Start method runs on the new named thread, which is a
			// foreground thread by default.
			var rqManagerStartThread = new System.Threading.Thread(RQManager.Start) { Name = "ResourceQueueManager" };
			rqManagerStartThread.Start();
			var ppManagerStartThread = new System.Threading.Thread(PPManager.Start) { Name = "ProxyProcessingManager" };
			ppManagerStartThread.Start();
			var pcManagerStartThread = new System.Threading.Thread(PCManager.Start) { Name = "ProxyCheckingManager" };
			pcManagerStartThread.Start();

			// Filter setup, configuration loading and InitCPType all run after the three manager
			// threads have been started, not before.
			ConfiguratePreFilters();			// Pre-filters Reconfiguration of parsing start from new file
			LoadConfiguration();				// Loading ProxyChecker configuration
            ConfiguratePostFilters();			// Post-filters Reconfiguration after parsing start from new file
			// Called last, after LoadConfiguration has replaced the settings data.
			PCManager.InitCPType();
		}

	public static void StartOutputTasks()
		{
				// Must run for Stop to save tasks. Calling it sets the flag even if LoadTasks
				// returns without loading anything, but an exception here leaves the flag unset.
				ProxiesProvider.LoadTasks();
				_isOutputTasksStarted = true;
		}

		public static void StartOutputWebServerIfRequired()
		{
			// Once WServer is set, later calls return at once. Nothing shown here sets it back to
			// null, so the port is read only on the first call.
			if( WServer != null) //Если сервер работает, то не запускаем его заново
				return;

			// The port comes from PCSettings, so this should run after Start has loaded the
			// configuration for the saved port to apply.
			WServer = new WebServer(PCSettings.OutputTaskLocalhostPort);
			WServer.Start();	
		}

		public static void StartPM()
		{
			// Runs the same post-filter routine as Start: it reloads PostFilters.xml, may insert
			// the default rules, and adds the filter item types again.
			ConfiguratePostFilters();
		}
		
		/// <summary>
		/// Все что выполняется при остановке: стоп потоков, очистка фильтров, сохранение конфигурации.
		/// </summary>
		public static void Stop()
		{
			try
			{
				// Each Abort has its own try block, so a failing manager does not stop the others
				// from aborting or skip the saves that follow.
				RQManager.Abort();
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2StringResources.ошибка_в_globalmanagerstop_сообще, ex.Message, ex.StackTrace);
			}
			try
			{
				PPManager.Abort();
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2StringResources.ошибка_в_globalmanagerstop_сообще, ex.Message, ex.StackTrace);
			}
			try
			{
				PCManager.Abort();
			}
			catch (Exception ex)
			{
				_log.Debug(ProxyChecker2StringResources.ошибка_в_globalmanagerstop_сообще, ex.Message, ex.StackTrace);
			}
			// Filters are saved before Dispose, and outside any try block, so an exception here
			// ends Stop before the lists and configuration are saved.
			PreFilterManager.SaveFilters();
			PreFilterManager.Dispose();
			PostFilterManager.SaveFilters();
			PostFilterManager.Dispose();
			// Only tasks that were read at start are written back, so a run that never loaded
			// them leaves the file as it was.
			if (_isOutputTasksStarted)
				ProxiesProvider.SaveTasks();

			// These paths match the ones Start loaded from. BlackIPList is loaded in Start but is
			// not written in this method.
			CoDeenIPList.Save(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CoDeenList.dat"), Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CoDeenResList.dat"));
			CloudflareIPList.Save(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "CloudflareList.dat"));
			ConnChecker.Save(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "Channel.dat"));
			ResourceBlackList.Save(Global.SettingsManager.SettingsLocationManager.Instance.GetFilePath(Global.SettingsManager.Enums.SettingsType.None, "ResourceBlackList.dat"));

			CyneRex.GeoIp.GeoInfo.Instance.Stop();

			// Configuration is written last, after the managers have been aborted.
			SaveConfiguration();
		}

		private static void LoadConfiguration()
		{
			// With no file, the method returns here and skips FixMaxCheckProcValue at the end,
			// leaving the constructor defaults unchanged.
			if (string.IsNullOrEmpty(ConfigPath) || !System.IO.File.Exists(ConfigPath))
				return;

			try
			{
				using (var sr = new StreamReader(ConfigPath))
				{
					var serializer = new XmlSerializer(typeof(ProxyCheckerSettingsData));
					var appData = (ProxyCheckerSettingsData)serializer.Deserialize(sr);

					// A null result or address becomes an empty string. Split then gives one
					// element, so the length test fails and the address is kept as read.
					var addresses = (appData?.CheckServerAddress ?? string.Empty).Split(',');
					// The address is replaced only when it lists exactly these three hosts, in any
					// order. For example,
					// "check.checker.example/proxy.php,fastcheck.checker.example/proxy.php,check2.checker.example/proxy.php"
					// becomes DefaultCheckServerAddress, while a list with a fourth entry or one
					// host missing is left as is.
					if (addresses.Length == 3 &&
						addresses.Contains("fastcheck.checker.example/proxy.php") &&
						addresses.Contains("check.checker.example/proxy.php") &&
						addresses.Contains("check2.checker.example/proxy.php")
						)
					{
						appData.CheckServerAddress = ProxyCheckerSettings.DefaultCheckServerAddress;
					}

					// Assigned only when deserialization succeeds. On any exception, the settings
					// keep whatever Data they held before.
					PCSettings.Data = appData;
				}
			}
			catch (Exception ex)
			{
				_log.Debug(
					ProxyChecker2StringResources.ошибка_в_globalmanagerloadconfigu,
					ex.Message,
					ex.StackTrace
				);
			}

			// Runs after both a successful load and a logged failure, but not after the early
			// return for a missing file.
			PCSettings.FixMaxCheckProcValue();
		}

		/// <summary>
		/// Serialization and the file write are separate steps. If serialization throws, the error
		/// is logged and the existing file is left as it is.
		/// </summary>
		private static void SaveConfiguration()
        {
            // The XML is built into memory first. If serialization throws, the method returns
            // before the file is opened.
            var serializer = new XmlSerializer(typeof(ProxyCheckerSettingsData));

            var writer = new StringBuilder();
            try
            {
				// Inside the try block, so an exception from BackupThreadCounts also cancels the
				// save and leaves the existing file unchanged.
				PCSettings.BackupThreadCounts();

                using (var stringWriter = new StringWriter(writer))
                {
                    serializer.Serialize(stringWriter, PCSettings.Data);
                }
            }
            catch (Exception ex)
            {
                _log.Debug(
                    ProxyChecker2StringResources.ошибка_в_globalmanagersaveconfigu,
                    ex.Message,
                    ex.StackTrace
                );
                return;
            }
            string xml = writer.ToString();

            //Сама запись в файл
            try
            {
                // Passing false overwrites the file. The file is truncated when it opens, so an
                // error while writing can leave it shorter than the old content.
                using (var sw = new StreamWriter(ConfigPath, false))
                {
                    sw.Write(xml);
                }
            }
            catch (Exception ex)
            {
                _log.Debug(
                    ProxyChecker2StringResources.ошибка_в_globalmanagersaveconfigu,
                    ex.Message,
                    ex.StackTrace
                );
            }
        }

		/// <summary>
		/// Конфигурация списка предфильтров.
		/// </summary>
		private static void ConfiguratePreFilters()
		{
			// The path is set before LoadFilters, which depends on it. The five item types added
			// afterwards are the building blocks offered for pre-filters.
			PreFilterManager.PathToFilters = SettingsPathPC.GetLocation() + "\\PreFilters.xml";
			PreFilterManager.LoadFilters();
			PreFilterManager.AvailableItems.Add(new IpFilterItem());
			PreFilterManager.AvailableItems.Add(new PortFilterItem());
			PreFilterManager.AvailableItems.Add(new BlackListFilterItem());
			PreFilterManager.AvailableItems.Add(new CoDeenListFilterItem());
			PreFilterManager.AvailableItems.Add(new CloudflareListFilterItem());
		}

        /// <summary>
        /// Конфигурация списка пост фильтров.
        /// </summary>
        private static void ConfiguratePostFilters()
		{
            // Same order as the pre-filters: the path first, then loading, so any default rules
            // are inserted into the filters just loaded.
            PostFilterManager.PathToFilters = SettingsPathPC.GetLocation() + "\\PostFilters.xml";
			PostFilterManager.LoadFilters();
			// When the flag check returns true, the built-in default filters are added to the
			// loaded set before the item types are registered.
			if (Global.FlagChecker.CheckFlag("ProxyChecker", "FirstRunMessageShowed", true, true))
			{
				RestoreDefaultRules();
			}

			// Twenty item types are offered for post-filters. Ip and Port appear in both the pre-
			// and post-filter lists as separate instances.
			PostFilterManager.AvailableItems.Add(new ProxyTypeFilterItem());
			PostFilterManager.AvailableItems.Add(new LabelFilterItem());
			PostFilterManager.AvailableItems.Add(new AnonimousFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportEliteFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportCookieFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportHttpsFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportPOSTFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportRefererFilterItem());
			PostFilterManager.AvailableItems.Add(new SortByLatencyFilterItem());
			PostFilterManager.AvailableItems.Add(new IpFilterItem());
			PostFilterManager.AvailableItems.Add(new PortFilterItem());
			PostFilterManager.AvailableItems.Add(new CountryFilterItem());
			PostFilterManager.AvailableItems.Add(new SuspectFilterItem());
			PostFilterManager.AvailableItems.Add(new SortByNostrictFilterItem());
			PostFilterManager.AvailableItems.Add(new LatencyFilterItem());
			PostFilterManager.AvailableItems.Add(new ProxySpeedFilterItem());
			PostFilterManager.AvailableItems.Add(new SupportGoogleFilterItem());
			PostFilterManager.AvailableItems.Add(new AnyUrlFilterItem());
            PostFilterManager.AvailableItems.Add(new ResourceFilterItem());
			PostFilterManager.AvailableItems.Add(new DnsblFilterItem());
		}

		/// <summary>
		/// Метод восстанавливающий правила по-умолчанию
		/// </summary>
		public static void RestoreDefaultRules()
		{
			// Each default filter is built from item instances whose flags say which property a
			// proxy must support. For example, Anonymous requires both anonymity and POST support.
			var antonimous = new Filter();
			antonimous.Name = "Anonymous";
			antonimous.Items.Add(new AnonimousFilterItem{ IsSupport = true});
			antonimous.Items.Add(new SupportPOSTFilterItem { IsSupport = true});

			var antonimousH = new Filter();
			antonimousH.Name = "Anonymous (HTTPS)";
			antonimousH.Items.Add(new AnonimousFilterItem { IsSupport = true });
			antonimousH.Items.Add(new SupportPOSTFilterItem { IsSupport = true });
			antonimousH.Items.Add(new SupportHttpsFilterItem { IsSupport = true });

			var elite = new Filter();
			elite.Name = "Elite";
			elite.Items.Add(new SupportEliteFilterItem{ IsSupport = true});
			elite.Items.Add(new SupportPOSTFilterItem { IsSupport = true});

			var eliteH = new Filter();
			eliteH.Name = "Elite (HTTPS)";
			eliteH.Items.Add(new SupportEliteFilterItem { IsSupport = true });
			eliteH.Items.Add(new SupportPOSTFilterItem { IsSupport = true });
			eliteH.Items.Add(new SupportHttpsFilterItem { IsSupport = true });

			var socks = new Filter();
			socks.Name = "Socks";
			// Only SOCKS4 and SOCKS5 are accepted here, and HTTP proxies are excluded.
			socks.Items.Add(new ProxyTypeFilterItem{ IsHttp = false, IsSocks4 = true, IsSocks5 = true });

			// Filters are inserted in this order: Socks, Elite (HTTPS), Elite, the two Google
			// filters, Anonymous (HTTPS), then Anonymous. Plain Elite is not among them, apart
			// from this call.
			PostFilterManager.InsertDefaultFilter(socks);
			PostFilterManager.InsertDefaultFilter(eliteH);
			PostFilterManager.InsertDefaultFilter(elite);

			var pass = new Filter();
			pass.Name = "Google passed";
			// The two Google filters differ only in IsGoogleSentCaptcha: false for a plain pass
			// and true for a pass that involved a captcha.
			pass.Items.Add(new SupportGoogleFilterItem() { IsGoogleSupport = true, IsGoogleSentCaptcha = false });

			var passHard = new Filter();
			passHard.Name = "Google passed with Captcha";
			passHard.Items.Add(new SupportGoogleFilterItem() { IsGoogleSupport = true, IsGoogleSentCaptcha = true });

			PostFilterManager.InsertDefaultFilter(pass);
			PostFilterManager.InsertDefaultFilter(passHard);

			PostFilterManager.InsertDefaultFilter(antonimousH);
			PostFilterManager.InsertDefaultFilter(antonimous);


			// Finds the first check rule whose label contains "twitter", ignoring case through
			// ToLower. Rules with a null label are skipped, and with no match no Twitter filters
			// are added.
			var twitter = PCSettings.CheckRules.Find((item) => item.Label != null && item.Label.ToLower().Contains("twitter"));
			if (twitter != null)
			{
				var twitterDefault = new Filter();
				twitterDefault.Name = "Twitter passed";

				// RulesStr takes the form label|id. For a rule labelled "Twitter" with Id 7 it is
				// "Twitter|7". RuleForAdditionals is set to true.
				twitterDefault.Items.Add(new AnyUrlFilterItem()
				{
					RuleForAdditionals = true,
					RulesStr = twitter.Label + "|" + twitter.Id.ToString(),
				});; 
				twitterDefault.Items.Add(new AnonimousFilterItem() { IsSupport = true });

				PostFilterManager.InsertDefaultFilter(twitterDefault);

				// Looked up only when a Twitter rule exists, so the combined filter never appears
				// without one. Any label containing "live" matches, so a label that contains both
				// words can match both searches.
				var live = PCSettings.CheckRules.Find((item) => item.Label != null && item.Label.ToLower().Contains("live"));

				if (live != null)
				{
					var fullDefault = new Filter();
					fullDefault.Name = "Live&Twitter passed";

					// Two label|id pairs joined by ", ". For example, "Twitter|7, Live|9".
					fullDefault.Items.Add(new AnyUrlFilterItem()
					{
						RuleForAdditionals = true,
						RulesStr = twitter.Label + "|" + twitter.Id.ToString() + ", " + live.Label + "|" + live.Id.ToString(),
					});;
					fullDefault.Items.Add(new AnonimousFilterItem() { IsSupport = true });

					PostFilterManager.InsertDefaultFilter(fullDefault);
				}
			}
		}


		/// <summary>
		/// Хэширование
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static string HashString(byte[] data)
		{
			// MD5 always produces 16 bytes, so the result is always 32 hex characters.
			var algMD5Hash = new System.Security.Cryptography.MD5CryptoServiceProvider();
			data = algMD5Hash.ComputeHash(data);
			string text = "";
			for (int i = 0; i < data.Length; i++)
			{
				// x2 writes each byte as two hex digits with a leading zero, so 0x0A becomes "0a"
				// and the digits stay lined up with the bytes.
				text += data[i].ToString("x2").ToLower();
			}
			return text;
		}
	}

}
