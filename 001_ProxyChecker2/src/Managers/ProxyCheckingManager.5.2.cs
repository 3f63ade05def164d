/*
 * Keeps the manager's alive proxies, stored in aliveList by proxy id, alongside a per-resource
 * count in aliveCountByRid and the alive counters in StatsCollector. Every change to aliveList
 * also updates those counters, and all of it happens under a lock on aliveList. Other methods
 * register and release remote checking processors, which are held in processors under
 * processorsLock. Proxies with a known next check time are recorded in freezeList. The alive list
 * is pruned by age, by filters or by resource, and stale proxies that are due can be queued for a
 * recheck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using ProxyChecker2.Proxies;
using CommonTypes;
using Global;
using Global.Statistics;
using CyneRex.StreamManager;
using Global.WcfHelpers;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Rewrites each alive proxy's AdvancedClRul through ReplaceVariablesInString, using the
        /// rule that data.Rules holds under productCheckUrl as the second argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CorrectCheckRules(CheckRuleData data)
        {
			lock (aliveList)
			{
				foreach (Proxy proxy in aliveList.Values)
				{
					string ClRul = (string)data.Rules[productCheckUrl];
					proxy.UsingData.AdvancedClRul = ReplaceVariablesInString(proxy.UsingData.AdvancedClRul, ClRul, "");
				}
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveFromAliveList(Proxy proxy)
        {
			// aliveList is the lock object for both aliveList and aliveCountByRid, so the counters
			// and the dictionary stay consistent for readers such as AliveListCountByRid.
			lock (aliveList)
			{
				// An unknown id returns before any statistics change, so removing the same proxy
				// twice only decrements AliveCount once.
				if (!aliveList.ContainsKey(proxy.Id))
					return;
				StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)1);
				StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-1));
				aliveList.Remove(proxy.Id);
				if (!aliveCountByRid.ContainsKey(proxy.ParentResourceId))
					return;
				// The resource's counter goes down by one, and its key is removed once it reaches
				// zero. A resource with no alive proxies therefore has no entry, and
				// AliveListCountByRid reports 0 for it.
				aliveCountByRid[proxy.ParentResourceId]--;
				if (aliveCountByRid[proxy.ParentResourceId] == 0)
					aliveCountByRid.Remove(proxy.ParentResourceId);
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AliveListCountByRid(int rid)
        {
			// Returns 0 for a resource id that has no entry.
			lock (aliveList)
			{
				if (!aliveCountByRid.ContainsKey(rid))
					return 0;
				return aliveCountByRid[rid];
			}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void IncludeVariables(bool item)
        {
            // Only stores the flag; this method does not read it.
            includeVariables = item;
        }

        #region import from old repository and corrected

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartProcessor(WcfKeeper<ICheckingProcessor> keeper, int maxThreads)
        {
            try
            {
                // Creates the worker with an empty proxy list, a fresh state and a processed count
                // of 0, then adds it to processors. The remote service is started while
                // processorsLock is still held.
                lock (processorsLock)
                {
                    List<ProxyCheckingManager.ProxyWorker> procStructs = processors;
                    ProxyCheckingManager.ProxyWorker procStruct = new ProxyCheckingManager.ProxyWorker();
                    procStruct.SetKeeper(keeper);
                    procStruct.State = new CheckingProcessorState();
                    procStruct.SetProxies(new List<ProxyData>());
                    procStruct.LastUsingTime = DateTime.Now;
                    // Rnd.Next(-1000, 1000) returns a value from -1000 to 999, so the timeout
                    // falls between 9000 and 10999. This spreads the workers' timeouts apart.
                    procStruct.SetTimeout(10000 + Rnd.Next(-1000, 1000));
                    int maxValue = 0;
                    procStruct.SetProcessedCount(maxValue);
                    procStructs.Add(procStruct);
                    keeper.Service.Run();
                }
            }
            catch (Exception ex)
            {
                // Startup failures are logged at debug level and not rethrown, so the caller
                // cannot tell whether the worker was added.
                logger.Debug("Failed to start checking processor: {0} {1}", ex.Message, ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseProcessor(ProxyWorker procStruct = null)
        {
            ProxyCheckingManager.ProcessorLookup lookup = new ProxyCheckingManager.ProcessorLookup();
            lookup.procStruct = procStruct;
            try
            {
                lock (processorsLock)
                {
                    // With no worker given, the last registered processor is chosen. Otherwise the
                    // index comes from lookup.IsMatch, and -1 means nothing is released.
                    int num = lookup.procStruct == null ? processors.Count - 1 : processors.FindIndex(new Predicate<ProxyCheckingManager.ProxyWorker>(lookup.IsMatch));
                    if (num >= 0)
                    {
                        ProxyWorker procStructs = processors[num];
                        // processorsLock is taken before the worker's own lock. Other code that
                        // locks both should keep this order.
                        lock (procStructs)
                        {
                            RemoveFromCheckingList(procStructs);
                            releasedProcessors.Add(procStructs);
                            CheckingProcessorSettings settings = processorSettings;
                            // The worker's proxies are removed from the checking list and the
                            // worker is moved to releasedProcessors. The service is then sent the
                            // current settings with ThreadsCount set to 0, which stops it from
                            // taking more work before it leaves processors.
                            settings.ThreadsCount = 0;
                            releasedProcessors.Last().GetKeeper().Service.UpdateSettings(settings);
                            processors.RemoveAt(num);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Debug("Failed to release checking processor: {0} {1}", ex.Message, ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutToFreezeList(IEnumerable<Proxies.Proxy> proxies)
        {
            lock (freezeList)
            {
                foreach (Proxy item in proxies)
                {
                    // Only proxies whose next check time is known are frozen. Each entry holds the
                    // real IP, the port and that time.
                    DateTime? nextCheckTime = GlobalManager.NewDataManager.GetNextCheckTime(item.UsingData);
                    if (nextCheckTime != null)
                    {
                        freezeList.Add(new Tuple<IPAddress, int, DateTime>(item.RealIp, item.Port, nextCheckTime.Value));
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteOldProxies()
        {
            // This does nothing unless the DeleteOldProxies setting is on.
            if (!GlobalManager.Settings.DeleteOldProxies)
            {
                return;
            }
            List<ProxyUsingData> proxyUsingDatas = new List<ProxyUsingData>();
            ulong num = DateTime.Now.ToUnixTime();
            lock (aliveList)
            {
                // The keys are copied with ToList so that entries can be removed from aliveList
                // inside the loop.
                foreach (long id in aliveList.Keys.ToList<long>())
                {
                    Proxy proxy = aliveList[id];
                    // checkingList is locked inside the aliveList lock, so the lock order is
                    // aliveList, then checkingList. A proxy that is currently being checked is
                    // skipped.
                    lock (checkingList)
                    {
                        if (checkingList.ContainsKey(proxy.UsingData.Id))
                        {
                            continue;
                        }
                    }
                    // Age is measured in seconds since BlackinessChangeTime. For example, now
                    // 1000, changed at 400 and a lifetime of 500 gives 600 > 500, so the proxy
                    // counts as old; a proxy with an age of 500 or less stays.
                    if (num - proxy.BlackinessChangeTime.ToUnixTime() <= (ulong)GlobalManager.Settings.OldProxyLifetime)
                    {
                        continue;
                    }
                    NewProxyData proxyUsingData = (NewProxyData)GlobalManager.NewDataManager.GetProxyData(proxy);
                    // If the old proxy is due, not already queued, not removed and processors have
                    // threads, it is queued for a recheck and kept. In all other cases it falls
                    // through to removal.
                    if (num > proxyUsingData.NextCheckTime && !proxy.UsingData.IsInQueue && !proxy.UsingData.IsRemoved && processorSettings.ThreadsCount != 0)
                    {
                        // IsInQueue is set before the proxy is enqueued, so a later pass will not
                        // add the same proxy to checkingList and checkQueue a second time.
                        proxy.UsingData.IsInQueue = true;
                        lock (checkingList)
                        {
                            checkingList.Add(proxy.UsingData.Id, (ProxyData)proxy.UsingData);
                        }
                        checkQueue.Enqueue((ProxyData)proxy.UsingData);
                        continue;
                    }
                    StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)1);
                    StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-1));
                    aliveList.Remove(id);
                    // DecrementProxyUsage is called after the removal to undo the usage that was
                    // counted when the proxy was added.
                    DecrementProxyUsage(proxy);
                }
            }
            if (proxyUsingDatas.Count > 0)
            {
                ((ProxyProcessingManager)GlobalManager.ProxyProcessingManager).AddUsingDataForUpdate(proxyUsingDatas);
            }
        }

        #endregion import from old repository and corrected

        #region hanged proxies --- corrected

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutToAliveListBeforeStart(ProxyData proxyData)
        {
            Proxy proxy = new Proxy();
            proxy.UsingData = proxyData;
            lock (aliveList)
            {
                bool failHanged = false;
                // If the id is already present, the entry is replaced. The remove and add counters
                // both rise, and AliveCount ends unchanged.
                if (aliveList.ContainsKey(proxy.Id))
                {
                    StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)1);
                    StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-1));
                    aliveList.Remove(proxy.Id);
                    failHanged = true;
                }
                StatsCollector.Instance.IncreaseStats(StatType.AddedToAliveCount, (object)1);
                StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)1);
                aliveList.Add(proxy.Id, proxy);
                // Usage is incremented only for a new id, so a replaced entry is not counted
                // twice.
                if (!failHanged)
                {
                    IncrementProxyUsage(proxy);
                }
            }
        }

        #endregion hanged proxies --- corrected

        #region Периодическая переобработка checlProcessingManager-ом proxies из AliveList

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReApplyFiltersToAliveList()
        {
            lock (aliveList)
            {
                foreach (long id in aliveList.Keys.ToList())
                {
                    Proxy proxy = aliveList[id];
                    // Each alive proxy is checked again against the current filters, and any that
                    // no longer match are removed along with their usage.
                    if (!proxy.MatchesFilters())
                    {
                        StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)1);
                        StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-1));
                        aliveList.Remove(id);
                        DecrementProxyUsage(proxy);
                    }
                }
            }
        }

        #endregion Периодическая переобработка checlProcessingManager-ом proxies из AliveList

        #region clean proxy list

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAliveList()
        {
            lock (aliveList)
            {
                // Statistics are adjusted by the whole count in one step. aliveCountByRid is
                // cleared directly, so DecrementProxyUsage is not called for each proxy.
                StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)aliveList.Count);
                StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-aliveList.Count));
                aliveList.Clear();
                aliveCountByRid.Clear();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAliveList(IEnumerable<int> rids)
        {
            lock (aliveList)
            {
                // The ids go into a HashSet for fast lookups, and duplicate ids have no extra
                // effect. A proxy is removed when its ParentResourceId is in the set.
                HashSet<int> ridsHashSet = new HashSet<int>(rids);
                foreach (long id in aliveList.Keys.ToList())
                {
                    Proxy proxy = aliveList[id];
                    if (ridsHashSet.Contains(proxy.ParentResourceId))
                    {
                        StatsCollector.Instance.IncreaseStats(StatType.RemovedFromAliveCount, (object)1);
                        StatsCollector.Instance.IncreaseStats(StatType.AliveCount, (object)(-1));
                        aliveList.Remove(id);
                        DecrementProxyUsage(proxy);
                    }
                }
            }
        }

        #endregion clean proxy list
    }
}
