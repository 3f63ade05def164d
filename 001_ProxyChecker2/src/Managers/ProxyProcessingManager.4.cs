/*
 * Runs a periodic worker that moves proxies through three shared lists: a batch of newly found
 * proxies that is filtered and written to the database, a queue of usage updates that is flushed
 * to the database, and a rating-sorted in-memory cache that is refilled from the database for
 * checker threads to take. Each list is guarded by locking on the list itself, so other threads
 * can call AddNewProxies, AddUsingDataForUpdate and GetProxiesFromCache while the loop runs. Each
 * Main pass sleeps, then handles inserts, then pending updates, then cache refill. Proxies loaded
 * into the cache are marked as processing, and AddUsingDataForUpdate clears that mark when their
 * usage data comes back.
 */
using System;
using System.Collections.Generic;
using ProxyChecker2.Proxies;
using System.Threading;
using System.Runtime.CompilerServices;
using ProxyChecker2.Managers.Database;
using BlackListManager;
using CommonTypes;
using Global;
using Global.Statistics;
using NLog;
using ProxyChecker2.Checker.NonBrowser;
using ProxyChecker2.Managers.Interfaces;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Statistics;
using System.Linq;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    public partial class ProxyProcessingManager : BaseStream
    {
        protected override void Prepearing()
        {
            taskQueue.Enqueue(new object());
        }

        protected override void Main()
        {
            // Once a close is pending, the pass does nothing, so no new database work starts.
            if (!Variables.IsClosePending)
            {
                // The fixed pause sets the pace of each pass; each of the three steps below
                // returns early when it has nothing to do.
                Thread.Sleep(1111);
                HandleDBRequests();
                HandleUpdate();
                HandleNewProxies();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers must lock on it the way the methods here
        /// do.
        /// </summary>
        public List<Proxy> ProxyCache
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => cachedProxies;
        }

        /// <summary>
        /// Queries the database on every read.
        /// </summary>
        public int CountOfProxies => GlobalManager.NewDataManager.SelectCountOfProxies(null);

        private void HandleDBRequests()
        {
            // The newProxies lock is held for the whole database round trip, so AddNewProxies
            // callers block until the batch is filtered and inserted.
            lock (newProxies)
            {
                if (newProxies.Count == 0)
                    return;

                StatsCollector.Instance.IncreaseStats(StatType.DbQueueCount, newProxies.Count);
                using (var profiler = new MyProfilerHelper("HandleDBRequests"))
                {
                    var proxies = new List<Proxy>();

                    //delete proxies from deleted resources
                    var resources = GlobalManager.NewDataManager.GetDeleteOldResources();
                    // Proxies of disabled resources are dropped from the batch. For an enabled
                    // resource that has at least one proxy in the batch, its stored proxies are
                    // deleted once before the fresh ones are inserted, and the break stops further
                    // checks. For example, three batch proxies of resource 5 cause one count query
                    // and at most one delete.
                    foreach (var resource in resources)
                    {
                        if (!resource.UseRes)
                        {
                            newProxies.RemoveAll(p => p.ParentResourceId == resource.RID);
                        }
                        else
                        {
                            foreach (var item in newProxies)
                            {
                                if (item.ParentResourceId == resource.RID)
                                {
                                    if (GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> { resource.RID }) > 0)
                                        GlobalManager.NewDataManager.DeleteProxies(new List<int> { resource.RID }, false);
                                    break;
                                }
                            }
                        }

                    }
                    // Each remaining batch proxy whose resource is in the list is removed from the
                    // alive list on its own.
                    foreach (var item in newProxies)
                    {
                        if (resources.Any(r => r.RID == item.ParentResourceId))
                            GlobalManager.PCManager.RemoveFromAliveList(item);
                    }
                    // A whole alive list is cleared only for resources with IsDeleteOldFromAlive
                    // equal to 1 that still have proxies in the batch; disabled resources were
                    // already removed above, so they never qualify.
                    var rids = resources.Where(p => p.IsDeleteOldFromAlive == 1).Select(p => p.RID).Where(HasNewProxiesOfResource).ToArray();

                    if (rids.Any())
                        GlobalManager.PCManager.ClearAliveList(rids);

                    using (var p = new MyProfilerHelper("FilterUniqueProxies"))
                    {
                        proxies.AddRange(GlobalManager.NewDataManager.FilterUniqueProxies(newProxies));
                    }
                    // The batch is cleared before the empty and stop checks, so a stopped pass
                    // discards the filtered proxies instead of keeping them.
                    newProxies.Clear();

                    if (proxies.Count == 0)
                        return;

                    if (isStop) return;

                    StatsCollector.Instance.IncreaseStats(StatType.CheckQueueCount, proxies.Count);
                    // Insert errors are only logged, and the batch is already cleared, so those
                    // proxies are not retried.
                    try
                    {
                        GlobalManager.NewDataManager.InsertProxies(proxies);
                    }
                    catch (Exception ex)
                    {
                        logger.Debug("Ошибка добавления в HandleDBRequests InsertProxies", ex.Message, ex.StackTrace);

                    }
                }
            }
        }

        /// <summary>
        /// Runs inside the newProxies lock taken by HandleDBRequests.
        /// </summary>
        private bool HasNewProxiesOfResource(int rid)
        {
            return newProxies.Any(pr => pr.ParentResourceId == rid);
        }

        private void HandleUpdate()
        {
            List<ProxyUsingData> updateCache;

            lock (pendingUsingData)
            {
                if (pendingUsingData.Count == 0)
                    return;

                using (var profiler = new MyProfilerHelper("HandleUpdate"))
                {
                    // The copy, the clear and the database write all happen under the lock, so
                    // AddUsingDataForUpdate waits for the write to finish.
                    updateCache = new List<ProxyUsingData>(pendingUsingData);
                    pendingUsingData.Clear();
                    GlobalManager.NewDataManager.UpdateProxies(updateCache);
                }
            }
        }

        private void HandleNewProxies()
        {
            if (GlobalManager.ProxiesProvider.IsNeedPauseForChecker) return;

            // The cache target equals the checker thread count. For example, with 20 threads and
            // 12 cached proxies, 8 are selected; with zero threads, no refill happens.
            MinCountOfProxiesInCache = GlobalManager.PCManager.ProcessorSettings.ThreadCount;
            if (MinCountOfProxiesInCache == 0) return;

            var usingData = new List<ProxyUsingData>();
            lock (cachedProxies)
            {
                var count = cachedProxies.Count;
                if (count < MinCountOfProxiesInCache)
                {
                    using (var profiler = new MyProfilerHelper("HandleNewProxies"))
                    {
                        foreach (var proxy in GlobalManager.NewDataManager.SelectProxies(MinCountOfProxiesInCache - count))
                        {
                            // BinarySearch returns the complement of the insertion point when no
                            // equal-rated item exists, so for i = -4 the proxy goes to index 3 and
                            // the list stays sorted.
                            var i = cachedProxies.BinarySearch(proxy, ratingComparer);

                            if (i < 0)
                                cachedProxies.Insert(~i, proxy);
                            else
                                cachedProxies.Insert(i, proxy);
                            StatsCollector.Instance.IncreaseStats(StatType.CacheCount, 1);
                            StatsCollector.Instance[StatType.LastCacheUpdate] = DateTime.Now;
                            // The processing flag is written to the database at once, and the same
                            // data is also queued in pendingUsingData, so the next HandleUpdate
                            // writes it again.
                            proxy.UsingData.IsProcessing = true;
                            usingData.Add(proxy.UsingData);
                        }
                        GlobalManager.NewDataManager.UpdateProxies(usingData);
                    }
                }
            }
            lock (pendingUsingData)
            {
                pendingUsingData.AddRange(usingData);
            }
        }

        public List<Proxy> GetProxiesFromCache(int limit)
        {
            var result = new List<Proxy>();
            lock (cachedProxies)                           
            {
                if (cachedProxies.Count > 0)
                {
                    // EmptyCheck proxies are handed out first regardless of limit, so the result
                    // can exceed limit. ToList copies the matches so that removing from
                    // cachedProxies does not break the loop.
                    foreach (var proxy in cachedProxies.Where(o => (o != null && o.Data != null && o.Data.EmptyCheck)).ToList())
                    {

                        result.Add(proxy);
                        cachedProxies.Remove(proxy);

                    }

                    // The head of the sorted list then fills up to limit. Only these n are
                    // subtracted from CacheCount, not the EmptyCheck proxies taken above.
                    var n = Math.Min(limit, cachedProxies.Count);
                    result.AddRange(cachedProxies.GetRange(0, n));
                    cachedProxies.RemoveRange(0, n);
                    StatsCollector.Instance.IncreaseStats(StatType.CacheCount, -n);
                }
            }
            lock (takenProxyIds)
            {
                // The static list is shared by all instances, and Contains makes each check linear
                // in its size.
                foreach (var proxy in result)
                {
                    if (!takenProxyIds.Contains(proxy.Id)) //ипы не должны повторяться                                    
                        takenProxyIds.Add(proxy.Id);

                }
            }

            return result;
        }

        public void AddNewProxies(List<Proxy> proxies)
        {
            // A null list is ignored; the items wait in the batch until the next HandleDBRequests
            // pass.
            if (proxies == null) return;
            lock (newProxies)
            {
                newProxies.AddRange(proxies);
            }
        }

        public void AddUsingDataForUpdate(List<ProxyUsingData> proxies)
        {
            lock (pendingUsingData)
            {
                //логика использования
                foreach (var p in proxies)
                {
                    // Clears the processing mark set in HandleNewProxies before the data is queued
                    // for the database.
                    p.IsProcessing = false;
                }
                pendingUsingData.AddRange(proxies);
            }
        }

        public bool IsNeedReinitProxyIds
        {
            get => needReinitProxyIds;
            set => needReinitProxyIds = value;
        }

        static ProxyProcessingManager()
        {
            logger = LogManager.GetCurrentClassLogger();
            takenProxyIds = new List<long>();
            ratingComparer = new ProxyRatingComparer();
        }

        public void ClearAll()
        {
            // Each list is cleared under its own lock, so the three are not cleared as one step;
            // IsPause is held true around the whole clear.
            IsPause = true;
            lock (newProxies)
            {
                newProxies.Clear();
            }
            lock (pendingUsingData)
            {
                pendingUsingData.Clear();
            }
            lock (cachedProxies)
            {
                cachedProxies.Clear();
            }
            IsPause = false;
        }
    }
}
