/*
 * Runs the periodic cleanup of the alive proxy list under a lock on AliveProxies.
 * DeleteOldProxies, when UseProxiesLiveTime is on, looks at proxies outside QueuedProxies whose
 * expected time is older than ProxiesLiveTime: those due for another check are put back into
 * QueuedProxies and LazyQuque, the rest are removed. ReApplyFiltersToAliveList removes every proxy
 * whose IsFiltersPassed is false. Each removal raises the removed count, lowers the in-work count
 * and calls DecrementProxyUsage.
 */
using CommonTypes;
using Global;
using Global.BaseLib;
using Global.Helpers;
using Global.Network;
using Global.Statistics;
using Global.StorageUtils.Data;
using ProxyChecker2.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using ProxyData = CommonTypes.ProxyData;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager
    {
        /// <summary>
        /// Проверяет есть ли что-нибудь на удаление из живых прокси - в случае необходимости - ставит задачу в очередь
        /// </summary>
        public void DeleteOldProxies()
        {
            List<ProxyUsingData> proxiesForRemove = null;

            if (GlobalManager.Settings.UseProxiesLiveTime)
            {
                proxiesForRemove = new List<ProxyUsingData>();

                ulong milliseconds = Helpers.DateTimeToMilliseconds(DateTime.Now);

                lock (AliveProxies)
                {
                    foreach (long key in AliveProxies.Keys.ToList())
                    {
                        var proxy = AliveProxies[key];

                        // QueuedProxies is locked inside the AliveProxies lock, the same nesting
                        // used when a proxy is queued below; a proxy already waiting in the queue
                        // is left alone.
                        lock (QueuedProxies)
                        {
                            if (QueuedProxies.ContainsKey(proxy.Data.Id))
                            {
                                continue;
                            }
                        }

                        // Young enough proxies stay: with now 100000, ExpectedTime 40000 and
                        // ProxiesLiveTime 60000, the difference 60000 is not above the limit, so
                        // the proxy is kept.
                        if ((milliseconds - proxy.UsingData.ExpectedTime) <= (ulong)GlobalManager.Settings.ProxiesLiveTime)
                        {
                            continue;
                        }

                        var newData = (NewProxyData)ProxyObjectDataConverter.ConvertProxyToProxyData(proxy);
                        // An expired proxy is queued again only when its next check time has
                        // passed, its IP is not flagged bad, its rule flag is false and checkers
                        // are not limited to 0.
                        if ((milliseconds > newData.NextCheckMilliseconds) && !proxy.Data.BadIpFlag && !proxy.Data.VariablesCheckRulesAreCorrect && CheckProcSettings.LimitCheckers != 0)
                        {
                            // Setting the flag means that, unless it is reset elsewhere, a later
                            // pass that finds this proxy expired and no longer queued removes it
                            // instead of queuing it again.
                            proxy.Data.VariablesCheckRulesAreCorrect = true;
                            lock (QueuedProxies)
                            {
                                QueuedProxies.Add(proxy.Data.Id, proxy.Data);
                            }

                            LazyQuque.Enqueue(proxy.Data);
                            continue;
                        }

                        StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesRemovedCount, 1);
                        StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesInWorkCount, -1);

                        AliveProxies.Remove(key);
                        DecrementProxyUsage(proxy);
                    }
                }
            }

            if ((proxiesForRemove?.Count() ?? 0) > 0)
            {
                GlobalManager.MultiProxyProcessingManager.AddUsingDataForUpdate(proxiesForRemove);
            }
        }

        /// <summary>
        /// Удаляет из списка живых прокси, не прошедшие фильтры
        /// </summary>
        public void ReApplyFiltersToAliveList()
        {
            lock (AliveProxies)
            {
                foreach (long key in AliveProxies.Keys.ToList())
                {
                    Proxy aliveProxy = AliveProxies[key];

                    if (aliveProxy.IsFiltersPassed)
                    {
                        continue;
                    }

                    StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesRemovedCount, 1);
                    StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesInWorkCount, -1);
                    AliveProxies.Remove(key);
                    DecrementProxyUsage(aliveProxy);
                }
            }
        }
    }
}
