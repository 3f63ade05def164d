/*
 * Runs as a background stream loop that moves proxies between in-memory queues and the database.
 * On each pass it waits about 1.1 s, then writes queued new proxies to the database, then flushes
 * queued usage updates, then tops up a rating-sorted cache. Other threads feed it through
 * AddNewProxies and AddUsingDataForUpdate, and take proxies with GetProxiesFromCache. Every shared
 * list is guarded by locking on that list itself. The issued-id list and the reinit flag are
 * static, so all instances share them.
 */
using NLog;
using ProxyChecker2.Managers.Database;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyneRex.StreamManager;
using Global.Statistics;
using CommonTypes;


namespace ProxyChecker2.Managers
{
    public class ProxyProcessingManager : BaseStream
    {
        public List<Proxy> ProxyCache
        {
            get
            {
                return proxyCacheList;
            }
        }

        public int CountOfProxies
        {
            get
            {
                // Queried from the database on every read; the value is not cached.
                return ((DataManager)GlobalManager.NewDataManager).SelectCountOfProxies();
            }
        }

        public bool IsNeedReinitProxyIds
        {
            get
            {
                return needReinitProxyIds;
            }
            set
            {
                needReinitProxyIds = value;
            }
        }

        protected override void Prepearing()
        {
            // Puts one placeholder item into taskQueue before the loop starts.
            taskQueue.Enqueue(new object());
        }

        protected override void Main()
        {
            // A pending close skips the whole pass, including any database writes.
            if (Global.Variables.IsClosePending)
            {
                return;
            }

            // This fixed delay paces the loop.
            Thread.Sleep(1111);
            // New proxies are saved first and usage data second. FillProxyCache then refills, and
            // the usage data it queues is flushed on the next pass.
            ProcessNewProxies();
            UpdateUsingData();
            FillProxyCache();
        }

        private void ProcessNewProxies()
        {
            // The whole method holds the newProxies lock, including its database calls, so
            // AddNewProxies blocks until the batch is done.
            lock (newProxies)
            {
                if (newProxies.Count == 0)
                {
                    return;
                }

                // AlivesCount counts every queued proxy before filtering; Alives further down
                // counts only those left to insert.
                Global.Statistics.StatsCollector.Instance.IncreaseStats(Global.Statistics.StatType.AlivesCount,
                newProxies.Count);

                using (var profiler = new MyProfilerHelper("proxyProcessingManager add new"))
                {
                    List<Proxy> valuesForAdd = new List<Proxy>();

                    //удаляем прокси старого респурса, у которых новые пришли в alives
                    List<Resource> res = ((DataManager)GlobalManager.NewDataManager).GetDeleteOldResources();
                    HashSet<Resource> resOfDelete = new HashSet<Resource>();
                    // If a resource is not in use, its queued proxies are dropped. Otherwise the
                    // first queued proxy from it decides what happens. With IsDeleteOldFromDead ==
                    // 1 the resource is collected for the bulk delete below. Without it, its
                    // existing database proxies are deleted now. The break means each resource is
                    // handled at most once.
                    foreach (Resource r1 in res)
                    {
                        if (!r1.UseRes)
                        {
                            newProxies.RemoveAll(p => p.ParentResourceId == r1.RID);
                            continue;
                        }

                        foreach (Proxy pr in newProxies)
                        {
                            if (pr.ParentResourceId == r1.RID)
                            {
                                if (r1.IsDeleteOldFromDead == 1)
                                {
                                    resOfDelete.Add(r1);
                                    break;
                                }

                                if (((DataManager)GlobalManager.NewDataManager).SelectCountOfProxies(new List<int>() { r1.RID }) > 0)
                                {
                                    ((DataManager)GlobalManager.NewDataManager).DeleteProxies(new List<int>() { r1.RID }, false);
                                }
                                break;
                            }
                            
                        }
                    }


                    ((DataManager)GlobalManager.NewDataManager).DeleteProxiesFromAnyResource(resOfDelete.Select(r =>
                                   {
                                       return r.RID;
                                   }).ToList(),
                        ((ProxyCheckingManager)GlobalManager.PCManager).CopyOfAliveListIds
                   );


                    //чистка alivelist
                    int[] resourcesIds = res.Where((p) => p.IsDeleteOldFromAlive == 1).Select(p => p.RID).Where((x) =>
                        {
                            return newProxies.Any((pr) =>
                            {
                                return pr.ParentResourceId == x;
                            });
                        }
                    ).ToArray();


                    if (resourcesIds.Any())
                    {
                        ((ProxyCheckingManager)GlobalManager.PCManager).ClearAliveList(resourcesIds);
                    }
                    //чистка alivelist



                    using (var p = new MyProfilerHelper("FilterUniqueProxies"))
                    {
                        valuesForAdd.AddRange(((DataManager)GlobalManager.NewDataManager).FilterUniqueProxies(newProxies));
                    }
                    // The queue is emptied here whatever happens next. Proxies filtered out,
                    // skipped on stop, or lost to an insert error are not kept.
                    newProxies.Clear();

                    if (valuesForAdd.Count == 0)
                    {
                        return;
                    }

                    // Checked after the queue is cleared, so a stop discards this batch.
                    if (isStop)
                    {
                        return;
                    }

                    Global.Statistics.StatsCollector.Instance.IncreaseStats(Global.Statistics.StatType.Alives,
                        valuesForAdd.Count);

                    try
                    {

                        ((DataManager)GlobalManager.NewDataManager).InsertProxies(valuesForAdd);
                    }
                    catch (Exception exception)
                    {
                        // Insert failures are only logged at Debug level, and the batch is not
                        // re-queued.
                        logger.Debug("Error add new proxies in DB", exception.Message, exception.StackTrace);

                    }

                }
            }
        }

