/*
 * Keeps the in-memory queues of proxy source resources, hands them out to download threads, and
 * runs a background search for new sources on web search pages. Resources from Load or
 * AddResources are registered in resources and resourcesById and wait in readyResources. Main
 * moves due ones into busyResources, up to ten, skipping hosts that are busy or were used too
 * recently. GetNextResource gives them out, and ReturnResource schedules the next download and
 * requeues them. Auto-found resources stay in availableResourcesById until
 * ProcessAutoAddedResources keeps the ones that produced proxies and deletes the rest. A manual
 * load makes GetNextResource read manualLoadQueue instead of busyResources and reports progress
 * through ManualLoadProgress; the shared lists are changed under syncRoot.
 */
namespace ProxyChecker2.Managers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading;

    using BaseMonitor;

    using CommonTypes;
    using CommonTypes.Helpers.AutoSearchLog;

    using Global;
    using Global.Browser;

    using NLog;

    using ProxyChecker2.Configuration;
    using ProxyChecker2.Managers.Database;
    using ProxyChecker2.Proxies;
    using ProxyChecker2.ProxyResources;
    using ProxyChecker2.Statistics;

    using CyneRex.StreamManager;

    /// <summary>
    /// Представляет менеджер для получения списка прокси-серверов из источников
    /// </summary>
    public partial class ResourceQueueManager : BaseStream
    {
        /// <summary>
        /// Логгер класса
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Список сервисов, с которых берутся родительские прокси для автопоиска
        /// </summary>
        private static readonly List<string> searchUrls = new List<string> { "http://whatismyipaddress.com/proxy-check", "http://whatismyipaddress.com/anonymous-proxy" };

        /// <summary>
        /// Объект синхронизации
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Генератор случайных чисел
        /// </summary>
        private readonly Random random = new Random();

        /// <summary>
        /// Список ресурсов, которые нужно удалить
        /// </summary>
        private readonly List<Resource> resourcesToDelete = new List<Resource>();

        /// <summary>
        /// Время последнего использования доменов ресурсов
        /// </summary>
        private readonly Dictionary<string, DateTime> lastUsedByDomain = new Dictionary<string, DateTime>();

        /// <summary>
        /// Адреса удаленных автодобавленных ресурсов, сгруппированные по времени удаления
        /// </summary>
        private readonly SortedDictionary<DateTime, List<string>> resourceUrlsByTime = new SortedDictionary<DateTime, List<string>>();

        /// <summary>
        /// Адреса удаленных автодобавленных ресурсов по идентификатору ресурса
        /// </summary>
        private readonly SortedList<int, string> resourceUrlsById = new SortedList<int, string>();

        /// <summary>
        /// Словарь для храниения пар "идентификатор ресурса" - "ресурс"
        /// </summary>
        private readonly Dictionary<int, Resource> resourcesById = new Dictionary<int, Resource>();

        /// <summary>
        /// Автодобавленные ресурсы, ожидающие скачивания
        /// </summary>
        private readonly SortedList<int, Resource> availableResourcesById = new SortedList<int, Resource>();

        /// <summary>
        /// Список ресурсов ручной загрузки
        /// </summary>
        private readonly List<Resource> manualLoadList = new List<Resource>();

        /// <summary>
        /// Очередь ресурсов ручной загрузки
        /// </summary>
        private readonly List<Resource> manualLoadQueue = new List<Resource>();

        /// <summary>
        /// Ресурсы, скачивание которых запрошено принудительно
        /// </summary>
        private readonly List<Resource> forcedResources = new List<Resource>();

        /// <summary>
        /// Список доступных ресурсов
        /// </summary>
        private readonly List<Resource> resources = new List<Resource>();

        /// <summary>
        /// Список ресурсов для хранения готовых к скачиванию
        /// </summary>
        private readonly List<Resource> readyResources = new List<Resource>();

        /// <summary>
        /// Список ресурсов, переданных на скачивание
        /// </summary>
        private readonly List<Resource> busyResources = new List<Resource>();

        /// <summary>
        /// Родительские прокси, найденные на сервисах из списка searchUrls
        /// </summary>
        private readonly List<Proxy> parentProxies = new List<Proxy>();

        /// <summary>
        /// Порядок ресурсов в списке готовых к скачиванию
        /// </summary>
        private readonly IComparer<Resource> readyComparer;

        /// <summary>
        /// Порядок ресурсов в списке скачиваемых
        /// </summary>
        private readonly IComparer<Resource> busyComparer;

        /// <summary>
        /// Лог автопоиска ресурсов
        /// </summary>
        private readonly AutoSearchLogger autoSearchLogger;

        /// <summary>
        /// Адреса IP, найденные в ответе Google
        /// </summary>
        private string searchResultsPrimary;

        /// <summary>
        /// Адреса IP, найденные в ответе Bing
        /// </summary>
        private string searchResultsSecondary;

        /// <summary>
        /// Признак того, что ресурсы загружены
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Количество ресурсов, обработанных при ручной загрузке
        /// </summary>
        private int manualLoadProcessed;

        /// <summary>
        /// Общее количество ресурсов ручной загрузки
        /// </summary>
        private int manualLoadTotal;

        /// <summary>
        /// События информирования о прогрессе ручной загрузки прокси
        /// </summary>
        public event EventHandler<ManualLoadProgressInfoEventArgs> ManualLoadProgress;

        /// <summary>
        /// Геттер и сеттер поля IsManualLoading
        /// </summary>
        public bool IsManualLoad { get; set; }

        /// <summary>
        /// Геттер списка ресурсов
        /// </summary>
        public List<Resource> Resources => resources;

        /// <summary>
        /// Геттер количества ресурсов
        /// </summary>
        public int CountOfResources => Resources.Count;

        /// <summary>
        /// Геттер количества живых ресурсов
        /// </summary>
        public int CountOfAliveResources
        {
            // The result counts resources whose last download ended in Success, so failed or
            // never-downloaded resources are not counted.
            get
            {
                // The count locks syncRoot, the same lock under which the list is changed.
                lock (syncRoot)
                {
                    var result = 0;

                    // Each resource adds 1 or 0. For example, three resources with two in Success
                    // give 2.
                    resources.ForEach(r => result += r.LastState == Resource.LastDownloadResultState.Success ? 1 : 0);

                    return result;
                }
            }
        }

        /// <summary>
        /// Геттер и сеттер количества закачанных байт
        /// </summary>
        public long BytesDownloaded { get; set; }

        /// <summary>
        /// Задает или возвращает флаг, определяющий необходимость использования функции автосоответствия рессурсов с источниками(RSS и файл)
        /// </summary>
        public bool AutoAddingSource { get; set; }

        /// <summary>
        /// Цикл автопоиска новых ресурсов, работающий до закрытия программы
        /// </summary>
        private void AutoSearchLoop()
        {
            // Runs until the application signals shutdown; each pass tidies up auto-added
            // resources and may run one search.
            while (!Variables.IsClosePending)
            {
                // The pause comes first, so every pass waits three seconds, including passes that
                // end early with continue.
                Thread.Sleep(3000);

                // The logging flag is re-read on every pass, so a changed setting takes effect
                // without restarting the loop.
                autoSearchLogger.IsActive = GlobalManager.PCSettings.IsLogAutoSearch;

                // Runs before the permission check, so downloaded auto-added resources are sorted
                // out even while searching is not allowed.
                ProcessAutoAddedResources();

                if (!IsAutoSearchAllowed())
                {
                    continue;
                }

                // The candidates are copied under the lock, and the slow network work below runs
                // without holding syncRoot.
                List<Resource> candidates;
                lock (syncRoot)
                {
                    // A candidate is in use, already has proxies, and is not recognised by
                    // TryGetProxyServiceName.
                    candidates = resources.Where(
                        o => o.UseRes && o.ProxyCount > 0
                             && !ResourceDownloadInstance.TryGetProxyServiceName(o, out _)).ToList();
                }

                // With no candidates, a parent proxy is taken from the public pages in searchUrls,
                // starting with the first. Otherwise a random proxy of a random candidate is used.
                var proxy = candidates.Count == 0 ? FindParentProxy(0) : GetProxyToTestForResource(candidates);
                if (proxy == null)
                {
                    continue;
                }

                // A null result means the search page did not come back with status 200. An empty
                // list is still passed on, and AddAutoResources only logs a count of zero for it.
                var resList = AutoSearchForResource(proxy);
                if (resList == null)
                {
                    continue;
                }

                AddAutoResources(resList);
            }
        }

        /// <summary>
        /// Проверяет, разрешен ли сейчас автопоиск ресурсов
        /// </summary>
        /// <returns>True, если автопоиск можно выполнять</returns>
        private bool IsAutoSearchAllowed()
        {
            // Checks the conditions in order and returns false at the first one that fails. Each
            // step logs its values and outcome before testing them. Any exception also gives
            // false.
            try
            {
                autoSearchLogger.Write("Проверка условий автопоиска");
                autoSearchLogger.Write(
                    string.Format(
                        "Автодобавление: {0}, ресурсы загружены: {1}, ручная загрузка: {2}, результат: {3}",
                        AutoAddingSource,
                        isLoaded,
                        IsManualLoad,
                        AutoAddingSource && isLoaded && !IsManualLoad));
                // Searching needs auto-adding switched on, resources already loaded by Load, and
                // no manual load running.
                if (!AutoAddingSource || !isLoaded || IsManualLoad)
                {
                    return false;
                }

                var aliveCount = GlobalManager.PCManager.AliveListCount;
                autoSearchLogger.Write(
                    string.Format(
                        "Лимит живых прокси для паузы: {0}, живых прокси: {1}, результат: {2}",
                        GlobalManager.PCSettings.ProxiesLimitForPause,
                        aliveCount,
                        GlobalManager.PCSettings.ProxiesLimitForPause == 0
                        || !(GlobalManager.PCSettings.ProxiesLimitForPause < aliveCount)));
                // A pause limit of 0 turns this check off. With a limit of 500, 501 alive proxies
                // stop the search, while exactly 500 lets it go on.
                if (GlobalManager.PCSettings.ProxiesLimitForPause != 0
                    && GlobalManager.PCSettings.ProxiesLimitForPause < aliveCount)
                {
                    return false;
                }

                // Null is passed instead of an RID list. ProcessAutoAddedResources passes a list
                // with one RID to count per resource.
                var proxiesCount = GlobalManager.NewDataManager.SelectCountOfProxies(null);
                autoSearchLogger.Write(
                    string.Format(
                        "Лимит прокси: {0}, прокси в базе: {1}, результат: {2}",
                        GlobalManager.PCSettings.CountProxiesAutoStop,
                        proxiesCount,
                        GlobalManager.PCSettings.CountProxiesAutoStop >= proxiesCount));
                // The search stops only when the count is strictly above the limit. With a limit
                // of 10000, 10000 proxies pass and 10001 stop it.
                if (GlobalManager.PCSettings.CountProxiesAutoStop < proxiesCount)
                {
                    return false;
                }

                var resourcesCount = GlobalManager.NewDataManager.AllResourcesCount;
                autoSearchLogger.Write(
                    string.Format(
                        "Лимит ресурсов: {0}, ресурсов в базе: {1}, результат: {2}",
                        GlobalManager.PCSettings.CountResourcesAutoStop,
                        resourcesCount,
                        GlobalManager.PCSettings.CountResourcesAutoStop >= resourcesCount));
                // Same strict comparison as above, applied to the number of resources in the
                // database.
                if (GlobalManager.PCSettings.CountResourcesAutoStop < resourcesCount)
                {
                    return false;
                }

                var readyCount = GlobalManager.NewDataManager.ReadyCount;
                autoSearchLogger.Write(
                    string.Format(
                        "Лимит прокси для проверки: {0}, прокси для проверки: {1}, результат: {2}",
                        GlobalManager.PCSettings.CountProxiesToCheckAutoStop,
                        readyCount,
                        GlobalManager.PCSettings.CountProxiesToCheckAutoStop >= readyCount));
                // Same strict comparison, applied to the number of proxies waiting to be checked.
                if (GlobalManager.PCSettings.CountProxiesToCheckAutoStop < readyCount)
                {
                    return false;
                }

                // Searching is allowed only when the download queue is idle: nothing is in
                // busyResources and no used resource in readyResources is due.
                lock (syncRoot)
                {
                    autoSearchLogger.Write(
                        string.Format(
                            "Скачиваемых ресурсов: {0}, результат: {1}",
                            busyResources.Count,
                            busyResources.Count == 0));
                    if (busyResources.Count != 0)
                    {
                        return false;
                    }

                    // A resource is due once its NextDownloadTime has passed, and it counts only
                    // if UseRes is set.
                    var dueCount = readyResources.Count(o => o.NextDownloadTime < DateTime.Now && o.UseRes);
                    autoSearchLogger.Write(
                        string.Format("Ресурсов, ожидающих скачивания: {0}, результат: {1}", dueCount, dueCount <= 0));
                    if (dueCount > 0)
                    {
                        return false;
                    }
                }

                autoSearchLogger.Write("Условия автопоиска выполнены");
                return true;
            }
            catch (Exception e)
            {
                logger.Debug(e, "Ошибка работы функции ResourceQueueManager.IsAutoSearchAllowed");
            }

            return false;
        }

        /// <summary>
        /// Разбирает скачанные автодобавленные ресурсы: ресурсы с прокси оставляет, остальные удаляет
        /// </summary>
        private void ProcessAutoAddedResources()
        {
            // Works in two stages. First it drops deleted-URL records older than one day. Then it
            // sorts the auto-added resources that came back from download into kept and deleted.
            try
            {
                autoSearchLogger.Write("Обработка автодобавленных ресурсов");
                lock (syncRoot)
                {
                    // The time is taken once, so every resource deleted in this pass is filed
                    // under the same key in resourceUrlsByTime.
                    var now = DateTime.Now;
                    // One day, meaning one day, zero hours, zero minutes and zero seconds.
                    var waitTime = new TimeSpan(1, 0, 0, 0);
                    // The keys are copied with ToList because removing entries from a
                    // SortedDictionary while enumerating it throws.
                    foreach (var time in resourceUrlsByTime.Keys.Where(o => now - o > waitTime).ToList())
                    {
                        if (resourceUrlsByTime[time].Any())
                        {
                            autoSearchLogger.Write(
                                string.Format(
                                    "Сняты с учета удаленные ресурсы: {0}",
                                    string.Join(", ", resourceUrlsByTime[time])));
                        }

                        foreach (var url in resourceUrlsByTime[time])
                        {
                            // IndexOfValue searches the list linearly by URL. A URL that is no
                            // longer recorded is skipped.
                            var index = resourceUrlsById.IndexOfValue(url);
                            if (index < 0)
                            {
                                continue;
                            }

                            // Once the record is removed, AddAutoResources no longer rejects that
                            // RID, so the source can be found and tried again.
                            resourceUrlsById.RemoveAt(index);
                        }

                        resourceUrlsByTime.Remove(time);
                    }

                    // ReturnResource pushes the NextDownloadTime of a used resource into the
                    // future, and ReturnResourceToQueue puts it back here. A future time therefore
                    // marks a resource that has come back from download, while one still waiting
                    // has a past time.
                    var downloaded = availableResourcesById.Values
                        .Where(resource => resource.NextDownloadTime >= DateTime.Now).ToList();
                    var deleteList = new List<Resource>();
                    var addList = new List<Resource>();
                    foreach (var resource in downloaded)
                    {
                        // The flag is cleared before the decision, so a kept resource is later
                        // requeued by ReturnResource through readyResources instead of coming back
                        // here.
                        resource.AutoAdded = false;
                        // Counts only the proxies stored for this one RID; any non-zero count
                        // keeps the resource.
                        if (GlobalManager.NewDataManager.SelectCountOfProxies(new List<int> { resource.RID }) != 0)
                        {
                            addList.Add(resource);
                        }
                        else
                        {
                            // The URL of a resource without proxies is recorded under its RID and
                            // under this pass's time. AddAutoResources then rejects the RID for
                            // about a day.
                            if (!resourceUrlsById.ContainsKey(resource.RID))
                            {
                                resourceUrlsById.Add(resource.RID, resource.URI.AbsoluteUri);
                                if (!resourceUrlsByTime.ContainsKey(now))
                                {
                                    resourceUrlsByTime.Add(now, new List<string>());
                                }

                                resourceUrlsByTime[now].Add(resource.URI.AbsoluteUri);
                            }

                            deleteList.Add(resource);
                        }

                        // The resource leaves the pending list whether it is kept or deleted.
                        availableResourcesById.Remove(resource.RID);
                    }

                    if (deleteList.Any())
                    {
                        autoSearchLogger.Write(
                            string.Format(
                                "Удалены ресурсы без прокси: {0}",
                                string.Join(", ", deleteList.Select(o => o.URI.AbsoluteUri))));
                    }

                    // Called even when deleteList is empty.
                    Resource.DeleteResourcesFromDb(deleteList);
                    if (AutoAddingSource)
                    {
                        // AddResources takes syncRoot again. C# locks can be re-entered by the
                        // thread that holds them, so this does not block. It also saves the kept
                        // resources to the database.
                        AddResources(addList);
                        if (addList.Any())
                        {
                            autoSearchLogger.Write(
                                string.Format(
                                    "Добавлены ресурсы: {0}",
                                    string.Join(", ", addList.Select(o => o.URI.AbsoluteUri))));
                        }
                    }
                    else
                    {
                        // With auto-adding switched off, only resources that came from RSS are
                        // kept, and every other kept resource is deleted.
                        var rssList = addList.Where(r => r.RssAdded).ToList();
                        if (rssList.Count > 0)
                        {
                            AddResources(rssList);
                            // The RSS resources are taken out of addList, so the deletion below
                            // removes only the rest.
                            addList.RemoveAll(rssList.Contains);
                            if (rssList.Any())
                            {
                                autoSearchLogger.Write(
                                    string.Format(
                                        "Добавлены ресурсы из RSS: {0}",
                                        string.Join(", ", rssList.Select(o => o.URI.AbsoluteUri))));
                            }
                        }

                        Resource.DeleteResourcesFromDb(addList);
                        if (addList.Any())
                        {
                            autoSearchLogger.Write(
                                string.Format(
                                    "Удалены ресурсы, так как автодобавление выключено: {0}",
                                    string.Join(", ", addList.Select(o => o.URI.AbsoluteUri))));
                        }
                    }
                }

                // Any exception above is logged at debug level and the pass simply ends.
                autoSearchLogger.Write("Обработка автодобавленных ресурсов завершена");
            }
            catch (Exception e)
            {
                logger.Debug(e, "Ошибка работы функции ResourceQueueManager.ProcessAutoAddedResources");
            }
        }

        /// <summary>
        /// Проводит аутентификацию и добавляет ресурсы в качестве готовых для резерва
        /// </summary>
        /// <param name="resList">Ресурсы для добавления в список резервных</param>
        public void AddAutoResources(List<Resource> resList)
        {
            // Filters the found resources, registers the new ones as pending auto-added resources
            // and saves them. The caller's list is changed in place.
            try
            {
                autoSearchLogger.Write($"В результате поиска найдено {resList.Count}");
                lock (syncRoot)
                {
                    // The loop runs backwards, so RemoveAt(i) never shifts an item that has not
                    // been visited yet.
                    for (var i = resList.Count - 1; i >= 0; --i)
                    {
                        var resource = resList[i];

                        // A resource is rejected if its RID is already managed, already pending,
                        // or was deleted as having no proxies within the last day. A second
                        // resource with the same RID in resList is caught by the pending check, so
                        // only the later one in the list survives.
                        if (resourcesById.ContainsKey(resource.RID) || availableResourcesById.ContainsKey(resource.RID)
                                                                   || resourceUrlsById.ContainsKey(resource.RID))
                        {
                            resList.RemoveAt(i);
                            continue;
                        }

                        // Adding to availableResourcesById lets Main dispatch the resource when
                        // AutoAddingSource is on and no manual load is running.
                        availableResourcesById.Add(resource.RID, resource);
                    }

                    autoSearchLogger.Write($"Проверка на повторение {resList.Count}");

                    // A copy of the filtered list is saved, so the count logged and the list saved
                    // are the same.
                    var newResourceList = resList.ToList();

                    autoSearchLogger.Write($"Итоговый {newResourceList.Count}");

                    Resource.SaveResourcesToDb(newResourceList);
                }

                autoSearchLogger.Write("Завершено поиск");
            }
            catch (Exception exc)
            {
                logger.Debug(exc, "Ошибка работы функции ResourceQueueManager.AddAutoResources");
            }
        }

        /// <summary>
        /// Ищет новые ресурсы через поисковую систему, обращаясь к ней через указанный прокси
        /// </summary>
        /// <param name="proxyToTest">Прокси, адрес которого ищется в поисковой системе</param>
        /// <returns>Список найденных ресурсов, или null, если страница не скачалась</returns>
        private List<Resource> AutoSearchForResource(Proxy proxyToTest)
        {
            // Returns null only when the page came back with a status other than 200. If an
            // exception is thrown, the list built so far is returned, which is usually empty.
            var newResources = new List<Resource>();

            try
            {
                autoSearchLogger.Write("Начат поиск");

                // Matches four dot-separated groups of one to three digits; the values of the
                // groups are not range-checked.
                var myIp = new Regex("\\b(?:[0-9]{1,3}\\.){3}[0-9]{1,3}\\b");

                var service = Rnd.Next(0, 3);

                var errorCode = 0;
                var html = string.Empty;

                // Values 0 and 1 use Google and 2 uses Bing. Any other value leaves html empty and
                // errorCode at 0, so the method returns null.
                switch (service)
                {
                    case 0:
                    case 1:
                        var urlGoogle = string.Format("https://google.com/search?q=what+is+my+ip+address+{0}+{1}", proxyToTest.Ip, proxyToTest.Port);
                        autoSearchLogger.Write("Выбрали прокси для загрузки страницы Google " + urlGoogle);
                        // The stored IP string from an earlier response is sent as this request's
                        // cookies string.
                        html = DownloadViaProxy(
                            urlGoogle,
                            out errorCode,
                            searchResultsPrimary);

                        // The IP list is built only while it is still empty. After one response
                        // yields matches it stays fixed, and every match is followed by a
                        // semicolon.
                        if (string.IsNullOrEmpty(searchResultsPrimary))
                        {
                            foreach (Match match in myIp.Matches(html))
                            {
                                searchResultsPrimary += match.Value + ";";
                            }
                        }

                        break;
                    case 2:
                        var urlBing = string.Format("https://www.bing.com/?q=what+is+my+ip+address+{0}+{1}", proxyToTest.Ip, proxyToTest.Port);
                        autoSearchLogger.Write("Выбрали прокси для загрузки страницы Bing " + urlBing);
                        html = DownloadViaProxy(
                            urlBing,
                            out errorCode,
                            searchResultsSecondary);
                        // Same one-time filling as for the Google results, kept in a separate
                        // field.
                        if (string.IsNullOrEmpty(searchResultsSecondary))
                        {
                            foreach (Match match in myIp.Matches(html))
                            {
                                searchResultsSecondary += match.Value + ";";
                            }
                        }

                        break;
                }

                autoSearchLogger.Write($"Поиск завершен с кодом {errorCode}");

                autoSearchLogger.Trace($"Ответ страницы {html}");

                // A code of 0 from a failed download or an unexpected service value also ends the
                // search here.
                if (errorCode != 200)
                {
                    return null;
                }

                // Both patterns come from settings and match case-insensitively. Both are built on
                // every call, but only the one for the chosen service is used.
                var regexGoogle = new Regex(GlobalManager.PCSettings.RegexGoogle, RegexOptions.IgnoreCase);
                var regexBing = new Regex(GlobalManager.PCSettings.RegexBing, RegexOptions.IgnoreCase);
                var collection = service <= 1 ? regexGoogle.Matches(html) : regexBing.Matches(html);

                foreach (Match match in collection)
                {
                    var value = match.Value;

                    // A match becomes a resource only if it parses as an absolute URI and is not
                    // on the resource blacklist.
                    if (!Uri.TryCreate(value, UriKind.Absolute, out var uri)
                        || GlobalManager.ResourceBlackList.IsEntry(value))
                    {
                        continue;
                    }

                    // Starts from the predefined settings for an unknown proxy type, then applies
                    // the configured auto-search overrides.
                    var resourceSettings = ResourceSettings.CreatePredefined(ProvidedProxyTypeEnum.Unknown);
                    resourceSettings = ResourceSettings.Apply(resourceSettings, GlobalManager.PCSettings.ResourceSettingsAuto);
                    resourceSettings.URI = uri;
                    // The label is added only if the auto settings do not already carry it, so it
                    // never appears twice.
                    if (!resourceSettings.Labels.Contains("автодобавлен"))
                    {
                        resourceSettings.Labels.Add("автодобавлен");
                    }

                    var proxySettings = ProxySettings.CreatePredefined(ProvidedProxyTypeEnum.Unknown);
                    proxySettings = ProxySettings.Apply(proxySettings, GlobalManager.PCSettings.ProxySettingsAuto);
                    // AutoAdded makes ReturnResource send the resource back through
                    // ReturnResourceToQueue into availableResourcesById.
                    var resource = new Resource
                                       {
                                           ResourceSettings = resourceSettings,
                                           ProxySettings = proxySettings,
                                           AutoAdded = true
                                       };
                    newResources.Add(resource);
                }

                autoSearchLogger.Write(
                    string.Format("Поиск дал {0} результатов", newResources.Count.ToString()));
            }
            catch (Exception e)
            {
                logger.Debug(e, "Ошибка работы функции ResourceQueueManager.AutoSearch/2");
            }

            return newResources;
        }

        /// <summary>
        /// Ищет родительский прокси на сервисах из списка searchUrls, начиная с указанного
        /// </summary>
        /// <param name="index">Номер сервиса в списке</param>
        /// <returns>Прокси, или значение null</returns>
        private Proxy FindParentProxy(int index = 0)
        {
            // parentProxies is filled from a page only while it is empty. After proxies are found
            // once, they are reused and no page is downloaded again.
            try
            {
                autoSearchLogger.Write(
                    string.Format("Поиск родительского прокси, сервис {0}, прокси в списке {1}", index, parentProxies.Count));
                Proxy result = null;
                if (parentProxies.Count == 0)
                {
                    // The page is fetched with empty cookies, and its status code is ignored.
                    var html = DownloadViaProxy(searchUrls[index], out _, "");
                    // Looks for IPv4-like text followed by a colon and a port of one to five
                    // digits.
                    foreach (Match match in new Regex("\\b(?:[0-9]{1,3}\\.){3}[0-9]{1,3}:[0-9]{1,5}\\b").Matches(html))
                    {
                        try
                        {
                            // Splitting on the colon gives the address part and the port part.
                            var parts = match.Value.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                            var proxy = new Proxy
                                            {
                                                Ip = IPAddress.Parse(parts[0]),
                                                Port = int.Parse(parts[1])
                                            };
                            proxy.DefineId();
                            parentProxies.Add(proxy);
                        }
                        catch
                        {
                            // строки, не являющиеся адресом прокси, пропускаются
                        }
                    }
                }

                if (parentProxies.Count > 0)
                {
                    // One cached proxy is chosen at random on each call.
                    var proxyIndex = random.Next(0, parentProxies.Count);
                    autoSearchLogger.Write(
                        string.Format("Выбран прокси номер {0} из {1}", proxyIndex, parentProxies.Count));
                    result = parentProxies[proxyIndex];
                }
                else if (index + 1 < searchUrls.Count)
                {
                    // If this page gave no proxies, the next page in searchUrls is tried. With two
                    // URLs the recursion goes at most one level deep, and after the last page the
                    // result is null.
                    result = FindParentProxy(index + 1);
                }

                autoSearchLogger.Write(
                    string.Format("Родительский прокси: {0}", result != null ? result.ProxyAddressStr : "null"));
                return result;
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Ошибка работы функции ResourceQueueManager.FindParentProxy");
            }

            return null;
        }

        /// <summary>
        /// Выбирает случайный прокси случайного ресурса из списка
        /// </summary>
        /// <param name="candidates">Ресурсы, из прокси которых делается выбор</param>
        /// <returns>Прокси, или значение null</returns>
        private Proxy GetProxyToTestForResource(List<Resource> candidates)
        {
            try
            {
                // An empty candidates list makes Next(0, 0) return 0, and the index then throws.
                // The exception is caught and null is returned.
                var index = random.Next(0, candidates.Count);
                // GetRandomProxy may return null; that result is logged and passed on, and the
                // loop then skips the pass.
                var parentProxy = GlobalManager.NewDataManager.GetRandomProxy(candidates[index].RID, random);
                autoSearchLogger.Write(
                    $"Выбрали прокси{parentProxy?.ProxyAddressStr ?? "-> null"}  для {candidates[index].URI.AbsoluteUri}");

                return parentProxy;
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "Ошибка работы функции ResourceQueueManager.isVqo8FcqH/2");
            }

            return null;
        }

        /// <summary>
        /// Скачивает страницу по указанному адресу
        /// </summary>
        /// <param name="url">Адрес страницы</param>
        /// <param name="errorCode">Код ответа</param>
        /// <param name="cookies">Строка cookies запроса</param>
        /// <returns>Текст страницы</returns>
        private string DownloadViaProxy(string url, out int errorCode, string cookies = "")
        {
            // Both outputs are set before the try, so the caller sees an empty page and code 0 if
            // anything throws early.
            var result = string.Empty;
            errorCode = 0;

            try
            {
                // Each request gets its own cookie file, named by a new GUID in the trash folder,
                // so requests do not share cookie state.
                var pd = new ParseData
                             {
                                 HttpMethod = CyneRex.InterfacesLibrary.Enums.Http.HttpMethod.GET,
                                 Responce = 3,
                                 TargetAddress = url,
                                 Timeout = 30000,
                                 Cookies = cookies,
                                 CookieFile = Path.Combine(
                                     GlobalSettings.TrashFolder,
                                     Guid.NewGuid().ToString())
                             };

                ResourceDownloadInstance.DownloadDirectly(
                    pd,
                    out result,
                    out _,
                    out errorCode,
                    out var failed,
                    out _,
                    out _,
                    false,
                    false,
                    null,
                    true);
                // A failed download is turned into an exception only so that it gets logged. The
                // result and errorCode keep whatever DownloadDirectly wrote.
                if (failed)
                {
                    throw new Exception("Ответ сервера пустой");
                }
            }
            catch (Exception e)
            {
                logger.Debug<string, string>("ResourceQueueManager.DownloadViaProxy({0}{1})", e.Message, e.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// The stream manager is passed on to BaseStream.
        /// </summary>
        public ResourceQueueManager(StreamManager parentStreemManager) : base(parentStreemManager)
        {
            // Replaces the Random set by the field initializer with one seeded from the current
            // ticks.
            random = new Random((int)DateTime.Now.Ticks);
            autoSearchLogger = new AutoSearchLogger();
            // readyResources is ordered by download time, and busyResources by rating, through
            // these comparers.
            readyComparer = new ResourceDownloadTimeComparer();
            busyComparer = new ResourceRatingComparer();
        }

        /// <summary>
        /// Метод выполняется перед стартом потока, если отменить эту операицю потом не запустится.
        /// </summary>
        protected override void Prepearing()
        {
            // Puts a single placeholder item into the inherited taskQueue before the thread
            // starts.
            this.taskQueue.Enqueue(new object());
        }

        /// <summary>
        /// Основная логика работы потока
        /// </summary>
        protected override void Main()
        {
            // Each call waits about 1.2 seconds, and nothing is dispatched until Load has set
            // isLoaded.
            Thread.Sleep(1234);
            if (Variables.IsClosePending || !isLoaded || isStop)
            {
                return;
            }

            // The download threads run while loading is switched on or a manual load is going on.
            GlobalManager.RDThreadController.CountOfThreads = GlobalManager.PCSettings.AutoLoadChecked || IsManualLoad
                ? GlobalManager.PCSettings.LoadProxiesValueByUser
                : 0;

            lock (this.syncRoot)
            {
                // busyResources is capped at ten. Every add below is followed by the same check,
                // so Main never pushes it past ten.
                if (busyResources.Count >= 10)
                {
                    return;
                }

                // With nothing ready and nothing pending from auto-search there is no work, and
                // even forced resources wait until one of these lists has entries.
                if (readyResources.Count == 0 && availableResourcesById.Count == 0)
                {
                    return;
                }

                // Сначала на скачивание передаются ресурсы, скачивание которых запрошено принудительно
                for (var i = forcedResources.Count - 1; i >= 0; --i)
                {
                    if (isStop)
                    {
                        return;
                    }

                    // A forced resource is dispatched only if its RID is registered. Any others
                    // stay in forcedResources and are tried again on later calls.
                    if (resourcesById.ContainsKey(forcedResources[i].RID))
                    {
                        var resource = forcedResources[i];
                        // Forced resources bypass the due-time, UseRes, domain-delay and busy-host
                        // checks used below.
                        AddResourceToDownloadingQueue(resource);
                        forcedResources.RemoveAt(i);
                        // The resource is also taken out of readyResources, so the scan below
                        // cannot dispatch it a second time.
                        readyResources.Remove(resource);
                        if (busyResources.Count >= 10)
                        {
                            break;
                        }
                    }
                }

                if (busyResources.Count >= 10)
                {
                    return;
                }

                for (var i = 0; i < readyResources.Count; i++)
                {
                    var resource = readyResources[i];
                    var domain = resource.ResourceSettings.URI.Host;
                    // The list is scanned in readyComparer order, and resources that are not yet
                    // due or are switched off are passed over.
                    if (resource.NextDownloadTime >= DateTime.Now || !resource.UseRes)
                    {
                        continue;
                    }

                    if (isStop)
                    {
                        return;
                    }

                    // File resources skip the per-host delay. For example, with DomainLockTime 30
                    // and a host last used at 10:00:00, a resource on that host is skipped at
                    // 10:00:20. At 10:00:31 the entry is removed and the resource goes on.
                    if (!resource.IsFile && lastUsedByDomain.ContainsKey(domain))
                    {
                        var delay = TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime);

                        if (lastUsedByDomain[domain] + delay >= DateTime.Now)
                        {
                            continue;
                        }

                        lastUsedByDomain.Remove(domain);
                    }

                    var isBusy = false;
                    // A resource is skipped while any busy resource has a Domain equal to its
                    // host, and this applies to file resources too.
                    busyResources.ForEach(r => isBusy = isBusy || r.Domain == domain);
                    if (isBusy)
                    {
                        continue;
                    }

                    if (isStop)
                    {
                        return;
                    }

                    AddResourceToDownloadingQueue(resource);
                    // After RemoveAt(i), decrementing i makes the next pass look at the item that
                    // moved into slot i.
                    readyResources.RemoveAt(i);
                    i--;
                    if (busyResources.Count >= 10)
                    {
                        break;
                    }
                }

                if (busyResources.Count >= 10)
                {
                    return;
                }

                // Автоматически добавленные ресурсы скачиваются только вне ручной загрузки
                if (AutoAddingSource && !IsManualLoad)
                {
                    // The keys are copied so entries can be removed during the loop. They are
                    // visited in ascending RID order, and the same due, delay and busy-host checks
                    // apply.
                    foreach (var key in availableResourcesById.Keys.ToList())
                    {
                        var resource = availableResourcesById[key];
                        var domain = resource.ResourceSettings.URI.Host;
                        if (resource.NextDownloadTime >= DateTime.Now)
                        {
                            continue;
                        }

                        if (!resource.UseRes)
                        {
                            continue;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        if (!resource.IsFile && lastUsedByDomain.ContainsKey(domain))
                        {
                            var delay = TimeSpan.FromSeconds(GlobalManager.PCSettings.DomainLockTime);

                            if (lastUsedByDomain[domain] + delay >= DateTime.Now)
                            {
                                continue;
                            }

                            lastUsedByDomain.Remove(domain);
                        }

                        var isBusy = false;
                        busyResources.ForEach(r => isBusy = isBusy || r.Domain == domain);
                        if (isBusy)
                        {
                            continue;
                        }

                        if (isStop)
                        {
                            return;
                        }

                        AddResourceToDownloadingQueue(resource);
                        availableResourcesById.Remove(key);
                        if (busyResources.Count >= 10)
                        {
                            break;
                        }
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Добавляет ресурс в общий список ресурсов, если его там нет
        /// </summary>
        /// <param name="resource">Ресурс</param>
        private void AddResourceToAllResourcesList(Resource resource)
        {
            // The RID decides whether a resource is a duplicate. The list and the dictionary are
            // always updated together, so they hold the same resources.
            lock (this.syncRoot)
            {
                if (resourcesById.ContainsKey(resource.RID))
                {
                    return;
                }

                resources.Add(resource);
                resourcesById.Add(resource.RID, resource);
            }
        }

        /// <summary>
        /// Добавляет ресурс в очередь готовых к скачиванию ресурсов
        /// </summary>
        /// <param name="resource">Ресурс</param>
        private void AddResourceToReadyResourcesList(Resource resource)
        {
            AddResourceToResourcesListObject(readyResources, resource, readyComparer);
        }

        /// <summary>
        /// Добавляет ресурс в очередь закачивающихся ресусов
        /// </summary>
        /// <param name="resource">Ресурс</param>
        private void AddResourceToDownloadingQueue(Resource resource)
        {
            AddResourceToResourcesListObject(busyResources, resource, busyComparer);
        }

        /// <summary>
        /// Возвращает скачанный ресурс: известный ресурс - в очередь готовых, автодобавленный - в список ожидающих
        /// </summary>
        /// <param name="resource">Ресурс</param>
        private void ReturnResourceToQueue(Resource resource)
        {
            lock (this.syncRoot)
            {
                // A resource still registered in resources goes back to readyResources. Any other
                // resource waits in availableResourcesById for ProcessAutoAddedResources to judge
                // it.
                if (resources.Contains(resource))
                {
                    AddResourceToReadyResourcesList(resource);
                    return;
                }

                if (!availableResourcesById.ContainsKey(resource.RID))
                {
                    availableResourcesById.Add(resource.RID, resource);
                }
            }
        }

        /// <summary>
        /// Вставляет ресурс в упорядоченный список
        /// </summary>
        /// <param name="list">Список</param>
        /// <param name="resource">Ресурс</param>
        /// <param name="comparer">Порядок ресурсов в списке</param>
        private static void AddResourceToResourcesListObject(List<Resource> list, Resource resource, IComparer<Resource> comparer)
        {
            // The list must already be sorted by the same comparer. For a list keyed 1, 3, 5,
            // inserting 4 gives BinarySearch the value ~2 (that is, -3), so the item goes in at
            // index 2. An equal key is inserted at the index where it was found.
            var index = list.BinarySearch(resource, comparer);
            if (index < 0)
            {
                list.Insert(~index, resource);
                return;
            }

            list.Insert(index, resource);
        }

        /// <summary>
        /// Добавляет загруженный из базы ресурс в списки менеджера
        /// </summary>
        /// <param name="resource">Ресурс</param>
        private void AddLoadedResource(Resource resource)
        {
            lock (this.syncRoot)
            {
                // A resource whose RID is already known, or which is marked for deletion, is not
                // added again.
                if (resourcesById.TryGetValue(resource.RID, out _))
                {
                    return;
                }

                if (resourcesToDelete.Contains(resource))
                {
                    return;
                }

                AddResourceToAllResourcesList(resource);
                // New loaded resources are registered and placed in readyResources in busyComparer
                // order.
                AddResourceToResourcesListObject(readyResources, resource, busyComparer);
            }
        }

        /// <summary>
        /// Возвращает ресурсы, которых еще нет в менеджере; ресурсы из списка удаляемых возвращаются из него
        /// </summary>
        /// <param name="resources">Ресурсы</param>
        /// <returns>Новые ресурсы</returns>
        public List<Resource> GetNewResources(List<Resource> resources)
        {
            // Resources whose RID is already managed are left out. A resource matching a pending
            // deletion by RID is returned as the pending instance and taken off the delete list,
            // so it is no longer deleted when it comes back.
            lock (this.syncRoot)
            {
                var unusedResourceList = new List<Resource>();
                foreach (var url in resources)
                {
                    if (resourcesById.TryGetValue(url.RID, out _))
                    {
                        continue;
                    }

                    var found = false;
                    for (var i = resourcesToDelete.Count - 1; i >= 0; --i)
                    {
                        if (resourcesToDelete[i].RID != url.RID)
                        {
                            continue;
                        }

                        unusedResourceList.Add(resourcesToDelete[i]);
                        resourcesToDelete.RemoveAt(i);
                        found = true;
                        break;
                    }

                    if (!found)
                    {
                        unusedResourceList.Add(url);
                    }
                }

                return unusedResourceList;
            }
        }

        /// <summary>
        /// Взять список неанонимных ресурсов с указанным именем анонимайзера
        /// </summary>
        /// <returns>Список ресурсов</returns>
        public List<Resource> GetAdsResourcesByName(string name)
        {
            lock (this.syncRoot)
            {
                // Resources with a null or empty AnonymousName never match. A null name therefore
                // gives an empty list, and the comparison is exact and case-sensitive.
                return resources.Where(o => !o.IsAnonymous && !string.IsNullOrEmpty(o.AnonymousName) && o.AnonymousName == name).ToList();
            }
        }

        /// <summary>
        /// Добаляет список ресурсов в объект резервной очереди. Если ресурс уже обрабатывается. то дублироваться он не будет
        /// </summary>
        /// <param name="resources">
        /// Список ресурсов для добавления.
        /// </param>
        /// <returns>Количество добавленных ресурсов</returns>
        /// <exception cref="ArgumentNullException">Ресурс не указан</exception>
        public int AddResources(List<Resource> resources)
        {
            // A null list throws an exception. An empty list returns 0 without touching the
            // database.
            if (resources == null)
            {
                throw new ArgumentNullException(nameof(resources));
            }

            if (resources.Count == 0)
            {
                return 0;
            }

            lock (this.syncRoot)
            {
                var newAdded = new List<Resource>();
                foreach (var resource in resources)
                {
                    AddResourceToAllResourcesList(resource);
                    // Every resource is registered, but only those whose UsingState is false are
                    // queued in readyResources.
                    if (!resource.UsingState)
                    {
                        AddResourceToReadyResourcesList(resource);
                    }

                    newAdded.Add(resource);
                }

                // All the given resources are saved, including ones whose RID was already
                // registered, so the returned count always equals the input count.
                Resource.SaveResourcesToDb(newAdded);

                return newAdded.Count;
            }
        }

        /// <summary>
        /// Определяет, находится ли указанный ресурс при удалении
        /// </summary>
        /// <param name="resource">Ресурс</param>
        /// <returns>True, если в удаляемом, False - в противном случае</returns>
        public bool IsContainsInDeleteList(Resource resource)
        {
            // List.Contains matches by the resource's Equals, not by RID, and the check is made
            // without taking syncRoot.
            return this.resourcesToDelete.Contains(resource);
        }

        /// <summary>
        /// Удаляет ресурсы из сервиса
        /// </summary>
        /// <param name="resources">Коллекция ресурсов для удаления.</param>
        public void DeleteResources(List<Resource> resources)
        {
            // Resources that are not registered are ignored. Registered ones are split into those
            // that can be removed at once and those that can only be marked for deletion.
            if (resources == null || resources.Count == 0)
            {
                return;
            }

            List<Resource> deleteList = new List<Resource>();
            List<Resource> addToDeleteList = new List<Resource>();

            lock (this.syncRoot)
            {
                foreach (var resource in resources)
                {
                    if (!this.Resources.Contains(resource))
                    {
                        continue;
                    }

                    // A resource still waiting in readyResources or busyResources is removed now.
                    // A resource in neither list is only marked, and ReturnResource or Save
                    // removes it from the database later.
                    if (readyResources.Contains(resource) || busyResources.Contains(resource))
                    {
                        deleteList.Add(resource);
                    }
                    else
                    {
                        addToDeleteList.Add(resource);
                    }
                }

                if (deleteList.Count > 0)
                {
                    foreach (var resource in deleteList)
                    {
                        this.resources.Remove(resource);
                        resourcesById.Remove(resource.RID);

                        if (readyResources.Contains(resource))
                        {
                            readyResources.Remove(resource);
                        }

                        if (busyResources.Contains(resource))
                        {
                            busyResources.Remove(resource);
                        }

                        // Forgetting the host's last-use time lets other resources on that host be
                        // dispatched without the domain delay.
                        lastUsedByDomain.Remove(resource.ResourceSettings.URI.Host);
                    }
                }

                if (addToDeleteList.Count > 0)
                {
                    foreach (var resource in addToDeleteList)
                    {
                        this.resources.Remove(resource);
                        resourcesById.Remove(resource.RID);
                        lastUsedByDomain.Remove(resource.ResourceSettings.URI.Host);
                    }

                    this.resourcesToDelete.AddRange(addToDeleteList);
                }
            }

            // The database call is made after syncRoot has been released.
            if (deleteList.Count > 0)
            {
                Resource.DeleteResourcesFromDb(deleteList);
            }
        }

        /// <summary>
        /// Возвращает скачанный ресурс в очередь. Время следующего скачивания используемого ресурса
        /// сдвигается на его таймаут скачивания. Ресурс из списка удаляемых удаляется из базы.
        /// </summary>
        /// <param name="resource">Экземпляр ресурса.</param>
        /// <exception cref="ArgumentNullException">Ресурс не указан.</exception>
        public void ReturnResource(Resource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            lock (this.syncRoot)
            {
                // The deletion check comes first, so a resource marked while it was downloading is
                // deleted and never requeued.
                if (this.resourcesToDelete.Contains(resource))
                {
                    Resource.DeleteResourcesFromDb(new List<Resource> { resource });
                    this.resourcesToDelete.Remove(resource);
                    return;
                }
                // Only used resources are rescheduled. With a 30-minute DownloadTimeout, a
                // resource returned at 10:00 becomes due again at 10:30.
                if (resource.UseRes)
                {
                    resource.NextDownloadTime = DateTime.Now + resource.DownloadTimeout;
                }

                // Auto-added resources go back to the pending dictionary, and all others are
                // inserted into readyResources.
                if (resource.AutoAdded)
                {
                    ReturnResourceToQueue(resource);
                }
                else
                {
                    AddResourceToReadyResourcesList(resource);
                }
            }

            // Counts only resources from the current manual list, and does so outside syncRoot.
            // The load finishes once the count reaches the total.
            if (IsManualLoad && this.manualLoadList.Contains(resource))
            {
                this.manualLoadProcessed++;
                SetPauseMessage(false, false);
                FinishManualLoadIfDone();
            }
        }

        /// <summary>
        /// Помечает ресурсы для принудительного скачивания в первую очередь
        /// </summary>
        public void ForceDownloadForResources(List<Resource> list)
        {
            lock (this.syncRoot)
            {
                // Each resource is switched on and made due now. Passing the same resource twice
                // adds two entries to forcedResources.
                foreach (var resource in list)
                {
                    resource.UseRes = true;
                    resource.NextDownloadTime = DateTime.Now;
                    this.forcedResources.Add(resource);
                }
            }
        }

        /// <summary>
        /// Взять ресурс по идентификатору
        /// </summary>
        /// <param name="rid">Идентификатор ресурса</param>
        /// <returns>Ресурс, или значение null</returns>
        public Resource GetResourceById(int rid)
        {
            lock (this.syncRoot)
            {
                // Returns null for an RID that is not registered.
                return this.resourcesById.TryGetValue(rid, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Взять ресурс для скачивания. Ресурс будет удален из очереди.
        /// </summary>
        /// <returns>
        /// Ресурс.
        /// </returns>
        public Resource GetNextResource()
        {
            lock (this.syncRoot)
            {
                // During manual loading resources are taken from the manual queue and the busy
                // list is left untouched, so automatic downloads pause until manual loading ends
                // or is aborted. With automatic loading off, the busy list waits too: the download
                // threads still running just after a manual load would fetch its sources again.
                if (!this.IsManualLoad && !GlobalManager.PCSettings.AutoLoadChecked)
                {
                    return null;
                }

                // The manual queue is read in the order StartManualLoading received it, and
                // busyResources in busyComparer order.
                var queueRes = this.IsManualLoad ? this.manualLoadQueue : busyResources;

                if (queueRes.Count > 0)
                {
                    var res = queueRes[0];
                    string domain = res.ResourceSettings.URI.Host;
                    queueRes.RemoveAt(0);
                    // The old timestamp is removed before the new one is added, because adding a
                    // key that already exists would throw.
                    if (this.lastUsedByDomain.ContainsKey(domain))
                    {
                        this.lastUsedByDomain.Remove(domain);
                    }

                    // Resources with an empty host are handed out but not tracked for the domain
                    // delay.
                    if (domain != "")
                    {
                        this.lastUsedByDomain.Add(domain, DateTime.Now);
                    }

                    return res;
                }

                return null;
            }
        }

        /// <summary>
        /// Сохраняет ресурсы в базе данных.
        /// </summary>
        public void Save()
        {
            // Resources marked for deletion are removed from the database before the registered
            // resources are written.
            AfterAbortOperations();
            GlobalManager.NewDataManager.InsertResources(Resources);
            GlobalManager.NewDataManager.UpdateResources(Resources);
            GlobalManager.NewDataManager.WriteToFile();
        }

        /// <summary>
        /// Загружает ресурсы из базы данных.
        /// </summary>
        public void Load()
        {
            // The splash screen's current message is saved here and restored after loading.
            string path = string.Empty;
            if (Program.SplashF != null)
            {
                path = Program.SplashF.Message;
                Program.SplashF.Message = "Загрузка ресурсов";
            }

            using (new MyProfilerHelper("Загрузка ресурсов"))
            {
                // The data file is read before the resources are listed from it.
                GlobalManager.NewDataManager.ReadFromFile();
                foreach (Resource resource in GlobalManager.NewDataManager.GetAllResources())
                {
                    // Auto-added resources stored in the database are not loaded, so they are not
                    // registered after a restart.
                    if (resource.AutoAdded)
                    {
                        continue;
                    }

                    this.AddLoadedResource(resource);
                }
            }

            if (Program.SplashF != null)
            {
                Program.SplashF.Message = path;
            }

            // isLoaded is set only after every resource is registered, so Main and the auto-search
            // wait for a complete load.
            isLoaded = true;
            GlobalManager.PPManager.IsNeedReinitProxyIds = true;
        }

        /// <summary>
        /// Удаляет из базы ресурсы из списка удаляемых
        /// </summary>
        public void AfterAbortOperations()
        {
            // Deletes the marked resources from the database. The list keeps its entries.
            if (this.resourcesToDelete.Count > 0)
            {
                Resource.DeleteResourcesFromDb(this.resourcesToDelete);
            }
        }

        #region Manual download operations

        /// <summary>
        /// Уведомляет подписчиков события ManualLoadProgress
        /// </summary>
        /// <param name="isFinished">Флаг об окончании ручной загрузки</param>
        /// <param name="isStarting">Флаг о том, что ручная загрузка началась</param>
        private void SetPauseMessage(bool isFinished, bool isStarting)
        {
            // With no subscribers, no event arguments are built.
            if (ManualLoadProgress == null)
            {
                return;
            }

            // Progress is measured in tenths of a percent using integer division. For example, 3
            // of 8 gives 375, which is 37.5 percent, and a total of 0 gives 0.
            var progress = this.manualLoadTotal <= 0
                              ? 0
                              : (1000 * this.manualLoadProcessed / this.manualLoadTotal);

            ManualLoadProgress?.Invoke(
                this,
                new ManualLoadProgressInfoEventArgs
                    {
                        IsFinish = isFinished,
                        IsStarting = isStarting,
                        Progress = progress
                    });
        }

        /// <summary>
        /// Завершает ручную загрузку, когда все ее ресурсы обработаны
        /// </summary>
        private void FinishManualLoadIfDone()
        {
            // Does nothing outside a manual load or while resources from the manual list are still
            // uncounted.
            if (!IsManualLoad)
            {
                return;
            }

            if (this.manualLoadProcessed < this.manualLoadTotal)
            {
                return;
            }

            IsManualLoad = false;
            SetPauseMessage(true, false);
        }

        /// <summary>
        /// Начинает ручное скачивание. Все переданные ресурсы будут скачаны один раз.
        /// </summary>
        public void StartManualLoading(List<Resource> resources)
        {
            // A call made while a manual load is running is ignored, and its resources are not
            // queued.
            if (IsManualLoad)
            {
                return;
            }

            SetPauseMessage(false, true);
            this.manualLoadProcessed = 0;
            // The total is the list's count, including any duplicates. This method does not itself
            // finish a load with an empty list.
            this.manualLoadTotal = resources.Count;
            this.manualLoadQueue.Clear();
            // The queue is consumed by GetNextResource. The separate list keeps the full set so
            // that ReturnResource can recognise returning members.
            this.manualLoadQueue.AddRange(resources);
            this.manualLoadList.Clear();
            this.manualLoadList.AddRange(resources);
            IsManualLoad = true;
            SetPauseMessage(false, false);
        }

        /// <summary>
        /// Аварийное прерывание ручной загрузки
        /// </summary>
        public void AbortManualLoad()
        {
            // The queue is not cleared here; the next StartManualLoading clears it. Resources from
            // the aborted run that are returned later are not counted, because IsManualLoad is
            // false.
            if (!IsManualLoad)
            {
                return;
            }

            IsManualLoad = false;
            SetPauseMessage(true, false);
        }

        #endregion

        /// <summary>
        /// Данные события о прогрессе ручной загрузки
        /// </summary>
        public class ManualLoadProgressInfoEventArgs : EventArgs
        {
            /// <summary>
            /// Признак начала загрузки
            /// </summary>
            public bool IsStarting { get; set; }

            /// <summary>
            /// Признак окончания загрузки
            /// </summary>
            public bool IsFinish { get; set; }

            /// <summary>
            /// Прогресс загрузки в десятых долях процента
            /// </summary>
            public int Progress { get; set; }
        }
    }
}
