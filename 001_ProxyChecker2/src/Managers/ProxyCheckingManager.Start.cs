/*
 * Maintains the manager's shared working state: the resolved host addresses in CheckProcState, the
 * alive proxy dictionary keyed by proxy id with a per-resource count, and the queue of checking
 * processor workers. Reads and writes of AliveProxies and ProxiesCount here happen under a lock on
 * AliveProxies, and worker queue changes happen under CheckingProcQueueLockObject. Workers enter
 * CheckingProcQueue when started and move to StoppedProcQueue, with checking limited to zero, when
 * stopped.
 */
using CommonTypes;
using Global;
using Global.BaseLib;
using Global.BaseLib.Global;
using Global.Download;
using Global.Helpers;
using Global.Network;
using Global.Statistics;
using Global.StorageUtils.Data;
using Global.WcfHelpers;
using NLog;
using ProxyChecker2.Proxies;
using ProxyChecker2.Roles;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CyneRex.BlackListManager;
using ProxyData = CommonTypes.ProxyData;
using AliveListStats = Global.Helpers.Tuple<System.Collections.Concurrent.ConcurrentDictionary<Global.Network.HttpProtocols, Global.Network.ProxyScheme>, int?, int?, int?, bool?, int?, int?>;

	namespace ProxyChecker2.Managers
	{
		public partial class ProxyCheckingManager
		{
			/// <summary>
			/// Fills the shared CheckProcState and returns that same object: unless IgnoreCheckHost
			/// is set, the check host must resolve first, then the main host must; a failure of
			/// either clears the addresses and both names and sets HostNotResolved.
			/// </summary>
			private CheckingProcessorState ResolveHostIps(string hostName, string checkHostName)
			{
				List<IPAddress> ips;
				if (!CheckProcSettings.IgnoreCheckHost)
				{
					ips = ResolveHostIps(checkHostName);
					if (ips == null || ips.Count == 0)
					{
						CheckProcState.HostIPs = new List<IPAddress>();
						CheckProcState.HostName = "";
						CheckProcState.CheckHostName = "";
						CheckProcState.CurrentStateStatus = CheckingProcessorState.WorkStateEnum.HostNotResolved;
						return CheckProcState;
					}
				}

				// Only the main host's addresses are stored; the check host's list only decides
				// whether to continue.
				ips = ResolveHostIps(hostName);
				if (ips == null || ips.Count == 0)
				{
					CheckProcState.HostIPs = new List<IPAddress>();
					CheckProcState.HostName = "";
					CheckProcState.CheckHostName = "";
					CheckProcState.CurrentStateStatus = CheckingProcessorState.WorkStateEnum.HostNotResolved;
					return CheckProcState;
				}

				CheckProcState.HostIPs = new List<IPAddress>(ips);
				CheckProcState.HostName = hostName;
				CheckProcState.CheckHostName = checkHostName;
				CheckProcState.CurrentStateStatus = CheckingProcessorState.WorkStateEnum.HostResolved;
				return CheckProcState;
			}

				public void CorrectCheckRules(CheckRuleData data)
				{
					lock(AliveProxies)
					{
						foreach(Proxy proxy in AliveProxies.Values)
						{
							string state = (string)data.Variables[@"CHECKER_RESULT_KEY"];
							proxy.Data.VariablesCheckRulesAreCorrect = CheckRuleData.CorrectCheckRule(proxy.Data.Variables, state, "");
						}
					}
				}
				
				/// <summary>
				/// Удаляет прокси из списка живых
				/// </summary>
				/// <param name="proxy">прокси, который нужно удалить из памяти</param>
				public void RemoveFromAliveList(Proxy proxy)
				{
					lock(AliveProxies)
					{
					if (AliveProxies.ContainsKey(proxy.ProxyId))
					{
						StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesRemovedCount, 1);
						StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesInWorkCount, -1);

						AliveProxies.Remove(proxy.ProxyId);

						// The per-resource entry is dropped at zero, so AliveListCountByRid then
						// falls back to 0: removing both proxies of a resource whose count is 2
						// deletes its entry.
						if (ProxiesCount.ContainsKey(proxy.ResourceId))
						{
							--ProxiesCount[proxy.ResourceId];
							if (ProxiesCount[proxy.ResourceId] == 0)
							{
								ProxiesCount.Remove(proxy.ResourceId);
							}
						}
					}
					}
				}

				public int AliveListCountByRid(int rid)
				{
					lock(AliveProxies)
					{
						int count;
						return ProxiesCount.TryGetValue(rid, out count) ? count : 0;
					}
				}

				public void IncludeVariables(bool item)
				{
					IsVariablesIncluded = item;
				}

				public void PutToAliveListBeforeStart(ProxyData proxyData)
				{
					Proxy proxy = new Proxy { Data = proxyData };

					lock (AliveProxies)
					{
						bool isReplaced = false;
						// A proxy already in the list with this id is replaced; it is counted as
						// removed and then added again, so the in-work count ends unchanged.
						if (AliveProxies.ContainsKey(proxy.ProxyId))
						{
							StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesRemovedCount, 1);
							StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesInWorkCount, -1);

							AliveProxies.Remove(proxy.ProxyId);
							isReplaced = true;
						}

						StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesAliveExpected, 1);
						StatisticsManager.MemoryStat.CommonDataBase.SyncDataString(StatType.ProxiesInWorkCount, 1);

						AliveProxies.Add(proxy.ProxyId, proxy);

						// IncrementProxyUsage runs only for a new id, so replacing an entry does
						// not call it a second time for the same proxy.
						if (!isReplaced)
							IncrementProxyUsage(proxy);
					}
				}
				
				/// <summary>
				/// Adds a worker with fresh state and an empty delayed list, then starts its
				/// service; the next duration timeout is 10000 plus Rnd.Next(-1000, 1000), for
				/// example 9750 when Rnd returns -250.
				/// </summary>
				private void StartCheckingProcessor(WcfKeeper<ICheckingProcessor> wcfKeeper, int timeout)
				{
					try
					{
						lock (CheckingProcQueueLockObject)
						{
							CheckingProcQueue.Add(new ProxyWorker
							{
								KeeperObject = wcfKeeper,
								State = new CheckingProcessorState(),
								DelayedProxies = new List<ProxyData>(),
								LastUsingTime = DateTime.Now,
								NextDurationTimeout = 10000 + Rnd.Next(-1000, 1000),
								CurrentFreeThreads = 0,
							});

							// Run is called under the queue lock after the worker is added, so if
							// it throws, the exception is only logged and the worker stays queued.
							wcfKeeper.Service.Run();
						}
					}
					catch(Exception ex)
					{
						LogNet.Debug(@"ProxyProcStartProcess", ex.Message, ex.StackTrace);
					}
				}
				
				private void StopCheckingProcessor(ProxyWorker procStruct = null)
				{
					try
					{
						object lockObject = this.CheckingProcQueueLockObject;
						lock(lockObject)
						{
							// With no worker given, the most recently added one is stopped; a
							// given worker is matched by reference, and -1 from a miss or an empty
							// queue skips everything.
							int num = ((procStruct != null) ? CheckingProcQueue.FindIndex((ProxyWorker x) => x == procStruct) : (CheckingProcQueue.Count - 1));
							if (num >= 0)
							{
								ProxyWorker checkingProcessorStructure = CheckingProcQueue[num];
								lock(checkingProcessorStructure)
								{
									RecycleProcessor(checkingProcessorStructure);
									StoppedProcQueue.Add(checkingProcessorStructure);
									CheckingProcessorSettings settings = CheckProcSettings;
									// The stopped worker's service is sent these settings with
									// LimitCheckers set to 0; Last() is the worker just added to
									// StoppedProcQueue.
									settings.LimitCheckers = 0;
									StoppedProcQueue.Last().KeeperObject.Service.UpdateSettings(settings);
									CheckingProcQueue.RemoveAt(num);
								}
							}
						}
					}
					catch(Exception ex)
					{
						LogNet.Debug(@"StartProcess",ex.Message, ex.StackTrace);
					}
				}
			}
		}