        private void UpdateUsingData()
        {
            lock (usingDataList)
            {
                if (usingDataList.Count == 0)
                {
                    return;
                }

                using (var profiler = new MyProfilerHelper("proxyProcessingManager usingData"))
                {
                    // A snapshot is taken and the list is cleared before the update, so the update
                    // sends exactly what was queued so far.
                    List<ProxyUsingData> var = new List<ProxyUsingData>(usingDataList);
                    usingDataList.Clear();
                    ((DataManager)GlobalManager.NewDataManager).UpdateProxies(var);
                }
            }
        }

        private void FillProxyCache()
        {
            // No refill while the provider asks the checker to pause.
            if (((ProxyProvider)GlobalManager.ProxiesProvider).IsNeedPauseForChecker)
            {
                return;
            }

            // The cache target equals the checker's thread count; zero disables refilling.
            targetProxyCount = ((ProxyCheckingManager)GlobalManager.PCManager).ProcessorSettings.ThreadCount;
            if (targetProxyCount == 0)
            {
                return;
            }

            List<ProxyUsingData> newUsingData = new List<ProxyUsingData>();

            lock (proxyCacheList)
            {
                // Only the shortfall is requested. For example, with 50 threads and 30 cached, 20
                // are fetched.
                if (proxyCacheList.Count < targetProxyCount)
                {
                    using (var profiler = new MyProfilerHelper("proxyProcessingManager _proxiesForCheku"))
                    {
                        //берем из бд 
                        foreach (Proxy p in GetProxiesFromSQL(targetProxyCount - proxyCacheList.Count))
                        {
                            // Keeps the cache sorted by ratingComparer, which requires the list to
                            // already be in that order. A found index inserts beside the equal
                            // item, and a negative result is complemented (~) to get the insertion
                            // point.
                            var p1 = proxyCacheList.BinarySearch(p, ratingComparer);
                            if (p1 >= 0)
                            {
                                proxyCacheList.Insert(p1, p);
                            }
                            else
                            {
                                proxyCacheList.Insert(~p1, p);
                            }

                            Global.Statistics.StatsCollector.Instance.IncreaseStats(Global.Statistics.StatType.SQLProxies, 1);
                            Global.Statistics.StatsCollector.Instance[Global.Statistics.StatType.ConcurrentSqlProxiesCount] = DateTime.Now;
                            // Marked as processing and saved at once. The same data is also queued
                            // below, so it is written again on the next pass.
                            p.UsingData.IsProcessing = true;
                            newUsingData.Add(p.UsingData);
                        }

                        ((DataManager)GlobalManager.NewDataManager).UpdateProxies(newUsingData);
                    }
                }
            }

            lock (usingDataList)
            {
                usingDataList.AddRange(newUsingData);
            }
        }

