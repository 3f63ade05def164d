/*
 * Keeps the set of proxy-list resources and moves each one through queues guarded by one lock:
 * registered resources wait in ResourcesInQ, Main moves due ones into ResourcesInProgress (at most
 * 10), consumers take them with GetNextResource and give them back with ReturnResource, which sets
 * the next due time and queues them again. AddAutoLoadingTask runs a three-second loop that looks
 * for new list pages by searching the web for a known proxy's ip:port and stores the found links
 * as auto-added candidates. CheckLoadingBufferStatus later keeps the candidates that yielded
 * proxies and deletes the rest. Load sets readyToAddAutoResource, which Main and ResumeWork both
 * require. Manual load mode makes GetNextResource serve manualLoadQueue instead and reports
 * progress in tenths of a percent.
 */
using CommonTypes.Helpers.AutoSearchLog;
using Global.Browser;
using Global.SpecialForms;
using NLog;
using ProxyChecker2.ProxyResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using ProxyChecker2.Proxies;
using ProxyChecker2.Configuration;
using ProxyChecker2.Statistics;
using System.Text.RegularExpressions;
using CyneRex.InterfacesLibrary.Enums.Http;
using CommonTypes;

namespace ProxyChecker2.Managers
{
    public partial class ResourceQueueManager : CyneRex.StreamManager.BaseStream
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seed lists that GetRandomProxy downloads by index when it has no cached proxies; it
        /// tries index 0 first and moves to the next index only when nothing could be parsed.
        /// </summary>
        private static readonly List<string> files_for_proxy = new List<string>()
        {
            "https://proxy-list-source-1.example/proxies.txt",
            "https://proxy-list-source-2.example/proxies.txt"
        };

        /// <summary>
        /// Guards every list and dictionary below. C# lock is reentrant, so helpers such as
        /// RegisterResource can lock again while the caller already holds it.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Every registered resource. ResourcesInInstance holds the same objects keyed by RID, and
        /// RegisterResource adds to both together, so a second resource with the same RID is
        /// ignored.
        /// </summary>
        private readonly List<Resource> resourceList = new List<Resource>();
        private readonly Dictionary<int, Resource> ResourcesInInstance = new Dictionary<int, Resource>();
        /// <summary>
        /// Resources waiting for their due time, kept in comparer order by UpdateSortedIndex; Main
        /// scans it from the front.
        /// </summary>
        private readonly List<Resource> ResourcesInQ = new List<Resource>();
        /// <summary>
        /// Resources handed to consumers through GetNextResource from index 0; Main stops filling
        /// it at 10 entries.
        /// </summary>
        private readonly List<Resource> ResourcesInProgress = new List<Resource>();
        /// <summary>
        /// Filled by ForceDownloadForResources. Main moves these first, skipping the due-time and
        /// domain checks, but only once their RID is registered.
        /// </summary>
        private readonly List<Resource> ResourcesToGet = new List<Resource>();
        /// <summary>
        /// Resources removed from the registry while they were handed out. Their database deletion
        /// waits until ReturnResource or AfterAbortOperations, and GetNewResources can take them
        /// back.
        /// </summary>
        private readonly List<Resource> ResourcesToDelete = new List<Resource>();
        /// <summary>
        /// Auto-found candidates keyed by RID. They are saved to the database but not registered
        /// until CheckLoadingBufferStatus finds that they produced proxies.
        /// </summary>
        private readonly SortedList<int, Resource> ResourcesIdForAutoAdd = new SortedList<int, Resource>();
        /// <summary>
        /// RID to URI of candidates dropped for having no proxies. AddAutoResources rejects these
        /// RIDs until the buffer sweep removes them a day later.
        /// </summary>
        private readonly SortedList<int, string> list_DownloadTime = new SortedList<int, string>();
        /// <summary>
        /// The same dropped URIs grouped by the time they were dropped, so the sweep can expire a
        /// whole group at once.
        /// </summary>
        private readonly Dictionary<DateTime, List<string>> buffer = new Dictionary<DateTime, List<string>>();
        /// <summary>
        /// Host to the time GetNextResource last handed out a resource of that host; Main uses it
        /// to hold other non-file resources of the host back for DomainLockTime seconds.
        /// </summary>
        private readonly Dictionary<string, DateTime> domain_selected = new Dictionary<string, DateTime>();

        /// <summary>
        /// Proxies parsed from the seed lists. The list is filled only while it is empty and is
        /// reused by later random picks.
        /// </summary>
        private List<Proxy> listOfProxsInSearchEngines = new List<Proxy>();
        private readonly Random random = new Random();

        /// <summary>
        /// Sent as the cookie string of later searches; each is built once from the links of the
        /// first response that contained any.
        /// </summary>
        private string preGoogle = string.Empty;
        private string preBing = string.Empty;

        /// <summary>
        /// Set at the end of Load; before that Main and ResumeWork do nothing.
        /// </summary>
        private bool readyToAddAutoResource;
        /// <summary>
        /// Number of manual-load resources returned so far; together with
        /// QuantityOfResourcesForCheck it gives the progress fraction.
        /// </summary>
        private int manualLoadedCount;
        private int QuantityOfResourcesForCheck;

        /// <summary>
        /// manualLoadQueue is consumed by GetNextResource, while manualLoadResources keeps the full
        /// set so ReturnResource can recognise members of the manual batch.
        /// </summary>
        List<Resource> manualLoadQueue = new List<Resource>();
        List<Resource> manualLoadResources = new List<Resource>();
        # endregion Fields

        #region Properties

        public event EventHandler<ManualLoadProgressInfoEventArgs> ManualLoadProgress;

        public bool IsManualLoad { get; set; }

        /// <summary>
        /// Returns the live internal list rather than a copy, so it changes as resources are added
        /// or deleted.
        /// </summary>
        public List<Resource> Resources
        {
            get { return resourceList; }
        }

        public int CountOfResources
        {
            get { return Resources.Count; }
        }

