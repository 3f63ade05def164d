/*
 * Runs a periodic loop that moves proxies between an incoming list, the database and an in-memory
 * cache kept sorted by rating. Each Main pass waits, then MakeIn filters the incoming proxies by
 * their resource settings, deletes old rows and inserts the rest. ProcessProxies then writes
 * queued usage data, and UpdateUsingData tops the cache up to the configured thread count from the
 * database. Callers take proxies with GetProxiesFromCache and hand usage data back with
 * AddUsingDataForUpdate, which the next pass writes. The shared lists newProxies,
 * usingDataToUpdate and cachedProxies are each guarded by locking the list object itself.
 */
using Global;
using Global.Statistics;
using CommonTypes;
using NLog;
using ProxyChecker2.Managers.Database;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ProxyChecker2.Managers
{
    public partial class ProxyProcessingManager : CyneRex.StreamManager.BaseStream
    {
        /// <summary>
        /// Shared by every instance; UpdateUsingData uses it with BinarySearch so cachedProxies
        /// stays ordered as items are inserted.
        /// </summary>
        private static readonly ProxyRatingComparer RatingComparer = new ProxyRatingComparer();

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so ids collected by GetProxiesFromCache are shared across instances; the code
        /// here only ever adds to it.
        /// </summary>
        private static readonly List<long> UsedProxyIds = new List<long>();

        /// <summary>
        /// Returns the live list, not a copy, while the methods here lock it before reading or
        /// changing it.
        /// </summary>
        public List<Proxy> ProxyCache
        {
            get { return cachedProxies; }
        }

        public int CountOfProxies
        {
            // Runs a database count on every read, passing null where MakeIn passes a list of
            // resource ids.
            get { return GlobalManager.NewDataManager.SelectCountOfProxies(null); }
        }

        public bool IsNeedReinitProxyIds { get; set; }

        protected override void Prepearing()
        {
            // Enqueues a single placeholder object into taskQueue.
            taskQueue.Enqueue(new object());
        }

        protected override void Main()
        {
            if (Global.Variables.IsClosePending)
            {
                return;
            }

            // Order matters: new proxies are stored first, then pending usage rows are flushed,
            // then the cache is refilled, and the rows that refill queues are flushed on the next
            // pass.
            Thread.Sleep(1111);
            MakeIn();
            ProcessProxies();
            UpdateUsingData();
        }

        private void MakeIn()
        {
            List<Proxy> loadedProxies = newProxies;
            bool lockTaken = false;
            try
            {
                // The assignment inside Enter makes the locked object the same one released in
                // finally, and lockTaken makes sure Exit only runs if the lock was actually
                // acquired.
                Monitor.Enter(loadedProxies = newProxies, ref lockTaken);
                if (newProxies.Count == 0)
                {
                    return;
                }

                // Counts every loaded proxy before any filtering or deduplication.
                StatsCollector.Instance.IncreaseStats(StatType.PROXIES_LOADED, newProxies.Count);
                using (MyProfilerHelper myProfilerHelper = new MyProfilerHelper("UpdateDB/LoadedFromDB"))
                {
                    List<Proxy> allProlist = new List<Proxy>();
                    List<Resource> undeletedResources = GlobalManager.NewDataManager.GetDeleteOldResources();
                    HashSet<Resource> resourcesWithUseRes = new HashSet<Resource>();
                    // For each resource: if UseRes is false, its proxies are dropped from the
                    // batch. Otherwise, at the first new proxy of that resource, it is either
                    // collected for a bulk delete (IsDeleteOldFromDead is 1) or its stored proxies
                    // are deleted, and break makes this happen at most once per resource.
                    foreach (Resource res in undeletedResources)
                    {
                        if (res.UseRes == false)
                        {
                            newProxies.RemoveAll(p => p.ParentResourceId == res.RID);
                            continue;
                        }

                        foreach (Proxy pro in newProxies)
                        {
                            if (pro.ParentResourceId == res.RID)
                            {
                                if (res.IsDeleteOldFromDead == 1)
                                {
                                    resourcesWithUseRes.Add(res);
                                }
                                else if (GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> { res.RID }) > 0)
                                {
                                    GlobalManager.NewDataManager.DeleteProxies(new List<int> { res.RID }, false);
                                }

                                break;
                            }
                        }
                    }

                    // One bulk delete for all collected resources, passing the ids of the alive
                    // list alongside them.
                    GlobalManager.NewDataManager.DeleteProxiesFromAnyResource(resourcesWithUseRes.Select(res => res.RID).ToList(), GlobalManager.PCManager.CopyOfAliveListIds);
                    // Keeps only resources with IsDeleteOldFromAlive set that still have a proxy
                    // in this batch; this must run before the batch is cleared below.
                    int[] undeletedResourcesIds = undeletedResources.Where(p => p.IsDeleteOldFromAlive == 1).Select(p => p.RID).Where(HasNewProxiesOfResource).ToArray();
                    if (undeletedResourcesIds.Any())
                    {
                        GlobalManager.PCManager.ClearAliveList(undeletedResourcesIds);
                    }

                    using (MyProfilerHelper myProfilerHelper2 = new MyProfilerHelper("UpdateDB/FilterUniqueProxies"))
                    {
                        allProlist.AddRange(GlobalManager.NewDataManager.FilterUniqueProxies(newProxies));
                    }

                    // The batch is cleared even when nothing survives deduplication or a stop is
                    // pending, so those proxies are discarded rather than retried.
                    newProxies.Clear();
                    if (allProlist.Count == 0)
                    {
                        return;
                    }

                    if (isStop)
                    {
                        return;
                    }

                    StatsCollector.Instance.IncreaseStats(StatType.QUEUE_TO_WRITE_TO_DB, allProlist.Count);
                    try
                    {
                        // If the insert fails, the error is only logged at debug level and the
                        // batch is gone.
                        GlobalManager.NewDataManager.InsertProxies(allProlist);
                        return;
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("MakeIn: chke {0}:{1}", ex.Message, ex.StackTrace);
                        return;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(loadedProxies);
                }
            }
        }

        private void ProcessProxies()
        {
            List<ProxyUsingData> list = usingDataToUpdate;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(list = usingDataToUpdate, ref lockTaken);
                if (usingDataToUpdate.Count == 0)
                {
                    return;
                }

                using (MyProfilerHelper myProfilerHelper = new MyProfilerHelper("ProccessProxies/Update"))
                {
                    // The list is copied and cleared under the lock; the database write also runs
                    // while the lock is held, so AddUsingDataForUpdate callers wait for it.
                    List<ProxyUsingData> data = new List<ProxyUsingData>(usingDataToUpdate);
                    usingDataToUpdate.Clear();
                    GlobalManager.NewDataManager.UpdateProxies(data);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(list);
                }
            }
        }

        private void UpdateUsingData()
        {
            if (GlobalManager.ProxiesProvider.IsNeedPauseForChecker)
            {
                return;
            }

            // threadCount is the target cache size; zero stops the refill.
            threadCount = GlobalManager.PCManager.ProcessorSettings.ThreadCount;
            if (threadCount == 0)
            {
                return;
            }

            List<ProxyUsingData> forAdding = new List<ProxyUsingData>();
            lock (cachedProxies)
            {
                // Only the shortfall is requested, e.g. 10 threads and 7 cached proxies fetch 3.
                if (cachedProxies.Count < threadCount)
                {
                    using (MyProfilerHelper myProfilerHelper = new MyProfilerHelper("UpdateProxies/CacheProvider"))
                    {
                        foreach (Proxy data in GetDataFromDatabase(threadCount - cachedProxies.Count))
                        {
                            // BinarySearch returns the index of an equal item or the complement of
                            // the insertion point; e.g. -3 becomes position 2, so either branch
                            // keeps the order.
                            int index = cachedProxies.BinarySearch(data, RatingComparer);
                            if (index >= 0)
                            {
                                cachedProxies.Insert(index, data);
                            }
                            else
                            {
                                cachedProxies.Insert(~index, data);
                            }

                            StatsCollector.Instance.IncreaseStats(StatType.PROXIES_OLD_SET, 1);
                            StatsCollector.Instance[StatType.LAST_PROXY_CACHE_UPDATE] = DateTime.Now;
                            ((ProxyUsingData)data.UsingData).IsProcessing = true;
                            forAdding.Add((ProxyUsingData)data.UsingData);
                        }

                        // The marked rows are written now and are also queued below, so
                        // ProcessProxies writes them again on the next pass.
                        GlobalManager.NewDataManager.UpdateProxies(forAdding);
                    }
                }
            }

            // Taken after the cache lock is released, so the two locks are never nested here.
            lock (usingDataToUpdate)
            {
                usingDataToUpdate.AddRange(forAdding);
            }
        }

        private static IEnumerable<Proxy> GetDataFromDatabase(int count)
        {
            return GlobalManager.NewDataManager.SelectProxies(count);
        }

        public List<Proxy> GetProxiesFromCache(int limit)
        {
            List<Proxy> result = new List<Proxy>();
            lock (cachedProxies)
            {
                if (cachedProxies.Count > 0)
                {
                    // Proxies whose Data has EmptyCheck set are taken first and ignore the limit,
                    // so the result can be longer than limit; ToList snapshots them so Remove does
                    // not disturb the enumeration.
                    foreach (Proxy dead in (from o in cachedProxies
                                            where o != null && o.Data != null && o.Data.EmptyCheck
                                            select o).ToList())
                    {
                        result.Add(dead);
                        cachedProxies.Remove(dead);
                    }

                    // Then takes up to limit entries from the front; e.g. limit 5 with 3 left
                    // takes 3.
                    int length = Math.Min(limit, cachedProxies.Count);
                    result.AddRange(cachedProxies.GetRange(0, length));
                    cachedProxies.RemoveRange(0, length);
                    // Only the entries taken by position are subtracted from the stat, not the
                    // EmptyCheck ones.
                    StatsCollector.Instance.IncreaseStats(StatType.PROXIES_OLD_SET, -length);
                }
            }

            // UsedProxyIds is static and filled under its own lock, and Contains is a linear scan,
            // so the cost rises as the list grows.
            lock (UsedProxyIds)
            {
                foreach (Proxy prox in result)
                {
                    if (!UsedProxyIds.Contains(prox.Id))
                    {
                        UsedProxyIds.Add(prox.Id);
                    }
                }
            }

            return result;
        }

        public void AddNewProxies(List<Proxy> proxies)
        {
            // A null list is ignored; an empty one adds nothing.
            if (proxies == null)
            {
                return;
            }

            lock (newProxies)
            {
                newProxies.AddRange(proxies);
            }
        }

        public void AddUsingDataForUpdate(List<ProxyUsingData> proxies)
        {
            lock (usingDataToUpdate)
            {
                foreach (ProxyUsingData proxyUsingData in proxies)
                {
                    // Clears the processing flag before queueing; a null list throws here.
                    proxyUsingData.IsProcessing = false;
                }

                usingDataToUpdate.AddRange(proxies);
            }
        }

        public void ClearAll()
        {
            // Each list is cleared under its own lock in turn, so other threads can run between
            // the clears.
            IsPause = true;

            lock (newProxies)
            {
                newProxies.Clear();
            }

            lock (usingDataToUpdate)
            {
                usingDataToUpdate.Clear();
            }

            lock (cachedProxies)
            {
                cachedProxies.Clear();
            }

            IsPause = false;
        }

        private bool HasNewProxiesOfResource(int rid)
        {
            // Takes no lock itself; MakeIn calls it while holding the lock on newProxies.
            return newProxies.Any(p => p.ParentResourceId == rid);
        }
    }
}
