/*
 * Holds the checked-proxy state and the background work that keeps it moving. It exposes the live
 * proxy collection, both directly and as locked snapshots, and the checker's state and settings.
 * It runs a one-time setup that kills a named process and then hands that name to ProcessMonitor.
 * Two one-shot timers re-arm themselves: one releases DefaultRequestsCount in batches that grow
 * with _rateFactor, and one drops expired entries from CheckedIpEndpointAddresses. ReloadSettings
 * copies values from the ProxyCheckerSettings singleton into CpSettings and keeps ChangedList in
 * step with the configured check rules, setting _checkRulesChanged when they differ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Timers;
using BaseMonitor;
using CommonTypes;
using Global;
using ProxyChecker2.Configuration;
using ProxyChecker2.Proxies;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    /// <summary>
    /// Контроллирует проверку прокси.
    /// Хранит прокси листов и проанализированные прокси.
    /// </summary>
    public partial class ProxyCheckingManager : BaseStream
    {
        public IEnumerable<Proxy> AliveList
        {
            // Returns _aliveList.Values as it is, without taking the lock that the copying
            // properties below take.
            get { return _aliveList.Values; }
        }

        public List<Proxy> CopyOfAliveList
        {
            get
            {
                List<Proxy> list;
                // Copies the values into a new list while holding the lock, so callers can
                // enumerate the result after other threads change _aliveList.
                lock (_aliveList)
                    list = _aliveList.Values.ToList();
                return list;
            }
        }

        public List<ProxyData> CopyOfAliveListData
        {
            get
            {
                List<ProxyData> list;
                // GetProxyData runs for each proxy while the lock is held, so the whole list comes
                // from one consistent state.
                lock (_aliveList)
                    list = _aliveList.Values.Select(x => x.GetProxyData()).ToList();
                return list;
            }
        }

        public int AliveListCount
        {
            get { return _aliveList.Count; }
        }

        public CheckingProcessorState ProcessorState
        {
            get { return CpStateInstance; }
        }

        public CheckingProcessorSettings ProcessorSettings
        {
            get { return CpSettings; }
        }

        public int CountOfChecked
        {
            get { return _countOfChecked; }
            set { _countOfChecked = value; }
        }

        public bool LanState
        {
            get { return _lsInstance; }
            set { _lsInstance = value; }
        }

        public bool IsManualMode
        {
            get { return _isManualMode; }
            private set { _isManualMode = value; }
        }

        public event EventHandler<ManualCheckingProgressInfoEventArgs> ManualCheckingProgressInfo;

        /// <summary>
        /// Инициализирует менеджер, если это ещё не было сделано.
        /// </summary>
        public void InitCPType()
        {
            // The flag is set only at the end of the method, so if an exception escapes the
            // ProcessMonitor calls, the next call runs setup again.
            if (_isInitialized)
                return;

            _disableWmic = ((ProxyCheckerSettings) ProxyCheckerSettings.Default).DisableWMIC;
            if (_disableWmic)
                ProcessToBeKilled = "";
            else
                ProcessToBeKilled = "";

            // A failure to kill the process is logged at debug level and does not stop
            // initialization.
            try
            {
                KillProcessesByName(ProcessToBeKilled + "");
            }
            catch (Exception e)
            {
                Logger.Debug(e, $"{nameof(InitCPType)}: Ошибка");
            }

            ProcessMonitor.GetInstance().SetInterval(30000);
            // Registers the process name with KillProcessById as its kill handler, so the monitor
            // ends matching processes by id.
            ProcessMonitor.GetInstance().AddProcesses(new Dictionary<string, ProcessMonitor.ProcessKillMethod> {{ProcessToBeKilled, KillProcessById} });

            _isInitialized = true;
        }

        /// <summary>
        /// Убивает процесс по id.
        /// </summary>
        /// <param name="pId"></param>
        private void KillProcessById(int pId)
        {
            try
            {
                Logger.Debug(nameof(KillProcessById) + ": Попытка убить WMIC процесс с id = {0}", pId);
                var process = Process.GetProcessById(pId);
                // Process.GetProcessById throws when no such process exists. That error, and a
                // process exiting between this check and Kill, both land in the catch and are only
                // logged.
                if (!process.HasExited)
                    process.Kill();
            }
            catch (Exception e)
            {
                Logger.Debug(e, $"{nameof(KillProcessById)}: Ошибка");
            }
        }

        /// <summary>
        /// Запускает таймеры регулировки потоков и очистки списка адресов.
        /// </summary>
        private void StartTimers()
        {
            // AutoReset is false, so each timer fires once; the handlers re-arm it in their
            // finally blocks, and ticks therefore never overlap.
            FreeThreadsTimer = new Timer { AutoReset = false, Interval = 500 };
            FreeThreadsTimer.Elapsed += AdjustCheckRate;
            FreeThreadsTimer.Enabled = true;

            ScriptAddressListRegulateTimer = new Timer { AutoReset = false, Interval = 1000 };
            ScriptAddressListRegulateTimer.Elapsed += RemoveExpiredEntries;
            ScriptAddressListRegulateTimer.Enabled = true;
        }

        /// <summary>
        /// Удаляет из списка то, что уже не нужно.
        /// </summary>
        private void RemoveExpiredEntries(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                lock (CheckedIpEndpointAddresses)
                {
                    // Item3 is the expiry time of an entry. An entry is removed once that time is
                    // at or before now. The lock is on the list itself.
                    CheckedIpEndpointAddresses.RemoveAll(p => p.Item3 <= DateTime.Now);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e, $"{nameof(RemoveExpiredEntries)}: Ошибка");
            }
            finally { ScriptAddressListRegulateTimer.Start(); }
        }

        /// <summary>
        /// Действие таймера по регулировке потоков.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="elapsedEventArgs"></param>
        private void AdjustCheckRate(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                // These early returns still pass through the finally block, so the timer keeps
                // ticking while there is nothing to do.
                if (Variables.IsClosePending)
                    return;

                if (_from == null || _from.IsEmpty)
                    return;

                if (CpSettings.CpCommand == 0)
                    return;

                lock (_changeValueLocker)
                {
                    if (DefaultRequestsCount < 0)
                        return;

                    if (_from.Count == 0)
                        return;

                    // Adds sqrt(_rateFactor) × DefaultRequestsCount × 500 / relevantCount to the
                    // accumulator. With factor 1.0, 100 pending and 500 relevant items it adds
                    // 100; with 1000 relevant items it adds 50.
                    double relevantCount = _from.GetNumberOfRelevantItems();
                    _freeThreads += Math.Sqrt(_rateFactor) * DefaultRequestsCount * (500d / relevantCount);

                    // The factor climbs 0.01 per tick. Starting from 0.785, it needs about 57
                    // ticks to pass 1.35, which is roughly 28 seconds at the 500 ms interval.
                    if (_rateFactor < 1.35)
                        _rateFactor += 0.01;

                    // Once nothing is pending, the factor drops back to its starting value, so the
                    // next batch begins slowly again.
                    if (DefaultRequestsCount == 0)
                        _rateFactor = 0.785;

                    int dcount = 0;
                    // Caps the accumulator at the number still pending.
                    if (_freeThreads - DefaultRequestsCount > 0)
                        _freeThreads = DefaultRequestsCount;

                    // When fewer than 5 are pending, exactly one is released per tick.
                    if (DefaultRequestsCount < 5)
                        _freeThreads = 1;

                    if (_freeThreads >= 1)
                    {
                        // Only the whole part is released and the fraction carries to the next
                        // tick. For example, 2.7 releases 2 and keeps 0.7.
                        dcount = (int) _freeThreads;
                        _freeThreads -= dcount;
                    }

                    // Math.Min keeps DefaultRequestsCount from going below zero.
                    DefaultRequestsCount -= Math.Min(dcount, DefaultRequestsCount);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e, $"{nameof(AdjustCheckRate)}: Ошибка");
            }
            finally { FreeThreadsTimer.Start(); }
        }

        /// <summary>
        /// Принимает сертификат, прошедший стандартную проверку.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="cert"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private static bool AcceptAnyCertificate(
            object sender,
            object cert,
            object chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Despite the name, this accepts a certificate only when there are no SSL policy
            // errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Обновляет данные о скрипт-адресах.
        /// </summary>
        private void ReloadSettings()
        {
            try
            {
                var addr = ((ProxyCheckerSettings) ProxyCheckerSettings.Default).ScriptAddressList.Split(new[]
                {
                    Environment.NewLine
                },
                    StringSplitOptions.RemoveEmptyEntries);

                // The list is cleared and refilled under its own lock, so code that locks on it
                // never sees a half-built list.
                lock (CpSettings.ScriptAddressList)
                {
                    CpSettings.ScriptAddressList.Clear();
                    for (int i = 0; i < addr.Length; i++)
                    {
                        var s = addr[i];
                        CpSettings.ScriptAddressList.Add(new CheckingProcessorSettings.ScriptAddress
                        {
                            HttpAddress = $"http://{s}",
                            HttpsAddress = $"https://{s}"
                        });
                    }
                }

                CpSettings.Md5String = GlobalManager.Md5HashOfStaticFile;
                CpSettings.StaticFile = GlobalManager.StaticFile;
                CpSettings.RunsCount = ((ProxyCheckerSettings) ProxyCheckerSettings.Default).ScriptRunCount;
                // A null hash word is replaced on the settings object itself, so later reads of
                // the setting get the same value.
                if (((ProxyCheckerSettings) ProxyCheckerSettings.Default).HashWord == null)
                {
                    ((ProxyCheckerSettings) ProxyCheckerSettings.Default).HashWord = "YOUR_KEY";
                }
                CpSettings.Hashword = ((ProxyCheckerSettings) ProxyCheckerSettings.Default).HashWord;
                CpSettings.UserAgent = ((ProxyCheckerSettings)ProxyCheckerSettings.Default).UserAgentString;
                CpSettings.SslRequired = ((ProxyCheckerSettings)ProxyCheckerSettings.Default).IsSslRequired;
                // Cleared here and set again below only if the configured rules and ChangedList
                // differ in either direction.
                _checkRulesChanged = false;

                var cr = ((ProxyCheckerSettings) ProxyCheckerSettings.Default).CheckRules;
                foreach (var rule in cr)
                {
                    // The Contains check uses CheckRuleData equality; a rule not yet present is
                    // added as a clone.
                    if (ChangedList.Contains(rule))
                        continue;
                    ChangedList.Add((CheckRuleData) rule.Clone());
                    _checkRulesChanged = true;
                }

                // Walks backwards so that RemoveAt does not shift indices that have not been
                // visited yet.
                for (var changedCount = (ChangedList.Count - 1); changedCount >= 0; changedCount--)
                {
                    var k = ChangedList[changedCount];
                    if (cr.Contains(k))
                        continue;
                    ChangedList.RemoveAt(changedCount);
                    _checkRulesChanged = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failure partway through can leave
                // CpSettings partly updated.
                Logger.Debug("Error in method ProxyCheckingManager::ReloadSettings(): {0} {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Подготовка к старту.
        /// </summary>
        protected override void Prepearing()
        {
            ((Queue<object>) taskQueue).Enqueue(new object());
        }
    }
}
