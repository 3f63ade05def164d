/*
 * Keeps the in-memory set of resources and moves each one between lists guarded by syncRoot.
 * Loaded or added resources wait in waitingQueue. The periodic Main pass moves forced, due and
 * auto-added ones into readyQueue, up to 10 at a time. GetNextResource hands them out one by one
 * and records a per-domain time, and ReturnResource reschedules a resource or completes a pending
 * delete. The Check loop runs an auto-search when every threshold allows: it picks a proxy,
 * downloads a search page through it and turns matched URLs into new resources, then later keeps
 * those that yielded proxies and deletes the rest. Load must set isLoaded before Main or Check
 * does any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;

using Global;
using Global.Browser;
using CommonTypes;

using CyneRex.StreamManager;
using CyneRex.InterfacesLibrary.Enums.Http;

using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Statistics;

namespace ProxyChecker2.Managers
{
    public partial class ResourceQueueManager : BaseStream
    {
        /// <summary>
        /// Raised by CallManualLoadProgress when a manual load starts, after each manual resource
        /// is returned, and when it finishes or is aborted; Progress is in tenths of a percent,
        /// from 0 to 1000.
        /// </summary>
        public event EventHandler<ManualLoadProgressInfoEventArgs> ManualLoadProgress;

        /// <summary>
        /// While true, GetNextResource takes from manualQueue instead of readyQueue, CheckResources
        /// refuses an auto-search and Main skips auto-added resources; set by StartManualLoading
        /// and cleared by ManualLoadEndUse or AbortManualLoad.
        /// </summary>
        public bool IsManualLoad { get; set; }

        /// <summary>
        /// Сами ресурсы
        /// </summary>
        public List<Resource> Resources { get; } = new List<Resource>();

        /// <summary>
        /// Counts every registered resource, whether in use or not and whatever its last download
        /// result.
        /// </summary>
        public int CountOfResources { get { return Resources.Count; } }

        /// <summary>
        /// Counts resources whose last download ended in Success; for example, five resources with
        /// three successful downloads give 3.
        /// </summary>
        public int CountOfAliveResources
        {
            get
            {
                // Taken so AddResource or DeleteResources cannot change the list while it is
                // enumerated.
                lock (syncRoot)
                {
                    int result = 0;
                    Resources.ForEach(r => result += r.LastState == Resource.LastDownloadResultState.Success ? 1 : 0);
                    return result;
                }
            }
        }

        public long BytesDownloaded { get; set; }

        /// <summary>
        /// Turns on the auto-search gate in CheckResources and the auto-added pass in Main, and
        /// decides in ProcessAutoSearchResults whether productive auto-found resources are kept or
        /// deleted.
        /// </summary>
        public bool AutoAddingSource { get; set; }

        /// <summary>
        /// Проверка доступных ресурсов
        /// Автоматическое пополнение ресурсов
        /// </summary>
        private void Check()
        {
            // The loop ends only when Global.Variables.IsClosePending is set; each pass pauses
            // three seconds before doing anything.
            while (true)
            {
                if (Global.Variables.IsClosePending)
                    break;

                Thread.Sleep(3000);
                // Refreshed on every pass so a change to IsLogAutoSearch takes effect on the next
                // cycle.
                autoSearchLogger.IsActive = GlobalManager.PCSettings.IsLogAutoSearch;
                // Earlier search results are settled on every pass, even when the gates below stop
                // a new search.
                ProcessAutoSearchResults();

                if (!CheckResources())
                    continue;

                List<Resource> newRecources;
                lock (syncRoot)
                {
                    // Candidate sources for a search proxy are resources in use that hold proxies
                    // and for which TryGetProxyServiceName fails.
                    newRecources = (from o in Resources where o.UseRes && o.ProxyCount > 0 && !ResourceDownloadInstance.TryGetProxyServiceName(o, out _) select o).ToList();
                }

                // With no such resource, the proxy comes from the lists downloaded from
                // proxySourceUrls, starting with the first URL.
                Proxy proxy = newRecources.Count == 0 ? GetRandomProxy(0) : GetRandomResourceProxy(newRecources);

                if (proxy != null)
                {
                    // Null means the page answered with a code other than 200; an exception during
                    // the search yields the list collected so far instead.
                    List<Resource> serchList = GetAutoResourses(proxy);
                    if (serchList != null)
                    {
                        AddAutoResources(serchList);
                    }
                }
            }
        }

        /// <summary>
        /// Проверяет, нужен ли автопоиск ресурсов
        /// </summary>
        /// <returns></returns>
        private bool CheckResources()
        {
            // Returns true only when every gate passes. Each gate logs its inputs and outcome
            // before deciding, so the log shows which one stopped the search. Any exception counts
            // as no search.
            try
            {
                autoSearchLogger.Write(LookupString(32752));
                autoSearchLogger.Write(string.Format(LookupString(32800), AutoAddingSource, isLoaded, IsManualLoad, AutoAddingSource && isLoaded && !IsManualLoad));
                if (!AutoAddingSource || !isLoaded || IsManualLoad)
                    return false;

                int alive = GlobalManager.PCManager.AliveListCount;
                int limit = GlobalManager.PCSettings.ProxiesLimitForPause;
                autoSearchLogger.Write(string.Format(LookupString(32966), limit, alive, limit == 0 || limit >= alive));
                // A limit of 0 turns this gate off; with limit 100, 150 alive proxies stop the
                // search and 80 let it go on.
                if (limit != 0 && limit < alive)
                    return false;

                // The count is compared with CountProxiesAutoStop, and the search goes on only
                // while it does not exceed that setting.
                int active = GlobalManager.NewDataManager.SelectCountOfProxies(null);
                int proxiesAutoStop = GlobalManager.PCSettings.CountProxiesAutoStop;
                autoSearchLogger.Write(string.Format(LookupString(33122), proxiesAutoStop, active, proxiesAutoStop >= active));
                // Unlike the pause limit, zero does not turn this gate off: a threshold of 0
                // allows a search only when the count is also 0.
                if (proxiesAutoStop < active)
                    return false;

                int count = GlobalManager.NewDataManager.AllResourcesCount;
                int resourcesAutoStop = GlobalManager.PCSettings.CountResourcesAutoStop;
                autoSearchLogger.Write(string.Format(LookupString(33272), resourcesAutoStop, count, resourcesAutoStop >= count));
                if (resourcesAutoStop < count)
                    return false;

                int ready = GlobalManager.NewDataManager.ReadyCount;
                int toCheckAutoStop = GlobalManager.PCSettings.CountProxiesToCheckAutoStop;
                autoSearchLogger.Write(string.Format(LookupString(33426), toCheckAutoStop, ready, toCheckAutoStop >= ready));
                if (toCheckAutoStop < ready)
                    return false;

                // The last two gates read the queues, so they run under syncRoot.
                lock (syncRoot)
                {
                    autoSearchLogger.Write(string.Format(LookupString(33596), readyQueue.Count, readyQueue.Count == 0));
                    // A resource already waiting in readyQueue means downloads are still pending,
                    // so no search is started.
                    if (readyQueue.Count != 0)
                        return false;

                    // Waiting resources that are due and in use would soon be moved by Main, so
                    // they also block the search.
                    int waiting = waitingQueue.Count(o => o.NextDownloadTime < DateTime.Now && o.UseRes);
                    autoSearchLogger.Write(string.Format(LookupString(33716), waiting, waiting <= 0));
                    if (waiting > 0)
                        return false;
                }

                autoSearchLogger.Write(LookupString(33832));
                return true;
            }
            catch (Exception e)
            { logger.Debug(e, LookupString(33906)); }

            return false;
        }

        /// <summary>
        /// Разбор результатов автопоиска: ресурсы с прокси остаются, остальные удаляются
        /// </summary>
        private void ProcessAutoSearchResults()
        {
            try
            {
                autoSearchLogger.Write(LookupString(34000));
                lock (syncRoot)
                {
                    // One timestamp serves both for expiring history and as the history key for
                    // URLs recorded in this pass.
                    DateTime now = DateTime.Now;
                    // One day: history entries older than this are dropped.
                    TimeSpan waitTime = new TimeSpan(1, 0, 0, 0);

                    // Expiring an entry also removes its URLs from autoSearchUrls, so a URL that
                    // gave no proxies can be accepted again a day later; ToList is needed because
                    // keys are removed inside the loop.
                    foreach (DateTime time in autoSearchHistory.Keys.Where(o => now - o > waitTime).ToList())
                    {
                        if (autoSearchHistory[time].Any())
                            autoSearchLogger.Write(string.Format(LookupString(34056), string.Join(LookupString(28524), autoSearchHistory[time])));

                        foreach (string url in autoSearchHistory[time])
                        {
                            // IndexOfValue searches the values in order and removes only the first
                            // RID stored with that URL.
                            int index = autoSearchUrls.IndexOfValue(url);
                            if (index >= 0)
                                autoSearchUrls.RemoveAt(index);
                        }
                        autoSearchHistory.Remove(time);
                    }

                    // Only auto-added resources whose NextDownloadTime is now or later are
                    // settled; ReturnResource moves that time forward after use when UseRes is
                    // set.
                    List<Resource> checkedResources = autoAddedResources.Values.Where(resource => resource.NextDownloadTime >= DateTime.Now).ToList();
                    List<Resource> toDelete = new List<Resource>();
                    List<Resource> toAdd = new List<Resource>();

                    foreach (Resource resource in checkedResources)
                    {
                        // Clearing AutoAdded makes a kept resource behave like a regular one, so
                        // ReturnResource sends it to waitingQueue from now on.
                        resource.AutoAdded = false;
                        // A resource is productive when at least one proxy is stored under its
                        // RID.
                        if (GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> { resource.RID }) != 0)
                        {
                            toAdd.Add(resource);
                        }
                        else
                        {
                            // Recording the barren RID makes AddAutoResources reject it until its
                            // history entry expires.
                            if (!autoSearchUrls.ContainsKey(resource.RID))
                            {
                                autoSearchUrls.Add(resource.RID, resource.URI.AbsoluteUri);
                                if (!autoSearchHistory.ContainsKey(now))
                                    autoSearchHistory.Add(now, new List<string>());
                                autoSearchHistory[now].Add(resource.URI.AbsoluteUri);
                            }
                            toDelete.Add(resource);
                        }
                        // Each settled resource leaves autoAddedResources whatever the outcome, so
                        // it is judged only once.
                        autoAddedResources.Remove(resource.RID);
                    }

                    if (toDelete.Any())
                        autoSearchLogger.Write(string.Format(LookupString(34110), string.Join(LookupString(28524), toDelete.Select(o => o.URI.AbsoluteUri))));

                    Resource.DeleteResourcesFromDb(toDelete);

                    // With AutoAddingSource off, only productive resources marked RssAdded are
                    // kept; every other productive one is deleted from the database as well.
                    if (AutoAddingSource)
                    {
                        // AddResources registers and saves them and puts those with UsingState
                        // false into waitingQueue.
                        AddResources(toAdd);
                        if (toAdd.Any())
                            autoSearchLogger.Write(string.Format(LookupString(34154), string.Join(LookupString(28524), toAdd.Select(o => o.URI.AbsoluteUri))));
                    }
                    else
                    {
                        List<Resource> rssResources = toAdd.Where(r => r.RssAdded).ToList();
                        if (rssResources.Count > 0)
                        {
                            AddResources(rssResources);
                            // After this line toAdd holds only the non-RSS resources, which are
                            // deleted below.
                            toAdd.RemoveAll(rssResources.Contains);
                            if (rssResources.Any())
                                autoSearchLogger.Write(string.Format(LookupString(34256), string.Join(LookupString(28524), rssResources.Select(o => o.URI.AbsoluteUri))));
                        }

                        Resource.DeleteResourcesFromDb(toAdd);
                        if (toAdd.Any())
                            autoSearchLogger.Write(string.Format(LookupString(34368), string.Join(LookupString(28524), toAdd.Select(o => o.URI.AbsoluteUri))));
                    }
                }
                autoSearchLogger.Write(LookupString(34482));
            }
            catch (Exception e)
            {
                logger.Debug(e, LookupString(34540));
            }
        }

        /// <summary>
        /// Добавление найденных автопоиском ресурсов
        /// </summary>
        /// <param name="resList"></param>
        public void AddAutoResources(List<Resource> resList)
        {
            // The passed list is filtered in place, so after the call the caller's list holds only
            // the accepted resources.
            try
            {
                autoSearchLogger.Write(string.Format(LookupString(34640), resList.Count));
                lock (syncRoot)
                {
                    // Walking backwards lets RemoveAt run without shifting items not yet visited.
                    // A RID that is already registered, already pending or recorded as barren is
                    // dropped; the rest go into autoAddedResources, where Main later picks them
                    // up.
                    for (int i = resList.Count - 1; i >= 0; i--)
                    {
                        Resource res = resList[i];
                        if (allResources.ContainsKey(res.RID) || autoAddedResources.ContainsKey(res.RID) || autoSearchUrls.ContainsKey(res.RID))
                            resList.RemoveAt(i);
                        else
                            autoAddedResources.Add(res.RID, res);
                    }
                    autoSearchLogger.Write(string.Format(LookupString(34714), resList.Count));

                    // A copy of the accepted resources is saved while the lock is still held.
                    List<Resource> toSave = resList.ToList();
                    autoSearchLogger.Write(string.Format(LookupString(34780), toSave.Count));
                    Resource.SaveResourcesToDb(toSave);
                }
                autoSearchLogger.Write(LookupString(34846));
            }
            catch (Exception e)
            {
                logger.Debug(e, LookupString(34900));
            }
        }

        /// <summary>
        /// Поиск новых ресурсов по адресу прокси
        /// </summary>
        private List<Resource> GetAutoResourses(Proxy proxy)
        {
            List<Resource> result = new List<Resource>();
            try
            {
                autoSearchLogger.Write(LookupString(34996));
                // Matches of this pattern in the first downloaded page are collected into the
                // cookie string for later requests.
                Regex cookieRegex = new Regex(LookupString(35048));
                // The value is 0, 1 or 2: 0 and 1 choose the first branch, so it is taken two
                // times in three, and 2 chooses the second.
                int engine = Rnd.Next(0, 3);
                int responseCode = 0;
                string page = string.Empty;

                if (engine <= 1)
                {
                    string url = string.Format(LookupString(35100), proxy.Ip, proxy.Port);
                    autoSearchLogger.Write(LookupString(35186) + url);
                    // The stored cookies go with the request; on the first call they are empty.
                    page = DownloadPage(url, out responseCode, googleCookies);
                    // Cookies are collected only while the field is empty, each match followed by
                    // a separator, so later searches reuse the first set.
                    if (string.IsNullOrEmpty(googleCookies))
                    {
                        foreach (Match match in cookieRegex.Matches(page))
                            googleCookies = googleCookies + match.Value + LookupString(12888);
                    }
                }
                else if (engine == 2)
                {
                    string url = string.Format(LookupString(35238), proxy.Ip, proxy.Port);
                    autoSearchLogger.Write(LookupString(35320) + url);
                    page = DownloadPage(url, out responseCode, bingCookies);
                    if (string.IsNullOrEmpty(bingCookies))
                    {
                        foreach (Match match in cookieRegex.Matches(page))
                            bingCookies = bingCookies + match.Value + LookupString(12888);
                    }
                }

                autoSearchLogger.Write(string.Format(LookupString(35368), responseCode));
                autoSearchLogger.Trace(LookupString(35414) + page);
                // Any code other than 200 returns null, so Check adds nothing from this search.
                if (responseCode != 200)
                    return null;

                MatchCollection matches;
                MatchCollection defaultMatches;
                if (engine <= 1)
                {
                    // Both the configured and the default pattern are applied; either may be null,
                    // and AddMatchedResources ignores a null collection.
                    matches = GlobalManager.PCSettings.RegexGoogleObj?.Matches(page);
                    defaultMatches = GlobalManager.PCSettings.DefaultRegexGoogleObj?.Matches(page);
                }
                else
                {
                    matches = GlobalManager.PCSettings.RegexBingObj?.Matches(page);
                    defaultMatches = GlobalManager.PCSettings.DefaultRegexBingObj?.Matches(page);
                }

                AddMatchedResources(result, matches);
                AddMatchedResources(result, defaultMatches);
                autoSearchLogger.Write(string.Format(LookupString(35440), result.Count));
            }
            catch (Exception e)
            {
                logger.Debug(e, LookupString(35516));
            }
            return result;
        }

        /// <summary>
        /// Создает ресурсы по найденным адресам
        /// </summary>
        private static void AddMatchedResources(List<Resource> resources, MatchCollection matches)
        {
            if (matches == null)
                return;

            foreach (Match match in matches)
            {
                string value = match.Value;
                Uri uri;
                // A match becomes a resource only when it parses as an absolute URI, is not on the
                // black list and is not already in the list. This folds duplicates found by both
                // patterns into one.
                if (Uri.TryCreate(value, UriKind.Absolute, out uri) && !GlobalManager.ResourceBlackList.IsEntry(value) && !resources.Any(r => r.URI == uri))
                {
                    // Settings start from the predefined defaults for the enum's default value,
                    // and the auto-search settings from PCSettings are applied on top.
                    CommonTypes.ResourceSettings resourceSettings = CommonTypes.ResourceSettings.CreatePredefined(default(ProvidedProxyTypeEnum));
                    resourceSettings = CommonTypes.ResourceSettings.Apply(resourceSettings, GlobalManager.PCSettings.ResourceSettingsAuto);
                    resourceSettings.URI = uri;

                    // The label is added once, even if the auto settings already carry it.
                    string label = LookupString(35612);
                    if (!resourceSettings.Labels.Contains(label))
                        resourceSettings.Labels.Add(label);

                    CommonTypes.ProxySettings proxySettings = CommonTypes.ProxySettings.CreatePredefined(default(ProvidedProxyTypeEnum));
                    proxySettings = CommonTypes.ProxySettings.Apply(proxySettings, GlobalManager.PCSettings.ProxySettingsAuto);

                    // AutoAdded marks the resource for ReturnAutoAddedResource and
                    // ProcessAutoSearchResults.
                    resources.Add(new Resource { ResourceSettings = resourceSettings, ProxySettings = proxySettings, AutoAdded = true });
                }
            }
        }

        /// <summary>
        /// Случайный прокси из списков для поиска
        /// </summary>
        private Proxy GetRandomProxy(int index = 0)
        {
            try
            {
                autoSearchLogger.Write(string.Format(LookupString(35624), index, searchProxies.Count));
                Proxy proxy = null;

                // The list is filled only while it is empty and is not cleared here, so later
                // calls reuse the proxies from the first successful source.
                if (searchProxies.Count == 0)
                {
                    int responseCode = 0;
                    string page = DownloadPage(proxySourceUrls[index], out responseCode, "");
                    foreach (Match match in new Regex(LookupString(10500)).Matches(page))
                    {
                        // Each match is parsed in its own try, so an entry that does not parse is
                        // skipped and the rest are still added.
                        try
                        {
                            // Each match is split on the separator into an IP address and a port.
                            string[] parts = match.Value.Split(new string[] { LookupString(35770) }, StringSplitOptions.RemoveEmptyEntries);
                            Proxy newProxy = new Proxy();
                            newProxy.Ip = IPAddress.Parse(parts[0]);
                            newProxy.Port = int.Parse(parts[1]);
                            newProxy.DefineId();
                            searchProxies.Add(newProxy);
                        }
                        catch
                        {
                        }
                    }
                }

                if (searchProxies.Count > 0)
                {
                    int i = random.Next(0, searchProxies.Count);
                    autoSearchLogger.Write(string.Format(LookupString(35776), i, searchProxies.Count));
                    proxy = searchProxies[i];
                }
                else if (index + 1 < proxySourceUrls.Count)
                {
                    proxy = GetRandomProxy(index + 1);
                }

                autoSearchLogger.Write(string.Format(LookupString(35872), proxy != null ? proxy.ProxyAddressStr : LookupString(35914)));
                return proxy;
            }
            catch (Exception e)
            {
                logger.Debug(e, LookupString(35926));
            }
            return null;
        }

        /// <summary>
        /// Случайный прокси одного из ресурсов
        /// </summary>
        private Proxy GetRandomResourceProxy(List<Resource> resources)
        {
            try
            {
                // The caller passes a non-empty list, so the index is always valid; the data
                // manager may still return null, and a placeholder is logged for it.
                int index = random.Next(0, resources.Count);
                Proxy proxy = GlobalManager.NewDataManager.GetRandomProxy(resources[index].RID, random);
                autoSearchLogger.Write(string.Format(LookupString(36018), proxy != null ? proxy.ProxyAddressStr : LookupString(36100), resources[index].URI.AbsoluteUri));
                return proxy;
            }
            catch (Exception e)
            {
                logger.Debug(e, LookupString(36116));
            }
            return null;
        }

        /// <summary>
        /// Загрузка страницы напрямую
        /// </summary>
        private string DownloadPage(string url, out int responseCode, string cookies = "")
        {
            // On failure the error is logged and not thrown. The result is then whatever
            // DownloadDirectly wrote into the page text and the code, or an empty string and 0 if
            // it wrote nothing.
            string result = string.Empty;
            responseCode = 0;
            bool isError = false;
            try
            {
                ParseData parseData = new ParseData();
                parseData.HttpMethod = default(HttpMethod);
                parseData.Responce = 3;
                parseData.TargetAddress = url;
                // Thirty seconds, in milliseconds.
                parseData.Timeout = 30000;
                parseData.Cookies = cookies;
                // A new Guid in the name gives every download its own cookie file in the trash
                // folder.
                parseData.CookieFile = string.Format(LookupString(11234), GlobalSettings.TrashFolder, Guid.NewGuid());

                ResourceDownloadInstance.DownloadDirectly(parseData, out result, out _, out responseCode, out isError, out _, out _, false, false, null, true);
                // An error flag is turned into an exception only so that it is logged by the catch
                // below.
                if (isError)
                    throw new Exception(LookupString(36210));
            }
            catch (Exception e)
            {
                logger.Debug(LookupString(36282), e.Message, e.StackTrace);
            }
            return result;
        }

        protected override void Prepearing()
        {
            // Enqueues a single placeholder object into the inherited taskQueue.
            taskQueue.Enqueue(new object());
        }

        /// <summary>
        /// Заполнение очереди готовых к загрузке ресурсов
        /// </summary>
        protected override void Main()
        {
            // Fills readyQueue up to 10 entries in this order: forced resources first, then due
            // waiting ones, then auto-added ones. The pause sets the pace of each call.
            Thread.Sleep(1234);

            if (Global.Variables.IsClosePending || !isLoaded || isStop)
                return;

            lock (syncRoot)
            {
                if (readyQueue.Count >= 10)
                    return;

                // Forced resources are looked at only when the waiting or auto-added list is
                // non-empty.
                if (waitingQueue.Count == 0 && autoAddedResources.Count == 0)
                    return;

                // A forced resource moves only if it is still registered, so a deleted one stays
                // in forcedQueue. The loop runs backwards so RemoveAt is safe, and the resource
                // also leaves waitingQueue so it cannot be queued twice.
                for (int i = forcedQueue.Count - 1; i >= 0; i--)
                {
                    if (isStop)
                        return;

                    if (allResources.ContainsKey(forcedQueue[i].RID))
                    {
                        Resource resource = forcedQueue[i];
                        AddToReadyQueue(resource);
                        forcedQueue.RemoveAt(i);
                        waitingQueue.Remove(resource);
                        if (readyQueue.Count >= 10)
                            break;
                    }
                }

                if (readyQueue.Count >= 10)
                    return;

                for (int i = 0; i < waitingQueue.Count; i++)
                {
                    Resource resource = waitingQueue[i];
                    string domain = resource.ResourceSettings.URI.Host;
                    // Resources not yet due or not in use stay where they are.
                    if (resource.NextDownloadTime >= DateTime.Now || !resource.UseRes)
                        continue;

                    if (isStop)
                        return;

                    // After GetNextResource hands out a resource, other resources of the same host
                    // wait DomainLockTime seconds; file resources ignore this. With 30 seconds and
                    // a hand-out at time T, the host is eligible again after T+30 s, and the
                    // expired lock is removed.
                    if (!resource.IsFile && domainLocks.ContainsKey(domain))
                    {
                        TimeSpan lockTime = TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime);
                        if (domainLocks[domain] + lockTime >= DateTime.Now)
                            continue;
                        domainLocks.Remove(domain);
                    }

                    bool isReadyEntry = false;
                    // Only one resource per domain may sit in readyQueue at a time; the queued
                    // resource's Domain is compared with the URI host.
                    readyQueue.ForEach(r => isReadyEntry = isReadyEntry || r.Domain == domain);
                    if (!isReadyEntry)
                    {
                        if (isStop)
                            return;

                        AddToReadyQueue(resource);
                        // Stepping i back makes up for the removed element, so the next resource
                        // is not skipped.
                        waitingQueue.RemoveAt(i);
                        i--;
                        if (readyQueue.Count >= 10)
                            break;
                    }
                }

                if (readyQueue.Count >= 10)
                    return;

                // Auto-added resources are scheduled only while auto-search is on and no manual
                // load runs.
                if (AutoAddingSource && !IsManualLoad)
                {
                    // The keys are copied because entries are removed inside the loop.
                    foreach (int rid in autoAddedResources.Keys.ToList())
                    {
                        Resource resource = autoAddedResources[rid];
                        string domain = resource.ResourceSettings.URI.Host;
                        if (resource.NextDownloadTime >= DateTime.Now)
                            continue;

                        if (!resource.UseRes)
                            continue;

                        if (isStop)
                            return;

                        if (!resource.IsFile && domainLocks.ContainsKey(domain))
                        {
                            TimeSpan lockTime = TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime);
                            if (domainLocks[domain] + lockTime >= DateTime.Now)
                                continue;
                            domainLocks.Remove(domain);
                        }

                        bool isReadyEntry = false;
                        readyQueue.ForEach(r => isReadyEntry = isReadyEntry || r.Domain == domain);
                        if (isReadyEntry)
                            continue;

                        if (isStop)
                            return;

                        AddToReadyQueue(resource);
                        autoAddedResources.Remove(rid);
                        if (readyQueue.Count >= 10)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Сохранение ресурсов перед завершением работы
        /// </summary>
        public void Save()
        {
            // Pending deletions are written first, then every resource is inserted and updated,
            // and finally the data manager writes its file.
            AfterAbortOperations();
            GlobalManager.NewDataManager.InsertResources(Resources);
            GlobalManager.NewDataManager.UpdateResources(Resources);
            GlobalManager.NewDataManager.WriteToFile();
        }

        /// <summary>
        /// Загрузка ресурсов при старте прграммы
        /// </summary>
        public void Load()
        {
            string oldMessage = string.Empty;
            // The splash message is swapped for the loading text and put back afterwards.
            if (Program.Splash != null)
            {
                oldMessage = Program.Splash.Message;
                Program.Splash.Message = Т("[ResourceQueueManager - JNu2gCqs8JAScLC3x8yg]");
            }
            using (MyProfilerHelper mph = new MyProfilerHelper("Resources.cs - Load"))
            {
                GlobalManager.NewDataManager.ReadFromFile();
                foreach (Resource _p in GlobalManager.NewDataManager.GetAllResources())
                {
                    // Auto-added resources are not restored, so search results that were never
                    // settled are dropped on restart.
                    if (_p.AutoAdded)
                        continue;

                    LoadResource(_p);
                }
            }
            if (Program.Splash != null)
                Program.Splash.Message = oldMessage;

            // Only now may Main and Check do work; both return early until this is set.
            isLoaded = true;
            GlobalManager.PPManager.IsNeedReinitProxyIds = true;
        }

        /// <summary>
        /// Действия после остановки монитора
        /// </summary>
        public void AfterAbortOperations()
        {
            // deleteQueue is not cleared here, so calling this again deletes the same resources
            // again.
            if (deleteQueue.Count > 0)
                Resource.DeleteResourcesFromDb(deleteQueue);
        }

        #region Операции с массивом ресурсов

        /// <summary>
        /// Проверяет новые ресурсы и возвращает только те, которых в менеджере нет
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public List<Resource> GetNewResources(List<Resource> resources)
        {
            // Returns the resources whose RID is not registered. If that RID waits in deleteQueue,
            // the queued object is returned instead and taken out of the queue, which cancels its
            // pending delete; for example, a deleted resource with RID 7 that is still queued
            // comes back as the same object.
            lock (syncRoot)
            {
                List<Resource> result = new List<Resource>();
                foreach (Resource res in resources)
                {
                    if (!allResources.TryGetValue(res.RID, out _))
                    {
                        bool contains = false;
                        for (int i = deleteQueue.Count - 1; i >= 0; i--)
                            if (deleteQueue[i].RID == res.RID)
                            {
                                result.Add(deleteQueue[i]);
                                deleteQueue.RemoveAt(i);
                                contains = true;
                                break;
                            }

                        if (!contains)
                            result.Add(res);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Отобрать ресурсы по имени
        /// </summary>
        public List<Resource> GetAdsResourcesByName(string name)
        {
            lock (syncRoot)
            {
                // Selects non-anonymous resources whose AnonymousName equals the given name; an
                // empty or null name matches nothing.
                return Resources.Where(r => !r.IsAnonymous &&
                    !string.IsNullOrEmpty(r.AnonymousName) && r.AnonymousName == name).ToList();
            }
        }

        /// <summary>
        /// Добавление ресурсов в конец очереди
        /// </summary>
        /// <param name="resources"></param>
        /// <returns></returns>
        public int AddResources(List<Resource> resources)
        {
            // A null list throws and an empty list returns 0 without taking the lock.
            if (resources == null)
                throw new ArgumentNullException(Т("[ResourceQueueManager - AmLKQHqTodmAMRjbS6cv]"));

            if (resources.Count == 0)
                return 0;

            lock (syncRoot)
            {
                List<Resource> list = new List<Resource>();
                foreach (Resource res in resources)
                {
                    // Every input is queued, saved and counted, whether or not AddResource
                    // registered it or skipped it as already known.
                    AddResource(res);
                    // Resources whose UsingState is false go to waitingQueue; the others are only
                    // registered.
                    if (!res.UsingState)
                        AddToFixedQueue(res);

                    list.Add(res);
                }
                Resource.SaveResourcesToDb(list);
                return list.Count;
            }
        }

        /// <summary>
        /// Добавление ресурса в общий список
        /// </summary>
        /// <param name="res"></param>
        private void AddResource(Resource res)
        {
            // The lock is re-entrant, so callers that already hold syncRoot can call this. A RID
            // already present leaves both collections unchanged.
            lock (syncRoot)
            {
                if (allResources.ContainsKey(res.RID))
                    return;

                Resources.Add(res);
                allResources.Add(res.RID, res);
            }
        }

        /// <summary>
        /// Добавление ресурса в очередь ожидания
        /// </summary>
        private void AddToFixedQueue(Resource res)
        {
            // waitingQueue stays ordered by nextDownloadComparer; callers hold syncRoot while
            // calling this.
            InsertSorted(waitingQueue, res, nextDownloadComparer);
        }

        /// <summary>
        /// Добавление ресурса в очередь готовых к загрузке
        /// </summary>
        private void AddToReadyQueue(Resource res)
        {
            // readyQueue stays ordered by priorityComparer, and GetNextResource always takes its
            // first element.
            InsertSorted(readyQueue, res, priorityComparer);
        }

        /// <summary>
        /// Возврат ресурса, добавленного автопоиском
        /// </summary>
        private void ReturnAutoAddedResource(Resource res)
        {
            lock (syncRoot)
            {
                // A resource that ProcessAutoSearchResults kept is now registered, so it goes to
                // waitingQueue; otherwise it returns to autoAddedResources to be settled.
                if (Resources.Contains(res))
                {
                    AddToFixedQueue(res);
                    return;
                }

                if (!autoAddedResources.ContainsKey(res.RID))
                    autoAddedResources.Add(res.RID, res);
            }
        }

        /// <summary>
        /// Вставка ресурса в отсортированный список
        /// </summary>
        private static void InsertSorted(List<Resource> list, Resource res, IComparer<Resource> comparer)
        {
            // A negative result is the complement of the insertion point, so -3 inserts at index
            // 2; when an equal element is found, the new one goes in before it.
            int index = list.BinarySearch(res, comparer);
            if (index < 0)
            {
                list.Insert(~index, res);
                return;
            }
            list.Insert(index, res);
        }

        /// <summary>
        /// Добавление загруженного ресурса
        /// </summary>
        private void LoadResource(Resource res)
        {
            lock (syncRoot)
            {
                // A resource already registered or waiting to be deleted is ignored.
                if (allResources.TryGetValue(res.RID, out _))
                    return;

                if (deleteQueue.Contains(res))
                    return;

                AddResource(res);
                InsertSorted(waitingQueue, res, priorityComparer);
            }
        }

        /// <summary>
        /// Проверяет есть ли ресурс в очереди на удаление
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        public bool IsContainsInDeleteList(Resource resource)
        {
            return deleteQueue.Contains(resource);
        }

        /// <summary>
        /// Удаление ресурсов 
        /// </summary>
        /// <param name="resources"></param>
        public void DeleteResources(List<Resource> resources)
        {
            // Unknown resources are ignored. Resources sitting in waitingQueue or readyQueue are
            // taken out of every list and deleted from the database at once. The others are
            // unregistered and kept in deleteQueue until ReturnResource or AfterAbortOperations
            // deletes them. Either way the host's domain lock is cleared.
            if (resources == null || resources.Count == 0)
                return;

            List<Resource> toFile = new List<Resource>();
            List<Resource> toDelete = new List<Resource>();

            lock (syncRoot)
            {
                foreach (Resource p in resources)
                {
                    if (Resources.Contains(p))
                    {
                        if (waitingQueue.Contains(p) || readyQueue.Contains(p))
                            toFile.Add(p);
                        else
                            toDelete.Add(p);
                    }
                }

                if (toFile.Count > 0)
                {
                    foreach (Resource res in toFile)
                    {
                        Resources.Remove(res);
                        allResources.Remove(res.RID);
                        if (waitingQueue.Contains(res))
                            waitingQueue.Remove(res);

                        if (readyQueue.Contains(res))
                            readyQueue.Remove(res);

                        domainLocks.Remove(res.ResourceSettings.URI.Host);
                    }
                }

                if (toDelete.Count > 0)
                {
                    foreach (var del in toDelete)
                    {
                        Resources.Remove(del);
                        allResources.Remove(del.RID);
                        domainLocks.Remove(del.ResourceSettings.URI.Host);
                    }
                    deleteQueue.AddRange(toDelete);
                }
            }
            if (toFile.Count > 0)
            {
                // The database delete runs after the lock is released.
                Resource.DeleteResourcesFromDb(toFile);
            }
        }

        /// <summary>
        /// Возвращает ресурс в очередь ожидания
        /// </summary>
        /// <param name="resource"></param>
        public void ReturnResource(Resource resource)
        {
            if (resource == null)
                throw new ArgumentNullException(Т("[ResourceQueueManager - 6dpgKMqTHoF0syMmvloY]"));

            lock (syncRoot)
            {
                // A resource deleted while it was handed out is now removed from the database and
                // is not queued again.
                if (deleteQueue.Contains(resource))
                {
                    Resource.DeleteResourcesFromDb(new List<Resource> { resource });
                    deleteQueue.Remove(resource);
                    return;
                }
                // The next download moves forward by DownloadTimeout, so a 10-minute timeout makes
                // the resource due 10 minutes after its return; when UseRes is false the time is
                // left unchanged.
                if (resource.UseRes)
                    resource.NextDownloadTime = DateTime.Now + resource.DownloadTimeout;

                if (resource.AutoAdded)
                    ReturnAutoAddedResource(resource);
                else
                    AddToFixedQueue(resource);
            }

            // Manual progress is counted outside the lock; after the last manual resource comes
            // back, ManualLoadEndUse leaves manual mode.
            if (IsManualLoad && manualLoadResources.Contains(resource))
            {
                manualLoadedCount++;
                CallManualLoadProgress();
                ManualLoadEndUse();
            }
        }

        /// <summary>
        /// Вернуть ресурсы на скачивание
        /// </summary>
        /// <param name="list"></param>
        public void ForceDownloadForResources(List<Resource> list)
        {
            // Each resource is made usable, due now and queued for Main, which moves forced
            // resources before anything else.
            lock (syncRoot)
            {
                foreach (Resource r in list)
                {
                    r.UseRes = true;
                    r.NextDownloadTime = DateTime.Now;
                    forcedQueue.Add(r);
                }
            }
        }

        /// <summary>
        /// Ищет ресурс по идентификатору
        /// </summary>
        /// <returns></returns>
        public Resource GetResourceById(int rid)
        {
            lock (syncRoot)
            {
                return allResources.TryGetValue(rid, out Resource resource) ? resource : null;
            }
        }

        /// <summary>
        /// Следующий ресурс на проверку
        /// </summary>
        /// <returns></returns>
        public Resource GetNextResource()
        {
            // Takes the head of the active queue and records the hand-out time for its host,
            // replacing any earlier entry; it returns null when the queue is empty.
            lock (syncRoot)
            {
                List<Resource> collection =
                    IsManualLoad ? manualQueue : readyQueue;

                if (collection.Count > 0)
                {
                    Resource _resource = collection[0];

                    string currDomain = _resource.ResourceSettings.URI.Host;
                    collection.RemoveAt(0);
                    // The old entry is removed first because Dictionary.Add throws on a duplicate
                    // key.
                    if (domainLocks.ContainsKey(currDomain))
                        domainLocks.Remove(currDomain);

                    // A resource with an empty host gets no domain lock.
                    if (currDomain != "")
                        domainLocks.Add(currDomain, DateTime.Now);

                    return _resource;
                }
                return null;
            }
        }

        #endregion

        #region Событие загрузки ресурсов

        /// <summary>
        /// Вызывает события о ходе загрузки ресурсов
        /// </summary>
        /// <param name="start"></param>
        /// <param name="finish"></param>
        private void CallManualLoadProgress(bool start = false, bool finish = false)
        {
            // Progress is per mille with integer division: 3 of 8 gives 1000*3/8 = 375, and a
            // total of 0 gives 0.
            if (ManualLoadProgress == null)
                return;
            int progress;
            if (manualLoadTotal == 0)
                progress = 0;
            else
                progress = 1000 * manualLoadedCount / manualLoadTotal;

            ManualLoadProgress(this, new ManualLoadProgressInfoEventArgs { IsStarting = start, IsFinish = finish, Progress = progress });
        }

        /// <summary>
        /// Действия выполняемые после использования ресурса
        /// </summary>
        private void ManualLoadEndUse()
        {
            if (!IsManualLoad)
                return;

            // Reaching the total ends manual mode and raises the finish event.
            if (manualLoadedCount >= manualLoadTotal)
            {
                IsManualLoad = false;
                CallManualLoadProgress(false, true);
            }
        }

        /// <summary>
        /// Начинает ручную загрузку ресурсов
        /// </summary>
        /// <param name="resources"></param>
        public void StartManualLoading(List<Resource> resources)
        {
            // A call made while a manual load is running is ignored; the start event is raised
            // before the counters are reset.
            if (IsManualLoad)
                return;

            CallManualLoadProgress(true);
            manualLoadedCount = 0;
            manualLoadTotal = resources.Count;

            manualQueue.Clear();
            // manualQueue is used up by GetNextResource, while manualLoadResources keeps the full
            // set so ReturnResource can recognise returns.
            manualQueue.AddRange(resources);
            manualLoadResources.Clear();
            manualLoadResources.AddRange(resources);

            IsManualLoad = true;

            CallManualLoadProgress();
        }

        /// <summary>
        /// Прервать ручную загрузку ресурсов
        /// </summary>
        public void AbortManualLoad()
        {
            if (!IsManualLoad)
                return;
            // Leftover entries in manualQueue stay, but GetNextResource goes back to readyQueue.
            IsManualLoad = false;
            CallManualLoadProgress(false, true);
        }

        #endregion

        /// <summary>
        /// Every message, pattern, URL and separator in this class is obtained by passing its
        /// numeric id here.
        /// </summary>
        private static string LookupString(int id)
        {
            return Lookups.R3NLsyaINudBOoUeno.UV6uMvciCT(id);
        }

        #region Параметры событий

        public class ManualLoadProgressInfoEventArgs : EventArgs
        {
            public bool IsStarting { get; set; }

            public bool IsFinish { get; set; }

            /// <summary>
            /// From 0 to 1000, in tenths of a percent of the manual load.
            /// </summary>
            public int Progress { get; set; }
        }

        #endregion
    }
}
