/*
 * Runs as a background stream that, after a short sleep on each Main pass, writes queued new
 * proxies to the database, then writes pending usage updates, then tops up an in-memory cache of
 * proxies kept sorted by a rating comparer. Other threads add work through AddNewProxies and
 * AddUsingDataForUpdate and take proxies through GetProxiesFromCache. The input list, the update
 * list and the cache are each locked separately wherever this class touches them. Before
 * inserting, the queued proxies are filtered or old stored proxies deleted according to
 * per-resource flags, and only proxies the data manager reports as unique are inserted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonTypes;
using NLog;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Statistics;
using CyneRex.StreamManager;
using Global;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Managers
{
    public class ProxyProcessingManager :BaseStream
    {
        /// <summary>
        /// Starting target size for the cache; each refresh replaces it with the processor thread
        /// count.
        /// </summary>
        private int _cacheVolume = 1000;
        private readonly List<Proxy> _inputNewProxyList = new List<Proxy>();
        private readonly List<ProxyUsingData> _usingDatasForUpdate = new List<ProxyUsingData>();
        /// <summary>
        /// Keeps _proxyCache ordered so BinarySearch can find each insertion point.
        /// </summary>
        private static readonly ProxyRatingComparer _prComparer = new ProxyRatingComparer();

        public List<Proxy> ProxyCache => _proxyCache;
        private readonly List<Proxy> _proxyCache = new List<Proxy>();        
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        public int CountOfProxies
        {
            // Asked of the data manager on every read rather than stored.
            get => GlobalManager.NewDataManager.SelectCountOfProxies(null);
        }
        public bool IsNeedReinitProxyIds { get; set; }
        /// <summary>
        /// Static, so it is shared by all instances; it collects the ids of every proxy handed out
        /// by GetProxiesFromCache.
        /// </summary>
        private static readonly List<long> _ids = new List<long>();

        public ProxyProcessingManager(StreamManager parentStreamManager) : base(parentStreamManager)
        {
            IsNeedReinitProxyIds = true;
        }
        
        protected override void Prepearing()=> taskQueue.Enqueue(new object());

        protected override void Main()
        {
            // The three steps run in order, so proxies inserted on this pass can already be
            // selected when the cache is refilled.
            if (Variables.IsClosePending)
                return;
            Thread.Sleep(1111);
            ProcessingNewProxies();
            UpdateProxies();
            RefreshProxyCache();
        }

        private void ProcessingNewProxies()
        {
            // The lock is held through all the database work below, so AddNewProxies callers wait
            // until the pass ends.
            lock (_inputNewProxyList)
            {
                if (_inputNewProxyList.Count == 0)
                    return;
                using (new MyProfilerHelper(ProxyChecker2StringResources.обработка_новых_проксей))
                {
                    var newListForDb = new List<Proxy>();
                    var oldRes = GlobalManager.NewDataManager.GetDeleteOldResources();
                    var deleteList = new HashSet<Resource>();
                    // For a resource with UseRes false, its queued proxies are dropped. Otherwise
                    // the first queued proxy of that resource decides what happens: the resource
                    // is collected for bulk deletion when IsDeleteOldFromDead is 1, or else its
                    // stored proxies are deleted if it has any. The break means each resource is
                    // handled once per pass.
                    foreach (var rs in oldRes)
                    {
                        if (rs.UseRes==false)
                        {
                            var res = rs;
                            _inputNewProxyList.RemoveAll(p => p.ParentResourceId == res.RID);
                        }
                        else
                        {
                            foreach (var pr in _inputNewProxyList)
                            {
                                if (pr.ParentResourceId == rs.RID)
                                {
                                    if (rs.IsDeleteOldFromDead == 1)
                                        deleteList.Add(rs);
                                    else
                                    {
                                        if (GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> {rs.RID}) <=0)
                                            break;
                                        GlobalManager.NewDataManager.DeleteProxies(new List<int>(){rs.RID}, false);
                                    }
                                    break;
                                }    
                            }
                        }
                    }
                    // Bulk-deletes stored proxies of the collected resources, handing over a copy
                    // of the alive id list.
                    GlobalManager.NewDataManager.DeleteProxiesFromAnyResource(deleteList.Select(res=>res.RID).ToList(),GlobalManager.PCManager.CopyOfAliveListIds);
                    // Only resources flagged IsDeleteOldFromAlive that still have queued proxies
                    // after the UseRes filtering are cleared from the alive list.
                    var deleteResFromAlive= oldRes.Where(p => p.IsDeleteOldFromAlive == 1).Select(p=>p.RID).Where(rid=>_inputNewProxyList.Any(pr => pr.ParentResourceId == rid)).ToArray();
                    if (deleteResFromAlive.Any())
                    {
                        GlobalManager.PCManager.ClearAliveList(deleteResFromAlive);
                    }
                    using (new MyProfilerHelper(ProxyChecker2StringResources.обновим_список_ids_уникальными_пр))
                        newListForDb.AddRange(GlobalManager.NewDataManager.FilterUniqueProxies(_inputNewProxyList));
                    // The queue is emptied before the insert, so proxies are not kept if a stop is
                    // requested or the insert throws.
                    _inputNewProxyList.Clear();
                    if (newListForDb.Count == 0)
                        return;
                    if (isStop) return;
                    try
                    {
                        GlobalManager.NewDataManager.InsertProxies(newListForDb);
                    }
                    catch (System.Exception ex)
                    {
                        // An insert failure is only logged at debug level and the pass continues.
                        _log.Debug(ProxyChecker2StringResources.ошибка_в_proxyprocessingmanagerpr, ex.Message, ex.StackTrace);
                    }
                }
            }
        }

        private void UpdateProxies()
        {
            lock (_usingDatasForUpdate)
            {
                if (_usingDatasForUpdate.Count == 0)
                    return;
                using (new MyProfilerHelper(ProxyChecker2StringResources.обновление_информации_проксей))
                {
                    // Takes a copy and clears the list, all under the lock, which stays held
                    // during the database write.
                    var proxies = new List<ProxyUsingData>(_usingDatasForUpdate);
                    _usingDatasForUpdate.Clear();
                    GlobalManager.NewDataManager.UpdateProxies(proxies);
                }
            }
        }

        private void RefreshProxyCache()
        {
            if (GlobalManager.ProxiesProvider.IsNeedPauseForChecker)
                return;
            // A thread count of zero means the cache is not refilled.
            _cacheVolume = GlobalManager.PCManager.ProcessorSettings.ThreadCount;
            if (_cacheVolume == 0)
                return;
            var usingDataListForUpdate = new List<ProxyUsingData>();
            lock (_proxyCache)
            {
                // Only the shortfall is fetched: a target of 50 with 30 cached requests 20
                // proxies.
                if (_proxyCache.Count < _cacheVolume)
                using (new MyProfilerHelper(ProxyChecker2StringResources.пополнение_кэша))
                {
                    foreach (var pr in SelectTopProxies(_cacheVolume-_proxyCache.Count))
                    {
                        // When no equal item exists, BinarySearch returns the complement of the
                        // insertion point; otherwise the new proxy goes in at the found index.
                        // Either way the list stays sorted.
                        var i = _proxyCache.BinarySearch(pr, _prComparer);
                        if (i < 0)
                            _proxyCache.Insert(~i, pr);
                        else 
                            _proxyCache.Insert(i, pr);
                        // Marks each proxy placed in the cache as processing and links its usage
                        // data to the proxy id.
                        pr.UsingData.IsProcessing=true;
                        pr.UsingData.ParentProxyId = pr.Id;
                        usingDataListForUpdate.Add(pr.UsingData);
                    }

                    // These usage records are written here and are also queued below, so the next
                    // UpdateProxies pass writes them again.
                    GlobalManager.NewDataManager.UpdateProxies(usingDataListForUpdate);
                }
            }
            lock (_usingDatasForUpdate)
                _usingDatasForUpdate.AddRange(usingDataListForUpdate);
        }

        private static IEnumerable<Proxy> SelectTopProxies(int maxCount) => GlobalManager.NewDataManager.SelectProxies(maxCount);

        public List<Proxy> GetProxiesFromCache(int limit)
        {
            var ret = new List<Proxy>();
            lock (_proxyCache)
            {
                if (_proxyCache.Count>0)
                {
                    // Every cached proxy with Data.EmptyCheck set is returned regardless of the
                    // limit. Up to limit more are then taken from the front of the sorted cache.
                    // With 2 flagged proxies, 10 others and a limit of 5, the call returns 7.
                    // ToList takes a snapshot because items are removed inside the loop.
                    foreach (var pr in _proxyCache.Where(o=>o != null && o.Data!=null && o.Data.EmptyCheck).ToList())
                    {
                        ret.Add(pr);
                        _proxyCache.Remove(pr);
                    }
                    var min = System.Math.Min(limit, _proxyCache.Count);
                    ret.AddRange(_proxyCache.GetRange(0, min));
                    _proxyCache.RemoveRange(0,min);
                }
            }

            // Adds each returned id to _ids unless it is already there.
            foreach (var pr in ret)
            {
                if (!_ids.Contains(pr.Id))
                    _ids.Add(pr.Id);
            }
            return ret;
        }

        public void AddNewProxies(List<Proxy> proxies)
        {
            if (proxies == null)
                return;
            lock (_inputNewProxyList)
                _inputNewProxyList.AddRange(proxies);
        }

        public void AddUsingDataForUpdate(List<ProxyUsingData> proxies)
        {
            lock (_usingDatasForUpdate)
            {
                // Returned usage records are marked as no longer processing before they are queued
                // for the next write.
                foreach (var pr in proxies)
                    pr.IsProcessing = false;
                _usingDatasForUpdate.AddRange(proxies);
            }
        }

        public void ClearAll()
        {
            // The stream is paused while each list is emptied under its own lock.
            IsPause = true;
            lock (_inputNewProxyList)
                _inputNewProxyList.Clear();
            lock (_usingDatasForUpdate)
                _usingDatasForUpdate.Clear();
            lock (_proxyCache)
                _proxyCache.Clear();
            IsPause = false;
        }
    }
}