        private static IEnumerable<Proxy> GetProxiesFromSQL(int limit)
        {
            return GlobalManager.NewDataManager.SelectProxies(limit);
        }



        /// <summary>
        /// Every cached proxy whose Data.EmptyCheck is set is returned regardless of limit, plus up
        /// to limit more from the front. For example, limit 10 and 15 cached with 2 empty-check
        /// proxies returns 12 and leaves 3. A negative limit makes GetRange throw.
        /// </summary>
        public List<Proxy> GetProxiesFromCache(int limit)
        {
            List<Proxy> searchedProxies = new List<Proxy>();

            lock (proxyCacheList)
            {
                if (proxyCacheList.Count > 0)
                {
                    foreach (Proxy proxy in proxyCacheList.Where(o => o != null && o.Data != null && o.Data.EmptyCheck).ToList())
                    {
                        searchedProxies.Add(proxy);
                        proxyCacheList.Remove(proxy);
                    }
                
               

                    int maxAmout = Math.Min(limit, proxyCacheList.Count);

                    searchedProxies.AddRange(proxyCacheList.GetRange(0, maxAmout));

                    proxyCacheList.RemoveRange(0, maxAmout);

                    // Only the front-taken count is subtracted from SQLProxies; the empty-check
                    // ones are not.
                    Global.Statistics.StatsCollector.Instance.IncreaseStats(Global.Statistics.StatType.SQLProxies, -maxAmout);
                }
            }



            // Records every id ever handed out in the shared static list, skipping duplicates.
            // Nothing in this code removes ids from it.
            lock (issuedProxyIds)
            {
                foreach (Proxy p in searchedProxies)
                {
                    if (!issuedProxyIds.Contains(p.Id))
                    {
                        issuedProxyIds.Add(p.Id);
                    }
                }
            }
            return searchedProxies;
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

            lock (usingDataList)
            {
                foreach (ProxyUsingData data in proxies)
                {
                    // Clears the processing flag before queuing, so the next database update marks
                    // these proxies as free again.
                    data.IsProcessing = false;
                }


                usingDataList.AddRange(proxies);
            }
        }

        public void ClearAll()
        {
            // IsPause is raised while the lists are emptied. The issued-id list is not cleared.
            IsPause = true;
            lock (newProxies)
            {
                newProxies.Clear();
            }

            lock (usingDataList)
            {
                usingDataList.Clear();
            }

            lock (proxyCacheList)
            {
                proxyCacheList.Clear();
            }
            IsPause = false;
        }



        #region statics 

        static ProxyProcessingManager()
        {
            ratingComparer = new ProxyRatingComparer();
            logger = LogManager.GetCurrentClassLogger();
            issuedProxyIds = new List<long>();
        }
        #endregion

        List<Proxy> newProxies = new List<Proxy>();
        List<ProxyUsingData> usingDataList = new List<ProxyUsingData>();

        #region Private fields

        /// <summary>
        /// Static, so the flag is shared by every instance.
        /// </summary>
        private static bool needReinitProxyIds = false;

        private static ProxyRatingComparer ratingComparer;

        /// <summary>
        /// Sorted by ratingComparer, and guarded by locking on itself.
        /// </summary>
        private List<Proxy> proxyCacheList = new List<Proxy>();

        /// <summary>
        /// Set from the thread count on each fill pass.
        /// </summary>
        private int targetProxyCount;

        private static List<long> issuedProxyIds;

        static NLog.Logger logger;
        #endregion
    }
}
