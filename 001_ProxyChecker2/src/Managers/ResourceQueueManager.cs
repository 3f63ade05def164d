/*
 * Keeps the queue of proxy-list resources that are due for download and hands them out one at a
 * time. Every resource is registered in _allResList and _allResTable (keyed by RID), then moves
 * between three queues: _waiting (sorted by _rdtc), _autoWaiting (keyed by RID) and _ready (sorted
 * by _rrc, capped at READY_LIMIT_COUNT). Main runs after Load sets _isLoaded and refills _ready
 * from forced, waiting and auto-waiting resources, keeping at most one ready resource per host.
 * GetNextResource takes the head of _ready and stamps its host in _domainLock, and ReturnResource
 * schedules the next download and requeues the resource. Deletions of resources that are out on
 * download are deferred in _deleteList until they come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Proxies;
using System.Net.Cache;
using System.Net;
using CyneRex.StreamManager;
using CommonTypes.Helpers;
using ProxyChecker2.Statistics;
using ProxyChecker2.Properties;
using CommonTypes.Helpers.AutoSearchLog;
using Global.SpecialForms.Splash;

namespace ProxyChecker2.Managers
{
	public class ResourceQueueManager : BaseStream
	{
		#region Events

		public event EventHandler<ManualLoadProgressInfoEventArgs> ManualLoadProgress;

		#endregion

		#region Props

		public bool IsManualLoad
		{
			get;
			set;
		}

		public List<Resource> Resources
		{
			get { return _allResList; }
		}

		public int CountOfResources
		{
			get
			{
				return Resources.Count;
			}
		}

		public int CountOfAliveResources
		{
			get
			{
				lock (_synchObj)
				{
					int result = 0;
					// Counts resources whose last download succeeded, under the same lock the
					// queue moves use.
					_allResList.ForEach(r => result += r.LastState == Resource.LastDownloadResultState.Success ? 1 : 0);
					return result;
				}
			}
		}

		public long BytesDownloaded
		{
			get { return _bytesDownloaded; }
			set { _bytesDownloaded = value; }
		}

		public bool AutoAddingSource { get; set; }

		#endregion


		/// <summary>
		/// Main stops filling _ready once it holds this many entries.
		/// </summary>
		private const int READY_LIMIT_COUNT = 10;

		private readonly object _synchObj = new object();
		private readonly List<Resource> _allResList = new List<Resource>();
		private readonly SortedList<int, Resource> _allResTable = new SortedList<int, Resource>();
		private readonly List<Resource> _waiting = new List<Resource>();
		private readonly SortedList<int, Resource> _autoWaiting = new SortedList<int, Resource>();
		private readonly List<Resource> _ready = new List<Resource>();
		private readonly List<Resource> _deleteList = new List<Resource>();
		private readonly List<Resource> _forcedToDownload = new List<Resource>();
		private readonly ResourceDownloadTimeComparer _rdtc = new ResourceDownloadTimeComparer();
		private readonly ResourceRatingComparer _rrc = new ResourceRatingComparer();

		//содержит последнее время начала загрузки для каждого домена
		private readonly Dictionary<string, DateTime> _domainLock = new Dictionary<string, DateTime>();

		//содержит список доменов, которые нужно автоматически забанить в разные моменты времени
		private readonly SortedList<DateTime, List<string>> _autoBanDomains = new SortedList<DateTime, List<string>>();
		private readonly SortedList<int, string> _autoBanDomainsById = new SortedList<int, string>();

		private readonly List<Proxy> _autoProxyList = new List<Proxy>();

		private readonly System.Random _rand;

		/// <summary>
		/// Bool flag that indicates when stream manager is ready for work.
		/// </summary>
		private bool _isLoaded = false;

		/// <summary>
		/// Количество скачанных байтов
		/// </summary>
		private long _bytesDownloaded;

		/// <summary>
		/// _manualLoadList is consumed by GetNextResource while _manualLoadListCopy keeps the full
		/// set, so ReturnResource can still tell which returns belong to the manual run.
		/// </summary>
		private readonly List<Resource> _manualLoadList = new List<Resource>();
		private readonly List<Resource> _manualLoadListCopy = new List<Resource>();
		private static readonly List<string> _autoResourceUrl = new List<string>() { "https://downloads.example/proxy.txt", "http://downloads.example/proxy.txt" };
		private string _autoGoogleCookie;
		private string _autoBingCookie;

		private int _manualLoadIndex;
		private int _manualLoadCount;
		/// <summary>
		/// Static, so each new instance replaces the logger shared by all instances.
		/// </summary>
		private static AutoSearchLogger _autoSearchLog;
		private static readonly Logger _log = LogManager.GetCurrentClassLogger();

		public ResourceQueueManager(StreamManager parentStreemManager) : base(parentStreemManager)
		{
			_rand = new Random((int)DateTime.Now.Ticks);
			_autoSearchLog = new AutoSearchLogger();
		}

		protected override void Prepearing()
		{
			// Puts one placeholder item into the base class's taskQueue.
			taskQueue.Enqueue(new object());
		}

		protected override void Main()
		{
			// Each pass pauses first, so the queues are refilled at most about once every 1.2
			// seconds.
			Thread.Sleep(1234);
			
			if (Global.Variables.IsClosePending)
				return;

			if (!_isLoaded)
				return;

			if (isStop)
				return;

			lock (_synchObj)
			{
				// No work when _ready is full or there is nothing waiting; in that second case
				// forced entries are also left where they are until a waiting list has entries
				// again.
				if (_ready.Count >= READY_LIMIT_COUNT)
					return;

				if (_waiting.Count == 0 && _autoWaiting.Count == 0)
					return;

				#region Перемещение принудительно выбранных ресурсов

				// Walks backwards so RemoveAt does not shift entries that are still to be visited.
				// Forced resources skip the due-time, domain-lock and one-per-host checks, and
				// only those whose RID is registered are moved.
				for (int i = _forcedToDownload.Count - 1; i >= 0; i--)
				{
					if (isStop)
						return;

					if (_allResTable.ContainsKey(_forcedToDownload[i].RID))
					{
						var res = _forcedToDownload[i];

						AddToReady(res);
						_forcedToDownload.RemoveAt(i);
						_waiting.Remove(res);

						if (_ready.Count >= READY_LIMIT_COUNT)
							break;
					}
				}

				#endregion

				if (_ready.Count >= READY_LIMIT_COUNT)
					return;

				#region Перемещение
				// _waiting is sorted by _rdtc, so resources are considered in that order.
				for (int i = 0; i < _waiting.Count; i++)
				{
					var resource = _waiting[i];
					var domain = resource.ResourceSettings.URI.Host;

					// A resource is eligible only when its NextDownloadTime has passed and UseRes
					// is set.
					if ((resource.NextDownloadTime < DateTime.Now)
						&& (resource.UseRes)
					)
					{
						if (isStop)
							return;

						// File resources skip the host lock. For others, an expired lock entry is
						// removed so the host is free again.
						if (!resource.IsFile && _domainLock.ContainsKey(domain)) //Проверка на время последнего начала загрузки с текущего домена
						{
							// Turns DomainLockTime seconds into a TimeSpan; with 30 seconds and a
							// lock stamped at 12:00:00, the host is skipped until 12:00:30.
							var lockTime = new DateTime().AddSeconds(GlobalManager.PCSettings.DomainLockTime) - new DateTime();
							if (_domainLock[domain] + lockTime >= DateTime.Now)
								continue;
							_domainLock.Remove(domain);
						}

						var isReadyEntry = false;
						// Compares each ready resource's Domain with this host, so two resources
						// from the same host are never ready at once.
						_ready.ForEach(r => isReadyEntry = isReadyEntry || r.Domain == domain);

						if (!isReadyEntry)
						{
							if (isStop)
								return;

							AddToReady(resource);
							_waiting.RemoveAt(i);
							i++;

							if (_ready.Count >= READY_LIMIT_COUNT)
								break;
						}
					}
				}
				#endregion

				if (_ready.Count >= READY_LIMIT_COUNT)
					return;

				#region Перемещение из автоматически созданных ресурсов

				// Auto-added resources are moved only when auto adding is on and no manual load is
				// running.
				if (AutoAddingSource && !IsManualLoad)
				{
					// The keys are copied first because removing from _autoWaiting while
					// enumerating its Keys would throw.
					var keys = _autoWaiting.Keys.ToList();

					foreach (var key in keys)
					{
						var resource = _autoWaiting[key];
						var domain = resource.ResourceSettings.URI.Host;

						if ((resource.NextDownloadTime < DateTime.Now)
							&& (resource.UseRes)
						)
						{
							if (isStop)
								return;

							#region Проверка на время последнего начала загрузки с текущего домена (для http и https совпадающих урлов)

							if (!resource.IsFile && _domainLock.ContainsKey(domain))
							{
								var lockTime = new DateTime().AddSeconds(GlobalManager.PCSettings.DomainLockTime) - new DateTime();
								if (_domainLock[domain] + lockTime >= DateTime.Now)
									continue;
								_domainLock.Remove(domain);
							}

							#endregion

							var isReadyEntry = false;
							_ready.ForEach(r => isReadyEntry = isReadyEntry || r.Domain == domain);

							if (!isReadyEntry)
							{
								if (isStop)
									return;

								AddToReady(resource);
								_autoWaiting.Remove(key);

								if (_ready.Count >= READY_LIMIT_COUNT)
									break;
							}
						}
					}
				}
				#endregion
			}
		}

		private void AddToAllRes(Resource resource)
		{
			lock (_synchObj)
			{
				// Keeps the list and the RID table in step; a second resource with an already
				// registered RID is ignored.
				if (_allResTable.ContainsKey(resource.RID) == false)
				{
					_allResList.Add(resource);
					_allResTable.Add(resource.RID, resource);
				}
			}
		}

		private void AddToWaiting(Resource resource)
		{
			SearchAndInsert(_waiting, resource, _rdtc);
		}

		private void AddToReady(Resource resource)
		{
			SearchAndInsert(_ready, resource, _rrc);
		}

		private void AddToAutoWaiting(Resource resource)
		{
			lock (_synchObj)
			{
				// A resource that is already registered goes back to the normal waiting list.
				// Otherwise it is stored by RID, and a repeated RID is ignored. The lock is
				// re-entrant, so ReturnResource can call this while it holds _synchObj.
				if (_allResList.Contains(resource))
				{
					AddToWaiting(resource);
					return;
				}

				if (!_autoWaiting.ContainsKey(resource.RID))
				{
					_autoWaiting.Add(resource.RID, resource);
				}
			}
		}

		/// <summary>
		/// Вставляет новый объект так, чтобы список list оставался отсортированным по ключу rc.
		/// Вставлять предполагается только в списки _waiting с компаратором _rdtc и _ready с компаратором _rrc.
		/// </summary>
		/// <param name="list">Список, в который нужно вставить.</param>
		/// <param name="insert">Объект, который нужно вставить.</param>
		/// <param name="rc">Класс для сравнения объектов.</param>
		private static void SearchAndInsert(List<Resource> list, Resource insert, IComparer<Resource> rc)
		{
			// List.BinarySearch requires the list to be sorted already by rc. A miss returns the
			// bitwise complement of the insertion point, so for [a, c] and b it returns ~1, which
			// is -2, and b is inserted at index 1. A match inserts at the matched index, before
			// that equal element.
			var index = list.BinarySearch(insert, rc);
			if (index < 0)
			{
				list.Insert(~index, insert);
			}
			else
			{
				list.Insert(index, insert);
			}
		}

		/// <summary>
		/// Добавляет ресурс в список, не сохраняя его в БД.
		/// Используется при первоначальной загрузке из БД.
		/// </summary>
		/// <param name="resource"></param>
		private void AddResourceWithoutSave(Resource resource)
		{
			lock (_synchObj)
			{
				Resource r;

				// Skips a resource whose RID is already registered or that is pending deletion
				// (Contains uses the resource's Equals).
				if (_allResTable.TryGetValue(resource.RID, out r) || _deleteList.Contains(resource))
					return; //пытаемся добавить ресурс уже загруженный или добавленный на удаление

				AddToAllRes(resource);
				SearchAndInsert(_waiting, resource, _rdtc);
			}
		}

		/// <summary>
		/// по строке str (домен или IP) возвращает строку с адресом вида  "21.14.41.41".
		/// </summary>
		/// <param name="ip">строка ip адреса в виде "255.255.255.255" или домена в виде "example.com"</param>
		/// <returns>IP</returns>
		private string ResolveIp(string ip)
		{
			#region try parse
			// Empty input, an address literal, a failed lookup or a lookup with no usable address
			// all return the input unchanged; otherwise the first non-empty resolved address is
			// returned.
			if (string.IsNullOrEmpty(ip)) return ip;
			IPAddress _;
			if (IPAddress.TryParse(ip, out _))
			{
				return ip;
			}
			#endregion

			try
			{
				var add = System.Net.Dns.GetHostEntry(ip);
				foreach (var addr in add.AddressList)
				{
					string ipString = addr.ToString();
					if (!string.IsNullOrEmpty(ipString))
					{
						return ipString;
					}
				}
			}
			catch { }
			return ip;
		}

		/// <summary>
		/// Возвращает список объектов, не принадлежащих списку ресурсов resources.
		/// </summary>
		/// <param name="resources">Список ресурсов, из которых необходимо выбрать новые.</param>
		/// <returns>Новые ресурсы, которых нет в _resList.</returns>
		public List<Resource> GetNewResources(List<Resource> resources)
		{
			lock (_synchObj)
			{
				var result = new List<Resource>();

				foreach (var resource in resources)
				{
					Resource r;

					// Only resources whose RID is not registered are returned. If a resource with
					// that RID is pending deletion, that existing object is returned instead and
					// removed from _deleteList, so it will no longer be deleted from the database.
					if (!_allResTable.TryGetValue(resource.RID, out r))
					{
						bool isAdd = false;
						for (int j = _deleteList.Count - 1; j >= 0; j--)
						{
							if (_deleteList[j].RID == resource.RID)
							{
								result.Add(_deleteList[j]);
								_deleteList.RemoveAt(j);
								isAdd = true;
								break;
							}
						}

						if (!isAdd)
							result.Add(resource);
					}
				}

				return result;
			}

		}


		public List<Resource> GetAdsResourcesByName(string name)
		{
			lock (_synchObj)
			{
				// Selects non-anonymous resources whose AnonymousName equals name exactly; an
				// empty name never matches.
				return _allResList.Where(r => r.IsAnonymous == false && !string.IsNullOrEmpty(r.AnonymousName) && r.AnonymousName == name).ToList();
			}
		}

		/// <summary>
		/// Добавляет ресурс в список ресурсов и инициализирует его для разных загрузок.
		/// </summary>
		/// <param name="resources">Ресурсы, которые необходимо добавить.</param>
		/// <returns>Количсество добавленных ресурсов.</returns>
		public int AddResources(List<Resource> resources)
		{
			if (resources == null)
				throw new ArgumentNullException(nameof(resources));

			if (resources.Count == 0)
				return 0;

			lock (_synchObj)
			{
				var reses = new List<Resource>();
				foreach (var resource in resources)
				{
					// Duplicates by RID are not registered again, but they are still queued, saved
					// and counted, so the result equals resources.Count.
					AddToAllRes(resource);
					// Resources with UsingState set are registered but not queued here.
					if (!resource.UsingState)
						AddToWaiting(resource);

					reses.Add(resource);
				}

				Resource.SaveResourcesToDb(reses);
				return reses.Count;
			}
		}

		public bool IsContainsInDeleteList(Resource resource)
		{
			// Reads _deleteList without taking _synchObj.
			return _deleteList.Contains(resource);
		}

		/// <summary>
		/// Удаляет ресурсы из _resList и удаляет их из БД.
		/// </summary>
		/// <param name="resources">Ресурсы, которые необходимо удалить.</param>
		public void DeleteResources(List<Resource> resources)
		{
			if (resources == null || resources.Count == 0)
				return;

			var immDel = new List<Resource>();
			var addToDeleteList = new List<Resource>();

			lock (_synchObj)
			{
				//Отбираем ресурсы, которые доступны для немедленного удаления
				foreach (var item in resources)
				{
					// Resources that are not registered are ignored.
					if (Resources.Contains(item) == false)
						continue;

					// Resources sitting in _waiting or _ready are not out on download, so they can
					// be removed at once. Any other resource is registered but not in these
					// queues, for example one handed out by GetNextResource, and is only
					// unregistered. Its database row is removed later by ReturnResource or
					// AfterAbortOperations.
					if (_waiting.Contains(item) || _ready.Contains(item))
						immDel.Add(item);
					else
						addToDeleteList.Add(item);
				}

				if (immDel.Count > 0)
				{
					foreach (var r in immDel)
					{
						_allResList.Remove(r);
						_allResTable.Remove(r.RID);

						if (_waiting.Contains(r)) _waiting.Remove(r);

						if (_ready.Contains(r)) _ready.Remove(r);

						// Clears the host lock so another resource from the same host can be
						// picked at once.
						_domainLock.Remove(r.ResourceSettings.URI.Host);
					}
				}

				//Те ресурсы, которые сейчас не в ожидании или готовности удаляются из _resList и добавляются в _deleteList
				if (addToDeleteList.Count > 0)
				{
					foreach (var r in addToDeleteList)
					{
						_allResList.Remove(r);
						_allResTable.Remove(r.RID);
						_domainLock.Remove(r.ResourceSettings.URI.Host);
					}

					_deleteList.AddRange(addToDeleteList);
				}
			}

			//Окончательное удаление из БД ресурсов, которые можно немедленно удалить.
			if (immDel.Count > 0)
				Resource.DeleteResourcesFromDb(immDel);

		}

		/// <summary>
		/// Возвращает ресурс в список ожидания.
		/// </summary>
		/// <param name="resource">Ресурс, который нужно вернуть.</param>
		public void ReturnResource(Resource resource)
		{
			if (resource == null)
				throw new ArgumentNullException(nameof(resource));

			lock (_synchObj)
			{
				// A resource deleted while it was out is removed from the database now and not
				// requeued.
				if (_deleteList.Contains(resource))
				{
					Resource.DeleteResourcesFromDb(new List<Resource> { resource });
					_deleteList.Remove(resource);
					return;
				}
				if (resource.UseRes)
				{
					// Schedules the next download; for example, with a DownloadTimeout of 10
					// minutes, a return at 12:00 makes it due after 12:10.
					resource.NextDownloadTime = DateTime.Now + resource.DownloadTimeout;
				}

				if (resource.AutoAdded)
					AddToAutoWaiting(resource);
				else
					AddToWaiting(resource);
			}

			// Runs outside the lock. Each returned resource from the manual set advances progress,
			// and the run ends once the returns reach the count taken at start.
			if (IsManualLoad && _manualLoadListCopy.Contains(resource))
			{
				_manualLoadIndex++;
				ManualProgressInfo(false, false);
				CheckManualLoadFinish();
			}
		}

		/// <summary>
		/// Принудительно скачивает ресурсы из списка
		/// </summary>
		/// <param name="list">Список ресурсов</param>
		public void ForceDownloadForResources(List<Resource> list)
		{
			lock (_synchObj)
				foreach (var item in list)
				{
					// UseRes is forced on so the resource passes the eligibility checks when it
					// comes back through ReturnResource.
					item.UseRes = true;
					item.NextDownloadTime = DateTime.Now;
					_forcedToDownload.Add(item);
				}
		}

		/// <summary>
		/// Получает ресурс по его Id
		/// </summary>
		/// <param name="rid"></param>
		/// <returns></returns>
		public Resource GetResourceById(int rid)
		{
			lock (_synchObj)
			{
				Resource r;

				if (_allResTable.TryGetValue(rid, out r))
					return r;

				return null;
			}
		}

		/// <summary>
		/// Возвращает следующий готовый к скачиванию ресурс.
		/// </summary>
		/// <returns>Ресурс.</returns>
		public Resource GetNextResource()
		{
			lock (_synchObj)
			{
				// During a manual load, resources come from the manual list in the order given,
				// and _ready is left untouched.
				var source = IsManualLoad ? _manualLoadList : _ready;

				if (source.Count > 0)
				{
					var res = source[0];
					var domain = res.ResourceSettings.URI.Host;

					source.RemoveAt(0);

					// Replaces any earlier stamp with the current time, which starts the host's
					// lock period. An empty host, such as a file resource's, is never stamped.
					if (_domainLock.ContainsKey(domain))
						_domainLock.Remove(domain);

				    if (domain != "")
                    {
                        var lockTime = DateTime.Now;
                        _domainLock.Add(domain, lockTime);
                    }

					return res;
				}

				// Returns null when the chosen source is empty.
				return null;
			}
		}






		#region Load\Save
		public void Save()
		{
			// Pending deletions reach the database before the remaining resources are inserted,
			// updated and written to file.
			AfterAbortOperations();

			GlobalManager.NewDataManager.InsertResources(Resources);
			GlobalManager.NewDataManager.UpdateResources(Resources);
			GlobalManager.NewDataManager.WriteToFile();
		}

		public void Load()
		{
			string prevMessage = string.Empty;
			// The splash message is swapped for the loading text and restored afterwards.
			if (Program.SplashF != null)
			{
				prevMessage = SplashForm.Message;
				SplashForm.Message = ProxyChecker2StringResources.загрузка_источниковc04e6ffb_c488_4542_93a8_30d6e8517049;
			}
			using (var profiler = new MyProfilerHelper(ProxyChecker2StringResources.загрузка_источников_при_старте))
			{
				GlobalManager.NewDataManager.ReadFromFile();

				foreach (Resource r in GlobalManager.NewDataManager.GetAllResources())
				{
					// Only resources that were not auto-added are restored from storage, and none
					// of them is saved back during loading.
					if (!r.AutoAdded)
						AddResourceWithoutSave(r);
				}
			}

			if (Program.SplashF != null)
			{
				SplashForm.Message = prevMessage;
			}

			// Main does nothing until this flag is set.
			_isLoaded = true;

			GlobalManager.PPManager.IsNeedReinitProxyIds = true;
		}

		public void AfterAbortOperations()
		{
			// Deletes every pending resource from the database; _deleteList itself is not cleared
			// here.
			if (_deleteList.Count > 0)
				Resource.DeleteResourcesFromDb(_deleteList);
		}

		#endregion

		#region ManualLoad

		private void ManualProgressInfo(bool isStarting, bool isFinish)
		{
			if (ManualLoadProgress != null)
			{
				int progress = 0;

				// Progress is in tenths of a percent, from 0 to 1000; with 3 of 8 returned it is
				// 1000 * 3 / 8 = 375. A zero count reports 0 and avoids division by zero.
				if (_manualLoadCount != 0)
				{
					progress = 1000 * _manualLoadIndex / _manualLoadCount;
				}

				ManualLoadProgress(this, new ManualLoadProgressInfoEventArgs()
				{
					IsFinish = isFinish,
					IsStarting = isStarting,
					Progress = progress,
				});
			}
		}


		private void CheckManualLoadFinish()
		{
			if (!IsManualLoad)
				return;

			// Ends manual mode and raises the finish event once every resource counted at start
			// has been returned.
			if (_manualLoadIndex >= _manualLoadCount)
			{
				IsManualLoad = false;
				ManualProgressInfo(false, true);
			}
		}

		public void StartManualLoading(List<Resource> resources)
		{
			// A second start while a run is active is ignored.
			if (IsManualLoad)
				return;

			// The starting event is raised before the counters are reset, so its Progress comes
			// from the previous run's counters.
			ManualProgressInfo(true, false);

			_manualLoadIndex = 0;
			_manualLoadCount = resources.Count;

			_manualLoadList.Clear();
			_manualLoadList.AddRange(resources);

			_manualLoadListCopy.Clear();
			_manualLoadListCopy.AddRange(resources);

			// Once this flag is set, GetNextResource serves _manualLoadList and Main stops moving
			// auto-added resources.
			IsManualLoad = true;
			ManualProgressInfo(false, false);
		}

		public void AbortManualLoad()
		{
			if (!IsManualLoad)
				return;

			// Entries left in _manualLoadList are not cleared, but GetNextResource goes back to
			// _ready once the flag is off.
			IsManualLoad = false;

			ManualProgressInfo(false, true);
		}



		#endregion

		/// <summary>
		/// Carries the state of a manual load: whether it is starting or finished, and progress in
		/// tenths of a percent (0 to 1000).
		/// </summary>
		public class ManualLoadProgressInfoEventArgs : EventArgs
		{
			public bool IsStarting { get; set; }
			public bool IsFinish { get; set; }
			public int Progress { get; set; }
		}

	}


}
