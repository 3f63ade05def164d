/*
 * Keeps the set of proxies queued for checking in ProxiesInCheck, keyed by FullInfo, alongside a
 * per-resource counter in ProxiesInCheckCount, and updates StatsCollector figures on every add and
 * removal. All changes to those two collections happen under a lock on ProxiesInCheck, so counts
 * read by AliveListCountByRid stay consistent with the set. Checker processes are registered in
 * ProcList under SyncProcRunList and, when stopped, are moved to StoppedProcList after being sent
 * a thread count of zero. Proxies leave the queue individually, in bulk, by resource id, after
 * failing filters or after exceeding the idle timeout.
 */
using Global.WcfHelpers;
using ProxyChecker2.Global;
using ProxyChecker2.Managers.Global;
using ProxyChecker2.Proxies;
using ProxyChecker2.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonTypes;
using NLog;
using ZLogger = CyneRex.InterfacesLibrary.ProjectModel.ILogger;
using CyneRex.GeoIp;
using CyneRex.StreamManager;
using ProxyChecker2.Managers.GlobalSettings;
using DevExpress.Utils.Extensions;
using Global.Statistics;
using System.Net;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {

        #region Public Methods

        /// <summary>
        /// Удаляет прокси из списка работающих
        /// </summary>
        /// <param name="proxy">Прокси</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveFromAliveList(Proxy proxy)
        {
            lock (ProxiesInCheck) //Без лока, при перепроверке из формы может вызвать ошибку "Счетчик больше нуля"
            {
                if (ProxiesInCheck.ContainsKey(proxy.FullInfo))
                {
                    // Each removal adds one to the lack counter and takes one from checker
                    // requests, undoing the +1 to checker requests made when the proxy was queued
                    // in PutToAliveListBeforeStart.
                    StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, 1);
                    StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -1);
                    ProxiesInCheck.Remove(proxy.FullInfo);

                    if (ProxiesInCheckCount.ContainsKey(proxy.ParentResourceId))
                    {
                        // When a resource's counter drops to zero its key is removed, so
                        // AliveListCountByRid then returns 0 through its missing-key branch; for
                        // example, a count of 1 becomes 0 and the entry disappears.
                        if (--ProxiesInCheckCount[proxy.ParentResourceId] == 0)
                            ProxiesInCheckCount.Remove(proxy.ParentResourceId);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int AliveListCountByRid(int rid)
        {
            lock (ProxiesInCheck)
            {
                // A resource id that was never counted, or whose counter reached zero, yields 0.
                return ProxiesInCheckCount.ContainsKey(rid)
                    ? ProxiesInCheckCount[rid]
                    : 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void IncludeVariables(bool item)
        {
            // Only stores the flag; nothing else is changed here.
            addVariables = item;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PutToAliveListBeforeStart(CommonTypes.ProxyData proxyData)
        {
            // FullInfo of this wrapper is the dictionary key, so two ProxyData values with equal
            // FullInfo collide.
            Proxy proxyForCheck = new Proxy() { Data = proxyData };
            lock (ProxiesInCheck)
            {
                bool isProxyUnique = true;

                // On a duplicate key the old entry is replaced: stats are adjusted as a removal
                // followed by an addition, so checker requests end unchanged while both lack and
                // total rise by one.
                if (ProxiesInCheck.ContainsKey(proxyForCheck.FullInfo))
                {
                    StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, 1);
                    StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -1);
                    ProxiesInCheck.Remove(proxyForCheck.FullInfo);
                    isProxyUnique = false;
                }

                StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesTotal, 1);
                StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, 1);
                ProxiesInCheck.Add(proxyForCheck.FullInfo, proxyForCheck);

                // AddProxyIfUnique runs only for keys that were not already queued.
                if (isProxyUnique)
                    AddProxyIfUnique(proxyForCheck);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunChecker(WcfKeeper<ICheckingProcessor> keeper, int checkersCount)
        {
            try
            {
                // Registering the entry and starting the service share one lock, so
                // PutNextProxyPos cannot pick up the entry between the add and the Run call.
                lock (SyncProcRunList)
                {
                    // TimeLimit is 10000 plus a value from -1000 up to 999, giving 9000 to 10999.
                    ProcList.Add(new CheckProcStruct()
                    {
                        Keeper = keeper,
                        State = new CheckingProcessorState(),
                        ProxyCheckings = new List<CommonTypes.ProxyData>(),
                        LastUsingTime = DateTime.Now,
                        TimeLimit = 10000 + Rnd.Next(-1000, 1000),
                        NeedToChangeCheckersCount = 0,
                    });
                    keeper.Service.Run();
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged at debug level and swallowed; since the entry is added
                // before Run, a failure in Run leaves it in ProcList.
                _logger.Debug("Exc in Checker: {0}, {1}", exc.Message, exc.StackTrace);
            }
        }

        /// <summary>
        /// Останавливает процесс проверки и убирает его из списка запущенных
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PutNextProxyPos(CheckProcStruct procStruct = null)
        {
            try
            {
                lock (SyncProcRunList)
                {
                    // A null argument selects the most recently added processor; otherwise the
                    // entry is located with ==. An empty list or an unknown entry gives -1 and
                    // nothing is stopped.
                    int index = procStruct == null ? ProcList.Count - 1 : ProcList.FindIndex(i => i == procStruct);

                    if (index >= 0)
                    {
                        CheckProcStruct currProcStruct = ProcList[index]; //Referrence type!!! important to save struct in a separate variable
                        // The entry is locked as well, so other code locking on the same entry
                        // waits while it is being stopped.
                        lock (currProcStruct)
                        {
                            SaveUnusedStateOfChecker(currProcStruct);
                            StoppedProcList.Add(currProcStruct);

                            // The processor is stopped by sending it the current checking settings
                            // with ThreadsCount set to zero rather than by shutting down its
                            // service.
                            CheckingProcessorSettings settings = CheckingSettings;
                            settings.ThreadsCount = 0;
                            StoppedProcList.Last().Keeper.Service.SetSettings(settings);

                            // Removal from ProcList comes last; if SaveUnusedStateOfChecker or
                            // SetSettings throws, the entry stays in ProcList and the error is
                            // only logged.
                            ProcList.RemoveAt(index);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _logger.Debug("PutNextProxyPos error: {0}, {1}", exc.Message, exc.StackTrace);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PutToFreezeList(IEnumerable<Proxy> proxies)
        {
            lock (FreezeList)
            {
                foreach (Proxy proxy in proxies)
                {
                    DateTime? date = GlobalManager.NewDataManager.GetNextCheckTime(proxy.UsingData);
                    // Proxies for which no next check time is returned are not frozen.
                    if (date != null)
                    {
                        FreezeList.Add(new Tuple<IPAddress, int, DateTime>(proxy.RealIp, proxy.Port, date.Value));
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DeleteOldProxies()
        {
            // With the idle timeout disabled, nothing is removed.
            if (!FilterSettings.Instance.UseProxyServerIdleTimeout)
                return;

            List<ProxyUsingData> datas = new List<ProxyUsingData>();

            ulong UTCtime = ProxyProcessingManager.GetUnixTime(DateTime.UtcNow);

            lock (ProxiesInCheck)
            {
                // Iterating over a snapshot of the keys lets entries be removed from
                // ProxiesInCheck inside the loop.
                foreach (var rand in ProxiesInCheck.Keys.ToList())
                {
                    var proxy = ProxiesInCheck[rand];

                    lock (ResourcesWithZeroAlive)
                    {
                        // Proxies whose data id is already recorded in ResourcesWithZeroAlive were
                        // handled on an earlier pass and are skipped.
                        if (ResourcesWithZeroAlive.ContainsKey(proxy.Data.Id))
                            continue;
                    }
                    // Age is current Unix time minus creation time; with a timeout of 600 and a
                    // proxy created 700 earlier, 700 > 600 and the proxy is processed.
                    if (UTCtime - proxy.UsingData.UTCcreationTime > (ulong)FilterSettings.Instance.ProxyServerIdleTimeout)
                    {
                        NewProxyData proxyTyped = (NewProxyData)GlobalManager.NewDataManager.GetData(proxy);
                        // An overdue proxy that is not yet flagged for delete or remove is kept
                        // while checking threads are running, and is marked and queued for parent
                        // handling instead of being removed.
                        if ((UTCtime > proxyTyped.WillBeCheckingTime)
                            && !proxy.Data.DeleteOnly
                            && !proxy.Data.RemoveOnly
                            && CheckingSettings.ThreadsCount != 0)
                        {
                            // Setting DeleteOnly together with the ResourcesWithZeroAlive entry
                            // keeps later passes from queuing the same proxy again.
                            proxy.Data.DeleteOnly = true;
                            lock (ResourcesWithZeroAlive)
                            {
                                ResourcesWithZeroAlive.Add(proxy.Data.Id, (CommonTypes.ProxyData)proxy.Data);
                            }
                            ParentProxyWithZeroAlive.Enqueue((CommonTypes.ProxyData)proxy.Data);
                        }
                        else
                        {
                            // Any other idle proxy leaves the queue with the same stat and counter
                            // updates as a single removal.
                            StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, 1);
                            StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -1);
                            ProxiesInCheck.Remove(rand);
                            DecreaseProxyInCheckCount(proxy);
                        }
                    }
                }
            }

            if (datas.Count > 0)
            {
                ((ProxyProcessingManager)GetManager<ProxyProcessingManager>()).AddUsingDataForUpdate(datas);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ReApplyFiltersToAliveList()
        {
            lock (ProxiesInCheck)
            {
                foreach (var key in ProxiesInCheck.Keys.ToList())
                {
                    Proxy proxy = ProxiesInCheck[key];

                    // Only proxies that no longer match the filters are removed.
                    if (proxy.MatchesFilters())
                        continue;

                    StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, 1);
                    StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -1);
                    ProxiesInCheck.Remove(key);
                    DecreaseProxyInCheckCount(proxy);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearAliveList()
        {
            lock (ProxiesInCheck)
            {
                // The bulk form of the per-proxy stat updates uses the count taken before
                // clearing, so clearing 5 proxies adds 5 to lack and takes 5 from requests.
                StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, ProxiesInCheck.Count);
                StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -ProxiesInCheck.Count);
                ProxiesInCheck.Clear();
                ProxiesInCheckCount.Clear();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearAliveList(IEnumerable<int> rids)
        {
            lock (ProxiesInCheck)
            {
                // A set gives constant-time lookups for each queued proxy, and duplicate ids in
                // the input collapse into one.
                HashSet<int> rid_set = new HashSet<int>(rids);
                foreach (var key in ProxiesInCheck.Keys.ToList())
                {
                    var proxy = ProxiesInCheck[key];
                    if (rid_set.Contains(proxy.ParentResourceId))
                    {
                        StatsCollector.Instance.IncreaseStats(StatType.CurrentCheckingProxiesLack, 1);
                        StatsCollector.Instance.IncreaseStats(StatType.CheckersRequests, -1);
                        ProxiesInCheck.Remove(key);
                        DecreaseProxyInCheckCount(proxy);
                    }
                }
            }
        }

        #endregion
    }
}