        /// <summary>
        /// Takes locker, so this count waits for resources being added or deleted.
        /// </summary>
        public int CountOfAliveResources
        {
            get
            {
                lock (locker)
                {
                    int result = 0;
                    // Counts resources whose last download succeeded; for example, five resources
                    // with three in Success give 3.
                    resourceList.ForEach(r => result += r.LastState == Resource.LastDownloadResultState.Success ? 1 : 0);
                    return result;
                }
            }
        }

        public long BytesDownloaded { get; set; }

        /// <summary>
        /// Gates the auto search in ResumeWork, the candidate branch of Main, and whether
        /// CheckLoadingBufferStatus keeps every productive candidate or only RSS ones.
        /// </summary>
        public bool AutoAddingSource { get; set; }

        #endregion Properties

        #region ResourceOperations

        /// <summary>
        /// Loops until close is pending. The buffer sweep runs on every pass, even when no search
        /// is needed, so finished candidates are still resolved. The search itself runs only when
        /// ResumeWork allows it.
        /// </summary>
        private void AddAutoLoadingTask()
        {
            while (!Global.Variables.IsClosePending)
            {
                Thread.Sleep(3000);

                // Copied on every pass, so a change in the settings takes effect without a
                // restart.
                autoSearchLogger.IsActive = GlobalManager.PCSettings.IsLogAutoSearch;

                CheckLoadingBufferStatus();

                if (!ResumeWork())
                {
                    continue;
                }

                List<Resource> workingResources;
                lock (locker)
                {
                    // The snapshot is taken under the lock so the slow search below runs without
                    // holding it. Only enabled resources that already yielded proxies qualify, and
                    // any resource for which TryGetProxyServiceName succeeds is left out.
                    workingResources = resourceList.Where(o => o.UseRes && o.ProxyCount > 0 && !ResourceDownloadInstance.TryGetProxyServiceName(o, out string proxyServiceName)).ToList();
                }

                // A proxy from the program's own working resources is preferred; with none, the
                // downloaded seed lists starting at index 0 are used.
                Proxy proxy = workingResources.Count == 0 ? GetRandomProxy(0) : GetRandomProxyFromResources(workingResources);
                if (proxy == null)
                {
                    continue;
                }

                // Returns null on a non-200 response and an empty list when nothing matched or the
                // search failed, so only the null case skips the add.
                var resources = ParceBings(proxy);
                if (resources == null)
                {
                    continue;
                }

                AddAutoResources(resources);
            }
        }

        /// <summary>
        /// Allows the search only when auto-adding is on, Load has finished, no manual load is
        /// running, every configured limit still holds, and the normal queue has no due or
        /// in-progress work. Each check is logged with its outcome, and any exception results in
        /// false.
        /// </summary>
        private bool ResumeWork()
        {
            try
            {
                autoSearchLogger.Write("Проверка необходимости включения Auto Search");
                autoSearchLogger.Write(string.Format("AutoAddingSource: {0}, ReadyToAddAutoResource: {1}, IsManualLoad: {2}, результат: {3}", AutoAddingSource, readyToAddAutoResource, IsManualLoad, AutoAddingSource && readyToAddAutoResource && !IsManualLoad));

                if (!AutoAddingSource || !readyToAddAutoResource || IsManualLoad)
                {
                    return false;
                }

                var dataManager = (Managers.Database.DataManager)GlobalManager.NewDataManager;

                int aliveCount = GlobalManager.PCManager.AliveListCount;
                autoSearchLogger.Write(string.Format("Лимит живых прокси для паузы: {0}, живых прокси: {1}, продолжаем: {2}",
                    GlobalManager.PCSettings.ProxiesLimitForPause, aliveCount,
                    GlobalManager.PCSettings.ProxiesLimitForPause == 0 || !(GlobalManager.PCSettings.ProxiesLimitForPause < aliveCount)));
                // A limit of zero disables this check. With a limit of 500, 600 alive proxies
                // pause the search, while exactly 500 lets it continue.
                if (GlobalManager.PCSettings.ProxiesLimitForPause != 0 && GlobalManager.PCSettings.ProxiesLimitForPause < aliveCount)
                {
                    return false;
                }

                int proxiesCount = dataManager.SelectCountOfProxies(null);
                autoSearchLogger.Write(string.Format("Лимит кол-ва прокси: {0}, кол-во прокси: {1}, продолжаем: {2}",
                    GlobalManager.PCSettings.CountProxiesAutoStop, proxiesCount,
                    GlobalManager.PCSettings.CountProxiesAutoStop >= proxiesCount));
                // The search continues while the count is at or under the limit; with a limit of
                // 10000 it stops at 10001 proxies.
                if (GlobalManager.PCSettings.CountProxiesAutoStop < proxiesCount)
                {
                    return false;
                }

                int resourcesCount = dataManager.AllResourcesCount;
                autoSearchLogger.Write(string.Format("Лимит кол-ва ресурсов: {0}, кол-во ресурсов: {1}, продолжаем: {2}",
                    GlobalManager.PCSettings.CountResourcesAutoStop, resourcesCount,
                    GlobalManager.PCSettings.CountResourcesAutoStop >= resourcesCount));
                if (GlobalManager.PCSettings.CountResourcesAutoStop < resourcesCount)
                {
                    return false;
                }

                int readyCount = dataManager.ReadyCount;
                autoSearchLogger.Write(string.Format("Лимит кол-ва прокси для проверки: {0}, готово к проверке: {1}, продолжаем: {2}",
                    GlobalManager.PCSettings.CountProxiesToCheckAutoStop, readyCount,
                    GlobalManager.PCSettings.CountProxiesToCheckAutoStop >= readyCount));
                if (GlobalManager.PCSettings.CountProxiesToCheckAutoStop < readyCount)
                {
                    return false;
                }

                // The last two checks read the shared queues, so they run under the lock, unlike
                // the database counts above.
                lock (locker)
                {
                    autoSearchLogger.Write(string.Format("Ресурсов в обработке: {0}, продолжаем: {1}", ResourcesInProgress.Count, ResourcesInProgress.Count == 0));

                    // пока есть ресурсы в обработке - даем им проработать
                    if (ResourcesInProgress.Count != 0)
                    {
                        return false;
                    }

                    // считаем кол-во готовых только активных ресурсов
                    int readyResourcesCount = resourceList.Count(o => o.NextDownloadTime < DateTime.Now && o.UseRes);
                    autoSearchLogger.Write(string.Format("Ресурсов, готовых к обработке: {0}, продолжаем: {1}", readyResourcesCount, readyResourcesCount <= 0));

                    if (readyResourcesCount > 0)
                    {
                        return false;
                    }
                }

                autoSearchLogger.Write("Auto Search необходим");

                return true;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "ResumeWork");
            }

