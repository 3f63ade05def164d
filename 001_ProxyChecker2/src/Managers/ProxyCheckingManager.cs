/*
 * Runs a pool of separate checking worker processes, each reached over a WCF named pipe, and moves
 * proxies through them. Main makes one pass each time it is called. It resizes and configures the
 * pool, refreshes the network state, tops up the _tasks queue from the cache, gives each ready
 * worker a share, collects verdicts into _solutions and hands them to the alive list and the data
 * managers. The worker lists are guarded by _procListsSync and each worker entry by its own lock.
 * _aliveList is its own lock and also covers the per-source counts in _aliveListByRid. A manual
 * check swaps _tasks for _manualTasks and reports progress through ManualCheckingProgressInfo.
 * InitCPType must run before Main does anything.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using BaseMonitor;
using CommonTypes;
using Global;
using Global.Config;
using Global.SettingsManager;
using Global.SpecialClass;
using Global.Utils;
using Global.WcfHelpers;
using Global.ZenvalorExtensions;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Properties;
using ProxyChecker2.Statistics;
using CyneRex.ProtectedToken;
using CyneRex.StreamManager;
using Timer = System.Timers.Timer;
using JobObjects = CommonTypes.JobObjects;

namespace ProxyChecker2.Managers
{
    public class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Main sleeps this many ms at the start of every pass, so the pipeline runs about once a
        /// second plus the time its calls take.
        /// </summary>
        private const int REFRESHINTERVAL = 1000;
        /// <summary>
        /// Minimum ms between connectivity probes in RedefineSettingsIsRequired; a failed probe
        /// turns a Ready state into NetError.
        /// </summary>
        private const int LANREFRESHINTERVAL = 4000;
        /// <summary>
        /// A partly filled _tasks queue is still sent once this many ms have passed since the last
        /// send, so a small batch does not wait for a full one.
        /// </summary>
        private const int MAXSENDTASKINTERVAL = 20000;
        /// <summary>
        /// Seconds between script-address probes while the state is not Ready; while Ready,
        /// CheckServerInterval from the settings is used instead.
        /// </summary>
        private const int STATEREFRESHINTERVALIFERROR = 5;
        /// <summary>
        /// Interval in ms that RedefineSettingsIsRequired compares with
        /// _lastSettingsRefreshInterval before it reloads settings and resizes the pool.
        /// </summary>
        private const int SETTINGSREFRESHINTERVAL = 1000;
        /// <summary>
        /// ReturnJobByTimout takes tasks back from workers not used within this many ms; the same
        /// value is handed to ProcessMonitor.Init.
        /// </summary>
        private const int TIMEOUTTASKSRETURN = 30000;
        /// <summary>
        /// Period of the graph estimate timer in ms; it also appears in that timer's ratio
        /// GRAPHUPDATEINTERVAL / tik.
        /// </summary>
        private const int GRAPHUPDATEINTERVAL = 500;
        /// <summary>
        /// Period in ms at which expired entries are purged from the freeze list.
        /// </summary>
        private const int FREEZEIPSINTERVAL = 1000;
        /// <summary>
        /// Base number of tasks after which an idle worker is restarted; each worker's limit adds
        /// the offset from _rnd.Next(-1000, 1000) to it.
        /// </summary>
        private const int TASKSCOUNTFORRESTART = 10000;

        /// <summary>
        /// Returns the dictionary's own value collection without taking the lock; the Copy
        /// properties below snapshot under the _aliveList lock instead.
        /// </summary>
        public IEnumerable<Proxy> AliveList
        {
            get { return _aliveList.Values; }
        }

        /// <summary>
        /// Read without the lock, so it can be one step behind a writer on another thread.
        /// </summary>
        public int AliveListCount
        {
            get { return _aliveList.Count; }
        }

        /// <summary>
        /// Snapshot taken under the same lock every writer of _aliveList uses, so callers can
        /// iterate it while checks keep adding and removing proxies.
        /// </summary>
        public List<Proxy> CopyOfAliveList
        {
            get
            {
                lock (_aliveList)
                {
                    return _aliveList.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Ids of the alive proxies, copied under the lock into a new set.
        /// </summary>
        public HashSet<long> CopyOfAliveListIds
        {
            get
            {
                lock (_aliveList)
                {
                    return new HashSet<long>(_aliveList.Keys);
                }
            }
        }

        /// <summary>
        /// Only the list is new; each ProxyData in it is the same object the alive list holds.
        /// </summary>
        public List<ProxyData> CopyOfAliveListData
        {
            get
            {
                lock (_aliveList)
                {
                    return _aliveList.Values.Select(p => p.Data).ToList();
                }
            }
        }

        /// <summary>
        /// The one state object that UpdateProcessesState and CheckPair overwrite; it is sent to
        /// every worker and stored as each worker's State.
        /// </summary>
        public CheckingProcessorState ProcessorState
        {
            get { return _processesState; }
        }

        /// <summary>
        /// Assembled by ReDefineSettings from the global settings; ThreadCount here drives queue
        /// size, pool size and the per-worker share.
        /// </summary>
        public CheckingProcessorSettings ProcessorSettings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Raised once for every verdict GetSolutions accepts from a worker.
        /// </summary>
        public int CountOfChecked { get; set; }

        /// <summary>
        /// Result of the last connectivity probe, refreshed at most every LANREFRESHINTERVAL ms
        /// while settings passes run.
        /// </summary>
        public bool LanState { get; set; }

        /// <summary>
        /// True from StartManualChecking until every manual proxy has been both sent and received,
        /// or until AbortManualChecking; while it is set, Main skips the cache and only
        /// _manualTasks is sent.
        /// </summary>
        public bool IsManualMode { get; private set; }

        /// <summary>
        /// Raised with IsStarting when a manual check begins, with Progress from 0 to 1000 while it
        /// runs, and with IsFinish when it ends or is aborted.
        /// </summary>
        public event EventHandler<ManualCheckingProgressInfoEventArgs>
            ManualCheckingProgressInfo;

        #region [ Fields ]

        /// <summary>
        /// Clone of _settings taken in RefreshProcsSettings; RedefineSettingsIsRequired compares
        /// the current settings with it using != to decide whether to resize the pool.
        /// </summary>
        private CheckingProcessorSettings _prevsettings;
        /// <summary>
        /// Set when a worker reconnects or the ready count changes; it sends the next settings pass
        /// through the resizing branch.
        /// </summary>
        private bool _needToResetting;
        /// <summary>
        /// Number of proxies asked from the cache in the last GetNewCheckingTasks call.
        /// </summary>
        private int _gettingCount;
        /// <summary>
        /// Copied from ThreadCount on each pass; SendProxiesToCheck splits it evenly over the
        /// active workers.
        /// </summary>
        private int _maxTasksCount;

        /// <summary>
        /// Workers counted as Ready at the last push of state; RefreshProcsSettings divides
        /// ThreadCount by it.
        /// </summary>
        private int _countReady;
        /// <summary>
        /// Workers being launched on their own threads; the resize step subtracts them from the
        /// need so it does not launch them twice, and ProcessStart lowers it from those threads.
        /// </summary>
        private volatile int _countPreparing;

        /// <summary>
        /// Time of the last send; with MAXSENDTASKINTERVAL it releases a batch smaller than
        /// ThreadCount.
        /// </summary>
        private DateTime _lastSendTime;
        private DateTime _lastLanRefreshInterval;
        private DateTime _lastStateRefreshInterval;
        private DateTime _lastSettingsRefreshInterval;
        /// <summary>
        /// Start of the current timeout window; a worker whose LastUsingTime is older than it at
        /// the next sweep loses its tasks.
        /// </summary>
        private DateTime _lastTasksRefreshInterval;

        /// <summary>
        /// Proxies sent and not yet drained by the graph timer; SendProxiesToCheck adds to it and
        /// TimerGraphUpdateElapsed takes from it.
        /// </summary>
        private int _estimatedCountOfChecked;
        /// <summary>
        /// Fractional carry of the graph estimate between timer ticks.
        /// </summary>
        private double _estimatedCountOfAdd;

        /// <summary>
        /// Set by ReDefineSettings when _rulesHash gained or lost any rule; RefreshProcsSettings
        /// then sends the rules to every worker.
        /// </summary>
        private bool _rulesHashChanged;

        /// <summary>
        /// Chosen once in InitCPType from UseDotNet, together with the executable name below.
        /// </summary>
        private bool _useCheckingProcessorDotNet = false;
        private bool _cPTypeInit = false;
        private string _startingProcessName;

        /// <summary>
        /// Index in ScriptAddressList of the address that answered last; UpdateProcessesState tries
        /// it first.
        /// </summary>
        private int _lastSuccessScriptIndex;

        /// <summary>
        /// Active workers that receive tasks. Changes to this list and to _wasteProcessors happen
        /// under _procListsSync.
        /// </summary>
        private readonly List<CheckProcessorStruct> _processors = 
            new List<CheckProcessorStruct>();
        /// <summary>
        /// Retired workers still running with ThreadCount 0; they are reused before new processes
        /// are launched when the pool grows.
        /// </summary>
        private readonly List<CheckProcessorStruct> _wasteProcessors = 
            new List<CheckProcessorStruct>();
        private readonly object _procListsSync = new object();
        /// <summary>
        /// Serialises draws from _random, which ProcessStart threads and reconnect hooks use to
        /// make worker ids.
        /// </summary>
        private readonly object _checkingProcIdSync = new object();
        private readonly CheckingProcessorState _processesState = 
            new CheckingProcessorState();
        private readonly CheckingProcessorSettings _settings = 
            new CheckingProcessorSettings();
        /// <summary>
        /// Automatic work queue, filled from the cache, by DeleteOldProxies and with tasks taken
        /// back from workers.
        /// </summary>
        private readonly ConcurrentQueue<ProxyData> _tasks = 
            new ConcurrentQueue<ProxyData>();
        /// <summary>
        /// Manual-check queue; while IsManualMode is set it is the only queue sent.
        /// </summary>
        private readonly ConcurrentQueue<ProxyData> _manualTasks = 
            new ConcurrentQueue<ProxyData>();
        /// <summary>
        /// Verdicts from workers, plus default results for proxies that need no real check, waiting
        /// for AftercheckOperations.
        /// </summary>
        private readonly ConcurrentQueue<ProxyData> _solutions = 
            new ConcurrentQueue<ProxyData>();
        /// <summary>
        /// Alive proxies by Id. The dictionary is also the lock object for itself and for
        /// _aliveListByRid.
        /// </summary>
        private readonly Dictionary<long, Proxy> _aliveList = new Dictionary<long, Proxy>();
        /// <summary>
        /// Number of alive proxies per parent resource id, kept in step with _aliveList; a source
        /// whose count reaches zero is removed.
        /// </summary>
        private readonly Dictionary<int, int> _aliveListByRid = new Dictionary<int, int>();
        /// <summary>
        /// Proxies queued by DeleteOldProxies for one last check before deletion, by Id; an entry
        /// leaves when its verdict arrives or in ClearProcesses.
        /// </summary>
        private readonly Dictionary<long, ProxyData> _beforeDeleteOldList = 
            new Dictionary<long, ProxyData>();
        /// <summary>
        /// Address, port and time until which an alive verdict for that endpoint is ignored;
        /// PutToFreezeList fills it and the freeze timer drops expired entries.
        /// </summary>
        private readonly List<Tuple<IPAddress, int, DateTime>> _freezeIpList =
            new List<Tuple<IPAddress, int, DateTime>>();
        /// <summary>
        /// Seeded once from Variables.MainRandom and shared by every instance.
        /// </summary>
        private static readonly MyRandom _random = 
            new MyRandom(Variables.MainRandom.GetNext());

        /// <summary>
        /// Seconds between state probes while Ready; RefreshProcsStateIfRequired reloads it from
        /// CheckServerInterval each time it runs.
        /// </summary>
        private int _stateRefreshInterval = 20;
        private Timer _timerGraphUpdate = new Timer();
        private Timer _timerFreezeIps = new Timer();
        /// <summary>
        /// Angle whose tangent scales the graph estimate: tan(0.785) is about 1.0, and after rising
        /// by 0.01 per tick to 1.35 the tangent is about 4.46.
        /// </summary>
        private double _estimatedMulValue = 0.785;

        /// <summary>
        /// Set by IncludeVariables; while false, IsConnectedToInternet reports no connection.
        /// </summary>
        private bool _lanStateAdditional = true;
        /// <summary>
        /// Guards _estimatedCountOfChecked, _estimatedCountOfAdd and _estimatedMulValue.
        /// </summary>
        private readonly object _countOfCheckedSync = new object();
        /// <summary>
        /// Local copy of the check rules, one clone per rule; it is what every worker receives.
        /// </summary>
        private readonly List<CheckRuleData> _rulesHash = new List<CheckRuleData>();

        /// <summary>
        /// Makes the first UpdateProcessesState start at a random address rather than the last good
        /// one.
        /// </summary>
        private bool _isFirstGetState = true;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Number of proxies picked for the manual check; it finishes when sent plus received
        /// reaches twice this.
        /// </summary>
        private int _manualProxiesCount;
        /// <summary>
        /// Raised for each manual proxy sent or resolved without sending, and lowered when
        /// ReturnJob puts one back in the manual queue.
        /// </summary>
        private int _manualProxiesSent;
        private int _manualProxiesRecieved;
        /// <summary>
        /// Subtracted from the received count in the progress and finish formulas;
        /// StartManualChecking resets it to 0.
        /// </summary>
        private int _manualPrevSentCount;
        /// <summary>
        /// True while StartManualChecking fills the manual queue; meanwhile ReturnJob returns tasks
        /// to _tasks and CheckManualCheckingState does not finish the check.
        /// </summary>
        private bool _isStartingManualMode;

        #endregion

        #region [ Methods ]

        #region [ Common ]

        /// <summary>
        /// Builds settings, probes the script addresses and starts both timers, but launches no
        /// worker; InitCPType must follow before Main does any work.
        /// </summary>
        public ProxyCheckingManager(StreamManager parentStreemManager)
            : base(parentStreemManager)
        {
            ReDefineSettings();
            // Probes the script addresses on this thread, so construction lasts as long as those
            // HTTP lookups, each of which can wait about 30 s.
            UpdateProcessesState();
            InitTimer();

            // This callback is process-wide: it covers every ServicePointManager-based HTTPS
            // request in the process, not only this class's.
            ServicePointManager.ServerCertificateValidationCallback =
                ValidateRemoteCertificate;

            try //Fault Report exclusion
            {
                // Asks Windows Error Reporting to leave this executable out; a failure is only
                // logged.
                AddERExcludedApplication(@"ChannelTester.exe");
            }
            catch (Exception exc)
            {
                _log.Debug(exc, "Error adding to report exclusion");
            }
        }

        /// <summary>
        /// Runs once: later calls return at once even if UseDotNet has changed since. It picks the
        /// worker executable, excludes it from error reporting, and registers it with
        /// ProcessMonitor so that a flagged worker is killed by OnCheckingProcessorStopedMethod.
        /// </summary>
        public void InitCPType()
        {
            if(_cPTypeInit)
                return;

            _useCheckingProcessorDotNet = GlobalManager.PCSettings.UseDotNet;
            if (_useCheckingProcessorDotNet)
            {
                _startingProcessName = "CheckingProcessorDotNet";
            }
            else
            {
                _startingProcessName = "CheckingProcessor";
            }

            try //Fault Report exclusion
            {
                AddERExcludedApplication(_startingProcessName + @".exe");
            }
            catch (Exception exc)
            {
                _log.Debug(exc, "Error adding to report exclusion");
            }

            // Init must come before AddProcesses; the monitor is handed the same 30 s used for
            // taking back jobs.
            ProcessMonitor.Instance.Init(TIMEOUTTASKSRETURN);
            ProcessMonitor.Instance.AddProcesses(
                new Dictionary<string, ProcessMonitor.ProcessKillMethod>
                {
                    { _startingProcessName, OnCheckingProcessorStopedMethod }
                });

            _cPTypeInit = true;
        }
        
        /// <summary>
        /// Called by ProcessMonitor with the pid of a worker; kills it if it still runs. A pid that
        /// has already gone makes GetProcessById throw, which is only traced.
        /// </summary>
        private void OnCheckingProcessorStopedMethod(int processid)
        {
            try
            {
                _log.Trace(@"Process with pid {0} was killed due to processor overusage", processid);
                var process = Process.GetProcessById(processid);
                if (!process.HasExited)
                    process.Kill();
            }
            catch(Exception e)
            {
                _log.Trace(e, "OnCheckingProcessorStopedMethod");
            }
        }

        #endregion

        #region [ Timer ]

        /// <summary>
        /// Both timers are one-shot and restart themselves in their finally blocks, so a tick never
        /// overlaps the previous one and each period counts from the end of the last tick.
        /// </summary>
        private void InitTimer()
        {
            _timerGraphUpdate = new Timer
            {
                AutoReset = false,
                Interval = GRAPHUPDATEINTERVAL
            };
            _timerGraphUpdate.Elapsed += TimerGraphUpdateElapsed;
            _timerGraphUpdate.Enabled = true;

            _timerFreezeIps = new Timer
            {
                AutoReset = false,
                Interval = FREEZEIPSINTERVAL
            };
            _timerFreezeIps.Elapsed += TimerFreezeIpsElapsed;
            _timerFreezeIps.Enabled = true;

        }

        private void TimerFreezeIpsElapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                lock (_freezeIpList)
                {
                    // An expired entry no longer blocks PutToAliveList for that address and port.
                    _freezeIpList.RemoveAll(p => p.Item3 <= DateTime.Now);
                }
            }
            catch (Exception exc)
            {
                _log.Trace(exc, "Error in TimerFreezeIpsElapsed");
            }
            finally
            {
                _timerFreezeIps.Start();
            }
        }

        /// <summary>
        /// Drains _estimatedCountOfChecked at a rate that speeds up while work keeps arriving.
        /// Example with tik 1000 and 100 pending: the step is tan(0.785)·100·0.5 ≈ 50, so 50 are
        /// taken and 50 stay. On the next tick, tan(0.795) ≈ 1.02 gives about 25.5, so 25 are taken
        /// and 0.5 is carried.
        /// </summary>
        private void TimerGraphUpdateElapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                if (Variables.IsClosePending) return;
                // Nothing is drained while the connection checker runs or while checking is off.
                if (GlobalManager.ConnChecker == null ||
                    GlobalManager.ConnChecker.IsWorking)
                    return;
                if (_settings.ThreadCount == 0) return;
                lock (_countOfCheckedSync)
                {
                    // A negative pending count or no resources at all also stops the tick.
                    if (_estimatedCountOfChecked < 0 ||
                        GlobalManager.NewDataManager.AllResourcesCount == 0)
                        return;

                    // tik comes from the data manager; a larger value gives a smaller step per
                    // tick through the ratio below.
                    double tik = GlobalManager.NewDataManager.GetMidParam();
                    _estimatedCountOfAdd += Math.Tan(_estimatedMulValue) *
                                            _estimatedCountOfChecked *
                                            (GRAPHUPDATEINTERVAL / tik);
                    // The multiplier rises by 0.01 per tick up to 1.35 and drops back to 0.785
                    // once nothing is pending.
                    if (_estimatedMulValue < 1.35) _estimatedMulValue += 0.01;
                    if (_estimatedCountOfChecked == 0) _estimatedMulValue = 0.785;

                    int quality = 0;
                    // The step never exceeds what is pending.
                    if (_estimatedCountOfAdd - _estimatedCountOfChecked > 0)
                        _estimatedCountOfAdd = _estimatedCountOfChecked;
                    // Below 5 pending, exactly one is drained per tick.
                    if (_estimatedCountOfChecked < 5)
                        _estimatedCountOfAdd = 1.0;

                    // Only the whole part is drained; the fraction carries to the next tick.
                    if (_estimatedCountOfAdd >= 1.0)
                    {
                        quality = (int) _estimatedCountOfAdd;
                        _estimatedCountOfAdd -= quality;
                    }

                    // Never drains more than is pending, so the count stays at zero or above.
                    _estimatedCountOfChecked -= Math.Min(quality,
                                                         _estimatedCountOfChecked);
                }
            }
            catch (Exception exc)
            {
                _log.Trace(exc, "Error in TimerGraphUpdateElapsed");
            }
            finally
            {
                _timerGraphUpdate.Start();
            }
        }

        #endregion

        #region [ Certificate ]

        /// <summary>
        /// Accepts a server certificate only when the platform reported no policy errors for it.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender,
                                                      System.Security.Cryptography.X509Certificates.X509Certificate
                                                          certificate,
                                                      System.Security.Cryptography.X509Certificates.X509Chain chain,
                                                      SslPolicyErrors
                                                          policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }

        #endregion

        #region [ Processors ]

        

        #region [ Services ]

        /// <summary>
        /// Rebuilds ScriptAddressList and copies the other settings from the global settings, then
        /// syncs _rulesHash with the global rules. Any exception is logged and leaves whatever was
        /// already updated in place.
        /// </summary>
        private void ReDefineSettings()
        {
            try
            {
                string[] addrs = GlobalManager.PCSettings.CheckServerAddressList.Split(new[] {"\r\n"},
                                                                                        StringSplitOptions.
                                                                                            RemoveEmptyEntries);
                lock (_settings.ScriptAddressList)
                {
                    _settings.ScriptAddressList.Clear();
                    foreach (var addr in addrs)
                    {
                        _settings.ScriptAddressList.Add(
                            new CheckingProcessorSettings.ScriptAddress()
                            {
                                HttpAddress = "http://" + addr,
                                HttpsAddress = "https://" + addr
                            });
                    }
                }
                _settings.StaticFileMd5Hash = GlobalManager.Md5HashOfStaticFile;
                _settings.StaticFile = GlobalManager.StaticFile;
                _settings.SimpleCheckMode = GlobalManager.PCSettings.SimpleCheckMode;
                // A missing user agent gets a fixed default written back into the global settings,
                // so later reloads read the same value.
                if (GlobalManager.PCSettings.UserAgent == null)
                {
                    GlobalManager.PCSettings.UserAgent =
                        @"Mozilla/5.0 (Windows NT 10.0; WOW64; rv:45.0) Gecko/20100101 Firefox/45.0";
                }
                _settings.UserAgent = GlobalManager.PCSettings.UserAgent;
                _settings.MaxCheckProcCount = GlobalManager.PCSettings.MaxCheckProcCount;
                _settings.RelaxTimeout = GlobalManager.PCSettings.RelaxTimeout;

                // Two passes make _rulesHash match CheckRules by rule equality: rules it lacks are
                // added as clones, and rules no longer in CheckRules are dropped. Either change
                // sets the flag that makes RefreshProcsSettings resend the rules.
                _rulesHashChanged = false;
                var rules = GlobalManager.PCSettings.CheckRules;
                foreach (var rule in rules)
                {
                    if (_rulesHash.Contains(rule))
                        continue;
                    _rulesHash.Add((CheckRuleData)rule.Clone());
                    _rulesHashChanged = true;
                }
                // Walks backwards so that RemoveAt does not shift rules not yet visited.
                for (int i = _rulesHash.Count - 1; i >= 0; i--)
                {
                    var rule = _rulesHash[i];
                    if (rules.Contains(rule))
                        continue;
                    _rulesHash.RemoveAt(i);
                    _rulesHashChanged = true;
                }
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_в_proxycheckingmanagerrede,
                                            exc.Message, exc.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Puts one placeholder object on the base class's taskQueue.
        /// </summary>
        protected override void Prepearing()
        {
            taskQueue.Enqueue(new object());
        }

        /// <summary>
        /// One pass of the pipeline in a fixed order. Stale and orphaned jobs go back to the queue,
        /// workers are restarted, settings and pool size are refreshed, and the state is probed.
        /// Only then, with a Ready state, are tasks fetched, sent and their verdicts processed. It
        /// returns early before InitCPType, on stop, or when the state is not Ready.
        /// </summary>
        protected override void Main()
        {
            if (!_cPTypeInit)
                return;

            Thread.Sleep(REFRESHINTERVAL);
            if (_processors == null) return;
            if (isStop) return;
            // Proxies are checked while checking is switched on, or while a manual check runs.
            GlobalManager.PCThreadController.CountOfThreads = GlobalManager.PCSettings.AutoCheckChecked || IsManualMode
                ? GlobalManager.PCSettings.CheckProxiesValueByUser
                : 0;
            // Jobs are taken back before any restart or resize, so a worker that is about to go
            // away holds none.
            ReturnJobByTimout();
            ReturnJobByStop();
            RestartProcsIfRequired();
            RedefineSettingsIsRequired();
            if (isStop) return;
            // Nothing is fetched, sent or collected while the state is not Ready; verdicts stay
            // inside the workers until it is.
            if (_processesState.WorkState != CheckingProcessorState.WorkStateEnum.Ready)
                return;
            // In manual mode the cache is not read at all, so only the manual queue flows.
            if (!IsManualMode)
                GetProxyWithoutChecking();
            if (!IsManualMode)
                GetNewCheckingTasks();

            if (isStop) return;
            _maxTasksCount = _settings.ThreadCount;
            // While the connection checker works, every worker is told to stop and stamped as
            // used, so the timeout sweep does not take its jobs meanwhile.
            if (GlobalManager.ConnChecker.IsWorking)
            {
                for (int i = 0; i < _processors.Count; i++)
                    try
                    {
                        var processor = _processors[i];
                        lock (processor)
                        {
                            processor.WcfProcessor.Service.CanWork(false);
                            processor.LastUsingTime = DateTime.Now;
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_processors, exc.Message, exc.StackTrace);
                    }
            }
            // With ThreadCount 200 and 50 queued, a send happens only once 20 s have passed since
            // the last one; with 200 queued it happens at once. A non-empty manual queue is always
            // sent.
            if (!GlobalManager.ConnChecker.IsWorking)
                if ((_tasks.Count > 0 &&
                     (_tasks.Count >= _maxTasksCount ||
                      (DateTime.Now - _lastSendTime).TotalMilliseconds >
                      MAXSENDTASKINTERVAL)) || _manualTasks.Count > 0)
                {
                    SendProxiesToCheck();
                    _lastSendTime = DateTime.Now;
                }
            if (isStop) return;
            GetSolutions();
            if (isStop) return;
            // Verdicts collected above are handed on in this same pass, then the manual check is
            // tested for completion.
            AftercheckOperations();
            CheckManualCheckingState();
        }

        #region [ Jobs Managment ]

        /// <summary>
        /// Every 30 s, each worker whose LastUsingTime is older than the previous sweep loses its
        /// tasks. Successful sends and GetSolutions calls stamp LastUsingTime, so this catches
        /// workers whose calls failed for a whole window.
        /// </summary>
        private void ReturnJobByTimout()
        {
            if ((DateTime.Now - _lastTasksRefreshInterval).TotalMilliseconds >
                TIMEOUTTASKSRETURN)
            {
                lock (_procListsSync)
                {
                    foreach (var processor in _processors)
                        if (processor.LastUsingTime < _lastTasksRefreshInterval)
                            ReturnJob(processor);
                    _lastTasksRefreshInterval = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// While ThreadCount is 0, every pass takes all tasks back from every active worker.
        /// </summary>
        private void ReturnJobByStop()
        {
            if (_settings.ThreadCount == 0)
            {
                lock (_procListsSync)
                {
                    foreach (var processor in _processors)
                        ReturnJob(processor);
                }
            }
        }

        #endregion

        #region [ Restart Process ]

        /// <summary>
        /// Restarts a worker that has reached its task limit and reports no pending tasks, and any
        /// worker whose call throws. OnBeforeConnect and OnAfterConnect, the hooks set on each
        /// keeper in ProcessStart, reset its counters.
        /// </summary>
        private void RestartProcsIfRequired()
        {
            lock (_procListsSync)
            {
                // Walks backwards over the active list.
                for (int i = _processors.Count - 1; i >= 0; i--)
                {
                    var processor = _processors[i];
                    try
                    {
                        if (processor.TasksCount >= processor.MaxTasksCount &&
                            processor.WcfProcessor.Service.GetTaskSize() == 0)
                        {
                            _log.Trace(@"Restart proccess with pid {0}",
                                        processor.WcfProcessor.StartInfo.Pid);
                            processor.WcfProcessor.Restart();
                        }
                    }
                    catch (Exception e)
                    {
                        _log.Debug(ProxyChecker2StringResources.ошибка_при_попытке_использования_,
                                    e.Message, e.StackTrace);
                        // A worker that cannot even report its task size is restarted as well.
                        processor.WcfProcessor.Restart();
                    }
                }
            }
        }

        #endregion

        #region [ Start / Stop Processes ]

        /// <summary>
        /// Reloads settings, then resizes the pool if needed, pushes settings to every worker,
        /// probes connectivity and refreshes the state, all under _procListsSync.
        /// </summary>
        private void RedefineSettingsIsRequired()
        {
            if ((DateTime.Now - _lastSettingsRefreshInterval).TotalMilliseconds > SETTINGSREFRESHINTERVAL)
            {
                ReDefineSettings();
                lock (_procListsSync)
                {
                    // _needToResetting forces this branch even when the settings comparison finds
                    // no change.
                    if (_needToResetting || _settings != _prevsettings)
                    {
                        _needToResetting = false;
                        // A limit of 0 is replaced by 300 in the global settings; _settings was
                        // already loaded this pass, so the need below falls back to 1 this time.
                        if (GlobalManager.PCSettings.MaxCheckProcCount == 0)
                            GlobalManager.PCSettings.MaxCheckProcCount = 300;
                        // When ThreadCount drops to 0 from a nonzero value, every worker process
                        // is killed and its tasks are returned.
                        if (_settings.ThreadCount == 0 &&
                            _prevsettings != null &&
                            _prevsettings.ThreadCount != 0)
                            ClearProcesses();
                        // need = ceil(ThreadCount / MaxCheckProcCount), at least 1. For example,
                        // 500 threads at 300 per worker gives ceil(1.67) = 2; 0 threads gives 0,
                        // raised to 1.
                        var need = (int) Math.Ceiling(_settings.ThreadCount/
                                                      (double) _settings.
                                                                     MaxCheckProcCount);
                        if (need <= 0 || _settings.MaxCheckProcCount == 0)
                            need = 1;
                        // Workers still launching count as present: with need 2, one active and
                        // one preparing, the result is 0 and nothing starts.
                        var startcount = need - _processors.Count - _countPreparing;
                        _log.Trace("processors count = {0}, need count = {1}",
                                     _processors.Count, startcount);
                        if (startcount > 0)
                        {
                            // Retired workers are reused first and stamped as used so the next
                            // timeout sweep spares them; one that throws while being moved is
                            // dropped without counting toward the need.
                            while (_wasteProcessors.Count > 0 && startcount > 0)
                            {
                                lock (_procListsSync)
                                {
                                    try
                                    {
                                        _processors.Add(_wasteProcessors[0]);

                                        _processors.Last().LastUsingTime = DateTime.Now;
                                        _wasteProcessors.RemoveAt(0);
                                        startcount--;
                                        continue;
                                    }
                                    catch(Exception e)
                                    {
                                        _log.Debug(ProxyChecker2StringResources.ошибка_при_попытке_использования_81801093_0661_4182_a5ec_e09b4ef9017d,
                                                    e.Message, e.StackTrace);
                                        _wasteProcessors.RemoveAt(0);
                                        continue;
                                    }
                                }
                            }
                            // Each missing worker starts on its own thread; the counter is raised
                            // here, before the thread runs, and lowered in ProcessStart's finally.
                            if (startcount > 0)
                            
                                for (int i = 0; i < startcount; i++)
                                {
                                    _countPreparing++;
                                    new Thread(
                                        ProcessStart)
                                    {
                                        Name = "ProxyCheckingManager.ProcessStart"
                                    }.Start();
                                }

                        }
                        // Surplus workers are retired from the end of the list one at a time until
                        // the count equals need.
                        if (startcount < 0)
                        {
                            while (need < _processors.Count)
                                RemoveCheckingProcessor(null);
                        }
                    }
                    // Settings are pushed on every pass through here, whether or not the pool
                    // changed.
                    RefreshProcsSettings();
                    if (isStop) return;
                    // A failed probe moves a Ready state to NetError, which stops Main from
                    // sending until a later state probe succeeds.
                    if ((DateTime.Now - _lastLanRefreshInterval).TotalMilliseconds > LANREFRESHINTERVAL)
                    {
                        LanState = IsConnectedToInternet();
                        if (_processesState.WorkState ==
                            CheckingProcessorState.WorkStateEnum.Ready && !LanState)
                            _processesState.WorkState =
                                CheckingProcessorState.WorkStateEnum.NetError;
                        _lastLanRefreshInterval = DateTime.Now;
                    }
                    if (isStop) return;
                    RefreshProcsStateIfRequired();
                }
            }
        }

        #region [ Private Methods ]

        /// <summary>
        /// Probes the script addresses every CheckServerInterval seconds while Ready, or every 5 s
        /// otherwise, under _procListsSync, so a slow probe holds up every other user of the worker
        /// lists. It then pushes the state to every worker and publishes the current addresses to
        /// Variables.
        /// </summary>
        private void RefreshProcsStateIfRequired()
        {
            lock (_procListsSync)
            {
                _stateRefreshInterval = GlobalManager.PCSettings.CheckServerInterval;
                double sec = (DateTime.Now - _lastStateRefreshInterval).TotalSeconds;
                // && binds tighter than ||: either Ready and past the normal interval, or not
                // Ready and past 5 s.
                if (_processesState.WorkState ==
                    CheckingProcessorState.WorkStateEnum.Ready &&
                    sec > _stateRefreshInterval ||
                    _processesState.WorkState !=
                    CheckingProcessorState.WorkStateEnum.Ready &&
                    sec > STATEREFRESHINTERVALIFERROR)
                {
                    int prevcount = _countReady;
                    _countReady = 0;
                    UpdateProcessesState();
                    // Every worker is given the same state object, so _countReady is the number of
                    // workers whose SetState call succeeded when the state is Ready, and 0
                    // otherwise.
                    for (int i = 0; i < _processors.Count; i++)
                        try
                        {
                            var processor = _processors[i];
                            lock (processor)
                            {
                                processor.WcfProcessor.Service.SetState(_processesState);
                                processor.State = _processesState;
                                if (processor.State.WorkState ==
                                    CheckingProcessorState.WorkStateEnum.Ready)
                                    _countReady++;
                            }
                        }
                        catch (Exception exc)
                        {
                            _log.Trace(
                                ProxyChecker2StringResources.ошибка_при_обращении_к_processors912c613f_416c_4ae1_9527_86ad6d7bc8c6,
                                exc.Message, exc.StackTrace);
                        }
                    var need = (int) Math.Ceiling(_settings.ThreadCount/
                                                  (double) _settings.
                                                                 MaxCheckProcCount);
                    if (need <= 0 || _settings.MaxCheckProcCount == 0)
                        need = 1;
                    // A changed ready count, or fewer ready workers than needed, makes the next
                    // settings pass resize the pool.
                    if (_countReady != prevcount || _countReady < need)
                        _needToResetting = true;
                    Variables.CurrentScriptAddressHttps =
                        _processesState.CurrentScriptAddressHttps;
                    Variables.CurrentScriptAddressHttp =
                        _processesState.CurrentScriptAddressHttp;
                    _lastStateRefreshInterval = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Stores the previous settings, pushes the state and counts ready workers, gives each
        /// active worker its share of threads, sets retired workers to 0 and drops those that fail.
        /// It sends the rules when they changed.
        /// </summary>
        private void RefreshProcsSettings()
        {
            lock (_procListsSync)
            {
                _prevsettings = _settings.Clone();
                CheckingProcessorSettings sendSettings = _settings.Clone();
                _countReady = 0;
                for (int i = 0; i < _processors.Count; i++)
                    try
                    {
                        var processor = _processors[i];
                        lock (processor)
                        {
                            processor.WcfProcessor.Service.SetState(_processesState);
                            processor.State = _processesState;
                            if (processor.State.WorkState ==
                                CheckingProcessorState.WorkStateEnum.Ready)
                                _countReady++;
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_processors912c613f_416c_4ae1_9527_86ad6d7bc8c6,
                                    exc.Message, exc.StackTrace);
                    }
                // Per-worker threads = min(ThreadCount / max(1, ready), MaxCheckProcCount) with
                // integer division. With 500 threads, 2 ready and a limit of 300 this is min(250,
                // 300) = 250; with none ready it is min(500, 300) = 300.
                sendSettings.ThreadCount = Math.Min(sendSettings.ThreadCount/
                                                    Math.
                                                        Max(1,
                                                            _countReady),
                                                    GlobalManager.PCSettings.
                                                                  MaxCheckProcCount);
                for (int i = 0; i < _processors.Count; i++)
                    try
                    {
                        var processor = _processors[i];
                        lock (processor)
                        {
                            processor.WcfProcessor.Service.SetSettings(sendSettings);
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_processors63a63963_e244_4d3b_b43a_ab0e1a9f2e1f,
                                    exc.Message, exc.StackTrace);
                    }
                // The same clone, now with ThreadCount 0, goes to every retired worker so they
                // stay idle.
                sendSettings.ThreadCount = 0;
                var needToRemove = new List<int>();
                // A retired worker that cannot take settings is noted by index and dropped below.
                for (int i = 0; i < _wasteProcessors.Count; i++)
                    try
                    {
                        var processor = _wasteProcessors[i];
                        lock (processor)
                        {
                            processor.WcfProcessor.Service.SetSettings(sendSettings);
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_wasteproce,
                                    exc.Message, exc.StackTrace);
                        needToRemove.Add(i);
                    }

                // Indexes are removed from the highest down, so earlier removals do not shift
                // later ones.
                needToRemove.Reverse();
                foreach (var i in needToRemove)
                    lock (_wasteProcessors)
                    {
                        try
                        {
                            _wasteProcessors.RemoveAt(i);
                        }
                        catch (Exception exc)
                        {
                            _log.Debug(ProxyChecker2StringResources.ошибка_удаления_ожидающего_checki,
                                        exc.Message, exc.StackTrace);
                        }
                        _lastSettingsRefreshInterval = DateTime.Now;
                    }
                // Rules go to retired workers too, so one that is reused later already has them.
                if (_rulesHashChanged)
                {
                    for (int i = 0; i < _processors.Count; i++)
                    {
                        try
                        {
                            var processor = _processors[i];
                            lock(processor)
                            {
                                processor.WcfProcessor.Service.SetCheckRules(_rulesHash);
                            }
                        }
                        catch (Exception exc)
                        {
                            _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_processorsdea9a287_b18b_448c_a57e_c4778319db88,
                                        exc.Message, exc.StackTrace);
                        }
                    }
                    for (int i = 0; i < _wasteProcessors.Count; i++)
                    {
                        try
                        {
                            var processor = _wasteProcessors[i];
                            lock(processor)
                            {
                                processor.WcfProcessor.Service.SetCheckRules(_rulesHash);
                            }
                        }
                        catch(Exception exc)
                        {
                            _log.Trace(ProxyChecker2StringResources.ошибка_при_обращении_к_wasteprocea05051fb_2ff7_41d0_b4ae_b3f086260afe,
                                        exc.Message, exc.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Kills every worker process, retired ones first, after returning each one's tasks to the
        /// queue; the list entry is removed in finally even when the kill fails.
        /// </summary>
        private void ClearProcesses()
        {
            lock (_procListsSync)
            {
                for (int i = _wasteProcessors.Count - 1; i >= 0; i--)
                {
                    var processor = _wasteProcessors[i];
                    ReturnJob(processor);
                    try
                    {
                        var process =
                            Process.GetProcessById(processor.WcfProcessor.StartInfo.Pid);
                        if (!process.HasExited)
                            process.Kill();
                    }
                    catch { }
                    finally
                    {
                        _wasteProcessors.RemoveAt(i);
                    }
                }
                for (int i = _processors.Count - 1; i >= 0; i--)
                {
                    var processor = _processors[i];
                    ReturnJob(processor);
                    try
                    {
                        var process =
                            Process.GetProcessById(processor.WcfProcessor.StartInfo.Pid);
                        if (!process.HasExited)
                            process.Kill();
                    }
                    catch { }
                    finally
                    {
                        _processors.RemoveAt(i);
                    }
                }
                // Proxies still queued for a last check before deletion lose that mark and leave
                // both the alive list and _beforeDeleteOldList; they stay in _tasks.
                foreach (var task in _tasks)
                    if (task.CheckBeforeDeleteOld)
                    {
                        lock (_beforeDeleteOldList)
                        {
                            _beforeDeleteOldList.Remove(task.Id);
                        }
                        task.CheckBeforeDeleteOld = false;
                        RemoveFromAliveList(task);
                    }
            }
        }

        /// <summary>
        /// Proxies the data manager selects without checking get a default verdict straight into
        /// _solutions when they are DoNotAliveCheck or EmptyCheck; any others in that selection are
        /// not queued.
        /// </summary>
        private void GetProxyWithoutChecking()
        {
            var proxies = GlobalManager.NewDataManager.SelectProxiesWithoutChecking();
            if (proxies.Count == 0) return;
            foreach (var proxy in proxies)
            {
                if (proxy.Data.DoNotAliveCheck)
                {
                    proxy.Data.AliveDefaultResult();
                    _solutions.Enqueue(proxy.Data);
                }
                else
                {
                    if (proxy.Data.EmptyCheck)
                    {
                        proxy.Data.EmptyDefaultResult();
                        _solutions.Enqueue(proxy.Data);
                    }
                }

            }
        }

        /// <summary>
        /// Tops _tasks up to ThreadCount from the cache: with 200 threads and 150 queued it asks
        /// for 50. Proxies that need no real check get a default verdict instead of a queue slot.
        /// </summary>
        private void GetNewCheckingTasks()
        {
            _gettingCount = _settings.ThreadCount -
                            _tasks.Count;
            if (_gettingCount <= 0)
                return;
            var proxies =
                GlobalManager.PPManager.GetProxiesFromCache(_gettingCount);

            if (proxies.Count == 0) return;
            foreach (var proxy in proxies)
                if (proxy.Data.DoNotAliveCheck)
                {
                    proxy.Data.AliveDefaultResult();
                    _solutions.Enqueue(proxy.Data);
                }
                else
                    if (proxy.Data.EmptyCheck)
                    {
                        proxy.Data.EmptyDefaultResult();
                        _solutions.Enqueue(proxy.Data);
                    }
                    else
                        _tasks.Enqueue(proxy.Data);

        }

        /// <summary>
        /// Hands each ready worker below its restart limit its share of the queue (the manual queue
        /// in manual mode): ThreadCount split evenly over the workers, less what the worker still
        /// holds. Each proxy sent stays in the worker's Tasks until its verdict comes back, so
        /// ReturnJob can queue it again if the worker fails first. A proxy whose source is gone is
        /// taken from the queue and dropped; the others get their source's current settings.
        /// </summary>
        private void SendProxiesToCheck()
        {
            // Holding _procListsSync keeps workers from being added, retired or cleared while
            // tasks are being split.
            lock (_procListsSync)
            {
                if (_processors.Count == 0)
                    return;
                var queue = IsManualMode ? _manualTasks : _tasks;
                foreach (var processor in _processors)
                {
                    lock (processor)
                    {
                        try
                        {
                            // Sent to every worker before the checks below, so it also clears a
                            // CanWork(false) sent while the connection checker was working.
                            processor.WcfProcessor.Service.CanWork(true);
                            // A worker past its task limit gets nothing more and is left to
                            // RestartProcsIfRequired once it has emptied.
                            if (processor.State.WorkState != CheckingProcessorState.WorkStateEnum.Ready ||
                                processor.TasksCount >= processor.MaxTasksCount)
                                continue;
                            // For example, 500 threads over 2 workers gives a worker still holding
                            // 50 proxies 200 more, or fewer if the queue is shorter.
                            var count = Math.Min(_maxTasksCount / _processors.Count -
                                                 processor.WcfProcessor.Service.GetTaskSize(), queue.Count);
                            var tasks = new List<ProxyData>();
                            var taken = 0;
                            ProxyData data;
                            while (taken < count && queue.TryDequeue(out data))
                            {
                                taken++;
                                // Each proxy takes a clone of its source's current settings, so a
                                // change to the source after this does not reach proxies already
                                // sent.
                                var resource = GlobalManager.RQManager.GetResourceById(data.ParentResourceId);
                                if (resource == null || resource.ProxySettings == null)
                                {
                                    // No verdict will come for it, so a manual check counts it
                                    // as received at once.
                                    if (queue == _manualTasks)
                                        _manualProxiesRecieved++;
                                    continue;
                                }
                                data.Settings = resource.ProxySettings.Clone();
                                tasks.Add(data);
                            }
                            // A worker that already holds its share or more gets a count of zero
                            // or less, takes nothing, and is skipped.
                            if (taken == 0)
                                continue;
                            // Tasks are recorded before SetTasks, so if that call throws the
                            // proxies stay in Tasks and ReturnJob can queue them again.
                            processor.Tasks.AddRange(tasks);
                            processor.TasksCount += tasks.Count;
                            // The graph estimate counts dropped proxies too, since taken includes
                            // them.
                            lock (_countOfCheckedSync)
                                _estimatedCountOfChecked += taken;
                            // Counted by the queue they came from: a manual check started
                            // while automatic tasks are being sent does not count those.
                            if (queue == _manualTasks)
                            {
                                _manualProxiesSent += taken;
                                ManualProgressInfo(false, false);
                            }
                            processor.WcfProcessor.Service.SetTasks(tasks);
                            processor.LastUsingTime = DateTime.Now;
                        }
                        catch (Exception exc)
                        {
                            _log.Debug(exc, "Error in ProxyCheckingManager.SendProxiesToCheck");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the verdicts from every worker. A verdict counts only for a proxy the worker holds
        /// (found by Id); one for a proxy taken back from it meanwhile is dropped.
        /// </summary>
        private void GetSolutions()
        {
            lock (_procListsSync)
            {
                foreach (var processor in _processors)
                {
                    lock (processor)
                    {
                        try
                        {
                            // Each verdict is matched by Id with a linear search of the worker's
                            // Tasks.
                            foreach (var solution in processor.WcfProcessor.Service.GetSolutions())
                            {
                                var index = processor.Tasks.FindIndex(t => t.Id == solution.Id);
                                if (index < 0)
                                    continue;
                                processor.Tasks.RemoveAt(index);
                                _solutions.Enqueue(solution);
                                // TasksCount is not lowered here; it keeps counting toward the
                                // restart limit until the worker restarts.
                                CountOfChecked++;
                            }
                            // Stamped after a successful call, which keeps this worker out of the
                            // next timeout sweep.
                            processor.LastUsingTime = DateTime.Now;
                        }
                        catch (Exception exc)
                        {
                            _log.Debug(exc, "Error in ProxyCheckingManager.GetSolutions");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands the verdicts on. An alive proxy of a source in use goes to the alive list; a dead
        /// one leaves it when its source deletes proxies that fail a check, or when this was its
        /// last check before deletion. The rating follows the verdict, and the check data goes
        /// through PPManager to DataManager.
        /// </summary>
        private void AftercheckOperations()
        {
            // Nothing is handed on once stopping has begun; queued verdicts wait.
            if (_solutions.Count == 0 || isStop)
                return;
            var usingDatas = new List<ProxyUsingData>();
            ProxyData data;
            while (_solutions.TryDequeue(out data))
            {
                var resource = GlobalManager.RQManager.GetResourceById(data.ParentResourceId);
                // The mark is read and cleared before the rating is updated, so a proxy that stays
                // alive stops being a last-check candidate.
                var isLastCheck = data.CheckBeforeDeleteOld;
                data.CheckBeforeDeleteOld = false;
                ChangeRating.ProxyAfterCheck(data);
                if (data.Alive && resource != null && resource.UseRes)
                    PutToAliveList(data);
                else if (!data.Alive && (isLastCheck ||
                                         resource != null && resource.ForecastOfProxy == ProxySettings.ProxyForecast.Yield))
                    RemoveFromAliveList(data);
                if (isLastCheck)
                    lock (_beforeDeleteOldList)
                        _beforeDeleteOldList.Remove(data.Id);
                // DataManager finds the proxy by this id; only the proxies of the cache carry it
                // already, not those of a manual check.
                data.UsingData.ParentProxyId = data.Id;
                usingDatas.Add(data.UsingData);
            }
            // In manual mode every verdict drained here counts as received, including default
            // results queued by StartManualChecking.
            if (IsManualMode)
            {
                _manualProxiesRecieved += usingDatas.Count;
                ManualProgressInfo(false, false);
            }
            // Sent in one batch per pass to PPManager.
            GlobalManager.PPManager.AddUsingDataForUpdate(usingDatas);
        }

        #endregion

        #region [ Small Methods ]

        /// <summary>
        /// Wraps the data in a Proxy so the removal can find it by Id.
        /// </summary>
        private void RemoveFromAliveList(ProxyData proxyData)
        {
            Proxy p = new Proxy()
            {
                Data = proxyData
            };
            RemoveFromAliveList(p);
        }

        /// <summary>
        /// Puts an alive proxy in the list, unless its address is frozen until its next check or
        /// the proxy was used after it went to be checked (the stored data is then newer).
        /// </summary>
        private void PutToAliveList(ProxyData proxyData)
        {
            lock (_freezeIpList)
            {
                if (_freezeIpList.Any(f => f.Item1.Equals(proxyData.RealIp) && f.Item2 == proxyData.Port))
                    return;
            }
            // The alive entry is left unchanged when the data manager reports newer use of this
            // proxy.
            if (!GlobalManager.NewDataManager.CheckUsingTime(proxyData.ParentResourceId, proxyData.Id, proxyData.UsingData))
                return;
            PutToAliveListBeforeStart(proxyData);
        }
        /// <summary>
        /// False when the source is unknown; true when the source has no filters, since All over an
        /// empty set is true.
        /// </summary>
        private static bool IsProxyPassPreFilters(Proxy proxy)
        {
            var parentResource = GlobalManager.RQManager.GetResourceById(proxy.ParentResourceId);
            if (parentResource == null)
                return false;
            var filters = parentResource.GetAssociatedFilters();
            return filters.All(filter => filter.IsPass(proxy));
        }
        #endregion

        #endregion

        #region [ Connection ]

        /// <summary>
        /// Win32 query of the system's connection state; the first argument receives flags that are
        /// not read here.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description,
                                                             int reservedValue);

        /// <summary>
        /// Win32 call that excludes an executable name from Windows Error Reporting.
        /// </summary>
        [DllImport("faultrep.dll", CharSet = CharSet.Unicode)]
        private static extern bool AddERExcludedApplication(string name);

        /// <summary>
        /// Reported as offline when IncludeVariables has turned the extra flag off, whatever the
        /// system says. Where wininet.dll is missing (Mono), the system's network availability
        /// answers instead.
        /// </summary>
        private bool IsConnectedToInternet()
        {
            int desc;
            try
            {
                // The && stops at a false flag, so the system is not asked when the connection is
                // switched off.
                return _lanStateAdditional && InternetGetConnectedState(out desc, 0);
            }
            catch (DllNotFoundException)
            {
                return _lanStateAdditional && InternetConnectionState.IsAvailable;
            }
        }

        #endregion

        #region [ Private Methods ]

        /// <summary>
        /// Moves every task the worker still holds back into the shared _tasks queue and lowers its
        /// TasksCount to match. It is called before a worker is retired, restarted or cleared.
        /// During a manual check (once StartManualChecking has queued it) the tasks go back to
        /// _manualTasks and count as not sent yet, so the check finishes on another worker.
        /// </summary>
        private void ReturnJob(CheckProcessorStruct processor)
        {
            // While StartManualChecking is still filling, returned tasks go to the automatic queue
            // and the manual counters are left alone.
            bool isManual = IsManualMode && !_isStartingManualMode;
            lock (_procListsSync)
            {
                var index = _processors.IndexOf(processor);
            }
            lock (processor)
            {
                try
                {
                    // Tasks return in reverse order: Tasks [a, b, c] are queued as c, b, a.
                    for (int i = processor.Tasks.Count - 1; i >= 0; i--)
                    {
                        (isManual ? _manualTasks : _tasks).Enqueue(processor.Tasks[i]);
                        if (isManual)
                            _manualProxiesSent--;
                        processor.Tasks.RemoveAt(i);
                        // Each returned task lowers TasksCount, so the restart limit reflects only
                        // tasks the worker kept.
                        processor.TasksCount--;
                    }
                }
                catch (Exception exc)
                {
                    var message =
                        string.Format(
                                      ProxyChecker2StringResources.
                                          ошибка_изъятия_задания_у_checking,
                                      exc.Message, exc.StackTrace);
                    _log.Debug(message);
                }
            }
        }

        /// <summary>
        /// Runs on its own thread for one new worker. A random id names both its pipe endpoint and
        /// its first argument. On a successful start and connect, the worker gets init info and
        /// rules, reconnect hooks and a job object, joins _processors, and settings are pushed. Any
        /// failure is logged, and _countPreparing drops in every case.
        /// </summary>
        private void ProcessStart()
        {
            TestLogger.WriteLine("ProcessStart");
            try
            {
                int id;
                lock (_checkingProcIdSync)
                {
                    // Id drawn from _random between 1000000 and Int32.MaxValue - 1.
                    id = _random.GetNext(1000000, Int32.MaxValue - 1);
                }

                string procTypePrefix = "PC_";

                var fileToStart = Path.Combine(Application.StartupPath, _startingProcessName + ".exe");
                // Arguments are id, this process's pid, then -sp and the quoted settings location;
                // id 1234567 with pid 4321 starts "1234567 4321 -sp".
                var startInfo = new ProcessStartInfo(
                    fileToStart,
                    string.Format("{0} {1} -sp \"{2}\"",
                                  id, Process.GetCurrentProcess().Id,
                                  SettingsLocationManager.Instance.BaseLocation))
                                    {
                                        UseShellExecute = false
                                    };

                var channelInfo = new ChannelInfo
                {
                            EndPointAdress =
                                string.Format(
                                              "net.pipe://localhost/PC{0}/{1}Worker{0}", id, procTypePrefix),
                            TimeoutProcessStart = new TimeSpan(0, 0, 0, 0, 3000),
                            ConnectTriesCount = 6,
                            CloseTimeout = new TimeSpan(0, 20, 0),
                            ReceiveTimeout = new TimeSpan(0, 20, 0),
                            SendTimeout = new TimeSpan(0, 20, 0)
                    };

                ProtectedTokenHelper.AddProtectToken(
                    Process.GetCurrentProcess().Id,
                    startInfo,
                    "CYNEREX_ENV_PROT",
                    "ZL");
                // The config goes into the child's environment before the process starts, since
                // the start info is used only after this.
                CommonConfigHelper.WriteConfigIntoEnvironment(startInfo);

                // Up to 3 start and 3 restart attempts at BelowNormal priority, with the process
                // found by pid rather than by name.
                var startProcessInfo = new ProcessInfo
                {
                            ProcessStartInfo = startInfo,
                            StartProcessCount = 3,
                            RestartProcessCount = 3,
                            Priority = ProcessPriorityClass.BelowNormal,
                            SearchByName = false
                    };

                TestLogger.WriteLine("ProcessStart var startInfo = new ProcessInfo");

                Process process;
                WcfKeeper<ICheckingProcessor> checkingProcessor;

                if (WcfHelper.RunAndConnectService
                    (out process, startProcessInfo, out checkingProcessor,channelInfo))
                {
                    TestLogger.WriteLine("ProcessStart if (WcfHelper.RunAndConnectService(out process, startInfo, out checkingProcessor, channelInfo))");
                    
                    _log.Trace("ProcessStart Checking process started");
                    var pid = Process.GetCurrentProcess().Id;
                    var pathToServer =
                        Process.GetCurrentProcess().MainModule.FileName;
                    // The worker is told this process's pid and executable path before it gets
                    // rules or tasks.
                    checkingProcessor.Service.SetInitInfo(pid, pathToServer);
                    _log.Trace("ProcessStart Info has been sent");
                    checkingProcessor.Service.SetCheckRules(_rulesHash);
                    _log.Trace("ProcessStart Rules has been checked");
                    
                    // These hooks run around the keeper's reconnects and keep the manager's entry
                    // for this worker in step.
                    checkingProcessor.BeforeConnect = OnBeforeConnect;
                    checkingProcessor.AfterConnect = OnAfterConnect;

                    // AddCheckingProcessor also calls Run on the worker once it is listed.
                    AddCheckingProcessor(checkingProcessor, process.Id);
                    JobObjects.ChildProcessJob.Instance.Assign(process);
                    // Pushed at once so the new worker gets its share and every other worker's
                    // share is recomputed.
                    RefreshProcsSettings();
                }
                else
                {
                    TestLogger.WriteLine("ProcessStart else");
                    // A keeper returned from a failed start still gets the hooks before the
                    // failure is thrown and logged.
                    if (checkingProcessor != null)
                    {
                        checkingProcessor.BeforeConnect = OnBeforeConnect;
                        checkingProcessor.AfterConnect = OnAfterConnect;
                    }

                    throw new Exception(
                        string.Format(
                                      "Could not start process {0} and connect service.",
                                      fileToStart));
                }
                TestLogger.WriteLine("ProcessStart 2");
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_инициализации_канала_в_pro,
                            exc.Message, exc.StackTrace);
            }
            finally
            {
                // In finally, so a failed launch also lowers the count and the next resize pass
                // can try again.
                _countPreparing--;
            }
            TestLogger.WriteLine("ProcessStart 3");
        }

        /// <summary>
        /// Runs before a keeper reconnects. It finds the worker by pid and throws when there is
        /// none, kills the old process and takes its tasks back. It then draws a new id and
        /// rewrites the arguments and endpoint, so the new process listens on a fresh pipe name.
        /// </summary>
        private void OnBeforeConnect(WcfKeeper<ICheckingProcessor> keeper)
        {
            CheckProcessorStruct processor;
            lock (_procListsSync)
            {
                processor =
                    _processors.FirstOrDefault(o => o.WcfProcessor.StartInfo.Pid == keeper.StartInfo.Pid);
            }
            if (processor == null)
                throw new Exception(ProxyChecker2StringResources.
                                                не_найден_процессор_для_рестарта);
            // Searching GetProcesses gives null for a pid that has gone, where GetProcessById
            // would throw.
            var oldprocess =
                Process.GetProcesses().FirstOrDefault(p => p.Id == processor.WcfProcessor.StartInfo.Pid);
            try
            {
                if (oldprocess != null && !oldprocess.HasExited)
                    oldprocess.Kill();
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_oldprocesskill_в_processst,
                                            exc.Message, exc.StackTrace);
            }
            ReturnJob(processor);
            // Resets the task count toward the restart limit for the new process.
            processor.TasksCount = 0;
            int id;
            lock (_checkingProcIdSync)
            {
                id = _random.GetNext(1000000, Int32.MaxValue - 1);
            }
            keeper.StartInfo.ProcessStartInfo.Arguments =
                string.Format("{0} {1} -sp \"{2}\"",
                              id, Process.GetCurrentProcess().Id,
                              SettingsLocationManager.Instance.BaseLocation);

            ProtectedTokenHelper.AddProtectToken(
                Process.GetCurrentProcess().Id,
                keeper.StartInfo.ProcessStartInfo,
                "CYNEREX_ENV_PROT",
                "ZL");
            CommonConfigHelper.WriteConfigIntoEnvironment(keeper.StartInfo.ProcessStartInfo);

            string procTypePrefix = "PC_";

            // The endpoint follows the same pattern as in ProcessStart, built from the new id.
            keeper.Info.EndPointAdress =
                string.Format("net.pipe://localhost/PC{0}/{1}Worker{0}", id, procTypePrefix);            
        }

        /// <summary>
        /// Runs after a keeper reconnects. It stores a clone of the keeper for the worker, assigns
        /// it to the job object, and resends init info, rules and state. It resets the task count,
        /// draws a new restart limit and makes the next settings pass resize the pool.
        /// </summary>
        private void OnAfterConnect(WcfKeeper<ICheckingProcessor> keeper)
        {
            CheckProcessorStruct processor;
            lock (_procListsSync)
            {
                processor =
                    _processors.FirstOrDefault(o => o.WcfProcessor.StartInfo.Pid == keeper.StartInfo.Pid);
            }
            if (processor == null)
                throw new Exception(ProxyChecker2StringResources.
                                                не_найден_процессор_для_рестарта);
            lock (processor)
            {
                processor.WcfProcessor = (WcfKeeper<ICheckingProcessor>)keeper.Clone();
                JobObjects.ChildProcessJob.Instance.Assign(keeper.StartInfo.Pid);
                _log.Trace("OnAfterConnect Checking process started");
                var pid = Process.GetCurrentProcess().Id;
                var pathToServer =
                    Process.GetCurrentProcess().MainModule.FileName;
                processor.WcfProcessor.Service.SetInitInfo(pid, pathToServer);
                _log.Trace("OnAfterConnect Info has been sent");
                processor.WcfProcessor.Service.SetCheckRules(_rulesHash);
                _log.Trace("OnAfterConnect Rules has been checked");

                processor.WcfProcessor.Service.SetState(_processesState);
                processor.State = _processesState;
                processor.TasksCount = 0;
                processor.MaxTasksCount = TASKSCOUNTFORRESTART + _rnd.Next(-1000, 1000);
                processor.LastUsingTime = DateTime.Now;
                // Sends the next settings pass through the resizing branch, which recomputes the
                // need.
                _needToResetting = true;
            }
        }

        #endregion

        /// <summary>
        /// Appends RID data at _aliveListByRid while appending to _aliveList.
        /// </summary>
        /// <param name="proxy"></param>
        private void AddToAliveListByRid(Proxy proxy)
        {
            if (!_aliveListByRid.ContainsKey(proxy.ParentResourceId))
                _aliveListByRid.Add(proxy.ParentResourceId, 1);
            else
                _aliveListByRid[proxy.ParentResourceId]++;
        }

        /// <summary>
        /// Lowers the count for the proxy's source and drops the entry at zero; an unknown source
        /// is ignored. Callers hold the _aliveList lock.
        /// </summary>
        private void RemoveFromAliveListByRid(Proxy proxy)
        {
            if (_aliveListByRid.ContainsKey(proxy.ParentResourceId))
            {
                _aliveListByRid[proxy.ParentResourceId]--;
                if (_aliveListByRid[proxy.ParentResourceId] == 0)
                    _aliveListByRid.Remove(proxy.ParentResourceId);
            }
        }

        /// <summary>
        /// Finds a working script address. The first call tries a random index and then index 0;
        /// later calls try the last good index and then walk the others in ring order. With 3
        /// addresses and last good 1, the order is 1, 2, 0. Each try is a CheckPair, which
        /// overwrites _processesState.
        /// </summary>
        private void UpdateProcessesState()
        {
            // An index beyond a shortened list falls back to 0.
            if (_lastSuccessScriptIndex >= _settings.ScriptAddressList.Count)
                _lastSuccessScriptIndex = 0;
            // With no addresses the state goes straight to NetError with no host addresses.
            if (_settings.ScriptAddressList.Count == 0)
            {
                _processesState.HostIPs = new List<IPAddress>();
                _processesState.CurrentScriptAddressHttp = "";
                _processesState.CurrentScriptAddressHttps = "";
                _processesState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
                return;
            }

            if (_isFirstGetState)
            {
                var rnd = new Random(_rnd.Next());
                // Picks from 0 to Count - 2: with one address it is 0, with 3 it is 0 or 1.
                _lastSuccessScriptIndex = rnd.Next(0, _settings.ScriptAddressList.Count - 1);
            }
            var currentHttp = _settings.ScriptAddressList[_lastSuccessScriptIndex].HttpAddress;
            var currentHttps = _settings.ScriptAddressList[_lastSuccessScriptIndex].HttpsAddress;
            if (CheckPair(currentHttp, currentHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
            {
                _isFirstGetState = false;
                return;
            }

            if (_isFirstGetState)
            {
                _isFirstGetState = false;
                _lastSuccessScriptIndex = 0;
                currentHttp = _settings.ScriptAddressList[_lastSuccessScriptIndex].HttpAddress;
                currentHttps = _settings.ScriptAddressList[_lastSuccessScriptIndex].HttpsAddress;
                if (CheckPair(currentHttp, currentHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
                    return;
            }
            // With a single address there is nothing else to try, and the state stays as the
            // failed CheckPair left it.
            if (_settings.ScriptAddressList.Count < 2) return;
            var shift = _lastSuccessScriptIndex + 1;
            while (shift != _lastSuccessScriptIndex)
            {
                // Past the end the walk wraps to 0; it stops on returning to the last good index.
                if (shift >= _settings.ScriptAddressList.Count)
                {

                    shift = 0;
                    continue;
                }
                currentHttp = _settings.ScriptAddressList[shift].HttpAddress;
                currentHttps = _settings.ScriptAddressList[shift].HttpsAddress;
                if (CheckPair(currentHttp, currentHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
                {
                    _lastSuccessScriptIndex = shift;
                    return;
                }
                shift++;
                
            }
        }

        #region [ Define Ip ]

        /// <summary>
        /// Runs GetRequestWithoutProxy on a separate thread and polls every 100 ms for about 30 s.
        /// It returns the addresses RegExpForIp finds in the response, or null on an empty address,
        /// a timeout, a failed request or no match.
        /// </summary>
        private List<IPAddress> GetMyRealIp(string scriptAddress)
        {
            if (string.IsNullOrEmpty(scriptAddress))
                return null;
            var isSuccess = false;
            var isTimeout = false;
            var ret=new List<IPAddress>(2);
            // The thread reports through locals of this call, so a thread left running after a
            // timeout cannot overwrite a later lookup's result.
            var response = "";
            var isError = true;
            var monitor = new Thread(() => isError = !GetRequestWithoutProxy(scriptAddress, out response)) { Priority = ThreadPriority.BelowNormal };
            monitor.Start();
            var start = DateTime.Now;
            while (!(isSuccess | isTimeout))
            {
                Thread.Sleep(100);
                if (!monitor.IsAlive)
                    isSuccess = true;
                // Past 30 s without the thread ending, the lookup counts as timed out; the thread
                // is left running.
                if ((DateTime.Now - start).TotalSeconds <= 30 || isSuccess)
                    continue;
                isTimeout = true;
            }
            if (!isSuccess || isError)
                return null;
            // The pattern comes from a clone of the settings; the text it runs on is the single
            // address GetRequestWithoutProxy kept, and each match is parsed by IPAddress.Parse.
            var regex = new Regex(_settings.Clone().RegExpForIp);
            var mc = regex.Matches(response);
            for (var i = 0; i < mc.Count; i++ )
            {
                ret.Add(IPAddress.Parse(mc[i].Value));
            }
            if (ret.Count == 0)
                return null;
            return ret;
        }
        
        /// <summary>
        /// Sends a bare HTTP/1.1 GET to port 80 of the target host and keeps the last IPv4-looking
        /// token from the whole raw response, headers included. Returns false when none is found
        /// or the request fails.
        /// </summary>
        private static bool GetRequestWithoutProxy(string scriptAddress, out string response)
        {
            response = "";
            try
            {
                var uri = new Uri(scriptAddress);
                string rawResponse = null;
                // The connection always goes to port 80, even for an https address.
                using (var client = new TcpClient(uri.Host, 80))
                {
                    using (var stream = client.GetStream())
                    {
                        using (var writer = new StreamWriter(stream))
                        {
                            writer.WriteLine("GET / HTTP/1.1");
                            writer.WriteLine("Host: {0}", uri.Host);
                            writer.WriteLine("Connection: close");
                            writer.WriteLine(string.Empty);
                            writer.Flush();

                            using (var reader = new StreamReader(stream))
                            {
                                rawResponse = reader.ReadToEnd();
                            }
                        }
                    }
                }
                var ipRegex = new Regex("(\\d{1,3}\\.){3}\\d{1,3}");
                var ipMacthes = ipRegex.Matches(rawResponse);
                if (ipMacthes.Count > 0)
                {
                    response = ipMacthes[ipMacthes.Count-1].Value;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// In full mode the https address must answer first, then the http one; simple mode asks
        /// only http. On any failure the shared state is set to NetError with empty addresses. On
        /// success HostIPs come from the http lookup. The shared state object itself is returned,
        /// not a copy.
        /// </summary>
        private CheckingProcessorState CheckPair(string scriptHttp, string scriptHttps)
        {
            List<IPAddress> httpsIp;
            if (!_settings.SimpleCheckMode)
            {
                httpsIp = GetMyRealIp(scriptHttps);
                if (httpsIp == null || httpsIp.Count == 0)
                {
                    _processesState.HostIPs = new List<IPAddress>();
                    _processesState.CurrentScriptAddressHttp = "";
                    _processesState.CurrentScriptAddressHttps = "";
                    _processesState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
                    return _processesState;
                }
            }
            var httpIp = GetMyRealIp(scriptHttp);
            if (httpIp == null || httpIp.Count == 0)
            {
                _processesState.HostIPs = new List<IPAddress>();
                _processesState.CurrentScriptAddressHttp = "";
                _processesState.CurrentScriptAddressHttps = "";
                _processesState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
                return _processesState;
            }
            _processesState.HostIPs = new List<IPAddress>(httpIp);
            _processesState.CurrentScriptAddressHttp = scriptHttp;
            _processesState.CurrentScriptAddressHttps = scriptHttps;
            _processesState.WorkState = CheckingProcessorState.WorkStateEnum.Ready;
            return _processesState;
        }
        #endregion

        /// <summary>
        /// Removes the text "&lt;rule Id&gt;:0;" from every alive proxy's CheckedRules under the
        /// lock; with Id 7, "7:0;8:1;" becomes "8:1;".
        /// </summary>
        public void CorrectCheckRules(CheckRuleData data)
        {
            lock (_aliveList)
            {
                foreach (var proxy in _aliveList.Values)
                {
                    var ruleChecked = data.Id + @":0;";
                    proxy.Data.CheckedRules = proxy.Data.CheckedRules.Replace(ruleChecked, "");
                }
            }
        }

        #region [ Managers Communication ]

        /// <summary>
        /// Removes by Id and lowers the source's count, dropping it at zero; an absent Id changes
        /// nothing.
        /// </summary>
        public void RemoveFromAliveList(Proxy proxy)
        {
            lock (_aliveList)
            {
                if (_aliveList.ContainsKey(proxy.Id))
                {
                    _aliveList.Remove(proxy.Id);
                    if (!_aliveListByRid.ContainsKey(proxy.ParentResourceId))
                        return;
                        _aliveListByRid[proxy.ParentResourceId]--;
                        if (_aliveListByRid[proxy.ParentResourceId] == 0)
                            _aliveListByRid.Remove(proxy.ParentResourceId);
                }
            }
        }

        /// <summary>
        /// 0 for a source with no alive proxies; read under the _aliveList lock.
        /// </summary>
        public int AliveListCountByRid(int rid)
        {
            lock (_aliveList)
            {
                if (_aliveListByRid.ContainsKey(rid))
                    return _aliveListByRid[rid];
                return 0;
            }
        }

        #region [ Properties Accessors ]

        

        /// <summary>
        /// Sets the flag IsConnectedToInternet checks; false makes it report no connection.
        /// </summary>
        public void IncludeVariables(bool item)
        {
            _lanStateAdditional = item;
        }

        /// <summary>
        /// Adds or replaces by Id; the source count rises only for a new Id, so replacing a proxy
        /// keeps the count as it was.
        /// </summary>
        public void PutToAliveListBeforeStart(ProxyData proxyData)
        {
            var proxy = new Proxy()
                        {
                            Data = proxyData
                        };
            lock (_aliveList)
            {
                bool isReplaced = false;
                if (_aliveList.ContainsKey(proxy.Id))
                {
                    _aliveList.Remove(proxy.Id);
                    isReplaced = true;
                }

                _aliveList.Add(proxy.Id, proxy);
                if (!isReplaced)
                    AddToAliveListByRid(proxy);
            }
        }

        #endregion

        #endregion

        #region [ Processors accessors ]

        /// <summary>
        /// The entry is added before Run is called; if Run throws, the error is logged and the
        /// entry stays in _processors.
        /// </summary>
        private void AddCheckingProcessor(WcfKeeper<ICheckingProcessor> processor, int pid)
        {
            try
            {
                lock (_procListsSync)
                {
                    _processors.Add(new CheckProcessorStruct
                                    {
                                        WcfProcessor = processor,
                                        State = new CheckingProcessorState(),
                                        Tasks = new List<ProxyData>(),
                                        LastUsingTime = DateTime.Now,
                                        MaxTasksCount = TASKSCOUNTFORRESTART + _rnd.Next(-1000, 1000),
                                        TasksCount = 0
                                    });
                    processor.Service.Run();
                }
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_добавления_checkingprocess,
                                            exc.Message, exc.StackTrace);
            }
        }



        /// <summary>
        /// A null argument retires the last active worker, otherwise the given one. Its tasks
        /// return to the queue, it moves to the retired list, and it receives ThreadCount 0. A
        /// worker not in the list is ignored.
        /// </summary>
        private void RemoveCheckingProcessor(CheckProcessorStruct procStruct = null)
        {
            try
            {
                lock (_procListsSync)
                {
                    var index = procStruct == null
                                    ? _processors.Count - 1
                                    : _processors.FindIndex(o =>
                                                            ReferenceEquals(o,
                                                                            procStruct));
                    if (index >= 0)
                    {
                        var processor = _processors[index];
                        lock (processor)
                        {
                            ReturnJob(processor);
                            _wasteProcessors.Add(processor);
                            // Taken off the list before the worker is told, so a worker whose
                            // channel fails here still leaves it and the shrink loop ends.
                            _processors.RemoveAt(index);
                            var sendsettings = _settings.Clone();
                            sendsettings.ThreadCount = 0;
                            _wasteProcessors.Last().WcfProcessor.Service.
                                             SetSettings(sendsettings);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Debug(ProxyChecker2StringResources.ошибка_удаления_checkingprocessor,
                                            exc.Message, exc.StackTrace);
            }
        }

        /// <summary>
        /// Each proxy whose next check time is known is frozen until then; a null time skips it,
        /// and repeated calls can add the same endpoint more than once.
        /// </summary>
        public void PutToFreezeList(IEnumerable<Proxy> proxies)
        {
            lock (_freezeIpList)
            {
                foreach (var proxy in proxies)
                {
                    var freezTime = GlobalManager.NewDataManager.GetNextCheckTime(proxy.UsingData);
                    if (freezTime != null)
                        _freezeIpList.Add(new Tuple<IPAddress, int, DateTime>(
                            proxy.RealIp, proxy.Port, freezTime.Value));
                }
            }
        }
        /// <summary>
        /// Runs only when clearing is enabled, and skips proxies already waiting for a last check.
        /// A proxy whose last check is older than ProxyLiveTime is queued for a final check if it
        /// is due and checkable while checking is on; otherwise it leaves the alive list at once.
        /// AftercheckOperations removes it if that final check finds it dead.
        /// </summary>
        public void DeleteOldProxies()
        {
            if (!GlobalManager.PCSettings.ClearProxiesChecked)
                return;
            var usedProxyDataForUpdate = new List<ProxyUsingData>();
            var now = DateTimeUtil.ConvertToUint64(DateTime.Now);
            lock(_aliveList)
            {
                foreach (var proxyId in _aliveList.Keys.ToList())
                {
                    var proxy = _aliveList[proxyId];
                    lock(_beforeDeleteOldList)
                    {
                        if (_beforeDeleteOldList.ContainsKey(proxy.Data.Id))
                            continue;
                    }
                    if ((now - proxy.UsingData.LastCheckTime) > (ulong)GlobalManager.PCSettings.ProxyLiveTime)
                    {
                        var dbItem = GlobalManager.NewDataManager.ConvertFromProxy(proxy);
                        // A final check needs a next check time already passed, a proxy that needs
                        // a real check, and checking switched on.
                        if (now > dbItem.NextCheckTime && !proxy.Data.DoNotAliveCheck && !proxy.Data.EmptyCheck && _settings.ThreadCount != 0)
                        {
                            proxy.Data.CheckBeforeDeleteOld = true;
                            lock (_beforeDeleteOldList)
                            {
                                _beforeDeleteOldList.Add(proxy.Data.Id, proxy.Data);
                            }
                            _tasks.Enqueue(proxy.Data);
                        }
                        else
                        {
                            _aliveList.Remove(proxyId);
                            RemoveFromAliveListByRid(proxy);
                        }
                    
                    }
                }
            }
            if (usedProxyDataForUpdate.Count > 0)
            {
                GlobalManager.PPManager.AddUsingDataForUpdate(usedProxyDataForUpdate);
            }
        }

        /// <summary>
        /// Removes every alive proxy that fails its source's filters or whose source is no longer
        /// known.
        /// </summary>
        public void ReApplyFiltersToAliveList()
        {
            lock (_aliveList)
            {
                foreach (var proxyId in _aliveList.Keys.ToList())
                {
                    var proxy = _aliveList[proxyId];
                    if (!IsProxyPassPreFilters(proxy))
                    {
                        _aliveList.Remove(proxyId);
                        RemoveFromAliveListByRid(proxy);
                    }
                }
            }
        }

        /// <summary>
        /// Empties both the list and the per-source counts under one lock so they stay consistent.
        /// </summary>
        public void ClearAliveList()
        {
            lock (_aliveList)
            {
                _aliveList.Clear();
                _aliveListByRid.Clear();
            }
        }

        /// <summary>
        /// Removes the alive proxies of the given sources; duplicate source ids in the input are
        /// merged by the set.
        /// </summary>
        public void ClearAliveList(IEnumerable<int> rids)
        {
            lock (_aliveList)
            {
                var ridHashSet = new HashSet<int>(rids);
                foreach (var proxyId in _aliveList.Keys.ToList())
                {
                    var proxy = _aliveList[proxyId];
                    if (ridHashSet.Contains(proxy.ParentResourceId))
                    {
                        _aliveList.Remove(proxyId);
                        RemoveFromAliveListByRid(proxy);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Pauses, clears each worker's tasks and takes them back, then empties the alive list and
        /// _tasks, so the returned proxies are discarded as well; the graph estimate is reset. The
        /// manual queue is not touched.
        /// </summary>
        public void ClearAll()
        {
            IsPause = true;
            List<CheckProcessorStruct> processors;
            lock (_procListsSync)
            {
                processors = new List<CheckProcessorStruct>(_processors);
            }
            foreach (var processor in processors)
            {
                try
                {
                    lock (processor)
                    {
                        processor.WcfProcessor.Service.ClearTasks();
                    }
                }catch(Exception exc)
                {
                    _log.Trace(exc, "Error in PCManager.CleraAll");
                }
                // Tasks are taken back even when ClearTasks failed, so they reach _tasks before it
                // is drained below.
                ReturnJob(processor);
            }
            lock (_aliveList)
            {
                _aliveList.Clear();
                _aliveListByRid.Clear();
            }
            lock (_tasks)
            {
                ProxyData data;
                while (_tasks.TryDequeue(out data))
                {
                }
            }
            lock (_countOfCheckedSync)
            {
                _estimatedCountOfChecked = 0;
            }
            IsPause = false;
        }

        /// <summary>
        /// Half the scale is for sending and half for receiving: with 100 proxies, 100 sent and 40
        /// received, progress is 1000·140/200 = 700. With no proxies it stays 0.
        /// </summary>
        private void ManualProgressInfo(bool isStarting, bool isFinish)
        {
            if (ManualCheckingProgressInfo != null)
            {
                int progress = 0;
                if (_manualProxiesCount != 0)
                    progress = 1000 * (_manualProxiesSent +
                        Math.Max(0, _manualProxiesRecieved - _manualPrevSentCount)) /
                        (_manualProxiesCount * 2);
                ManualCheckingProgressInfo.Invoke(
                    this,
                    new ManualCheckingProgressInfoEventArgs
                                    {
                                        IsFinish = isFinish,
                                        IsStarting = isStarting,
                                        Progress = progress
                                    });
            }
        }

        /// <summary>
        /// The check finishes once sent plus received, less the earlier sent count, reaches twice
        /// the proxy count, for example 100 sent and 100 received out of 100. With no proxies it
        /// finishes on the first pass.
        /// </summary>
        private void CheckManualCheckingState()
        {
            if (!IsManualMode || _isStartingManualMode)
                return;
            if (_manualProxiesSent + _manualProxiesRecieved - _manualPrevSentCount >= 
                    _manualProxiesCount * 2)
            {
                IsManualMode = false;
                ManualProgressInfo(false, true);
            }
        }

        /// <summary>
        /// Ignored while a manual check runs. It sets the mode, empties the manual queue and picks
        /// either the alive proxies of the chosen sources or all of their proxies. It resets
        /// counters, clears every worker and takes its tasks back to _tasks, then queues the
        /// proxies. Proxies that need no real check get default results, counted as sent now and as
        /// received when AftercheckOperations drains them.
        /// </summary>
        public void StartManualChecking(List<Resource> selectedResources, bool isAliveOnly=false)
        {
            if (IsManualMode)
                return;
            _isStartingManualMode = true;
            IsManualMode = true;
            ManualProgressInfo(true, false);
            List<Proxy> proxies;
            lock (_manualTasks)
            {
                ProxyData data;
                while (_manualTasks.TryDequeue(out data))
                {
                }
            }
            // Alive-only picks from a snapshot of the alive list, matching the chosen sources'
            // RID.
            if (isAliveOnly)
            {
                var aliveList = CopyOfAliveList;
                var resourceIds = selectedResources.ConvertAll(r => r.RID);
                proxies = aliveList.Where(proxy => resourceIds.Contains(proxy.ParentResourceId))
                                   .ToList();
            }
            else
                proxies = GlobalManager.NewDataManager.GetProxies(
                    selectedResources.Select(res => res.RID).ToList()) ??
                    new List<Proxy>();
            _manualProxiesCount = proxies.Count;
            _manualProxiesSent = 0;
            _manualProxiesRecieved = 0;
            _manualPrevSentCount = 0;
            List<CheckProcessorStruct> processors;
            lock (_procListsSync)
            {
                processors = new List<CheckProcessorStruct>(_processors);
            }
            foreach (var processor in processors)
            {
                // The worker drops them too, or their verdicts would be taken for the manual ones.
                try
                {
                    lock (processor)
                        processor.WcfProcessor.Service.ClearTasks();
                }
                catch (Exception exc)
                {
                    _log.Trace(exc, "Error in PCManager.StartManualChecking");
                }
                ReturnJob(processor);
            }
            foreach (var proxy in proxies)
            {
                if (proxy.Data.DoNotAliveCheck)
                {
                    proxy.Data.AliveDefaultResult();
                    _solutions.Enqueue(proxy.Data);
                    _manualProxiesSent++;
                }
                else if (proxy.Data.EmptyCheck)
                {
                    proxy.Data.EmptyDefaultResult();
                    _solutions.Enqueue(proxy.Data);
                    _manualProxiesSent++;
                }
                else
                {
                    _manualTasks.Enqueue(proxy.Data);
                }
            }
            // Clearing this lets ReturnJob and CheckManualCheckingState treat the manual check as
            // running.
            _isStartingManualMode = false;
            ManualProgressInfo(false, false);
        }

        /// <summary>
        /// Only the queue is emptied; proxies already sent to workers are still checked, and their
        /// verdicts are handled as normal ones.
        /// </summary>
        public void AbortManualChecking()
        {
            if (!IsManualMode)
                return;
            IsManualMode = false;
            _isStartingManualMode = false;
            lock (_manualTasks)
            {
                ProxyData data;
                while (_manualTasks.TryDequeue(out data))
                {
                }
            }
            ManualProgressInfo(false, true);
        }

        #endregion

        #endregion

        /// <summary>
        /// One worker: its keeper, the state last given to it, and the proxies sent and still
        /// awaiting a verdict. TasksCount counts tasks sent since the last restart, less those
        /// taken back, and is compared with MaxTasksCount to decide a restart.
        /// </summary>
        private class CheckProcessorStruct
        {
            /// <summary>
            /// Replaced by a clone of the keeper in OnAfterConnect after each reconnect.
            /// </summary>
            public WcfKeeper<ICheckingProcessor> WcfProcessor { get; set; }
            /// <summary>
            /// Starts as a fresh state; once refreshed, it is the manager's shared state object.
            /// </summary>
            public CheckingProcessorState State { get; set; }
            public List<ProxyData> Tasks { get; set; }
            public DateTime LastUsingTime { get; set; }
            public int TasksCount { get; set; }
            public int MaxTasksCount { get; set; }
        }

        /// <summary>
        /// Progress runs from 0 to 1000, so 700 means 70 percent.
        /// </summary>
        public class ManualCheckingProgressInfoEventArgs : EventArgs
        {
            public bool IsStarting { get; set; }
            public bool IsFinish { get; set; }
            public int Progress { get; set; }
        }
    }
}
