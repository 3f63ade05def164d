/*
 * Exposes the checker's alive-proxy dictionary, its processor settings and its counters, and runs
 * the background housekeeping for proxy checking. InitCPType picks a worker process name, kills
 * leftover instances and registers KillProcessById with the process monitor. InitTimers starts two
 * one-shot timers that each re-arm themselves: one drops expired addresses and the other meters
 * _pendingCount down over time. UpdateProcessorSettings copies the current ProxyCheckerSettings
 * into _processorSettings and syncs the local check-rule list. The copy properties lock
 * _aliveProxies, while AliveList and AliveListCount read it without a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Timers;
using BaseMonitor;
using CommonTypes;
using NLog;
using ProxyChecker2.Configuration;
using ProxyChecker2.Proxies;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Returns the dictionary's live Values view, not a snapshot, so enumerating it while
        /// another thread changes _aliveProxies can throw; use CopyOfAliveList for a stable list.
        /// </summary>
        public IEnumerable<Proxy> AliveList
        {
            get
            {
                return _aliveProxies.Values;
            }
        }

        public int AliveListCount
        {
            get
            {
                return _aliveProxies.Count;
            }
        }

        /// <summary>
        /// Takes a snapshot under the same lock used on _aliveProxies, so callers can enumerate the
        /// result freely while the dictionary keeps changing.
        /// </summary>
        public List<Proxy> CopyOfAliveList
        {
            get
            {
                lock (_aliveProxies)
                {
                    return _aliveProxies.Values.ToList();
                }
            }
        }

        /// <summary>
        /// The dictionary is keyed by long proxy ids, so this set holds the ids of every alive
        /// proxy at the moment of the call.
        /// </summary>
        public HashSet<long> CopyOfAliveListIds
        {
            get
            {
                lock (_aliveProxies)
                {
                    return new HashSet<long>(_aliveProxies.Keys);
                }
            }
        }

        public List<ProxyData> CopyOfAliveListData
        {
            get
            {
                lock (_aliveProxies)
                {
                    return _aliveProxies.Values.Select(proxy => proxy.ProxyData).ToList();
                }
            }
        }

        public CheckingProcessorState ProcessorState
        {
            get
            {
                return _processorState;
            }
        }

        public CheckingProcessorSettings ProcessorSettings
        {
            get
            {
                return _processorSettings;
            }
        }

        public int CountOfChecked
        {
            get
            {
                return _countOfChecked;
            }
            set
            {
                _countOfChecked = value;
            }
        }

        public bool LanState
        {
            get
            {
                return _lanState;
            }
            set
            {
                _lanState = value;
            }
        }

        public bool IsManualMode
        {
            get
            {
                return _isManualMode;
            }
            private set
            {
                _isManualMode = value;
            }
        }

        public event EventHandler<ManualCheckingProgressInfoEventArgs> ManualCheckingProgressInfo;

        /// <summary>
        /// Guarded by _isCpTypeInitialized, so later calls do nothing. Changing
        /// UseAlternativeProcess afterwards has no effect until restart.
        /// </summary>
        public void InitCPType()
        {
            if (_isCpTypeInitialized)
            {
                return;
            }
            _useAlternativeProcess = ProxyCheckerSettings.Instance.UseAlternativeProcess;
            if (_useAlternativeProcess)
            {
                _processName = GetString(28646);
            }
            else
            {
                _processName = GetString(28696);
            }
            // Failing to kill leftovers is only logged as a warning, so monitor registration below
            // still runs.
            try
            {
                KillProcesses(_processName + GetString(28734));
            }
            catch (Exception exception)
            {
                _logger.Warn(exception, GetString(28578));
            }
            GlobalManager.ProcessMonitor.Start(30000);
            // The monitor is given KillProcessById as the kill callback for processes with
            // _processName.
            GlobalManager.ProcessMonitor.AddProcesses(new Dictionary<string, ProcessMonitor.ProcessKillMethod>
            {
                {
                    _processName,
                    new ProcessMonitor.ProcessKillMethod(KillProcessById)
                }
            });
            _isCpTypeInitialized = true;
        }

        private void KillProcessById(int processId)
        {
            try
            {
                _logger.Debug(GetString(28746), processId);
                // GetProcessById throws if the id no longer exists; the catch turns that into a
                // logged error rather than a crash in the monitor.
                Process process = Process.GetProcessById(processId);
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, GetString(28866));
            }
        }

        private void InitTimers()
        {
            // Both timers use AutoReset false and restart in their handler's finally block, so a
            // slow tick never overlaps the next one.
            System.Timers.Timer rateTimer = new System.Timers.Timer();
            rateTimer.AutoReset = false;
            rateTimer.Interval = 500.0;
            _rateTimer = rateTimer;
            _rateTimer.Elapsed += new ElapsedEventHandler(OnRateTimerElapsed);
            _rateTimer.Enabled = true;

            System.Timers.Timer cleanupTimer = new System.Timers.Timer();
            cleanupTimer.AutoReset = false;
            cleanupTimer.Interval = 1000.0;
            _addressCleanupTimer = cleanupTimer;
            _addressCleanupTimer.Elapsed += new ElapsedEventHandler(RemoveExpiredAddresses);
            _addressCleanupTimer.Enabled = true;
        }

        private void RemoveExpiredAddresses(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (_expiringAddresses)
                {
                    // Entries are tuples whose Item3 is an expiry time; anything at or past
                    // DateTime.Now is dropped about once a second.
                    _expiringAddresses.RemoveAll(address => address.Item3 <= DateTime.Now);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, GetString(28932));
            }
            finally
            {
                _addressCleanupTimer.Start();
            }
        }

        private void OnRateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // These early returns still reach the finally block, so the timer keeps ticking
                // while idle or shutting down.
                if (global::Global.Variables.IsClosePending)
                {
                    return;
                }
                if (Program.MainForm == null || Program.MainForm.IsDisposed)
                {
                    return;
                }
                if (_processorSettings.ThreadCount == 0)
                {
                    return;
                }
                lock (_rateLock)
                {
                    // A negative count disables metering entirely. MaxPerPeriod is only checked
                    // for zero here; its value does not enter the formula.
                    if (_pendingCount < 0)
                    {
                        return;
                    }
                    if (RateLimitSettings.Current.MaxPerPeriod == 0)
                    {
                        return;
                    }
                    double period = RateLimitSettings.Current.PeriodMilliseconds;
                    // Allowance grows with tan(angle) times the backlog, scaled by one 500 ms tick
                    // over the period. Example: angle 0.785 (tan about 1), 10 pending, period 1000
                    // adds 1 × 10 × 0.5 = 5, so 5 are released and 5 remain.
                    _rateAllowance += Math.Tan(_rateAngle) * _pendingCount * (500.0 / period);
                    // The angle creeps up by 0.01 per tick while work is pending, capped near 1.35
                    // (tan about 4.5). This ramps the release rate up under a sustained backlog.
                    // It resets to 0.785 once the backlog is empty.
                    if (_rateAngle < 1.35)
                    {
                        _rateAngle += 0.01;
                    }
                    if (_pendingCount == 0)
                    {
                        _rateAngle = 0.785;
                    }
                    int released = 0;
                    // Allowance is capped at the backlog so it cannot bank credit beyond what is
                    // pending.
                    if (_rateAllowance - _pendingCount > 0)
                    {
                        _rateAllowance = _pendingCount;
                    }
                    // With fewer than 5 pending, exactly one item is released per tick, regardless
                    // of the formula.
                    if (_pendingCount < 5)
                    {
                        _rateAllowance = 1.0;
                    }
                    if (_rateAllowance >= 1.0)
                    {
                        // Only the whole part is released; the fraction carries over to the next
                        // tick.
                        released = (int) _rateAllowance;
                        _rateAllowance -= released;
                    }
                    _pendingCount -= Math.Min(released, _pendingCount);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, GetString(28996));
            }
            finally
            {
                _rateTimer.Start();
            }
        }

        /// <summary>
        /// Returns true only when the TLS handshake reported no policy errors.
        /// </summary>
        private static bool AcceptAnyCertificate(object sender, object certificate, object chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private void UpdateProcessorSettings()
        {
            try
            {
                // Empty entries are removed, so consecutive separators or a trailing separator add
                // no blank hosts.
                string[] hosts = ProxyCheckerSettings.Instance.ScriptHosts.Split(new string[] { GetString(29064) }, StringSplitOptions.RemoveEmptyEntries);
                List<CheckRuleData> rules;
                // The list is cleared and refilled under its own lock so readers never see a
                // half-built list. Each host yields one http and one https address.
                lock (_processorSettings.ScriptAddressList)
                {
                    _processorSettings.ScriptAddressList.Clear();
                    foreach (string host in hosts)
                    {
                        _processorSettings.ScriptAddressList.Add(new CheckingProcessorSettings.ScriptAddress
                        {
                            HttpAddress = GetString(12064) + host,
                            HttpsAddress = GetString(12082) + host
                        });
                    }
                }
                _processorSettings.Md5HashOfStaticFile = GlobalManager.Md5HashOfStaticFile;
                _processorSettings.StaticFile = GlobalManager.StaticFile;
                _processorSettings.RequestTimeout = ProxyCheckerSettings.Instance.RequestTimeout;
                // A missing user agent is replaced by a default that is written back into the
                // shared settings instance.
                if (ProxyCheckerSettings.Instance.UserAgent == null)
                {
                    ProxyCheckerSettings.Instance.UserAgent = GetString(29072);
                }
                _processorSettings.UserAgent = ProxyCheckerSettings.Instance.UserAgent;
                _processorSettings.RetryCount = ProxyCheckerSettings.Instance.RetryCount;
                _processorSettings.ThreadCount = ProxyCheckerSettings.Instance.ThreadCount;
                _checkRulesChanged = false;
                rules = ProxyCheckerSettings.Instance.CheckRules;
                // Syncs _checkRules with the settings: new rules are added as clones and missing
                // ones removed, both using CheckRuleData equality. _checkRulesChanged is set only
                // if something was added or removed.
                foreach (CheckRuleData rule in rules)
                {
                    if (_checkRules.Contains(rule))
                    {
                        continue;
                    }
                    _checkRules.Add((CheckRuleData) rule.Clone());
                    _checkRulesChanged = true;
                }
                // Iterates backwards so RemoveAt does not shift indexes still to be visited.
                for (int index = _checkRules.Count - 1; index >= 0; index--)
                {
                    CheckRuleData rule = _checkRules[index];
                    if (!rules.Contains(rule))
                    {
                        _checkRules.RemoveAt(index);
                        _checkRulesChanged = true;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged at Debug level and leaves _processorSettings partly
                // updated.
                _logger.Debug(GetString(29222), exception.Message, exception.StackTrace);
            }
        }

        protected override void Prepearing()
        {
            // Enqueues a placeholder object; only its presence in taskQueue matters, not its
            // contents.
            taskQueue.Enqueue(new object());
        }
    }
}
