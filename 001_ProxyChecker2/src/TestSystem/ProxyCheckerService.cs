/*
 * Hosts a singleton WCF service over a local named pipe so that an outside test harness can drive
 * the checker. Through it the harness can set process and thread limits, queue a resource URL for
 * download, and ask whether alive proxies exist. Init starts a thread that opens the host, and
 * Close shuts it down. Each command acts only when Global.Variables.IsTestSystem is true. It
 * writes straight into GlobalManager settings or managers, keeps no instance state, and raises the
 * static OnSettingChange event so listeners pick up the new values.
 */
using System;
using System.ServiceModel;
using System.Threading;
using NLog;
using System.Windows.Forms;
using CommonTypes;
using ProxyChecker2.Managers;
using ProxyChecker2.ProxyResources;
using CyneRex.InterfacesLibrary.ProxyChecker;
using Global;
using ProxyChecker2.Events;

namespace ProxyChecker2.TestSystem
{
    internal class ProxyCheckerService : IProxyCheckerService
    {
        static NLog.Logger _log = LogManager.GetCurrentClassLogger();

        private static Lazy<ProxyCheckerService> _instance = new Lazy<ProxyCheckerService>(() => new ProxyCheckerService());
        private static ServiceHost _host;

        /// <summary>
        /// Static, so subscribers need no instance. It is raised with null event args, so handlers
        /// must not read them.
        /// </summary>
        public static event EventHandler<EventArgs> OnSettingChange;
        private void InvokeOnSettingChange(EventArgs e)
        {
            OnSettingChange?.Invoke(this, e);
        }
        
        private ProxyCheckerService() { }
        public static ProxyCheckerService Instance { get { return _instance.Value; } }

        /// <summary>
        /// Создает новый поток и в нем создает ServiceHost.
        /// Открывает точку доступа для обращения к WCF
        /// </summary>
        public void Init()
        {
            // Init returns at once and the host is opened later on this thread, so _host may still
            // be null when Close runs.
            Thread T = new Thread(InitThread);
            T.Start();
        }

        /// <summary>
        /// Мягко закрывается ServiceHost который открывали в методе Init()
        /// </summary>
        public void Close()
        {
            try
            {
                // Any exception from closing is discarded, so Close never throws.
                if (_host != null)
                    _host.Close();
            }
            catch {  }
        }

        private static void InitThread()
        {
            _host = new ServiceHost(typeof(ProxyCheckerService), new Uri[] { new Uri("net.pipe://localhost/TestProxyChecker") });

            try
            {
                // The buffer, pool, message and reader quotas all use this one setting, which
                // defaults to 10485760 bytes (10 MiB), so the binding rejects any message larger
                // than that.
                int maxBufferSize = GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Threads", "MaxBufferSize", 10485760, false);

                // A two-day ReceiveTimeout lets an idle client session stay open; sends and closes
                // time out after 20 minutes. Up to 200 connections are accepted.
                NetNamedPipeBinding labeled = new NetNamedPipeBinding()
                {
                    MaxConnections = 200,
                    MaxBufferSize = maxBufferSize,
                    MaxBufferPoolSize = maxBufferSize,
                    MaxReceivedMessageSize = maxBufferSize,
                    ReaderQuotas =
                    {
                        MaxArrayLength = maxBufferSize,
                        MaxBytesPerRead = maxBufferSize,
                        MaxStringContentLength = maxBufferSize,
                        MaxNameTableCharCount = maxBufferSize
                    },
                    CloseTimeout = new TimeSpan(0, 20, 0),
                    ReceiveTimeout = new TimeSpan(2, 0, 0, 0),
                    SendTimeout = new TimeSpan(0, 20, 0)
                };
                _host.AddServiceEndpoint(typeof(IProxyCheckerService), labeled, "ProxyChecker");
                _host.Open();
                _log.Trace("ProxyCheckerService InitThread Host opened net.pipe://localhost/TestProxyChecker/ProxyChecker");
            }
            catch (Exception ex)
            {
                // A failure to open is only logged at Debug level, and the service then stays
                // unreachable with no other signal.
                _log.Debug("Error in ProxyCheckerService.Init. Message:{0} StackTrace:{1}", ex.Message, ex.StackTrace);
            }
        }

        public void SetThreadCountForProcess(int count)
        {
            if (Global.Variables.IsTestSystem && count > 0)
            {
                // Unlike the thread-count setters below, this value is not capped.
                GlobalManager.PCSettings.MaxCheckProcCount = count;
                InvokeOnSettingChange(null);
            }
        }

        /// <summary>
        /// Добавляет ресурс на загрузку
        /// URL в виде строки
        /// </summary>
        public void AddResource(string url)
        {
            // A null or empty URL is ignored. A malformed one makes new Uri throw
            // UriFormatException, which goes back to the caller.
            if (Global.Variables.IsTestSystem && !string.IsNullOrEmpty(url))
            {
                Resource resource = new Resource
                {
                    ProxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.http),
                    ResourceSettings = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.http)
                };
                // Uses a fixed test profile: a one-hour download timeout, every deletion and RSS
                // parsing option off, the "default" label and a user rating of 3.
                resource.ResourceSettings.Data = new ResourceSettingsData
                {
                    DownloadTimeOut = new TimeSpan(0, 60, 0),
                    ExecJSRule = ExecJS.Curl,
                    IsDeleteOld = CheckState.Unchecked,
                    IsDeleteOldFromAlive = CheckState.Unchecked,
                    IsParseRss = CheckState.Unchecked,
                    IsParseRssLinks = CheckState.Unchecked,
                    IsUseLocalAddresses = CheckState.Unchecked,
                    Labels = new System.Collections.Generic.List<string> { "default" },
                    RatingUser = 3,
                    URI = new Uri(url)
                };
                GlobalManager.RQManager.AddResources(new System.Collections.Generic.List<Resource> { resource });
            }
        }

        /// <summary>
        /// Задает количество потоков для загрузки прокси
        /// </summary>
        public void SetDownloadThreadCount(int count)
        {
            if (Global.Variables.IsTestSystem && count > 0)
            {
                // Requests above the allowed maximum are clamped; for example, 500 with a maximum
                // of 64 becomes 64. A zero or negative count changes nothing and raises no event.
                GlobalManager.PCSettings.LoadProxiesValueByUser = Math.Min(count, GlobalManager.PCSettings.GetMaxDownloadThreadCount());
                GlobalManager.PCSettings.AutoLoadChecked = true;
                InvokeOnSettingChange(null);
            }
        }

        /// <summary>
        /// Задает количество потоков для проверки прокси
        /// </summary>
        public void SetCheckThreadCount(int count)
        {
            if (Global.Variables.IsTestSystem && count > 0)
            {
                GlobalManager.PCSettings.CheckProxiesValueByUser = Math.Min(count, GlobalManager.PCSettings.GetMaxCheckThreadCount());
                GlobalManager.PCSettings.AutoCheckChecked = true;
                InvokeOnSettingChange(null);
            }
        }

        public string GetAliveProxies()
        {
            return string.Empty;
        }

        public bool HasAliveProxies()
        {
            // Returns false outside a test system, whatever the alive list holds.
            return Variables.IsTestSystem && GlobalManager.PCManager.AliveListCount > 0;
        }
    }
}