            return false;
        }

        /// <summary>
        /// First expires buffer groups older than one day and frees their RIDs from
        /// list_DownloadTime. It then resolves candidates whose NextDownloadTime is not in the
        /// past, such as those already returned after a download. Candidates without proxies in the
        /// database are remembered and deleted; those with proxies are registered or deleted
        /// depending on AutoAddingSource.
        /// </summary>
        private void CheckLoadingBufferStatus()
        {
            try
            {
                autoSearchLogger.Write("Проверка буфера авто-добавленных ресурсов");
                lock (locker)
                {
                    DateTime time = DateTime.Now;
                    TimeSpan waitTime = new TimeSpan(1, 0, 0, 0);

                    // For example, a group stamped at 10:00 yesterday is older than one day at
                    // 10:01 today and is removed.
                    List<DateTime> keys = buffer.Keys.Where(key => time - key > waitTime).ToList();

                    foreach (DateTime key in keys)
                    {
                        if (buffer[key].Any()) autoSearchLogger.Write(string.Format("Удаление из буфера устаревших записей: {0}", string.Join("-_-", buffer[key])));

                        foreach (string uri in buffer[key])
                        {
                            // IndexOfValue searches by URI; a URI no longer present is skipped.
                            int index = list_DownloadTime.IndexOfValue(uri);
                            if (index < 0) continue;

                            list_DownloadTime.RemoveAt(index);
                        }

                        buffer.Remove(key);
                    }

                    List<Resource> readyResources = ResourcesIdForAutoAdd.Values.Where(resource => resource.NextDownloadTime >= DateTime.Now).ToList();

                    List<Resource> ResourcesToActualDelete = new List<Resource>();
                    List<Resource> ResourcesWithProxies = new List<Resource>();

                    foreach (Resource resource in readyResources)
                    {
                        // Cleared before the decision, so a candidate that gets registered later
                        // goes back to the queue through AddResInToQueue in ReturnResource instead
                        // of RequeueResource.
                        resource.AutoAdded = false;

                        if (((Managers.Database.DataManager)GlobalManager.NewDataManager).SelectCountOfProxies(new List<int>() { resource.RID }) != 0)
                        {
                            ResourcesWithProxies.Add(resource);
                        }
                        else
                        {
                            // Stores the RID and URI once and stamps the URI with this pass's
                            // time, so AddAutoResources rejects the RID for a day.
                            if (!list_DownloadTime.ContainsKey(resource.RID))
                            {
                                list_DownloadTime.Add(resource.RID, resource.URI.AbsoluteUri);

                                if (!buffer.ContainsKey(time))
                                {
                                    buffer.Add(time, new List<string>());
                                }

                                buffer[time].Add(resource.URI.AbsoluteUri);
                            }

                            ResourcesToActualDelete.Add(resource);
                        }

                        // Every resolved candidate leaves ResourcesIdForAutoAdd, whichever branch
                        // it took.
                        ResourcesIdForAutoAdd.Remove(resource.RID);
                    }

                    if (ResourcesToActualDelete.Any())
                    {
                        autoSearchLogger.Write(string.Format("Удаление ресурсов без прокси: {0}", string.Join("-_-", ResourcesToActualDelete.Select(r => r.URI.AbsoluteUri))));
                    }

                    Resource.DeleteResourcesFromDb(ResourcesToActualDelete);

                    if (AutoAddingSource)
                    {
                        AddResources(ResourcesWithProxies);

                        if (ResourcesWithProxies.Any())
                        {
                            autoSearchLogger.Write(string.Format("Добавление ресурсов с прокси: {0}", string.Join("-_-", ResourcesWithProxies.Select(r => r.URI.AbsoluteUri))));
                        }
                    }
                    else
                    {
                        // With auto-adding off, candidates marked RssAdded are still registered;
                        // all other productive candidates are deleted from the database.
                        List<Resource> rssResources = ResourcesWithProxies.Where(r => r.RssAdded).ToList();

                        if (rssResources.Count > 0)
                        {
                            AddResources(rssResources);
                            // Takes the registered RSS resources out of the list so the deletion
                            // below affects only the others.
                            ResourcesWithProxies.RemoveAll(rssResources.Contains);

                            if (rssResources.Any())
                            {
                                autoSearchLogger.Write(string.Format("Добавление RSS ресурсов с прокси: {0}", string.Join("-_-", rssResources.Select(r => r.URI.AbsoluteUri))));
                            }
                        }

                        Resource.DeleteResourcesFromDb(ResourcesWithProxies);

                        if (ResourcesWithProxies.Any())
                        {
                            autoSearchLogger.Write(string.Format("Удаление ресурсов с прокси: {0}", string.Join("-_-", ResourcesWithProxies.Select(r => r.URI.AbsoluteUri))));
                        }
                    }
                }

                autoSearchLogger.Write("Проверка буфера завершена");
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "CheckLoadingBufferStatus");
            }
        }

        /// <summary>
        /// Changes the caller's list: walking backwards, it removes resources whose RID is already
        /// registered, already a candidate, or blocked in list_DownloadTime, and records the rest
        /// as candidates before saving them. For example, RIDs [5, 7, 9] with 7 registered leave
        /// [5, 9]. Of two entries with the same RID, the later one is kept, because the earlier one
        /// finds it already recorded.
        /// </summary>
        public void AddAutoResources(List<Resource> resList)
        {
            try
            {
                autoSearchLogger.Write(string.Format("AddAutoResources! Count: {0}", resList.Count));

                lock (locker)
                {
                    // Iterating backwards keeps the unvisited indices valid after RemoveAt.
                    for (int i = resList.Count - 1; i >= 0; i--)
                    {
                        Resource iRes = resList[i];
                        if (ResourcesInInstance.ContainsKey(iRes.RID) || ResourcesIdForAutoAdd.ContainsKey(iRes.RID) || list_DownloadTime.ContainsKey(iRes.RID))
                        {
                            resList.RemoveAt(i);
                            continue;
                        }
                        ResourcesIdForAutoAdd.Add(iRes.RID, iRes);
                    }

                    autoSearchLogger.Write(string.Format("AddAutoResources! Count after remove: {0}", resList.Count));

                    List<Resource> resources = resList.ToList();

                    autoSearchLogger.Write(string.Format("AddAutoResources! Count after resList.ToList(): {0}", resources.Count));

                    Resource.SaveResourcesToDb(resources);
                }

                autoSearchLogger.Write("AddAutoResources END");

                return;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "AddAutoResources");

                return;
            }
        }

        /// <summary>
        /// Searches a web engine for "ip:port free proxy list" using the proxy's address as text
        /// and turns links in the results into new resources. Returns null when the status is not
        /// 200; otherwise it returns the list, which is empty on no matches or on an exception.
        /// </summary>
        private List<Resource> ParceBings(Proxy p)
        {
            List<Resource> functionOutpot = new List<Resource>();

            try
            {
                autoSearchLogger.Write("ParceBings");

                // Used only to collect links into preGoogle or preBing; the resources themselves
                // come from the configured regexes below.
                Regex linkParser = new Regex(@"\b(?:https?://|www\.)\S+\b");

                // Values 0 and 1 both lead to Google and 2 leads to Bing, so of the three possible
                // values two choose Google.
                int s = Rnd.Next(0, 3);

                int preResponce = 0;
                string preResult = string.Empty;

                switch (s)
                {
                    // for google
                    case 0:
                    case 1:
#region Google

                        {
                            string _url = string.Format(@"https://www.google.com/search?q={0}:{1}+free+proxy+list&pws=0&filter=0", p.Ip, p.Port);

                            autoSearchLogger.Write(@"https://www.google.com/search?q=ip:port+free+proxy+list url: " + _url);

                            preResult = GetData(_url, out preResponce, preGoogle);

                            // Filled only while empty. A response without links leaves it empty,
                            // and the next search tries again.
                            if (string.IsNullOrEmpty(preGoogle))
                            {
                                foreach (Match match in linkParser.Matches(preResult))
                                {
                                    preGoogle += match.Value + '\n';
                                }
                            }
                        }

                        break;
#endregion
                    // for bings
                    case 2:
#region Bing

                        {
                            string _url = string.Format(@"http://www.bing.com/search?q={0}:{1}+free+proxy+list&setlang=en-us", p.Ip, p.Port);
                            autoSearchLogger.Write(@"http://www.bing.com/search?q=ip:port+free+proxy+list url: " + _url);

                            preResult = GetData(_url, out preResponce, preBing);

                            if (string.IsNullOrEmpty(preBing))
                            {
                                foreach (Match match in linkParser.Matches(preResult))
                                {
                                    preBing += match.Value + '\n';
                                }
                            }
                        }
                        break;
#endregion
                }

                var result = preResult;
                int responce = preResponce;

                autoSearchLogger.Write(string.Format("preResponce: {0}", responce));
                autoSearchLogger.Trace("preResult: " + preResult);

                // A failed download leaves the status at 0, so it is rejected here along with
                // other non-200 codes.
                if (responce != 200)
                {
                    return null;
                }

                MatchCollection matches;
                MatchCollection defaultMatches;

                switch (s)
                {
                    case 0:
                    case 1:
                        // Both the configured and the default pattern are applied; a regex object
                        // that is not set yields null, which AddFromString ignores. URIs found by
                        // both patterns are deduplicated there.
                        matches = GlobalManager.PCSettings.RegexGoogleObj?.Matches(result);
                        defaultMatches = GlobalManager.PCSettings.DefaultRegexGoogleObj?.Matches(result);
                        break;
                    default:
                        matches = GlobalManager.PCSettings.RegexBingObj?.Matches(result);
                        defaultMatches = GlobalManager.PCSettings.DefaultRegexBingObj?.Matches(result);
                        break;
                }

                AddFromString(functionOutpot, matches);
                AddFromString(functionOutpot, defaultMatches);

                autoSearchLogger.Write(string.Format("functionOutpot.Count: {0}", functionOutpot.Count));
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "ParceBings");
            }

            return functionOutpot;
        }

        /// <summary>
        /// Each match becomes a resource unless it is not an absolute URI, is blacklisted, or has a
        /// URI already in the list. Settings start from the Unknown preset and take the auto-add
        /// settings on top. AutoAdded marks the result as a candidate, so ReturnResource passes it
        /// to RequeueResource and Load skips it.
        /// </summary>
        private static void AddFromString(List<Resource> list, object matchesObj)
        {
            if (matchesObj == null) return;

            MatchCollection matches = (MatchCollection)matchesObj;
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                Uri uri = default(Uri);
                var uriStr = match.Value;
                if (!Uri.TryCreate(uriStr, UriKind.Absolute, out uri) ||
                    GlobalManager.ResourceBlackList.IsEntry(uriStr) ||
                    list.Any(r => r.URI == uri)
                    )
                {
                    continue;
                }

                // 1. Создать настройки спарсенного ресурса
                var newResSettings = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.Unknown);

                // 2. Применить к нему общие + для авто-добавления
                newResSettings = ResourceSettings.Apply(newResSettings, GlobalManager.PCSettings.ResourceSettingsAuto);

                // 3. Задать спарсенный урл
                newResSettings.URI = uri;

                // The RSS label is added once, even when the auto settings already contain it.
                if (!newResSettings.Labels.Contains("RSS"))
                    newResSettings.Labels.Add("RSS");

                // 4. Также и для настроек проксей спарсенного ресурса
                var newProxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.Unknown);
                newProxySettings = ProxySettings.Apply(newProxySettings, GlobalManager.PCSettings.ProxySettingsAuto);

                // 5. Собрать готовый экземпляр
                Resource newRes = new Resource()
                {
                    ResourceSettings = newResSettings,
                    ProxySettings = newProxySettings,
                    AutoAdded = true
                };

                // 6. Добавить в список, чтобы потом на самом верху добавить в основной оный
                list.Add(newRes);
            }
        }

        private Proxy GetRandomProxy(int i = 0)
        {
            try
            {
                autoSearchLogger.Write(string.Format("GetRandomProxy. try: {0}, listOfProxsInSearchEngines.Count: {1}", i, listOfProxsInSearchEngines.Count));

                Proxy functionOutput = null;

                if (listOfProxsInSearchEngines.Count == 0)
                {
                    int responce = 0;
                    string data = GetData(files_for_proxy[i], out responce, "");

                    foreach (Match match in new Regex(@"\d{1,3}(?:\.\d{1,3}){3}:\d{1,5}").Matches(data))
                    {
                        try
                        {
                            string[] parts = match.Value.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                            Proxy proxy = new Proxy();
                            proxy.Ip = IPAddress.Parse(parts[0]);
                            proxy.Port = int.Parse(parts[1]);
                            proxy.DefineId();

                            listOfProxsInSearchEngines.Add(proxy);
                        }
                        catch
                        {
                        }
                    }
                }

                if (listOfProxsInSearchEngines.Count > 0)
                {
                    // The upper bound of Next is exclusive, so the index is always a valid
                    // position in the cache.
                    int newResourcesChosen = random.Next(0, listOfProxsInSearchEngines.Count);
                    autoSearchLogger.Write(string.Format("Выбран прокси с индексом {0} из {1}", newResourcesChosen, listOfProxsInSearchEngines.Count));
                    functionOutput = listOfProxsInSearchEngines[newResourcesChosen];
                }
                else if (i < files_for_proxy.Count)
                {
                    functionOutput = GetRandomProxy(i + 1);
                }

                autoSearchLogger.Write(string.Format("Результат генерации прокси: {0}", functionOutput != null ? functionOutput.ProxyAddressStr : "null"));

                return functionOutput;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "GetRandomProxy");
            }

            return null;
        }

        /// <summary>
        /// Picks one of the given resources at random and asks the data manager for a random proxy
        /// of that RID. The result is null when none is found or the call throws. The caller passes
        /// a non-empty list.
        /// </summary>
        private Proxy GetRandomProxyFromResources(List<Resource> resources)
        {
            try
            {
                int index = random.Next(0, resources.Count);
                Proxy proxy = GlobalManager.NewDataManager.GetRandomProxy(resources[index].RID, random);
                autoSearchLogger.Write(string.Format("Прокси {0} взят с ресурса {1}", proxy != null ? proxy.ProxyAddressStr : "null", resources[index].URI.AbsoluteUri));
                return proxy;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "GetRandomProxyFromResources");
            }

            return null;
        }

        /// <summary>
        /// Performs a GET with a 30-second timeout, the given cookie string and a new cookie file
        /// named by a Guid, so calls never share a file. Returns the body text and sets the status.
        /// An HTTP error is only logged: the text and status already received are still returned,
        /// and on other failures the text stays empty.
        /// </summary>
        private string GetData(string url, out int responce, string copyResult = "")
        {
            string backupReaponse = string.Empty;
            byte[] ByteData = new byte[0];
            responce = 0;
            bool isHttpError = false;

            try
            {
                Global.Browser.ParseData pd_inner = new Global.Browser.ParseData();
                pd_inner.HttpMethod = HttpMethod.GET;
                pd_inner.Responce = 3;
                pd_inner.TargetAddress = url;
                pd_inner.Timeout = 30000;
                pd_inner.Cookies = copyResult;
                pd_inner.CookieFile = string.Format("{0}\\{1}.txt", Global.GlobalSettings.TrashFolder, Guid.NewGuid());

                ResourceDownloadInstance.DownloadDirectly(pd_inner, out backupReaponse, out ByteData, out responce, out isHttpError, out string ignoredFirst, out string ignoredSecond, false, false, null, true);

                if (isHttpError)
                {
                    throw new Exception("Произошел Http Exception");
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("Ошибка получения данных: {0}\n{1}", ex.Message, ex.StackTrace);
            }

            return backupReaponse;
        }
        # endregion ResourceOperations

        #region LoadingTask

        /// <summary>
        /// Puts one placeholder object into the inherited taskQueue.
        /// </summary>
        protected override void Prepearing()
        {
            taskQueue.Enqueue(new object());
        }

        /// <summary>
        /// One scheduling pass. Under the lock, it fills ResourcesInProgress up to 10 entries in
        /// priority order: forced resources, then due queued resources, then due candidates when
        /// auto-adding is on and no manual load runs. It returns early on close, before Load has
        /// finished, on stop, or when neither the queue nor the candidates hold anything.
        /// </summary>
        protected override void Main()
        {
            Thread.Sleep(1234); //little delay

            if (Global.Variables.IsClosePending)
            {
                return;
            }

            if (!readyToAddAutoResource)
            {
                return;
            }

            if (isStop)
            {
                return;
            }

            lock (locker)
            {
                if (ResourcesInProgress.Count >= 10)
                {
                    return;
                }

                // ResourcesToGet is not counted here, so forced resources move only while the
                // queue or the candidate list is non-empty.
                if (ResourcesInQ.Count == 0 && ResourcesIdForAutoAdd.Count == 0)
                {
                    return;
                }

                // Walks backwards so RemoveAt keeps the unvisited indices valid. A forced resource
                // that is not yet registered stays in ResourcesToGet for a later pass.
                for (int i = ResourcesToGet.Count - 1; i >= 0; i--)
                {
                    if (isStop)
                    {
                        return;
                    }

                    if (ResourcesInInstance.ContainsKey(ResourcesToGet[i].RID))
                    {
                        Resource res = ResourcesToGet[i];
                        PutResourceInInstance(res);
                        ResourcesToGet.RemoveAt(i);
                        ResourcesInQ.Remove(res);
                        if (ResourcesInProgress.Count >= 10) break;
                    }
                }

                if (ResourcesInProgress.Count >= 10) return;

                // After RemoveAt, i-- makes the loop visit the element that moved into the freed
                // index.
                for (int i = 0; i < ResourcesInQ.Count; ++i)
                {
                    Resource res = ResourcesInQ[i];
                    string name = res.ResourceSettings.URI.Host;
                    if (res.NextDownloadTime >= DateTime.Now || !res.UseRes)
                    {
                        continue;
                    }

                    if (isStop)
                    {
                        return;
                    }

                    if (!res.IsFile && domain_selected.ContainsKey(name))
                    {
                        // For example, with DomainLockTime 60 and a host handed out at 12:00:00,
                        // its resources are skipped until after 12:01:00, and then the stale entry
                        // is dropped. Resources that are files skip this check.
                        if (domain_selected[name] + TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime) >= DateTime.Now)
                        {
                            continue;
                        }

                        domain_selected.Remove(name);
                    }

                    bool isReadyEntry = false;
                    // Any in-progress resource whose Domain equals this host blocks it, so a host
                    // has at most one resource waiting in progress from this loop.
                    ResourcesInProgress.ForEach(ri => isReadyEntry = isReadyEntry || ri.Domain == name);
                    if (!isReadyEntry)
                    {
                        if (isStop)
                        {
                            return;
                        }

                        PutResourceInInstance(res);
                        ResourcesInQ.RemoveAt(i);
                        i--;
                        if (ResourcesInProgress.Count >= 10) break; //little locker
                    }
                }

                if (ResourcesInProgress.Count >= 10) return;

                if (AutoAddingSource && !IsManualLoad)
                {
                    // The keys are copied because entries are removed from the SortedList inside
                    // the loop.
                    foreach (var val in ResourcesIdForAutoAdd.Keys.ToList())
                    {
                        Resource res = ResourcesIdForAutoAdd[val];
                        string domain = res.ResourceSettings.URI.Host;

                        if (res.NextDownloadTime >= DateTime.Now)
                        {
                            continue;
                        }

                        if (!res.UseRes)
                        {
                            continue;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        if (!res.IsFile && domain_selected.ContainsKey(domain))
                        {
                            if (domain_selected[domain] + TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime) >= DateTime.Now)
                            {
                                continue;
                            }

                            domain_selected.Remove(domain);
                        }

                        bool isReadyEntry = false;
                        ResourcesInProgress.ForEach(r => isReadyEntry = isReadyEntry || r.Domain == domain);
                        if (isReadyEntry)
                        {
                            continue;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        PutResourceInInstance(res);
                        ResourcesIdForAutoAdd.Remove(val);

                        if (ResourcesInProgress.Count >= 10) break;
                    }
                }
            }
        }

        /// <summary>
        /// Registers a resource once per RID, adding it to both collections together.
        /// </summary>
        private void RegisterResource(Resource resource)
        {
            lock (locker)
            {
                if (!ResourcesInInstance.ContainsKey(resource.RID))
                {
                    resourceList.Add(resource);
                    ResourcesInInstance.Add(resource.RID, resource);
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; every caller shown here already holds locker.
        /// </summary>
        private void AddResInToQueue(Resource resource)
        {
            UpdateSortedIndex(ResourcesInQ, resource, sorter_ResourcesInQ);
        }

        private void PutResourceInInstance(Resource resource)
        {
            UpdateSortedIndex(ResourcesInProgress, resource, sorter_ResourcesInProgress);
        }

        /// <summary>
        /// A registered resource goes back to the waiting queue; otherwise it is treated as a
        /// candidate and re-recorded under its RID unless that RID is already present.
        /// </summary>
        private void RequeueResource(Resource resource)
        {
            lock (locker)
            {
                if (resourceList.Contains(resource))
                {
                    AddResInToQueue(resource);
                    return;
                }

                if (!ResourcesIdForAutoAdd.ContainsKey(resource.RID))
                {
                    ResourcesIdForAutoAdd.Add(resource.RID, resource);
                }
            }
        }

        /// <summary>
        /// Requires the list to be sorted by the same comparer. A miss returns the complement of
        /// the insertion point, and ~ restores it: with keys [1, 3, 5], inserting 4 gives -3, then
        /// index 2, so the list becomes [1, 3, 4, 5]. An equal key is inserted at the found index.
        /// The method does not check whether the same resource is already present.
        /// </summary>
        private static void UpdateSortedIndex(List<Resource> list, object resource, IComparer<Resource> comparer)
        {
            int index = list.BinarySearch((Resource)resource, comparer);
            if (index < 0)
            {
                list.Insert(~index, (Resource)resource);
            }
            else
            {
                list.Insert(index, (Resource)resource);
            }
        }

        /// <summary>
        /// Used by Load: skips resources already registered or waiting for deletion; otherwise
        /// registers the resource and queues it.
        /// </summary>
        private void AddResourceInItem(Resource resource)
        {
            lock (locker)
            {
                if (ResourcesInInstance.TryGetValue(resource.RID, out var instanceRes))
                {
                    return;
                }

                if (ResourcesToDelete.Contains(resource))
                {
                    return;
                }

                RegisterResource(resource);
                UpdateSortedIndex(ResourcesInQ, resource, sorter_ResourcesInProgress);
            }
        }

        #endregion LoadingTask

        #region Operations

        /// <summary>
        /// Returns the input resources that are not registered. If a pending-deletion resource has
        /// the same RID, that instance is returned instead and its deferred deletion is cancelled.
        /// Nothing is registered here.
        /// </summary>
        public List<ProxyResources.Resource> GetNewResources(List<ProxyResources.Resource> resources)
        {
            lock (locker)
            {
                List<ProxyResources.Resource> newResources = new List<Resource>();
                foreach (var res in resources)
                {
                    if (!ResourcesInInstance.TryGetValue(res.RID, out var cachedResource))
                    {
                        bool found = false;
                        for (int i = ResourcesToDelete.Count - 1; i >= 0; i--)
                        {
                            if (ResourcesToDelete[i].RID == res.RID)
                            {
                                newResources.Add(ResourcesToDelete[i]);
                                ResourcesToDelete.RemoveAt(i);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            newResources.Add(res);
                        }
                    }
                }
                return newResources;
            }
        }

        public List<ProxyResources.Resource> GetAdsResourcesByName(string name)
        {
            lock (locker)
            {
                // An empty or null name matches nothing, because resources with an empty
                // AnonymousName are excluded.
                return resourceList.Where(r => !r.IsAnonymous && !string.IsNullOrEmpty(r.AnonymousName) && r.AnonymousName == name).ToList();
            }
        }

        /// <summary>
        /// Throws on null and returns 0 for an empty list. Each resource is registered, queued
        /// unless UsingState is set, and saved. The result is the input count, including resources
        /// whose RID was already registered.
        /// </summary>
        public int AddResources(List<ProxyResources.Resource> resources)
        {
            if (resources == null)
            {
                throw new ArgumentNullException("newResources is null");
            }
            if (resources.Count == 0)
            {
                return 0;
            }

            lock (locker)
            {
                List<Resource> newResources = new List<Resource>();
                foreach (var res in resources)
                {
                    RegisterResource(res);

                    if (!res.UsingState)
                    {
                        AddResInToQueue(res);
                    }

                    newResources.Add(res);
                }

                Resource.SaveResourcesToDb(newResources);

                return newResources.Count;
            }
        }

        public bool IsContainsInDeleteList(Resource resource)
        {
            return ResourcesToDelete.Contains(resource);
        }

        /// <summary>
        /// Only registered resources are handled. Those waiting or in progress are removed
        /// everywhere and deleted from the database right away. The others, typically ones handed
        /// out and not yet returned, are unregistered now and their deletion is deferred through
        /// ResourcesToDelete. The domain lock of each removed host is cleared.
        /// </summary>
        public void DeleteResources(List<ProxyResources.Resource> resources)
        {
            if (resources == null || resources.Count == 0)
            {
                return;
            }
            List<Resource> actuallyDeleteResources = new List<Resource>();
            List<Resource> getToDeleteResources = new List<Resource>();
            lock (locker)
            {
                foreach (var res in resources)
                {
                    if (Resources.Contains(res))
                    {
                        if (ResourcesInQ.Contains(res) || ResourcesInProgress.Contains(res))
                        {
                            actuallyDeleteResources.Add(res);
                        }
                        else
                        {
                            getToDeleteResources.Add(res);
                        }
                    }
                }

                if (actuallyDeleteResources.Count > 0)
                {
                    foreach (var resource in actuallyDeleteResources)
                    {
                        resourceList.Remove(resource);
                        ResourcesInInstance.Remove(resource.RID);

                        if (ResourcesInQ.Contains(resource))
                        {
                            ResourcesInQ.Remove(resource);
                        }
                        if (ResourcesInProgress.Contains(resource))
                        {
                            ResourcesInProgress.Remove(resource);
                        }

                        domain_selected.Remove(resource.ResourceSettings.URI.Host);
                    }
                }

                if (getToDeleteResources.Count > 0)
                {
                    foreach (var res in getToDeleteResources)
                    {
                        resourceList.Remove(res);
                        ResourcesInInstance.Remove(res.RID);
                        domain_selected.Remove(res.ResourceSettings.URI.Host);
                    }
                    ResourcesToDelete.AddRange(getToDeleteResources);
                }
            }
            // The database deletion runs after the lock is released, so the queues are not held
            // during it.
            if (actuallyDeleteResources.Count > 0)
            {
                Resource.DeleteResourcesFromDb(actuallyDeleteResources);
            }
        }

        /// <summary>
        /// A resource whose deletion is pending is deleted from the database now and not queued
        /// again. Otherwise an enabled resource becomes due after its DownloadTimeout; returned at
        /// 12:00 with 30 minutes, it is due at 12:30. Candidates go back through RequeueResource,
        /// and other resources go to the waiting queue. During a manual load, returned members of
        /// the batch advance the progress and can end the load.
        /// </summary>
        public void ReturnResource(ProxyResources.Resource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("ReturnResource ResourceResurce is null");
            }

            lock (locker)
            {
                if (ResourcesToDelete.Contains(resource))
                {
                    Resource.DeleteResourcesFromDb(new List<Resource>() { resource });
                    ResourcesToDelete.Remove(resource);
                    return;
                }
            }

            lock (locker)
            {
                if (resource.UseRes)
                {
                    resource.NextDownloadTime = DateTime.Now + resource.DownloadTimeout;
                }

                if (resource.AutoAdded)
                {
                    RequeueResource(resource);
                }
                else
                {
                    AddResInToQueue(resource);
                }
            }

            if (IsManualLoad && manualLoadResources.Contains(resource))
            {
                manualLoadedCount++;
                PropertyChangedDispatcher(false, false);
                CheckManualLoadFinished();
            }
        }

        /// <summary>
        /// Enables each resource, makes it due now and lists it for Main to move ahead of the
        /// queue; the same resource can be listed more than once.
        /// </summary>
        public void ForceDownloadForResources(List<Resource> list)
        {
            lock (locker)
            {
                foreach (Resource r in list)
                {
                    r.UseRes = true;
                    r.NextDownloadTime = DateTime.Now;
                    ResourcesToGet.Add(r);
                }
            }
        }

        /// <summary>
        /// Finds registered resources only; unknown RIDs give null.
        /// </summary>
        public ProxyResources.Resource GetResourceById(int rid)
        {
            lock (locker)
            {
                if (ResourcesInInstance.TryGetValue(rid, out var resource))
                {
                    return resource;
                }
            }

            return null;
        }

        /// <summary>
        /// In manual mode takes the head of manualLoadQueue, otherwise the head of
        /// ResourcesInProgress, and returns null when that list is empty. The host is stamped with
        /// the current time, replacing any older stamp, which starts the domain lock that Main
        /// checks. An empty host is not stamped.
        /// </summary>
        public ProxyResources.Resource GetNextResource()
        {
            lock (locker)
            {
                List<Resource> rl = IsManualLoad ? manualLoadQueue : ResourcesInProgress;
                if (rl.Count > 0)
                {
                    Resource result = rl[0];
                    string name = result.ResourceSettings.URI.Host;
                    rl.RemoveAt(0);
                    if (domain_selected.ContainsKey(name))
                    {
                        domain_selected.Remove(name);
                    }
                    if (name != string.Empty)
                    {
                        domain_selected.Add(name, DateTime.Now);
                    }

                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the deferred deletions first, then inserts and updates all registered resources,
        /// and finally writes the database to its file.
        /// </summary>
        public void Save()
        {
            AfterAbortOperations();

            ((Managers.Database.DataManager)GlobalManager.NewDataManager).InsertResources(Resources);
            ((Managers.Database.DataManager)GlobalManager.NewDataManager).UpdateResources(Resources);
            ((Managers.Database.DataManager)GlobalManager.NewDataManager).WriteToFile();
        }

        /// <summary>
        /// Reads the database file and registers and queues every resource that is not an
        /// auto-added candidate. Only then does it set readyToAddAutoResource, so scheduling and
        /// auto search start after loading, and it asks the proxy manager to rebuild proxy ids. The
        /// profiler helper is disposed even on an exception; in that case the exception propagates
        /// and the ready flag stays unset.
        /// </summary>
        public void Load()
        {
            var preMess = string.Empty;
            MyProfilerHelper mPHelper = null;
            if (Program.Splash != null)
            {
                preMess = Program.Splash.Message;
                Program.Splash.Message = "Parce Resources from Db";
            }

            mPHelper = new MyProfilerHelper("Initialize Resources");

            try
            {
                ((Managers.Database.DataManager)GlobalManager.NewDataManager).ReadFromFile();

                foreach (Resource res in ((Managers.Database.DataManager)GlobalManager.NewDataManager).GetAllResources())
                {
                    if (res.AutoAdded)
                    {
                        continue;
                    }

                    AddResourceInItem(res);
                }
            }
            finally
            {
                if (mPHelper != null)
                {
                    mPHelper.Dispose();
                }
            }

            if (Program.Splash != null)
            {
                Program.Splash.Message = preMess;
            }

            readyToAddAutoResource = true;
            GlobalManager.PPManager.IsNeedReinitProxyIds = true;
        }

        /// <summary>
        /// Deletes every pending resource from the database without waiting for it to be returned.
        /// </summary>
        public void AfterAbortOperations()
        {
            if (ResourcesToDelete.Count > 0)
            {
                Resource.DeleteResourcesFromDb(ResourcesToDelete);
            }
        }

        /// <summary>
        /// Ignored while a manual load runs. Otherwise it copies the batch into both manual lists
        /// and resets the counters. Setting IsManualLoad redirects GetNextResource to the batch and
        /// pauses auto search and candidate scheduling.
        /// </summary>
        public void StartManualLoading(List<Resource> resources)
        {
            if (IsManualLoad)
            {
                return;
            }

            PropertyChangedDispatcher(true, false);

            manualLoadedCount = 0;
            QuantityOfResourcesForCheck = resources.Count;

            manualLoadQueue.Clear();
            manualLoadQueue.AddRange(resources);

            manualLoadResources.Clear();
            manualLoadResources.AddRange(resources);

            IsManualLoad = true;
            PropertyChangedDispatcher(false, false);
        }

        /// <summary>
        /// Clears the flag and raises the finish event. Items still in manualLoadQueue are no
        /// longer served.
        /// </summary>
        public void AbortManualLoad()
        {
            if (IsManualLoad is false)
            {
                return;
            }
            IsManualLoad = false;
            PropertyChangedDispatcher(false, true);
        }

        #endregion Operations

        #region SupportOperations

        /// <summary>
        /// Progress is in tenths of a percent: 3 of 8 returned gives 1000 * 3 / 8 = 375, meaning
        /// 37.5%. A total of zero reports 0, and no event is raised without subscribers.
        /// </summary>
        private void PropertyChangedDispatcher(bool isStarting, bool isFinish)
        {
            var handler = ManualLoadProgress;
            if (handler == null)
            {
                return;
            }

            int percent = 0;

            if (QuantityOfResourcesForCheck != 0)
            {
                percent = 1000 * manualLoadedCount / QuantityOfResourcesForCheck;
            }

            handler(this, new ManualLoadProgressInfoEventArgs()
            {
                IsFinish = isFinish,
                IsStarting = isStarting,
                Progress = percent
            });
        }

        /// <summary>
        /// Ends the manual load once the returned count reaches the batch size and raises the
        /// finish event.
        /// </summary>
        private void CheckManualLoadFinished()
        {
            if (!IsManualLoad)
            {
                return;
            }

            if (manualLoadedCount < QuantityOfResourcesForCheck)
            {
                return;
            }

            IsManualLoad = false;
            PropertyChangedDispatcher(false, true);
        }

        #endregion SupportOperations

        /// <summary>
        /// Progress holds tenths of a percent, from 0 to 1000.
        /// </summary>
        public class ManualLoadProgressInfoEventArgs : EventArgs
        {
            public bool IsStarting { get; set; }

            public bool IsFinish { get; set; }

            public int Progress { get; set; }
        }
    }
}
