/*
 * Moves proxies through a checking cycle. Queued proxies are handed to worker processors in
 * batches, results are collected back from each worker, and those results update the alive list,
 * geo data and usage records. DistributeQueuedProxies and RefreshProxySolutions both take
 * workersLock first and then each worker's own lock. Each worker keeps a task list so its returned
 * results can be matched against what it was sent. RefreshProxySolutions fills solvedProxies and
 * FinishProcessingProxies drains it, so results reach the alive list only after both have run.
 * RemoveFromCheckingList puts a worker's outstanding tasks back on proxyQueue.
 */
using CommonTypes;
using Global;
using Global.Statistics;
using ProxyChecker2.Filters;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using System;
using System.Linq;


using System.Collections.Generic;
using System.Collections.Concurrent;
using CyneRex.StreamManager;


namespace ProxyChecker2.Managers
{
	public partial class ProxyCheckingManager : BaseStream
	{

		private void DistributeQueuedProxies()
		{
			lock (workersLock)
			{

				if (workers == null)
				{
					return;
				}
				if (proxyQueue.Count == 0 && manualProxyQueue.Count == 0)
				{
					return;
				}
				if (workerCount == 0)
				{
					return;
				}

				// Only one queue is served per call, chosen by mode, even when the other queue
				// holds entries.
				ConcurrentQueue<ProxyData> pendingProxies = IsManualMode ? manualProxyQueue : proxyQueue;

				// One list is reused for every worker and cleared after each SetTasks call, so
				// each worker is sent only its own batch.
				List<ProxyData> tasks = new List<ProxyData>();

				for (int i = 0; i < workers.Count; i++)
				{
					ProxyWorker checkingProcessorWithCounter = workers[i];

					lock (checkingProcessorWithCounter)
					{
						try
						{

							// Called for every worker before its state is checked, including
							// workers that get no batch this round.
							checkingProcessorWithCounter.GetProcessor().Service.Confirmation(true);
							if (checkingProcessorWithCounter.State.WorkState == CheckingProcessorState.WorkStateEnum.Started &&
								checkingProcessorWithCounter.TaskCount < checkingProcessorWithCounter.MaxTaskCount)
							{
								// The thread budget is split evenly, minus what the worker already
								// has pending. With maxThreads 100, workerCount 4 and 10 pending,
								// count is 15. If the queue holds only 8, the clamps below cut it
								// to 8.
								int count = maxThreads / workerCount - checkingProcessorWithCounter.GetProcessor().Service.PendingTaskCount;


								if (count < 0)
								{
									count = 0;
								}
								if (count > pendingProxies.Count)
								{
									count = pendingProxies.Count;
								}

								if (count == 0)
								{
									continue;
								}

								for (int k = 0; k < count; k++)
								{
									ProxyData proxyData;
									pendingProxies.TryDequeue(out proxyData);
									Resource resource = ResourceManager.Instance.GetResource(proxyData.ResourceId);
									// A proxy whose resource or settings cannot be found is still
									// dequeued, but it is not sent to the worker.
									if (resource != null && resource.Settings != null)
									{
										proxyData.SetFilter(resource.Settings.Filter);
										tasks.Add(proxyData);
										// Recording the proxy in the worker's task list lets
										// RefreshProxySolutions match results to this worker and
										// lets RemoveFromCheckingList requeue them.
										checkingProcessorWithCounter.GetTasks().Add(tasks.Last());
									}
								}

								lock (sentCountLock)
								{
									sentCount += count;
								}

								if (IsManualMode)
								{
									manualSentCount += count;
									UpdateManualProgress(false, false);
								}

								StatDict stDic1 = new StatDict();
								stDic1.Add("Processors: " + i, count);
								StatV2.Instance.Add(StatType.ProcessorTasks, stDic1);
								StatV2.Instance.Add(StatType.TasksSent, count);
								checkingProcessorWithCounter.GetProcessor().Service.SetTasks(tasks);
								checkingProcessorWithCounter.LastActivity = DateTime.Now;
								checkingProcessorWithCounter.TaskCount = checkingProcessorWithCounter.TaskCount + count;
								tasks.Clear();

							}


						}
						catch (Exception e)
						{
							string error = "Ошибка расчета таймаута для отправки проксери в роутере: " + e.Message + e.StackTrace;
							logger.Error(error);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects finished results from every worker and appends them to solvedProxies. Only
		/// results that match an entry in that worker's task list are kept.
		/// </summary>
		private void RefreshProxySolutions()
		{
			lock (workersLock)
			{
				if (workers == null)
				{
					return;
				}
				if (proxiesInWork.Count == 0)
				{
					return;
				}

				List<ProxyData> proxyDataList = new List<ProxyData>();
				List<ProxyData> proxyDataElse = new List<ProxyData>();
				for (int i = 0; i < workers.Count; i++)
				{
					ProxyWorker checkingProcessorWithCounter = workers[i];

					lock (checkingProcessorWithCounter)
					{
						try
						{
							// Marks where this worker's results begin in the shared list, so the
							// loop below checks only the newly appended entries.
							int indexTemp = proxyDataList.Count;
							List<ProxyData> solutions = checkingProcessorWithCounter.GetProcessor().Service.GetSolutions();

							StatDict stDic = new StatDict();
							// The negative value lowers this processor's outstanding-task
							// statistic by the number of results returned.
							stDic.Add("Processors: " + i, -solutions.Count);
							StatV2.Instance.Add(StatType.ProcessorTasks, stDic);
							StatV2.Instance.Add(StatType.TasksReceived, solutions.Count);

							proxyDataList.AddRange(solutions);

							for (int j = indexTemp; j < proxyDataList.Count; j++)
							{
								int index = checkingProcessorWithCounter.GetTasks().IndexOf(proxyDataList[j]);
								if (index >= 0)
								{
									checkingProcessorWithCounter.GetTasks().RemoveAt(index);
								}
								else
								{
									// A result the worker was never recorded as holding is
									// collected here and dropped from the output below.
									proxyDataElse.Add(proxyDataList[j]);
								}
							}

							if (proxyDataElse.Count > 0)
							{
								try
								{
									foreach (ProxyData proxyData in proxyDataElse)
									{
										// List.Remove deletes the first equal element, so one copy
										// is removed for each unmatched result.
										proxyDataList.Remove(proxyData);
									}
								}
								catch (Exception e)
								{
									string error = "Ошибка при получении Solution: " + e.Message + e.StackTrace;
									logger.Warn(error);
								}
							}

							proxyDataElse.Clear();
							solutions.Clear();

							checkingProcessorWithCounter.LastActivity = DateTime.Now;
						}

						catch (Exception e)
						{
							string error = "Ошибка при получении Solution: " + e.Message + e.StackTrace;
							logger.Error(error);
						}
					}
				}
				if (proxyDataList.Count == 0)
				{
					return;
				}

				foreach (ProxyData proxyData in proxyDataList)
				{
					solvedProxies.Enqueue(proxyData);
				}

				CountOfChecked += proxyDataList.Count;
			}

		}

		/// <summary>
		/// Applies each collected result: it marks the proxy checked and clears its forced flag.
		/// Live proxies go to the alive list through UpdateProxyGeoInfo, and dead ones are removed
		/// when their resource's rule or the forced flag calls for it.
		/// </summary>
		private void FinishProcessingProxies()
		{
			if (solvedProxies.Count == 0)
			{
				return;
			}
			if (isStop)
			{
				return;
			}

			List<ProxyUsingData> listForUpdate = new List<ProxyUsingData>();

			foreach (ProxyData proxyData in solvedProxies)
			{
				// A stop in the middle of the loop returns before the queue is drained, so the
				// remaining results stay queued.
				if (isStop) return;
				proxyData.MarkChecked();

				Resource resource = ResourceManager.Instance.GetResource(proxyData.ResourceId);

				bool isForced = proxyData.IsForced;
				proxyData.IsForced = false;

				if (proxyData.IsAlive && resource != null && resource.IsEnabled)
				{
					UpdateProxyGeoInfo(proxyData);
				}
				else if (!proxyData.IsAlive)
				{
					// Because && binds tighter than ||, a forced proxy that is dead is always
					// removed, whatever its resource's state.
					if (resource != null && resource.IsEnabled && resource.Settings.Forecast == ProxySettings.ProxyForecast.CheckOnlyOnFreeze || isForced)
					{
						RemoveDeadProxy(proxyData);
					}
				}

				if(isForced)
				{
					lock (forcedProxies)
					{
						forcedProxies.Remove(proxyData.Id);
					}
				}

				listForUpdate.Add(proxyData.UsingData);
			}

			if (IsManualMode)
			{
				manualCheckedCount += solvedProxies.Count;
				UpdateManualProgress(false, false);
			}

			ProxyData poppedData;
			// Empties the queue once every entry has been handled, so the next call does not
			// process the same results again.
			while (solvedProxies.TryDequeue(out poppedData))
			{
			}

			if (isStop)
			{
				return;
			}
			ProxyProcessingManager.Instance.AddUsingDataForUpdate(listForUpdate);
		}

		private void RemoveDeadProxy(ProxyData data)
		{
			Proxy proxyForUpdate = new Proxy { Data = data };
			RemoveFromAliveList(proxyForUpdate);
		}

		/// <summary>
		/// Adds a live proxy to the alive list with country and city filled in. It stops early when
		/// the proxy is invalid, its IP is blacklisted, geo checking is required but not done, or
		/// the resource does not allow it.
		/// </summary>
		private void UpdateProxyGeoInfo(ProxyData data)
		{
			Proxy proxyToGetBlackList = new Proxy { Data = data };
			if (!proxyToGetBlackList.IsValid)
			{
				return;
			}

			lock (blackList)
			{
				if (blackList.Any(item => item.Item1.Equals(proxyToGetBlackList.IpAddress)))
				{
					return;
				}
			}

			if (ProgramSettings.Instance.WaitGeoCheck && data.GeoStatus != FeatureStatusEnum.Done)
			{
				return;
			}

			if (!ResourceManager.Instance.IsAllowed(data.ResourceId, data.Id, data.UsingData))
			{
				return;
			}

			string country = null;
			string city = null;
			int cityId = 0;

			GeoIpProvider.GeoInfo.GetCountry(proxyToGetBlackList.IpAddress, ref country, ref city, ref cityId);

			proxyToGetBlackList.Country = country;
			proxyToGetBlackList.City = city;
			proxyToGetBlackList.CityId = cityId;

			lock (aliveProxies)
			{
				bool alreadyAlive = false;
				// Replacing an existing entry keeps its usage history and leaves AliveCount
				// unchanged, since it goes down by one and then up by one. Usage is incremented
				// only for proxies that were not alive before.
				if (aliveProxies.ContainsKey(proxyToGetBlackList.Key))
				{
					Proxy proxy = aliveProxies[proxyToGetBlackList.Key];
					if (proxy != null)
					{
						data.UsingData.UsingHistory = proxy.Usage.History;
					}
					StatV2.Instance.Add(StatType.AliveReplaced, 1);
					StatV2.Instance.Add(StatType.AliveCount, -1);
					aliveProxies.Remove(proxyToGetBlackList.Key);
					alreadyAlive = true;
				}

				StatV2.Instance.Add(StatType.AliveAdded, 1);
				StatV2.Instance.Add(StatType.AliveCount, 1);

				aliveProxies.Add(proxyToGetBlackList.Key, proxyToGetBlackList);

				if (!alreadyAlive)
				{
					IncrementProxyUsage(proxyToGetBlackList);
				}
			}
		}

		/// <summary>
		/// Casts to Proxy, so any other object type throws. Proxies with no resource fail. When the
		/// resource has no filters, All returns true and the proxy passes.
		/// </summary>
		private static bool PassesResourceFilters(object proxyObject)
		{
			Proxy proxy = (Proxy)proxyObject;
			Resource resource = ResourceStorage.Instance.FindResource(proxy.ResourceId);
			if (resource == null)
			{
				return false;
			}
			return resource.GetAssociatedFilters().All(filter => filter.Check(proxy));
		}

		private bool ShouldCountLostTasks()
		{
			int freeSlots;
			// Short-circuit evaluation means TryGetFreeSlots is not called when statistics
			// collection is off.
			return collectStatistics && TryGetFreeSlots(out freeSlots, 0);
		}

		private void RemoveFromCheckingList(ProxyWorker checkingProcessorWithCounterToRemoveTasks)
		{
			int id;
			lock (workersLock)
			{
				// IndexOf returns -1 if the worker is no longer in the list, and that value goes
				// into the statistic label.
				id = workers.IndexOf(checkingProcessorWithCounterToRemoveTasks);
			}
			lock (checkingProcessorWithCounterToRemoveTasks)
			{
				try
				{
					int num = checkingProcessorWithCounterToRemoveTasks.GetTasks().Count;
					StatV2.Instance.Add(StatType.TasksLost, num);
					StatDict stat = new StatDict();
					stat.Add("Processors: " + id, -num);
					StatV2.Instance.Add(StatType.ProcessorTasks, stat);
					// Walking backwards keeps RemoveAt from shifting entries that have not been
					// visited yet. As a result, tasks go back on proxyQueue in reverse order, and
					// always on proxyQueue, even in manual mode.
					for (int num2 = num - 1; num2 >= 0; num2--)
					{
						proxyQueue.Enqueue(checkingProcessorWithCounterToRemoveTasks.GetTasks()[num2]);
						checkingProcessorWithCounterToRemoveTasks.GetTasks().RemoveAt(num2);
						checkingProcessorWithCounterToRemoveTasks.TaskCount = checkingProcessorWithCounterToRemoveTasks.TaskCount - 1;
					}
				}
				catch (Exception e)
				{
					string error = "Ошибка при возврате задач в очередь: " + e.Message + e.StackTrace;
					logger.Warn(error);
				}
			}

		}
	}
}
