/*
 * Keeps the in-memory base of proxy sources (resources) and their proxies, decides when each proxy
 * is next due for a check, and saves the whole base to FilePath. Resources live in _resources
 * behind _resourceSession. Proxies live in _listByIp keyed by id, with _listByRid grouping ids per
 * resource and two sorted time maps bucketing ids by NextCheckTime rounded down to the minute,
 * split by IsProcessing; all of these sit behind _session. Each method here that holds both locks
 * takes _resourceSession first and _session second. An indexed proxy is always changed by removing
 * it from its time bucket, updating it and reinserting it, because the bucket key comes from the
 * fields being changed. A background thread started in the constructor calls WriteToFile every
 * 300000 ms, and WriteToFile writes nothing until ReadFromFile has run.
 */
namespace ProxyChecker2.Managers.Database
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;

	using CommonTypes;


	using NLog;

	using ProxyChecker2.Filters;
	using ProxyChecker2.Properties;
	using ProxyChecker2.Proxies;
	using ProxyChecker2.ProxyResources;
	using ProxyChecker2.Statistics;

	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class DataManager
	{
		/// <summary>
		/// Pause in milliseconds between two dump attempts of the background thread, passed to
		/// Thread.Sleep.
		/// </summary>
		private const int DUMP_INTERVAL = 300000;

		private const int STATS_INTERVAL = 1000;

		private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Lower bound in seconds for any per-resource wait or recheck timeout: a configured 45
		/// seconds is raised to 60.
		/// </summary>
		private static readonly ulong MIN_CHECK_TIME = 60ul;

		/// <summary>
		/// Replaces every per-resource timeout when the resource has ProxyOneCheck set, so the
		/// proxy's next check is pushed this many seconds past its last check or use.
		/// </summary>
		private static readonly ulong ONE_CHECK_TIME = 315360000ul;

		/// <summary>
		/// Captured once, when the class is first used. ReadyCount compares bucket keys against
		/// this fixed moment, not against the current time.
		/// </summary>
		private static readonly ulong StartManagerTime = CommonTypes.DateTimeUtil.ConvertToUint64(System.DateTime.Now);

		/// <summary>
		/// Owns every proxy record, keyed by the proxy's IpPort id. The other indexes hold only
		/// these ids and look the records up here.
		/// </summary>
		private System.Collections.Generic.Dictionary<long, ProxyChecker2.Proxies.NewProxyData> _listByIp = new System.Collections.Generic.Dictionary<long, ProxyChecker2.Proxies.NewProxyData>();

		/// <summary>
		/// Ids of the proxies of each resource, in insertion order. A resource gets an entry with
		/// its first proxy, and DeleteProxies removes the entry as a whole.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<long>> _listByRid = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<long>>();

		/// <summary>
		/// Ids of proxies with IsProcessing set, bucketed by NextCheckTime rounded down to a whole
		/// minute. Empty buckets are removed.
		/// </summary>
		private readonly System.Collections.Generic.SortedDictionary<ulong, System.Collections.Generic.HashSet<long>> _listByTrueTime = new System.Collections.Generic.SortedDictionary<ulong, System.Collections.Generic.HashSet<long>>();

		/// <summary>
		/// Same bucketing for proxies that are not being processed. The select methods walk it in
		/// ascending key order, so the most overdue proxies come first.
		/// </summary>
		private readonly System.Collections.Generic.SortedDictionary<ulong, System.Collections.Generic.HashSet<long>> _listByFalseTime = new System.Collections.Generic.SortedDictionary<ulong, System.Collections.Generic.HashSet<long>>();

		/// <summary>
		/// Resources by RID, guarded by _resourceSession. Most proxy methods read it to get
		/// timeouts and check settings.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, Resource> _resources = new System.Collections.Generic.Dictionary<int, Resource>();

		/// <summary>
		/// Live proxy count per resource. It is raised and lowered together with _listByRid and
		/// dropped when a resource's proxies are deleted as a whole.
		/// </summary>
		public System.Collections.Concurrent.ConcurrentDictionary<int, int> _proxyCounts = new System.Collections.Concurrent.ConcurrentDictionary<int, int>();

		/// <summary>
		/// Background thread that runs ThreadDumpBaseElapsed. It is started by the constructor.
		/// </summary>
		private System.Threading.Thread _threadDumpBase;

		/// <summary>
		/// Guards _listByIp, _listByRid and both time maps.
		/// </summary>
		private readonly Global.Threads.DataLock _session = new Global.Threads.DataLock();

		/// <summary>
		/// Guards _resources. Where both locks are needed it is taken before _session.
		/// </summary>
		private readonly Global.Threads.DataLock _resourceSession = new Global.Threads.DataLock();

		/// <summary>
		/// Does the actual reading and writing of the dump file. WriteToFile locks on this object
		/// so that two dumps never write at the same time.
		/// </summary>
		private readonly DumpManager _dumpManager = new DumpManager();

		/// <summary>
		/// Cached total count used by SelectCountOfProxies(null). It is rebuilt by CalcCountProxies
		/// after each insert or delete.
		/// </summary>
		private int _countOfProxies;

		/// <summary>
		/// Serializes the rebuilds of _countOfProxies.
		/// </summary>
		private readonly object _countOfProxiesSync = new object();
		
		/// <summary>
		/// Set by ReadFromFile. Until then WriteToFile returns at once.
		/// </summary>
		private bool _isLoadDataBase;

		/// <summary>
		/// Starting the dump thread here means it runs from construction on, but its writes stay
		/// empty until ReadFromFile sets _isLoadDataBase.
		/// </summary>
		public DataManager()
		{
			InitThreads();
		}

		/// <summary>
		/// Dump file path, used both by ReadFromFile and by WriteToFile. It has to be set before
		/// the first load.
		/// </summary>
		public System.String FilePath { get; set; }

		/// <summary>
		/// Exposes the same dictionary object as the public field, not a snapshot.
		/// </summary>
		public System.Collections.Concurrent.ConcurrentDictionary<int, int> ProxyCounts => _proxyCounts;

		/// <summary>
		/// Adds only the resources whose RID is not known yet and returns how many were added.
		/// Known RIDs keep their current object, and a RID repeated in the input is added once, on
		/// its first occurrence.
		/// </summary>
		public System.Int32 InsertResources(System.Collections.Generic.List<Resource> resourceIds)
		{
			var result = 0;
			try
			{
				_resourceSession.EnterWriteLock();

				foreach (var resource in resourceIds)
				{
					if (!_resources.ContainsKey(resource.RID))
					{
						_resources.Add(resource.RID, resource);
						++result;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure leaves the resources added so far in place. The caller still gets
				// the partial count.
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerinsertresourc, ex.Message, ex.StackTrace);
			}
			finally
			{
				_resourceSession.ExitWriteLock();
			}

			return result;
		}

		/// <summary>
		/// Applies new settings to known resources and moves their proxies' schedules to match. For
		/// each resource it computes the wait and recheck timeouts before and after Update, then
		/// shifts the NextCheckTime of proxies that were scheduled by the old value. It also moves
		/// the resource's proxies in or out of the time buckets when its empty-check state flips.
		/// RIDs that are not known are ignored, and the resource write lock is held for the whole
		/// batch.
		/// </summary>
		public void UpdateResources(System.Collections.Generic.List<Resource> resourceIds)
		{
			try
			{
				_resourceSession.EnterWriteLock();

				foreach (var resource in resourceIds)
				{
					if (_resources.ContainsKey(resource.RID))
					{
						// Each timeout is the resource's TimeSpan in whole seconds, floored at
						// MIN_CHECK_TIME and replaced by ONE_CHECK_TIME under ProxyOneCheck; a
						// null TimeSpan gives 0. For example, 90.7 seconds gives 90.
						var checkTimeoutBase = (ulong)0;
						var recheckTimoutBase = (ulong)0;

						if (_resources[resource.RID].ProxyWaitTimeout != null)
						{
							TimeSpan timestamp = (TimeSpan)_resources[resource.RID].ProxyWaitTimeout;
							checkTimeoutBase = (ulong)timestamp.TotalSeconds;
							if (MIN_CHECK_TIME > checkTimeoutBase)
								checkTimeoutBase = MIN_CHECK_TIME;

							if (_resources[resource.RID].ProxyOneCheck)
								checkTimeoutBase = ONE_CHECK_TIME;
						}

						if (_resources[resource.RID].ProxyRecheckTimeout != null)
						{
							TimeSpan timestamp = (TimeSpan)_resources[resource.RID].ProxyRecheckTimeout;
							recheckTimoutBase = (ulong)timestamp.TotalSeconds;
							if (MIN_CHECK_TIME > recheckTimoutBase)
								recheckTimoutBase = MIN_CHECK_TIME;

							if (_resources[resource.RID].ProxyOneCheck)
								recheckTimoutBase = ONE_CHECK_TIME;
						}

						// A resource is treated as empty-check when EmptyCheck is set or CheckLive
						// is Unchecked; its proxies are then kept out of the time buckets.
						var oldEmptyCheck = _resources[resource.RID].ProxySettings.EmptyCheck || _resources[resource.RID].ProxySettings.CheckLive == CheckState.Unchecked;
						// Update runs between the old and new calculations so that the same stored
						// resource gives both values of each timeout.
						_resources[resource.RID].Update(resource);

						var checkTimeoutNew = (ulong)0;
						var recheckTimoutNew = (ulong)0;
						if (_resources[resource.RID].ProxyWaitTimeout != null)
						{
							TimeSpan timestamp = (TimeSpan)_resources[resource.RID].ProxyWaitTimeout;
							checkTimeoutNew = (ulong)timestamp.TotalSeconds;
							if (MIN_CHECK_TIME > checkTimeoutNew)
								checkTimeoutNew = MIN_CHECK_TIME;

							if (_resources[resource.RID].ProxyOneCheck)
								checkTimeoutNew = ONE_CHECK_TIME;
						}

						if (_resources[resource.RID].ProxyRecheckTimeout != null)
						{
							TimeSpan timestamp = (TimeSpan)_resources[resource.RID].ProxyRecheckTimeout;
							recheckTimoutNew = (ulong)timestamp.TotalSeconds;
							if (MIN_CHECK_TIME > recheckTimoutNew)
								recheckTimoutNew = MIN_CHECK_TIME;

							if (_resources[resource.RID].ProxyOneCheck)
								recheckTimoutNew = ONE_CHECK_TIME;
						}

						var newEmptyCheck = _resources[resource.RID].ProxySettings.EmptyCheck || _resources[resource.RID].ProxySettings.CheckLive == CheckState.Unchecked;

						// Изменяем время проверки
						if (checkTimeoutNew != checkTimeoutBase)
						{
							// _session is taken while _resourceSession is already held for
							// writing, the same order used everywhere else in this class.
							if (_listByRid.ContainsKey(resource.RID))
							{
								try
								{
									_session.EnterWriteLock();

									foreach (var to in _listByRid[resource.RID])
									{
										var proxy = _listByIp[to];

										// Only proxies whose last use has already been accounted
										// for are candidates here. Their next check was scheduled
										// from LastUsingTime plus the wait timeout.
										if (proxy.LastUsingTime != 0 && proxy.LastUsingTime == proxy.LastUsingTimeUsed)
										{
											// Only a schedule that still equals the old formula is
											// moved, so schedules set by a different rule stay as
											// they are.
											if (proxy.NextCheckTime == proxy.LastUsingTime + checkTimeoutBase)
											{
												var newProxy = _listByIp[proxy.IpPort];
												// The proxy leaves its bucket before NextCheckTime
												// changes, because the bucket key is computed from
												// NextCheckTime.
												DeleteProxyFromListPt(newProxy);
												// The difference is ulong; when the timeout shrinks
												// it wraps, and in C#'s default unchecked arithmetic
												// the sum wraps back. Old 300 and new 120 move a
												// NextCheckTime of 1300 to 1120.
												proxy.NextCheckTime += (checkTimeoutNew - checkTimeoutBase);
												_listByIp[proxy.IpPort].Update(proxy);

												// When the resource is now empty-check, the proxy is
												// taken out of the buckets and not put back.
												if (!newEmptyCheck)
													InsertProxyToListPt(proxy);
											}
										}
									}

									SortProxyListPt();
								}
								catch (System.Exception ex)
								{
									Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateresourc, ex.Message, ex.StackTrace);
								}
								finally
								{
									_session.ExitWriteLock();
								}
							}
						}

						if (recheckTimoutNew != recheckTimoutBase)
						{
							if (_listByRid.ContainsKey(resource.RID))
							{
								try
								{
									_session.EnterWriteLock();

                                    foreach (var to in _listByRid[resource.RID])
									{
										var item = _listByIp[to];

										// Recheck-based schedules apply to proxies never used
										// (LastUsingTime 0) or whose last use is already accounted
										// for.
										if (item.LastUsingTime == 0 || item.LastUsingTime == item.LastUsingTimeUsed)
										{
											// Matches proxies whose NextCheckTime is still
											// LastCheckTime plus the old recheck timeout. With
											// LastCheckTime 1000, an old value of 300 and a new
											// value of 600, 1300 becomes 1600.
											if (item.NextCheckTime == item.LastCheckTime + recheckTimoutBase)
											{
												var proxy = _listByIp[item.IpPort];
												DeleteProxyFromListPt(proxy);
												item.NextCheckTime += (recheckTimoutNew - recheckTimoutBase);
												_listByIp[item.IpPort].Update(item);

												if (!newEmptyCheck)
													InsertProxyToListPt(item);
											}
										}
									}

									SortProxyListPt();
								}
								catch (System.Exception ex)
								{
									Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateresourcee3e5eb6_05c3_4684_9789_a28c0b3cfcb4, ex.Message, ex.StackTrace);
								}
								finally
								{
									_session.ExitWriteLock();
								}
							}
						}

						// The empty-check switch is applied after the timeout shifts, so proxies
						// go in or out of the buckets with their final NextCheckTime.
						if (newEmptyCheck)
						{
							if (!oldEmptyCheck)
							{
								if (_listByRid.ContainsKey(resource.RID))
								{
									try
									{
										_session.EnterWriteLock();

										foreach (var to in _listByRid[resource.RID])
										{
											var item = _listByIp[to];
											var proxy = _listByIp[item.IpPort];

											// The proxy ids stay in _listByRid and _listByIp, so
											// SelectProxiesWithoutChecking can still find them.
											DeleteProxyFromListPt(proxy);
										}
									}
									catch (System.Exception ex)
									{
										Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateresourc28f61907_ef68_4c5e_8e70_5c7e5c43796c, ex.Message, ex.StackTrace);
									}
									finally
									{
										_session.ExitWriteLock();
									}
								}
							}
						}
						else
						{
							if (oldEmptyCheck)
							{
								if (_listByRid.ContainsKey(resource.RID))
								{
									try
									{
										_session.EnterWriteLock();
										
                                        foreach (var to in _listByRid[resource.RID])
										{
											var item = _listByIp[to];
											var proxy = _listByIp[item.IpPort];

											// Proxies come back into the buckets with their stored
											// NextCheckTime and IsProcessing.
											InsertProxyToListPt(proxy);
										}

										SortProxyListPt();
									}
									catch (System.Exception ex)
									{
										Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateresourc28f61907_ef68_4c5e_8e70_5c7e5c43796c, ex.Message, ex.StackTrace);
									}
									finally
									{
										_session.ExitWriteLock();
									}
								}
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateresourc28f61907_ef68_4c5e_8e70_5c7e5c43796c, ex.Message, ex.StackTrace);
			}
			finally
			{
				_resourceSession.ExitWriteLock();
			}
		}

		/// <summary>
		/// Deletes all proxies of the given resources first, then the resources themselves, holding
		/// the resource write lock across both steps. The proxy step takes the session lock inside
		/// it.
		/// </summary>
		public void DeleteResources(System.Collections.Generic.List<int> resourceIds)
		{
			try
			{
				_resourceSession.EnterWriteLock();

				DeleteProxies(
						resourceIds,
						false);

				foreach (var resourceId in resourceIds)
				{
					if (_resources.ContainsKey(resourceId))
					{
						if (_resources[resourceId].IsAnonymous)
						{
							try
							{
								// An anonymous resource also has its local file removed. A failure
								// here is only logged, and the resource is still removed.
								System.IO.File.Delete(_resources[resourceId].URI.LocalPath);
							}
							catch (System.Exception e)
							{
								Log.Debug(e, "Failed to DeleteResources");
							}
						}

						_resources.Remove(resourceId);
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerdeleteresourc, ex.Message, ex.StackTrace);
			}
			finally
			{
				_resourceSession.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns 0 if reading the count throws.
		/// </summary>
		public System.Int32 AllResourcesCount
		{
			get
			{
				try
				{
					_resourceSession.EnterReadLock();

					return _resources.Count;
				}
				catch (System.Exception e)
				{
					Log.Debug(e, ProxyChecker2StringResources.ошибка_в_datamanagerallresourcesc);
				}
				finally
				{
					_resourceSession.ExitReadLock();
				}

				return 0;
			}
		}


		/// <summary>
		/// Checks by RID only, so a resource object with different settings but a known RID counts
		/// as present.
		/// </summary>
		public System.Boolean ContainsResource(ProxyChecker2.ProxyResources.Resource resource)
		{
			try
			{
				_resourceSession.EnterReadLock();

				return _resources.ContainsKey(resource.RID);
			}
			catch (System.Exception e)
			{
				Log.Debug(e, ProxyChecker2StringResources.ошибка_в_datamanagercontainsresou);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return false;
		}

		/// <summary>
		/// Averages Mid over all resources and Mul over all resources, then returns the product of
		/// the two averages. Mid values 2 and 4 with Mul values 1 and 3 give 3 × 2 = 6.
		/// </summary>
		public System.Double GetMidParam()
		{
			try
			{
				_resourceSession.EnterReadLock();

				var midParam = 0.0;

				var midMulParam = 0.0;
				foreach (var resourceId in _resources.Keys)
				{
					var resource = _resources[resourceId];
					midParam += resource.Mid;
					midMulParam += resource.Mul;
				}

				// With no resources both sums are 0.0 divided by 0, so the double result is NaN,
				// not the 0.0 returned from the catch.
				midParam /= _resources.Count;
				midMulParam /= _resources.Count;

				return (midParam * midMulParam);
			}
			catch (System.Exception e)
			{
				Log.Debug(e, ProxyChecker2StringResources.ошибка_в_datamanagergetmidparam);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return 0.0;
		}

		/// <summary>
		/// Генерация имени для вновь создаваемого анонимного ресурса.
		/// </summary>
		/// <returns>Имя для вновь создаваемого анонимного ресурса.</returns>
		public System.String GenerateResourceName()
		{
			// Stays 0 when no anonymous name matches, so the first name generated for a date gets
			// the number 1.
			var number = 0;
			var date = System.DateTime.Now.ToString("dd.MM.yy");

			try
			{
				// The pattern includes today's date, so only names generated on the same day count
				// toward the next number.
				var regex = new System.Text.RegularExpressions.Regex(ProxyChecker2StringResources.список_d_ + date + "\\))");

				_resourceSession.EnterReadLock();
				foreach (var anonymousResource in from resource in _resources where resource.Value.IsAnonymous select resource.Value)
				{
					var match = regex.Match(anonymousResource.AnonymousName);
					if (!match.Success) continue;

					// The matched text is parsed as the number. A match that is not an integer
					// throws, and the highest number found up to that point is kept.
					var value = System.Convert.ToInt32(match.Value);
					if (number < value)
						number = value;
				}
			}
			catch (System.Exception e)
			{
				Log.Debug(e, "Error in DataManager.GenerateResourceName");
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			// The new number is one above the highest found, so gaps left by deleted resources are
			// not reused.
			return string.Format(ProxyChecker2StringResources.список_0_1, number + 1, date);
		}

		/// <summary>
		/// Проверка на наличие анонимного ресурса с заданным именем.
		/// </summary>
		/// <param name="name">Имя ресурса, по которуму будет идти проверка.</param>
		/// <returns>true, если ресурст с указанным именем уже есть.</returns>
		public System.Boolean ContainsResourceName(System.String name)
		{
			try
			{
				_resourceSession.EnterReadLock();

				// The comparison is exact and case-sensitive, and only anonymous resources are
				// checked.
				if (_resources.Where(r => r.Value.IsAnonymous).Any(resource => resource.Value.AnonymousName.Equals(name)))
					return true;
			}
			catch (System.Exception e)
			{
				Log.Debug(e, "Error in DataManager.ContainsResourceName");
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return false;
		}

		/// <summary>
		/// Returns the resources with IsDeleteOld equal to 1 as a new list. Null entries are
		/// skipped.
		/// </summary>
		public System.Collections.Generic.List<Resource> GetDeleteOldResources()
		{
			try
			{
				_resourceSession.EnterReadLock();

				return _resources.Values.Where(p => p != null && p.IsDeleteOld == 1).ToList();
			}
			catch (System.Exception e)
			{
				Log.Debug(e, ProxyChecker2StringResources.ошибка_в_datamanagergetdeleteoldr);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return new System.Collections.Generic.List<Resource>();
		}

		/// <summary>
		/// Returns a list snapshot of the resource objects. The objects themselves are the stored
		/// ones.
		/// </summary>
		public System.Collections.Generic.List<Resource> GetAllResources()
		{
			try
			{
				_resourceSession.EnterReadLock();

				return _resources.Values.ToList();
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagergetallresourc, ex.Message, ex.StackTrace);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return new System.Collections.Generic.List<Resource>();
		}

		/// <summary>
		/// Reads _resources without taking _resourceSession. GetRandomProxy calls it while already
		/// holding that read lock.
		/// </summary>
		public Resource GetResource(System.Int32 resourceId)
		{
			return _resources.ContainsKey(resourceId) ? _resources[resourceId] : null;
		}

		/// <summary>
		/// Выбор рандомного прокси из определенного источника прокси
		/// </summary>
		/// <param name="resourceId">Идентификатор источника прокси, из которого нужно выбрать прокси</param>
		/// <param name="rand">Рандомайзер, который будет выбирать прокси</param>
		/// <returns>Прокси</returns>
		public Proxy GetRandomProxy(
			System.Int32 resourceId,
			System.Random rand)
		{
			// Picks an index uniformly from the resource's id list and converts that record.
			_resourceSession.EnterReadLock();

			Proxy proxy = null;

			try
			{
				if (GetResource(resourceId) != null)
				{
					try
					{
						_session.EnterReadLock();

						// A resource with no entry in _listByRid throws KeyNotFoundException here.
						// An empty list gives index 0, and the lookup throws. Both cases are
						// caught, and the method returns null.
						var index = rand.Next(
								0,
								_listByRid[resourceId].Count);

						var data = _listByIp[_listByRid[resourceId][index]];
						proxy = ConvertToProxy(data);
					}
					catch (System.Exception e)
					{
						Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagergetrandomprox, e.Message, e.StackTrace);
					}
					finally
					{
						_session.ExitReadLock();
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagergetrandomproxa3900af6_4c70_4740_af81_f375729899de, ex.Message, ex.StackTrace);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}

			return proxy;
		}

		/// <summary>
		/// Returns clones of up to maxCount records from the not-processing buckets whose minute
		/// key is earlier than now, most overdue first. Proxies already marked as processing are
		/// never returned. Nothing is marked or moved, so a second call returns the same proxies.
		/// </summary>
		public System.Collections.Generic.List<NewProxyData> SelectNewProxies(
			System.Int32 maxCount)
		{
			var proxies = new System.Collections.Generic.List<NewProxyData>();

			try
			{
				_session.EnterReadLock();

				var currentTime = DateTimeUtil.ConvertToUint64(System.DateTime.Now);
				var count = 0;

				if (_listByFalseTime != null)
				{
					foreach (var timePair in _listByFalseTime)
					{
						// Keys are rounded down, so a proxy due at 12:00:59 sits under 12:00:00
						// and is returned from 12:00:01 on.
						if (currentTime > timePair.Key)
						{
							foreach (var ipProxyPair in timePair.Value)
							{
								// Иначе качает обновленные, а не актуальные на момент запроса
								var proxyNewData = ((NewProxyData)_listByIp[ipProxyPair].Clone());

								count++;
								proxies.Add(proxyNewData);

								if (count >= maxCount)
								{
									return proxies;
								}
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerselectnewprox, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitReadLock();
			}

			return proxies;
		}

		/// <summary>
		/// Finds the due proxies of empty-check resources. These are kept out of the time buckets,
		/// so this scan of each resource's id list is the only place they are selected. A proxy
		/// counts as due when its NextCheckTime is earlier than now.
		/// </summary>
		public System.Collections.Generic.List<Proxy> SelectProxiesWithoutChecking()
		{
			var proxies = new System.Collections.Generic.List<NewProxyData>();

			try
			{
				_resourceSession.EnterReadLock();
				_session.EnterReadLock();

				if (_resources != null)
				{
					using (var resource = _resources.GetEnumerator())
					{
						var curTime = CommonTypes.DateTimeUtil.ConvertToUint64(System.DateTime.Now);

						while (resource.MoveNext())
						{
							var rid = resource.Current.Key;
							var resourceSettings = resource.Current.Value.ProxySettings;
							if (_listByRid.ContainsKey(rid))
							{
								if (resourceSettings.EmptyCheck || resourceSettings.CheckLive == CheckState.Unchecked)
								{
									// Ids without a record in _listByIp are skipped, not looked
									// up.
									proxies.AddRange(
										_listByRid[rid]
											.Where(
												o => _listByIp.ContainsKey(o) && _listByIp[o].NextCheckTime < curTime)
											.Select(o => _listByIp[o]));
								}
							}
						}
					}
				}

				return ConvertToProxy(proxies);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerselectproxies, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitReadLock();
				_resourceSession.ExitReadLock();
			}

			return new System.Collections.Generic.List<Proxy>();
		}

		/// <summary>
		/// Выбор итератором прокси до тех пор пока не превысим maxCount.
		/// </summary>
		/// <param name="maxCount">Количество прокси, которые нужно взять из очереди на проверку</param>
		/// <returns>Список прокси, выбранных для проверки</returns>
		public System.Collections.Generic.List<Proxy> SelectProxies(System.Int32 maxCount)
		{
			// Like SelectNewProxies, but it returns converted Proxy objects and fills from each
			// bucket in bulk. With maxCount 10 and due buckets holding 4 and 8 ids, it takes 4,
			// then min(6, 8) = 6, and returns at 10.
			using (new MyProfilerHelper("SelectProxies"))
			{
				var proxies = new System.Collections.Generic.List<NewProxyData>();
				try
				{
					_resourceSession.EnterReadLock();
					_session.EnterReadLock();

					var currentTime = CommonTypes.DateTimeUtil.ConvertToUint64(System.DateTime.Now);
					var count = 0;

					if (_listByFalseTime != null)
					{
						foreach (var timePair in _listByFalseTime)
						{
							if (currentTime > timePair.Key)
							{
								var ipProxiesList = timePair.Value;
								// This cap is taken before filtering, but Where runs before Take,
								// so ids missing from _listByIp do not use up the quota.
								var needCount = System.Math.Min(maxCount - count, ipProxiesList.Count);

								proxies.AddRange(
										ipProxiesList
											.Where(o => _listByIp.ContainsKey(o))
											.Take(needCount)
											.Select(o => _listByIp[o]));

								count = proxies.Count;

								if (count >= maxCount)
								{
									return ConvertToProxy(proxies);
								}
							}
						}
					}

					return ConvertToProxy(proxies);
				}
				catch (System.Exception ex)
				{
					Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerselectproxiesebdb33ae_e234_476a_8010_e15097d1d91f, ex.Message, ex.StackTrace);
				}
				finally
				{
					_session.ExitReadLock();
					_resourceSession.ExitReadLock();
				}
			}

			return new System.Collections.Generic.List<Proxy>();
		}

		/// <summary>
		/// Used when loading the dump. It inserts like InsertProxies, but the follow-up sort runs
		/// on the thread pool instead of inside the caller's lock.
		/// </summary>
		public System.Int32 InsertProxiesForLoading(
			System.Collections.Generic.List<NewProxyData> proxyDatas)
		{
			var count = 0;

			try
			{
				_session.EnterWriteLock();

				// The null check runs inside the try, so a null list is only logged, and the
				// method returns 0.
				if (proxyDatas == null)
				{
					throw new System.ArgumentNullException(nameof(proxyDatas));
				}

				if (proxyDatas.Count == 0)
				{
					return count;
				}

				// A proxy is inserted only if its id is new, its resource is known and that
				// resource has UseRes set. Other proxies are dropped silently and not counted.
				foreach (var proxyData in proxyDatas.Where(proxyData => !_listByIp.ContainsKey(proxyData.IpPort)
																	&& _resources.ContainsKey(proxyData.Rid)
																	&& _resources[proxyData.Rid].UseRes))
				{

					// The record goes into the id map and the resource list always, and into a
					// time bucket only when the resource is not empty-check.
					InsertProxyToListIp(proxyData);
					InsertProxyToListRid(proxyData);
					if (!_resources[proxyData.Rid].ProxySettings.EmptyCheck
						&& _resources[proxyData.Rid].ProxySettings.CheckLive !=
						CheckState.Unchecked)
					{
						InsertProxyToListPt(
								proxyData);
					}
					count += 1;
				}

				ThreadPool.QueueUserWorkItem(
						o =>
							{
								try
								{
									_session.EnterWriteLock();

									SortProxyListPt();
								}
								catch (System.Exception ex)
								{
									Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerinsertproxies, ex.Message, ex.StackTrace);
								}
								finally
								{
									_session.ExitWriteLock();
								}
							});
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerinsertproxies6193f9cb_8119_4350_ae69_e8746076d7ff, ex.Message, ex.StackTrace);
			}
			finally
			{
				// The cached total is rebuilt in finally, while the write lock is still held, so
				// it follows even a partial insert.
				CalcCountProxies();
				_session.ExitWriteLock();
			}

			return count;
		}

		/// <summary>
		/// Inserts new proxies into all indexes and returns how many were taken. The filtering
		/// rules are the same as for loading. It reads _resources without taking _resourceSession
		/// itself; the Proxy overload takes it first.
		/// </summary>
		public System.Int32 InsertProxies(
			System.Collections.Generic.List<NewProxyData> proxyDatas)
		{
			var count = 0;

			try
			{
				_session.EnterWriteLock();

				if (proxyDatas == null)
				{
					throw new System.ArgumentNullException(nameof(proxyDatas));
				}

				if (proxyDatas.Count == 0)
				{
					return count;
				}

				foreach (var proxyData in proxyDatas.Where(proxyData => !_listByIp.ContainsKey(proxyData.IpPort)
																	&& _resources.ContainsKey(proxyData.Rid)
																	&& _resources[proxyData.Rid].UseRes))
				{

					InsertProxyToListIp(proxyData);
					InsertProxyToListRid(proxyData);
					if (!_resources[proxyData.Rid].ProxySettings.EmptyCheck
						&& _resources[proxyData.Rid].ProxySettings.CheckLive !=
						CheckState.Unchecked)
					{
						InsertProxyToListPt(
								proxyData);
					}
					count += 1;
				}

				SortProxyListPt();
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerinsertproxies6193f9cb_8119_4350_ae69_e8746076d7ff, ex.Message, ex.StackTrace);
			}
			finally
			{
				CalcCountProxies();
				_session.ExitWriteLock();
			}

			return count;
		}

		/// <summary>
		/// The resource read lock covers both the conversion, which reads resource timeouts, and
		/// the insert. Exceptions from the insert step are caught inside InsertProxies.
		/// </summary>
		public System.Int32 InsertProxies(
			System.Collections.Generic.List<Proxy> proxyDatas)
		{
			try
			{
				_resourceSession.EnterReadLock();

				var convertProxies = ConvertFromProxy(proxyDatas);
				return InsertProxies(convertProxies);
			}
			finally
			{
				_resourceSession.ExitReadLock();
			}
		}

		/// <summary>
		/// Replaces stored records with the given ones. Ids that are not stored are ignored.
		/// </summary>
		public void UpdateProxies(
			System.Collections.Generic.List<NewProxyData> proxyDatas)
		{
			try
			{
				_session.EnterWriteLock();

				if (proxyDatas == null)
				{
					throw new System.ArgumentNullException(nameof(proxyDatas));
				}

				if (proxyDatas.Count == 0)
				{
					return;
				}

				foreach (var proxyData in proxyDatas)
				{
					if (_listByIp.ContainsKey(proxyData.IpPort))
					{
						var proxy = _listByIp[proxyData.IpPort];

						// The old bucket is computed from the stored record before Update changes
						// its NextCheckTime and IsProcessing.
						DeleteProxyFromListPt(proxy);
						_listByIp[proxyData.IpPort].Update(proxyData);
						// An id whose resource is not in _resources throws here. That abandons the
						// rest of the batch, and the throw is logged.
						if (!_resources[proxyData.Rid].ProxySettings.EmptyCheck
							&& _resources[proxyData.Rid].ProxySettings.CheckLive !=
							CheckState.Unchecked)
						{
							// The incoming object is the one bucketed, so its NextCheckTime and
							// IsProcessing pick the bucket.
							InsertProxyToListPt(
									proxyData);
						}
					}
				}

				SortProxyListPt();
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateproxies, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitWriteLock();
			}
		}

		/// <summary>
		/// Applies usage reports to stored proxies. UpdateFromUsingData relies on the two locks
		/// taken here.
		/// </summary>
		public void UpdateProxies(
			System.Collections.Generic.List<ProxyUsingData> proxyDatas)
		{
			try
			{
				_resourceSession.EnterReadLock();
				_session.EnterWriteLock();

				if (proxyDatas == null)
				{
					throw new System.ArgumentNullException(nameof(proxyDatas));
				}

				if (proxyDatas.Count == 0)
				{
					return;
				}

				UpdateFromUsingData(proxyDatas);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerupdateproxies, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitWriteLock();
				_resourceSession.ExitReadLock();
			}
		}

		/// <summary>
		/// A null list returns the cached total, which leaves out AutoAdded resources and is read
		/// without a lock. A list sums the per-resource counts of the listed RIDs, auto-added ones
		/// included. An empty list gives 0.
		/// </summary>
		public System.Int32 SelectCountOfProxies(System.Collections.Generic.List<System.Int32> resourceIds)
		{
			if (resourceIds == null)
			{
				return _countOfProxies;
			}

			var count = 0;

			try
			{
				_session.EnterReadLock();

				if (resourceIds.Count == 0)
				{
					return 0;
				}

				count = resourceIds.Where(t => _listByRid.ContainsKey(t)).Sum(t => _listByRid[t].Count);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerselectcountof, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitReadLock();
			}

			return count;
		}

		/// <summary>
		/// A null or empty list returns null, not an empty list. A RID listed twice yields its
		/// proxies twice.
		/// </summary>
		public System.Collections.Generic.List<Proxy> GetProxies(
			System.Collections.Generic.List<System.Int32> resourceIds)
		{
			if (resourceIds == null || resourceIds.Count == 0)
			{
				return null;
			}

			var proxies = new System.Collections.Generic.List<Proxy>();

			try
			{
				_resourceSession.EnterReadLock();
				_session.EnterReadLock();

				foreach (var resourceId in resourceIds)
				{
					if (_listByRid.ContainsKey(resourceId))
					{
						proxies.AddRange(ConvertToProxy(_listByRid[resourceId].Select(o => _listByIp[o]).ToList()));
					}
				}
			}
			catch (System.Exception e)
			{
				Log.Debug(e, "Error in DataManager.GetProxies");
			}
			finally
			{
				_session.ExitReadLock();
				_resourceSession.ExitReadLock();
			}

			return proxies;
		}

		/// <summary>
		/// Returns false only when the proxy is listed under the resource and its stored
		/// LastUsingTime is strictly later than the report's. Equal times, unknown proxies and
		/// errors all return true.
		/// </summary>
		public System.Boolean CheckUsingTime(System.Int32 resourceId, System.Int64 proxyId, ProxyUsingData usingData)
		{
			try
			{
				_session.EnterReadLock();

				// Если есть и используется позже не обновляем
				if (_listByRid.ContainsKey(resourceId) && _listByRid[resourceId].Any(o => o == proxyId))
				{
					if (_listByIp.ContainsKey(proxyId))
					{
						var proxyData = _listByIp[proxyId];
						if (proxyData.LastUsingTime > usingData.LastUsingTime)
						{
							return false;
						}
					}
				}
			}
			catch (System.Exception e)
			{
				Log.Debug(e, "Error in DataManager.GetProxies");
			}
			finally
			{
				_session.ExitReadLock();
			}

			return true;
		}

		/// <summary>
		/// Removes every proxy of the given resources except those whose id is in aliveProxyIds.
		/// The resource entries stay in _listByRid, even when they become empty. The method always
		/// returns true.
		/// </summary>
		public System.Boolean DeleteProxiesFromAnyResource(System.Collections.Generic.List<System.Int32> resourceIds, System.Collections.Generic.HashSet<System.Int64> aliveProxyIds)
		{
			try
			{
				_session.EnterWriteLock();

				using (new MyProfilerHelper(ProxyChecker2StringResources.удаление_всех_проксей))
				{
					foreach (var resourceId in resourceIds)
					{
						if (!_listByRid.ContainsKey(resourceId)) continue;

						// The id list is copied first, because DeleteProxyFromListRid removes from
						// the list being walked.
						foreach (var proxyId in _listByRid[resourceId].ToList())
						{
							if(aliveProxyIds.Contains(proxyId)) continue;

							// Bucket removal comes first, while the record's NextCheckTime and
							// IsProcessing are still those it was bucketed with.
							var proxyData = _listByIp[proxyId];
                            
							DeleteProxyFromListPt(proxyData);
							DeleteProxyFromListIp(proxyData);
							DeleteProxyFromListRid(proxyData);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerdeleteproxies, ex.Message, ex.StackTrace);
			}
			finally
			{
				CalcCountProxies();
				_session.ExitWriteLock();
			}

			return true;
		}

		/// <summary>
		/// Removes all proxies of the given resources and then the resources' whole id lists and
		/// counts. It returns false only when canCancel is set and the lock is busy; a null list is
		/// caught and still returns true.
		/// </summary>
		public System.Boolean DeleteProxies(
			System.Collections.Generic.List<System.Int32> resourceIds,
			System.Boolean canCancel = false
		)
		{
			var isNotDoCancel = !canCancel;

			try
			{
				if (canCancel)
				{
					// With canCancel the method gives up without waiting and returns false when
					// the lock is busy. The finally then leaves the lock and the count untouched.
					isNotDoCancel = _session.TryEnterWriteLock();
				}
				else
				{
					_session.EnterWriteLock();
				}

				if (!isNotDoCancel)
				{
					return false;
				}

				if (resourceIds == null)
				{
					throw new System.ArgumentNullException(nameof(resourceIds));
				}

				if (resourceIds.Count == 0)
				{
					return true;
				}

				using (new MyProfilerHelper(ProxyChecker2StringResources.удаление_всех_проксей))
				{
					foreach (var resourceId in resourceIds)
					{
						if (_listByRid.ContainsKey(resourceId))
						{
							// The list is walked directly because only the bucket and the id map
							// change inside the loop. The list itself is dropped afterwards.
							foreach (var proxyId in _listByRid[resourceId])
							{
								var proxyData =
										_listByIp[
											proxyId
												];

								DeleteProxyFromListPt(
										proxyData);
								DeleteProxyFromListIp(
										proxyData);
							}

							try
							{
								_listByRid.Remove(resourceId);
								_proxyCounts.TryRemove(resourceId, out _);
							}
							catch (System.Exception ex)
							{
								Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerdeleteproxies5c612e61_4bb9_4dd8_bcfc_e81173ba058a, ex.Message, ex.StackTrace);
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerdeleteproxies5c612e61_4bb9_4dd8_bcfc_e81173ba058a, ex.Message, ex.StackTrace);
			}
			finally
			{
				if (isNotDoCancel)
				{
					CalcCountProxies();
					_session.ExitWriteLock();
				}
			}

			return true;
		}

		/// <summary>
		/// Counts proxies that fail at least one filter. Because of Any, a proxy failing several
		/// filters is counted once. With a null resource list every known resource is checked, and
		/// null or empty filters give 0.
		/// </summary>
		public System.Int32 GetCountOfProxyWillDeletedWhenApply(
			System.Collections.Generic.List<Filter> filters,
			System.Collections.Generic.List<System.Int32> resourceIds)
		{
			if (filters == null || filters.Count == 0)
			{
				return 0;
			}

			var count = 0;

			try
			{
				_session.EnterReadLock();

				if (resourceIds == null)
				{
					resourceIds = _resources.Keys.ToList();
				}

				foreach (var resourceId in resourceIds)
				{
					if (_resources.ContainsKey(resourceId) && _listByRid.ContainsKey(resourceId))
					{
						count += _listByRid[resourceId].Count(
							proxyDataId => filters.Any(
								filter => !filter.IsPass(
									ConvertToProxy(
										_listByIp[proxyDataId]))));
					}
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagergetcountofpro, ex.Message, ex.StackTrace);
			}
			finally
			{
				_session.ExitReadLock();
			}

			return count;
		}

		/// <summary>
		/// Deletes the proxies that DeleteProxiesForFilters's counterpart above would count, from
		/// the given resources or from all of them when the list is null.
		/// </summary>
		public void DeleteProxiesForFilters(
			System.Collections.Generic.List<Filter> filters,
			System.Collections.Generic.List<System.Int32> resourceIds)
		{
			if (filters == null || filters.Count == 0)
			{
				return;
			}

			try
			{
				_resourceSession.EnterReadLock();

				_session.EnterWriteLock();

				if (resourceIds == null)
				{
					resourceIds = _resources.Keys.ToList();
				}

				// The query yields one pair for every failing filter. A proxy failing two filters
				// appears twice.
				var badProxyIds = (
							from resourceId in resourceIds
							where _resources.ContainsKey(resourceId) && _listByRid.ContainsKey(resourceId)
							from proxyData in _listByRid[resourceId]
							from filter in filters
							where !filter.IsPass(ConvertToProxy(_listByIp[proxyData]))
							select new {resourceId, proxyData}).ToList();

				// Distinct makes each proxy go through deletion only once. A second pass would
				// look up an id already removed from _listByIp and throw.
				foreach (var proxyData in badProxyIds.Select(v => v.proxyData).Distinct().ToList())
				{
					var proxy = _listByIp[proxyData];

					DeleteProxyFromListPt(proxy);
					DeleteProxyFromListIp(proxy);
					DeleteProxyFromListRid(proxy);
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerdeleteproxiesccad13f2_9296_4604_a873_4ce07c67a1b3, ex.Message, ex.StackTrace);
			}
			finally
			{
				CalcCountProxies();
				_session.ExitWriteLock();
				_resourceSession.ExitReadLock();
			}
		}

		/// <summary>
		/// Функция возвращает только новые уникальные прокси.
		/// Старые прокси остаются в БД.
		/// </summary>
		/// <param name="proxies">Список проксей для фильтрации.</param>
		public System.Collections.Generic.IEnumerable<Proxy> FilterUniqueProxies(
			System.Collections.Generic.IEnumerable<Proxy> proxies)
		{
			// Keeps the input proxies whose Id is not yet stored. Repeats inside the input are not
			// removed. The result is built as a list while the lock is held.
			var uniqueProxies = new System.Collections.Generic.List<Proxy>();
			try
			{
				_session.EnterReadLock();
				uniqueProxies.AddRange(
					proxies.Where(proxy => !_listByIp.ContainsKey(proxy.Id)));
			}
			catch (System.Exception e)
			{
				Log.Debug(e, "Error in DataManager.FilterUniqueProxies");
			}
			finally
			{
				_session.ExitReadLock();
			}

			return uniqueProxies;
		}

		/// <summary>
		/// Dumps the proxies, resources and alive proxies to FilePath. Nothing is written before
		/// ReadFromFile has run, so an earlier dump is not overwritten by an empty base.
		/// </summary>
		public void WriteToFile()
		{
			 // Returns before ReadFromFile has finished.
			 if (_isLoadDataBase == false) 
				 return;

			try
			{
				System.Collections.Generic.List<NewProxyData> proxies;
				try
				{
					// Only the list of records is taken under the read lock. The lock is released
					// before the slow save, so inserts are not blocked by disk writes.
					_session.EnterReadLock();
					proxies = _listByIp.Values.ToList();
				}
				finally
				{
					_session.ExitReadLock();
				}

				lock (_dumpManager)
				{
					// GetAllResources takes its own resource read lock. The alive list comes from
					// GlobalManager.PCManager.
					_dumpManager.SaveData(FilePath, proxies, GetAllResources(), GlobalManager.PCManager.CopyOfAliveListData);
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ex, "Error in DataManager.WriteToFile");
			}
		}

		/// <summary>
		/// Loads the dump of FilePath: the resources, their proxies (those of unknown resources are
		/// dropped, none is left marked as being processed) and the alive proxies.
		/// </summary>
		public void ReadFromFile()
		{
			try
			{
				// Resources are inserted first, because both CorrectProxy and
				// InsertProxiesForLoading drop proxies whose RID is not known.
				_dumpManager.LoadData(FilePath, out var proxies, out var resources, out var aliveProxies);
				InsertResources(resources);
				InsertProxiesForLoading(CorrectProxy(proxies));
				aliveProxies.ForEach(GlobalManager.PCManager.PutToAliveListBeforeStart);
			}
			catch (System.Exception ex)
			{
				Log.Debug(ex, "Error in DataManager.ReadFromFile");
			}

			// The flag is set even when loading throws. After that, the periodic dump writes
			// whatever is in memory.
			_isLoadDataBase = true;
		}

		/// <summary>
		/// Builds a list snapshot without taking _session.
		/// </summary>
		public System.Collections.Generic.List<NewProxyData> AllProxies => _listByIp.Values.ToList();

		/// <summary>
		/// Колличество прокси готовых к проверке
		/// </summary>
		public System.Int32 ReadyCount
		{
			// Sums the ids in not-processing buckets whose minute key is earlier than
			// StartManagerTime, so proxies that became due after the manager started are not
			// included.
			get
			{
				try
				{
					_session.EnterReadLock();

					return _listByFalseTime
						.Where(o => o.Key < StartManagerTime)
						.Sum(o1 => o1.Value.Count);
				}
				finally
				{
					_session.ExitReadLock();
				}
			}
		}

		/// <summary>
		/// If any single conversion throws, the whole batch is lost and an empty list is returned.
		/// </summary>
		public System.Collections.Generic.List<NewProxyData> ConvertFromProxy(
			System.Collections.Generic.List<Proxy> proxies)
		{
			try
			{
				return proxies.Select(ConvertFromProxy).ToList();
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerconvertfrompr, ex.Message, ex.StackTrace);
			}

			return new System.Collections.Generic.List<NewProxyData>();
		}

		/// <summary>
		/// Same all-or-nothing behaviour as above, in the other direction.
		/// </summary>
		public System.Collections.Generic.List<Proxy> ConvertToProxy(
			System.Collections.Generic.List<NewProxyData> proxies)
		{
			try
			{
				return proxies.Select(ConvertToProxy).ToList();
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagerconverttoprox, ex.Message, ex.StackTrace);
			}

			return new System.Collections.Generic.List<Proxy>();
		}

		#region Конвертация <Proxy> <--> <ProxyData>

		/// <summary>
		/// Builds the stored record from a Proxy and computes its NextCheckTime. By default it is
		/// LastCheckTime plus the recheck timeout. When the proxy has a use not yet accounted for
		/// and its resource has a wait timeout, it is LastUsingTime plus that wait timeout instead.
		/// </summary>
		public ProxyChecker2.Proxies.NewProxyData ConvertFromProxy(Proxy proxy)
		{
			// The global MinRecheckTime is the default for proxies whose resource is unknown or
			// has no recheck timeout. This default is not floored at MIN_CHECK_TIME.
			ulong recheckTimeoutBase = GlobalManager.PCSettings.MinRecheckTime;

			if (_resources.ContainsKey(proxy.ParentResourceId))
			{
				if (_resources[proxy.ParentResourceId].ProxyRecheckTimeout != null)
				{
					recheckTimeoutBase = (ulong)_resources[proxy.ParentResourceId].ProxyRecheckTimeout.Value.TotalSeconds;

					if (MIN_CHECK_TIME > recheckTimeoutBase)
						recheckTimeoutBase = MIN_CHECK_TIME;

					if (_resources[proxy.ParentResourceId].ProxyOneCheck)
						recheckTimeoutBase = ONE_CHECK_TIME;
				}
			}

			var data = proxy.Data;
			var usingData = proxy.UsingData;

			var proxyData = new NewProxyData
			{
				Port = (ushort)data.Port,
				IsProcessing = usingData.IsProcessing,
				LastUsingTime = usingData.LastUsingTime,
				LastUsingTimeUsed = usingData.LastUsingTimeUsed,
				NextCheckTime = usingData.LastCheckTime + recheckTimeoutBase,
				LastCheckTime = usingData.LastCheckTime,
				Login = data.Login,
				Password = data.Password,
				Rating = usingData.Rating,
				Rid = proxy.ParentResourceId,
				IpPort = proxy.Id
			};

			// A use counts as not yet accounted for when LastUsingTime is nonzero and differs from
			// LastUsingTimeUsed. With LastUsingTime 1200, LastUsingTimeUsed 0 and a wait of 120,
			// NextCheckTime becomes 1320.
			if (proxyData.LastUsingTime != 0 && proxyData.LastUsingTime != proxyData.LastUsingTimeUsed)
			{
				if (_resources.ContainsKey(proxy.ParentResourceId))
				{
					if (_resources[proxy.ParentResourceId].ProxyWaitTimeout != null)
					{
						var checkTimeoutBase = (ulong)_resources[proxy.ParentResourceId].ProxyWaitTimeout.Value.TotalSeconds;
						if (MIN_CHECK_TIME > checkTimeoutBase)
							checkTimeoutBase = MIN_CHECK_TIME;

						if (_resources[proxy.ParentResourceId].ProxyOneCheck)
							checkTimeoutBase = ONE_CHECK_TIME;

						proxyData.NextCheckTime = proxy.UsingData.LastUsingTime + checkTimeoutBase;
						// Marking this use as accounted for stops a later pass from applying the
						// wait timeout a second time for the same use.
						proxyData.LastUsingTimeUsed = proxyData.LastUsingTime;
					}
				}
			}

			// A proxy with a URL keeps only the URL, and Ip is left at its default.
			if (!string.IsNullOrEmpty(data.Url))
			{
				proxyData.Url = data.Url;
			}
			else
			{
				var numbers = data
						.Ip
						.GetAddressBytes();

				uint resultAddress = 0;

				for (var i = 0; i < numbers.Length; ++i)
				{
					resultAddress |=
							((uint)numbers[i]) << (8 * i);
				}

				proxyData.Ip = resultAddress;
			}
			proxyData.ProxyType = proxy.ProxyType;

			return proxyData;
		}

		/// <summary>
		/// Конвертация <see cref="NewProxyData"/> в <see cref="Proxy"/>
		/// </summary>
		/// <param name="proxy">
		/// Прокси для конвертирования.
		/// </param>
		/// <returns>
		/// Прокси <see cref="Proxy"/>.
		/// </returns>
		private Proxy ConvertToProxy(NewProxyData proxy)
		{
			// Rebuilds a Proxy from a stored record and attaches its resource's settings.
			var newProxy = new Proxy
			{
				Port = proxy.Port,
				Login = proxy.Login ?? string.Empty,
				Password = proxy.Password ?? string.Empty
			};

			if (!string.IsNullOrEmpty(proxy.Url))
			{
				newProxy.Url = proxy.Url;
			}
			else
			{
				var number = new byte[4];

				var temp = proxy.Ip;

				// This unpacks the layout made by ConvertFromProxy: 0x0A01A8C0 gives the bytes
				// 192, 168, 1 and 10 again.
				number[0] = (byte)( temp			  & 0xFF);
				number[1] = (byte)((temp & 0x0000FF00) >> 8);
				number[2] = (byte)((temp & 0x00FF0000) >> 16);
				number[3] = (byte)((temp & 0xFF000000) >> 24);

				newProxy.Ip = new System.Net.IPAddress(number);
			}

			// RealIp is unpacked the same way whether or not the proxy has a URL.
			var number2 = new byte[4];

			var temp2 = proxy.RealIp;

			number2[0] = (byte)( temp2			   & 0xFF);
			number2[1] = (byte)((temp2 & 0x0000FF00) >> 8);
			number2[2] = (byte)((temp2 & 0x00FF0000) >> 16);
			number2[3] = (byte)((temp2 & 0xFF000000) >> 24);

			newProxy.RealIp = new System.Net.IPAddress(number2);

			// DefineId runs once the address fields and port have been filled in.
			newProxy.DefineId();

			newProxy.ParentResourceId = proxy.Rid;

			var usingData = newProxy.UsingData;
			usingData.IsProcessing = proxy.IsProcessing;
			usingData.LastCheckTime = proxy.LastCheckTime;
			usingData.LastUsingTime = proxy.LastUsingTime;
			usingData.LastUsingTimeUsed = proxy.LastUsingTimeUsed;
			usingData.Rating = proxy.Rating;

			// Settings come from the resource through Clone when it exists and has settings;
			// otherwise a new default ProxySettings is used.
			if (_resources.ContainsKey(newProxy.ParentResourceId) && _resources[newProxy.ParentResourceId].ProxySettings != null)
			{
				newProxy.Data.Settings = _resources[newProxy.ParentResourceId].ProxySettings.Clone();
			}
			else
			{
				newProxy.Data.Settings = new ProxySettings();
			}

			newProxy.Data.ProxyType = proxy.ProxyType;

			return newProxy;
		}

		/// <summary>
		/// Merges usage reports into stored records. Both callers' locks must already be held. Each
		/// known proxy leaves its bucket, takes the new IsProcessing and Rating, takes the new
		/// times only when the report is not older, gets its NextCheckTime recomputed and is
		/// rebucketed unless its resource is empty-check.
		/// </summary>
		private void UpdateFromUsingData(
			System.Collections.Generic.IEnumerable<ProxyUsingData> proxyUsingDatas)
		{
			using (new MyProfilerHelper("UpdateFromUsingData"))
			{
				try
				{
					foreach (var proxyUsingData in proxyUsingDatas)
					{
						if (_listByIp.ContainsKey(proxyUsingData.ParentProxyId))
						{
							var proxyData = _listByIp[proxyUsingData.ParentProxyId];

							ulong recheckTimeoutBase = GlobalManager.PCSettings.MinRecheckTime;

							// A proxy whose RID is not in _resources throws here. The rest of the
							// batch is then abandoned and the error logged.
							if (_resources[proxyData.Rid].ProxyRecheckTimeout != null)
							{
								recheckTimeoutBase = (ulong) _resources[proxyData.Rid].ProxyRecheckTimeout.Value.TotalSeconds;

								if (MIN_CHECK_TIME > recheckTimeoutBase)
									recheckTimeoutBase = MIN_CHECK_TIME;

								if (_resources[proxyData.Rid].ProxyOneCheck)
									recheckTimeoutBase = ONE_CHECK_TIME;
							}

							// Removal has to come before IsProcessing and NextCheckTime change, or
							// the wrong bucket would be searched and the id left behind.
							DeleteProxyFromListPt(proxyData);
							proxyData.IsProcessing = proxyUsingData.IsProcessing;

							// An older report still updates IsProcessing and Rating, but it keeps
							// the stored times. For example, a stored LastUsingTime of 1500
							// ignores a report carrying 1400.
							if (proxyData.LastUsingTime <= proxyUsingData.LastUsingTime)
							{
								proxyData.LastUsingTime = proxyUsingData.LastUsingTime;
								proxyData.NextCheckTime = proxyUsingData.LastCheckTime + recheckTimeoutBase;
								proxyData.LastCheckTime = proxyUsingData.LastCheckTime;
							}

							proxyData.Rating = proxyUsingData.Rating;

							// The same wait-timeout rule as in ConvertFromProxy, tested on the
							// stored record after the merge.
							if (proxyData.LastUsingTime != 0 && proxyData.LastUsingTime != proxyData.LastUsingTimeUsed)
							{
								if (_resources[proxyData.Rid].ProxyWaitTimeout != null)
								{
									var checkTimeoutBase = (ulong) _resources[proxyData.Rid].ProxyWaitTimeout.Value.TotalSeconds;
									if (MIN_CHECK_TIME > checkTimeoutBase)
										checkTimeoutBase = MIN_CHECK_TIME;

									if (_resources[proxyData.Rid].ProxyOneCheck)
										checkTimeoutBase = ONE_CHECK_TIME;

									proxyData.NextCheckTime = proxyUsingData.LastUsingTime + checkTimeoutBase;
									proxyData.LastUsingTimeUsed = proxyData.LastUsingTime;
								}
							}

							_listByIp[proxyUsingData.ParentProxyId].Update(proxyData);

							if (!_resources[proxyData.Rid].ProxySettings.EmptyCheck
								&& _resources[proxyData.Rid].ProxySettings.CheckLive !=
								CheckState.Unchecked)
							{
								InsertProxyToListPt(
										proxyData);
							}
						}
					}

					SortProxyListPt();
				}
				catch (System.Exception ex)
				{
					Log.Debug(
							ProxyChecker2StringResources.ошибка_в_datamanagerupdatefromusi,
							ex.Message,
							ex.StackTrace);
				}
			}
		}

		#endregion

		/// <summary>
		/// Computes what the next check time would be for this report, using the same rules as
		/// UpdateFromUsingData, without changing anything. It returns null when the proxy is
		/// unknown or on error.
		/// </summary>
		public System.Nullable<System.DateTime> GetNextCheckTime(ProxyUsingData proxyUsingData)
		{
			try
			{
				NewProxyData proxyData;

				try
				{
					_session.EnterReadLock();
					_listByIp.TryGetValue(proxyUsingData.ParentProxyId, out proxyData);
				}
				finally
				{
					_session.ExitReadLock();
				}

				if (proxyData != null)
				{
					ulong recheckTimeoutBase = GlobalManager.PCSettings.MinRecheckTime;
					// _resources is read here without _resourceSession. An unknown RID throws, and
					// null is returned.
					if (_resources[proxyData.Rid].ProxyRecheckTimeout != null)
					{
						recheckTimeoutBase = (ulong) _resources[proxyData.Rid].ProxyRecheckTimeout.Value.TotalSeconds;

						if (MIN_CHECK_TIME > recheckTimeoutBase)
							recheckTimeoutBase = MIN_CHECK_TIME;

						if (_resources[proxyData.Rid].ProxyOneCheck)
							recheckTimeoutBase = ONE_CHECK_TIME;
					}

					var result = proxyUsingData.LastCheckTime + recheckTimeoutBase;

					if (proxyUsingData.LastUsingTime != 0 && proxyUsingData.LastUsingTime != proxyUsingData.LastUsingTimeUsed)
					{
						if (_resources[proxyData.Rid].ProxyWaitTimeout != null)
						{
							var checkTimeoutBase = (ulong)_resources[proxyData.Rid].ProxyWaitTimeout.Value.TotalSeconds;
							if (MIN_CHECK_TIME > checkTimeoutBase)
								checkTimeoutBase = MIN_CHECK_TIME;

							if (_resources[proxyData.Rid].ProxyOneCheck)
								checkTimeoutBase = ONE_CHECK_TIME;

							result = proxyUsingData.LastUsingTime + checkTimeoutBase;
						}
					}

					var value = DateTimeUtil.ConvertToDateTime(result);
					return new System.Nullable<System.DateTime>(value);
				}
			}
			catch (System.Exception ex)
			{
				Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagergetnextcheckt, ex.Message, ex.StackTrace);
			}

			return null;
		}

		/// <summary>
		/// The thread is a background thread, so it does not keep the process alive on exit.
		/// </summary>
		private void InitThreads()
		{
			_threadDumpBase = new System.Threading.Thread(ThreadDumpBaseElapsed) { Name = "DataManager.DumpBase", IsBackground = true };
			_threadDumpBase.Start();
		}

		/// <summary>
		/// Rebuilds the cached total from scratch, counting only proxies of resources that are not
		/// AutoAdded. A resource with no id list contributes 0.
		/// </summary>
		private void CalcCountProxies()
		{
			lock (_countOfProxiesSync)
			{
				// The field is zeroed before the sum is rebuilt, and readers through
				// SelectCountOfProxies(null) do not take this lock.
				_countOfProxies = 0;
				try
				{
					// Считаем сумму для всех ресурсов, кроме автоматически добавленных
					foreach (var resourcePair in _resources.Where(o => !o.Value.AutoAdded))
					{
						_countOfProxies += _listByRid.ContainsKey(resourcePair.Key) ? _listByRid[resourcePair.Key].Count : 0;
					}
				}
				catch (System.Exception ex)
				{
					Log.Debug(ProxyChecker2StringResources.ошибка_в_datamanagercalccountprox, ex.Message, ex.StackTrace);
				}
			}
		}

		private void ThreadDumpBaseElapsed()
		{
			// IsClosePending is only checked between sleeps, so the loop can run up to one more
			// interval after closing is requested.
			while (!Global.Variables.IsClosePending)
			{
				WriteToFile();

				System.Threading.Thread.Sleep(DUMP_INTERVAL);
			}
		}

		/// <summary>
		/// Keeps only the loaded proxies whose resource is known, and clears IsProcessing on them.
		/// That places them in the not-processing buckets that the select methods read. The input
		/// records are changed in place.
		/// </summary>
		private System.Collections.Generic.List<NewProxyData> CorrectProxy(
			System.Collections.Generic.IEnumerable<NewProxyData> proxies )
		{
			var temp = new System.Collections.Generic.List<NewProxyData>();
			// With no resources at all, every loaded proxy is dropped.
			if (_resources == null || _resources.Count == 0)
			{
				return temp;
			}

			foreach (var proxy in proxies)
			{
				if (_resources.ContainsKey(proxy.Rid))
				{
					proxy.IsProcessing = false;
					temp.Add(proxy);
				}
			}

			return temp;
		}

		/// <summary>
		/// Floors to a whole minute: 1234 becomes 1200. Insert and delete must compute the same
		/// key, so NextCheckTime may not change while a proxy is in a bucket.
		/// </summary>
		private System.UInt64 RoundTime(System.UInt64 time)
		{
			return (time / 60) * 60;
		}

		private void DeleteProxyFromListPt(
			NewProxyData proxy
		)
		{
			// The map is chosen by IsProcessing, so that flag must also still hold the value it
			// had at insertion.
			var nextTime = RoundTime(proxy.NextCheckTime);

			if (proxy.IsProcessing)
			{
				if (_listByTrueTime.ContainsKey(nextTime))
				{
					if (_listByTrueTime[nextTime].Remove(proxy.IpPort))
					{
						// Empty buckets are removed so the sorted maps do not build up keys with
						// nothing under them.
						if (!_listByTrueTime[nextTime].Any())
						{
							_listByTrueTime.Remove(nextTime);
						}
					}
				}
			}
			else
			{
				if (_listByFalseTime.ContainsKey(nextTime))
				{
					if (_listByFalseTime[nextTime].Remove(proxy.IpPort))
					{
						if (!_listByFalseTime[nextTime].Any())
						{
							_listByFalseTime.Remove(nextTime);
						}
					}
				}
			}
		}

		private void DeleteProxyFromListIp(NewProxyData proxy)
		{
			if (_listByIp != null)
			{
				if (_listByIp.ContainsKey(proxy.IpPort))
				{
					_listByIp.Remove(proxy.IpPort);
				}
			}
		}

		private void DeleteProxyFromListRid(NewProxyData proxy)
		{
			if (_listByRid != null)
			{
				if (_listByRid.ContainsKey(proxy.Rid))
				{
					_listByRid[proxy.Rid].Remove(proxy.IpPort);
					// This entry is also read through the public ProxyCounts dictionary.
					_proxyCounts[proxy.Rid]--;
				}
			}
		}

		private void InsertProxyToListPt(
			NewProxyData proxy)
		{
			ulong position;
			var nextTime = RoundTime(proxy.NextCheckTime);

			// A new bucket is created on first use. Being a HashSet, it ignores a second insert of
			// the same id.
			if (proxy.IsProcessing)
			{
				if (_listByTrueTime != null)
				{
					if (_listByTrueTime.ContainsKey(nextTime))
					{
						position = nextTime;
					}
					else
					{
						position = nextTime;
						_listByTrueTime.Add(position, new System.Collections.Generic.HashSet<long>());
					}

					_listByTrueTime[position].Add(proxy.IpPort);
				}
			}
			else
			{
				if (_listByFalseTime != null)
				{
					if (_listByFalseTime.ContainsKey(nextTime))
					{
						position = nextTime;
					}
					else
					{
						position = nextTime;
						_listByFalseTime.Add(position, new System.Collections.Generic.HashSet<long>());
					}

					_listByFalseTime[position].Add(proxy.IpPort);
				}
			}
		}

		/// <summary>
		/// Так как коллекции _listByTrueTime и _listByFalseTime без порядка, нет необходимости вызывать функцию.
		/// </summary>
		[Obsolete("Collection _listByTrueTime and _listByFalseTime has been changed from List to HashSet, no need to sort it")]
		private void SortProxyListPt() { }

		/// <summary>
		/// Orders ids numerically, ascending, the same as the default comparison of long values.
		/// </summary>
		private class IpComparer : System.Collections.Generic.IComparer<System.Int64>
		{
			public System.Int32 Compare(
				System.Int64 x,
				System.Int64 y)
			{
				if (x > y)
					return 1;
				if (x < y)
					return -1;
				return 0;
			}
		}

		/// <summary>
		/// Dictionary.Add throws on an existing id. The insert methods filter out known ids before
		/// calling this.
		/// </summary>
		private void InsertProxyToListIp(NewProxyData proxy)
		{
			if (_listByIp != null)
			{
				_listByIp.Add(proxy.IpPort, proxy);
			}
		}

		private void InsertProxyToListRid(NewProxyData proxy)
		{
			if (_listByRid != null)
			{
				// The first proxy of a resource creates its id list and its count entry, which
				// starts at 0.
				if (!_listByRid.ContainsKey(proxy.Rid))
				{
					_listByRid.Add(proxy.Rid, new System.Collections.Generic.List<long>());
					_proxyCounts.TryAdd(proxy.Rid, 0);
				}

				_listByRid[proxy.Rid].Add(proxy.IpPort);
				_proxyCounts[proxy.Rid]++;
			}
		}
	}
}
