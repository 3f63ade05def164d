/*
 * Runs one pass of the proxy-checking loop, which paces itself with a one-second sleep and records
 * a numbered ProxyCheckingStep statistic before each stage, so the last value recorded shows how
 * far the pass got. The pass first maintains the checker processes under _syncRoot: it refreshes
 * stale states, closes idle clients, brings the process count in line with the settings, refreshes
 * the checking queue, checks the LAN and distributes proxies. It continues only while the
 * processor state is Working. The remaining stages run auto mode, disable services while paused,
 * flush the results queues in batches, and update counters, progress and completion.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;


namespace ProxyChecker2.Managers
{
    /// <summary>
    /// Менеджер проверки прокси
    /// </summary>
    public partial class ProxyCheckingManager : CyneRex.StreamManager.BaseStream
    {
        /// <summary>
        /// Returns early when not initialized, when _processes is null, when isStop is set, or when
        /// the work state is not Working; each later stage assumes the earlier checks passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Main()
        {
            if (!_isInitialized) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 0);
            Thread.Sleep(1000);
            // Every stage below indexes or enumerates _processes, so a null list ends the pass
            // here, after the one-second sleep.
            if (_processes == null) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 1);
            if (isStop) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 2);
            RefreshProcessStates();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 4);
            RefreshAllProcessStates();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 6);
            RemoveTimedOutProcesses();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 8);
            UpdateProcesses();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 33);
            if (isStop) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 34);
            // UpdateProcesses can switch the state from Working to NoLan when the LAN check fails,
            // and this check then ends the same pass before auto mode and result saving.
            if (GetWorkState(_processorState) != CommonTypes.CheckingProcessorState.WorkStateEnum.Working) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 35);
            // In manual mode neither the auto-mode sources are refreshed nor auto mode is run.
            if (!IsManualMode)
            {
                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 36);
                UpdateAutoModeSources();
            }
            if (!IsManualMode)
            {
                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 37);
                RunAutoMode();
            }
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 38);
            if (isStop) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 39);
            // The batch size follows the configured thread count; when that count is 0, any
            // non-empty results queue already meets the batch condition below.
            _resultsBatchSize = GetThreadCount(_settings);
            // While paused, each process's service is disabled and its last activity is set to
            // now, one process at a time.
            if (IsPaused(GetApplicationState()))
            {
                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 40);
                for (int i = 0; i < _processes.Count; i++)
                {
                    try
                    {
                        CheckerProcess process = _processes[i];
                        // Locks on the process instance itself rather than _syncRoot, so this
                        // section is serialized only with other code that locks the same process.
                        object _lockForProcess = process;
                        bool _gotLockForProcess = false;
                        try
                        {
                            Monitor.Enter(_lockForProcess, ref _gotLockForProcess);
                            SetServiceEnabled(process.GetClient().Service, false);
                            SetLastActivity(process, DateTime.Now);
                        }
                        finally
                        {
                            if (_gotLockForProcess)
                            {
                                Monitor.Exit(_lockForProcess);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one process is traced and the loop moves on to the next
                        // process.
                        _logger.Trace(DecryptString(33476), ex.Message, ex.InnerException != null ? ex.InnerException.Message : "-");
                    }
                }
            }
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 41);
            if (!IsPaused(GetApplicationState()))
            {
                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 42);
                // Saves when results are pending and either the batch size is reached or more than
                // 20 seconds have passed since the last save, or whenever the extra queue has
                // entries; for example, with a batch of 50, 10 queued results and 25 seconds
                // elapsed, a save happens.
                if ((_resultsQueue.Count > 0
                        && (_resultsQueue.Count >= _resultsBatchSize || (DateTime.Now - _lastResultsSave).TotalMilliseconds > 20000))
                    || _extraResultsQueue.Count > 0)
                {
                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 43);
                    SaveResults();
                    // The timestamp is reset only after a save, so the 20-second limit counts from
                    // the most recent flush.
                    _lastResultsSave = DateTime.Now;
                }
            }
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 44);
            if (isStop) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 45);
            UpdateCounters();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 46);
            if (isStop) return;
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 47);
            UpdateProgress();
            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 48);
            CheckCompletion();
        }

        /// <summary>
        /// Обновление состояния обработчиков, с интервалом в 30 секунд.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshProcessStates()
        {
            // Runs at most once every 30 seconds, holding _syncRoot for the whole scan.
            TimeSpan intervalTimeout;
            object _lockForProxyInfo;
            bool _gotLockForProxyInfo = false;
            intervalTimeout = DateTime.Now - _lastStateRefresh;
            if (intervalTimeout.TotalMilliseconds > 30000)
            {

                _lockForProxyInfo = _syncRoot;
                _gotLockForProxyInfo = false;
                try
                {
                    Monitor.Enter(_lockForProxyInfo, ref _gotLockForProxyInfo);

                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 3);
                    foreach (var thi in _processes)
                    {
                        // Refreshes only processes with no activity since the previous refresh;
                        // for example, with the previous refresh at t=0 and a process last active
                        // at t=-5s, the scan at t=31s refreshes it, but not a process that was
                        // active at t=10s.
                        if (IsEarlier(GetLastActivity(thi), _lastStateRefresh))
                        {
                            RefreshProcessState(thi);
                        }
                    }
                    // Advances the reference time only after the scan, so the next scan compares
                    // against this pass.
                    _lastStateRefresh = DateTime.Now;
                }
                finally
                {
                    if (_gotLockForProxyInfo)
                    {
                        Monitor.Exit(_lockForProxyInfo);
                    }
                }
            }
        }
        /// <summary>
        /// Обновление состояния всех обработчиков, если количество потоков не задано.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshAllProcessStates()
        {
            object _lockForProxy;
            bool _gotLockForProxy = false;
            // A thread count of 0 makes every pass refresh every process, with no interval and no
            // staleness filter.
            if (GetThreadCount(_settings) == 0)
            {
                _lockForProxy = _syncRoot;
                _gotLockForProxy = false;
                try
                {
                    Monitor.Enter(_lockForProxy, ref _gotLockForProxy);

                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 5);
                    foreach (var proxy in _processes)
                    {
                        RefreshProcessState(proxy);
                    }
                }
                finally
                {
                    if (_gotLockForProxy)
                    {
                        Monitor.Exit(_lockForProxy);
                    }
                }
            }
        }
        /// <summary>
        /// Удаляет обработчики без активных задач, превысившие время ожидания.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveTimedOutProcesses()
        {
            object _lockForStartCheckingProxies;
            bool _gotLockForStartCheckingProxies = false;
            _lockForStartCheckingProxies = _syncRoot;
            _gotLockForStartCheckingProxies = false;
            try
            {
                Monitor.Enter(_lockForStartCheckingProxies, ref _gotLockForStartCheckingProxies);
                // Walks the list from the end so indices stay valid if closing a client takes it
                // out of _processes.
                for (int ww = _processes.Count - 1; ww >= 0; ww--)
                {
                    CheckerProcess thi = _processes[ww];
                    try
                    {
                        // A process is closed only when it has been idle at least as long as its
                        // own timeout and its service reports no active tasks.
                        if (GetIdleTime(thi) >= GetIdleTimeout(thi))
                        {
                            if (GetActiveTaskCount(thi.GetClient().Service) == 0)
                            {
                                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 7);
                                LogInfo(_logger, "Zz4sMmJ8faZSkaslIIY", ToText(GetProcessId(thi.GetClient())));
                                CloseClient(thi.GetClient());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Debug("MQ09Gzj86eT8AVDCpKz", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "-");
                        // Any exception while checking a process closes its client as well.
                        CloseClient(thi.GetClient());
                    }
                }
            }
            finally
            {
                if (_gotLockForStartCheckingProxies)
                {
                    Monitor.Exit(_lockForStartCheckingProxies);
                }
            }
        }
        /// <summary>
        /// Оновление основных процессов-обработчиков проверки.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateProcesses()
        {
            TimeSpan intervalTimeout;
            object _lockForStartCheckingProxies;
            bool _gotLockForStartCheckingProxies = false;
            intervalTimeout = DateTime.Now - _lastProcessesUpdate;
            // Runs at most once per second; PrepareProcessesUpdate runs before _syncRoot is taken.
            if (intervalTimeout.TotalMilliseconds > 1000)
            {
                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 9);
                PrepareProcessesUpdate();
                _lockForStartCheckingProxies = _syncRoot;
                _gotLockForStartCheckingProxies = false;
                try
                {
                    Monitor.Enter(_lockForStartCheckingProxies, ref _gotLockForStartCheckingProxies);
                    // The process count is recalculated only when the change flag is set or
                    // _settings differs from _newSettings, and the flag is cleared first.
                    if (_settingsChanged || _settings != _newSettings)
                    {
                        AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 10);
                        _settingsChanged = false;
                        // A default connection limit of 0 is replaced with 300.
                        if (GetDefaultConnectionLimit(GetConnectionSettings()) == 0)
                        {
                            SetDefaultConnectionLimit(GetConnectionSettings(), 300);
                        }
                        // New settings are applied only when the current thread count is 0 and the
                        // new settings ask for a non-zero count.
                        if (GetThreadCount(_settings) == 0 && _newSettings != null && GetThreadCount(_newSettings) != 0)
                        {
                            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 11);
                            ApplyNewSettings();
                        }
                        // The process count is the thread count divided by threads per process,
                        // rounded up; for example, 250 threads at 100 per process gives 3. A
                        // thread count of 0 or a threads-per-process of 0 forces the count to 1,
                        // because the quotient has no usable value in those cases.
                        int neededBasicProcessCount = (int)Math.Ceiling((double)GetThreadCount(_settings) / (double)GetThreadsPerProcess(_settings));
                        if (neededBasicProcessCount <= 0 || GetThreadsPerProcess(_settings) == 0)
                            neededBasicProcessCount = 1;
                        // Processes already starting on other threads are subtracted too; for
                        // example, with 3 needed, 1 running and 0 starting, 2 more are requested.
                        int needProcessCount = neededBasicProcessCount - _processes.Count - _startingProcessCount;
                        _logger.Trace("Текущее количество ManagerProvider-ов: {0}. Необходимое количество ManagerProvider`s: {1}.", _processes.Count, needProcessCount);
                        if (needProcessCount > 0)
                        {
                            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 12);
                            // Reserve processes are reused before any new ones are started; each
                            // is stamped with the current time as its last activity so it is not
                            // seen as idle at once.
                            while (_reserveProcesses.Count > 0 && needProcessCount > 0)
                            {
                                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 13);
                                // Enters _syncRoot again while it is already held; Monitor is
                                // reentrant on the same thread, so this nested enter succeeds.
                                object _lockForRemovingProcessProtect = _syncRoot;
                                bool _gotLockForRemovingProcessProtect = false;
                                try
                                {
                                    Monitor.Enter(_lockForRemovingProcessProtect, ref _gotLockForRemovingProcessProtect);

                                    try
                                    {
                                        _processes.Add(_reserveProcesses[0]);
                                        SetLastActivity(_processes.Last(), DateTime.Now);
                                        _reserveProcesses.RemoveAt(0);
                                        needProcessCount--;
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Debug("5XoWaAG7sDq56m4gHYh", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "-");
                                        // A reserve entry that fails to move is dropped without
                                        // lowering the remaining count, so the next reserve entry
                                        // or a new start covers it.
                                        _reserveProcesses.RemoveAt(0);
                                    }
                                }
                                finally
                                {
                                    if (_gotLockForRemovingProcessProtect)
                                    {
                                        Monitor.Exit(_lockForRemovingProcessProtect);
                                    }
                                }
                            }
                            AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 14);
                            if (needProcessCount > 0)
                            {
                                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 15);
                                for (int i = 0; i < needProcessCount; i++)
                                {
                                    // The counter rises before each thread starts, so the next
                                    // recalculation already counts processes that have not
                                    // finished starting.
                                    _startingProcessCount++;
                                    Thread _threadSmartProxyChecker = new Thread(new ThreadStart(StartNewProcess));
                                    _threadSmartProxyChecker.Name = "6cxwggU3RU";
                                    _threadSmartProxyChecker.Start();
                                }
                            }
                        }
                        AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 16);
                        // When there are more processes than needed, StopProcess(null) is called
                        // until the count equals the needed number.
                        if (needProcessCount < 0)
                        {
                            while (neededBasicProcessCount < _processes.Count)
                            {
                                AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 17);
                                StopProcess(null);
                            }
                        }
                    }
                    // Runs on every update pass, even when the settings did not change.
                    UpdateCheckingQueue();
                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 25);
                    if (isStop) return;
                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 26);
                    intervalTimeout = DateTime.Now - _lastLanCheck;
                    // Checks the LAN at most every 4 seconds; the state switches only from Working
                    // to NoLan here and is not switched back in this method.
                    if (intervalTimeout.TotalMilliseconds > 4000)
                    {
                        AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 27);
                        LanState = CheckLanState();
                        if (GetWorkState(_processorState) == CommonTypes.CheckingProcessorState.WorkStateEnum.Working && !LanState)
                        {
                            SetWorkState(_processorState, CommonTypes.CheckingProcessorState.WorkStateEnum.NoLan);
                        }
                        _lastLanCheck = DateTime.Now;
                    }
                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 28);
                    if (isStop) return;
                    AddStatistic(GetStatistics(), Global.Statistics.StatType.ProxyCheckingStep, 29);
                    // Proxies are distributed while _syncRoot is still held, after the process
                    // list and the queue have been updated.
                    DistributeProxies();
                }
                finally
                {
                    if (_gotLockForStartCheckingProxies)
                    {
                        Monitor.Exit(_lockForStartCheckingProxies);
                    }
                }
            }
        }
    }
}
