using NLog;
using System;
using System.Collections.Generic;

using CyneRex.StreamManager;

using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;

namespace ProxyChecker2.Managers
{
    public partial class ResourceQueueManager : BaseStream
    {
        /// <summary>
        /// Guards the queues, maps and domain locks. Resources is locked on its own only in
        /// CountOfAliveResources.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Очередь ручной загрузки
        /// </summary>
        private List<Resource> manualQueue = new List<Resource>();

        /// <summary>
        /// Очередь ресурсов, готовых к загрузке
        /// </summary>
        private List<Resource> readyQueue = new List<Resource>();

        /// <summary> 
        /// Очередь ожидания ресурсов
        /// </summary>
        private List<Resource> waitingQueue = new List<Resource>();

        /// <summary>
        /// Ресурсы, принудительно возвращенные на скачивание
        /// </summary>
        private List<Resource> forcedQueue = new List<Resource>();

        /// <summary>
        /// Очередь на удаление
        /// </summary>
        private List<Resource> deleteQueue = new List<Resource>();

        /// <summary>
        /// Ресурсы текущей ручной загрузки
        /// </summary>
        private List<Resource> manualLoadResources = new List<Resource>();

        /// <summary>
        /// RID, адрес - проверенные ресурсы автопоиска без прокси
        /// </summary>
        private SortedList<int, string> autoSearchUrls = new SortedList<int, string>();

        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Sources of the proxy lists used as search terms when no resource proxy is available.
        /// They are tried in order by GetRandomProxy.
        /// </summary>
        private static List<string> proxySourceUrls = new List<string> { LookupString(36432), LookupString(36514) };
        private string bingCookies = "";
        private string googleCookies = "";

        /// <summary>
        /// Все ресурсы по RID
        /// </summary>
        private Dictionary<int, Resource> allResources = new Dictionary<int, Resource>();
        /// <summary>
        /// ресурсы, которые добавил аутосерч
        /// </summary>
        private SortedList<int, Resource> autoAddedResources = new SortedList<int, Resource>();

        /// <summary>
        /// История автопоиска: время проверки, адреса ресурсов
        /// </summary>
        private SortedList<DateTime, List<string>> autoSearchHistory = new SortedList<DateTime, List<string>>();

        /// <summary>
        /// Домен, время последней выдачи ресурса
        /// </summary>
        private Dictionary<string, DateTime> domainLocks = new Dictionary<string, DateTime>();

        /// <summary>
        /// Прокси для поисковых запросов
        /// </summary>
        private List<Proxy> searchProxies = new List<Proxy>();

        private Random random = new Random();

        private int manualLoadedCount;
        private int manualLoadTotal;

        private bool isLoaded;
    }
}
