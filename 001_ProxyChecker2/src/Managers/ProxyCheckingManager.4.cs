/*
 * Moves proxies through a pool of external checker services and routes their results into the
 * alive list. PickUpNewProxySolutions drains the manual or automated queue into idle checkers, and
 * records each sent proxy in that checker's HandledProxyData. TryToGetCheckedResults collects the
 * finished results that match those records and queues them in AutomatedCheckingTaskResults.
 * TakeApart then sorts each result into alive or dead handling and passes the using data on to the
 * processing manager. UnassignCheckersTaskes returns a checker's outstanding proxies to the queue;
 * the list lock (checkersLock) is taken before any single checker's lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ProxyChecker2;
using ProxyChecker2.Filters;
using ProxyChecker2.Forms;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Proxies;
using Global;
using CommonTypes;
using System.Windows.Forms;
using ProxyChecker2.Settings.Dependency;
using CyneRex.InterfacesLibrary.ProjectModel;
using ProjectModel = CyneRex.InterfacesLibrary.ProjectModel;
using CyneRex.GeoIp;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Runs under checkersLock for the whole pass, so the Checkers list cannot change while
        /// proxies are handed out; each checker is also locked on its own. An exception from one
        /// checker is logged and the loop goes on to the next one.
        /// </summary>
        private void PickUpNewProxySolutions()
        {
            lock (checkersLock)
            {
                if (Checkers == null)
                    return;
                if (AutomatedProxyCheckingQueue.Count == 0 && ManualProxyCheckingQueue.Count == 0)
                    return;
                // Also guards the division below against a zero divisor.
                if (createdCheckersCount == 0)
                    return;

                // Only one queue is drained per pass, chosen by the current mode, even when the
                // other queue holds items.
                ConcurrentQueue<ProxyData> queue = IsManualMode ? ManualProxyCheckingQueue : AutomatedProxyCheckingQueue;
                List<ProxyData> listUsingData = new List<ProxyData>();

                for (int index = 0; index < Checkers.Count; ++index)
                {
                    ProxyCheckingManager.StartedCheckerProcess checker = Checkers[index];
                    lock (checker)
                    {
                        try
                        {
                            // Pinging first means an unreachable service throws, and the catch
                            // below skips that checker for this pass.
                            checker.WService.Service.Ping(true);
                            if (checker.ProcessorState.WorkState != CheckingProcessorState.WorkStateEnum.Empty ||
                                checker.AssignedTasksUnsolvedCount >= checker.AssignedTasksLimit)
                                continue;
                            // The per-checker share of the global task cap, minus what the service
                            // already holds; for example, a cap of 1000 over 4 checkers gives 250,
                            // and with 100 tasks already held that leaves 150, which is then
                            // clamped to the range 0 to queue.Count.
                            int number = tasksPerExternalCheckerTabMax / createdCheckersCount - checker.WService.Service.GetTasksCount();
                            if (number < 0)
                                number = 0;
                            if (number > queue.Count)
                                number = queue.Count;
                            if (number == 0)
                                continue;
                            listUsingData.Clear();
                            for (int index1 = 0; index1 < number; ++index1)
                            {
                                ProxyData element;
                                // Each proxy taken here has left the queue. Only those whose
                                // source resource exists and has test settings are sent; the rest
                                // are neither sent nor requeued.
                                queue.TryDequeue(out element);
                                ProxyChecker2.ProxyResources.Resource proxySourceResource = MasterCore.Instance.ProxyResourcesStorage.GetProxySourceResource(element.ProxySourceId);
                                if (proxySourceResource != null && proxySourceResource.FunctionalityTestSettings != null)
                                {
                                    // A clone gives each proxy its own copy of the source's test
                                    // settings.
                                    element.RequestSettings = (ProxySettings)proxySourceResource.FunctionalityTestSettings.Clone();
                                    listUsingData.Add(element);
                                    // HandledProxyData is the record TryToGetCheckedResults
                                    // matches returned results against, and UnassignCheckersTaskes
                                    // requeues from.
                                    checker.HandledProxyData.Add(listUsingData.Last());
                                }
                            }
                            number = listUsingData.Count;
                            if (number == 0)
                                continue;
                            // The counters and statistics below use number, the count of proxies sent.
                            // Proxies not sent because their source has no test settings are not
                            // counted.
                            lock (ProxyCollectingAndCheckingProcessLock)
                                ProxyCheckingTasksLeft += number;
                            if (IsManualMode)
                            {
                                CountOfAllChecked += number;
                                UpdState(false, false);
                            }
                            Global.Statistics.StatDict d = new Global.Statistics.StatDict();
                            // This per-checker stat is raised here by the number sent and lowered
                            // by the same key in TryToGetCheckedResults and
                            // UnassignCheckersTaskes.
                            d.SetStat("ProxyStoreChecker(" + index.ToString(CultureInfo.InvariantCulture), number);
                            Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.Common, d);
                            Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_TaskEnqueued, number);
                            checker.WService.Service.SetTasks(listUsingData);
                            checker.LastActivityTime = DateTime.Now;
                            checker.AssignedTasksUnsolvedCount += number;
                            listUsingData.Clear();
                        }
                        catch (Exception ex)
                        {
                            string ssss = string.Format("ProxyCheckingManager.PickUpNewProxySolutions has thrown exception. Message = {0}\r\nStackTrace = {1}", ex.Message, ex.StackTrace);
                            logger.Error(ssss);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pulls finished results from every checker under checkersLock and keeps only the ones the
        /// checker was actually given. Kept results go to AutomatedCheckingTaskResults for
        /// TakeApart.
        /// </summary>
        private void TryToGetCheckedResults()
        {
            lock (checkersLock)
            {
                if (Checkers == null)
                    return;
                if (RunningCheckers.Count == 0)
                    return;

                // proxyDataList1 gathers kept results across all checkers, and proxyDataList2
                // holds, per checker, the returned items with no entry in its HandledProxyData.
                List<ProxyData> proxyDataList1 = new List<ProxyData>();
                List<ProxyData> proxyDataList2 = new List<ProxyData>();
                for (int index = 0; index < Checkers.Count; ++index)
                {
                    ProxyCheckingManager.StartedCheckerProcess checker = Checkers[index];
                    lock (checker)
                    {
                        try
                        {
                            // Remembers where this checker's results start, so the matching loop
                            // looks only at what it just returned.
                            int count1 = proxyDataList1.Count;
                            List<ProxyData> proxyDataList3 = checker.WService.Service.GetSolutions();
                            Global.Statistics.StatDict d = new Global.Statistics.StatDict();
                            d.SetStat("ProxyStoreChecker(" + index.ToString(CultureInfo.InvariantCulture), -proxyDataList3.Count);
                            Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.Common, d);
                            Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_TaskFulfilled, proxyDataList3.Count);
                            proxyDataList1.AddRange(proxyDataList3);
                            for (int count2 = count1; count2 < proxyDataList1.Count; ++count2)
                            {
                                // A matched result is removed from HandledProxyData, so it is no
                                // longer requeued if the checker is later unassigned.
                                int index1 = checker.HandledProxyData.IndexOf(proxyDataList1[count2]);
                                if (index1 >= 0)
                                    checker.HandledProxyData.RemoveAt(index1);
                                else
                                    proxyDataList2.Add(proxyDataList1[count2]);
                            }
                            if (proxyDataList2.Count > 0)
                            {
                                try
                                {
                                    // Returned items that this checker never handed out are
                                    // dropped from the collected results.
                                    foreach (ProxyData proxyData in proxyDataList2)
                                        proxyDataList1.Remove(proxyData);
                                }
                                catch (Exception ex)
                                {
                                    string ssss = string.Format("PickUpNewProxySolutions has thrown exception. Message = {0}\r\nStackTrace = {1}", ex.Message, ex.StackTrace);
                                    logger.Warn(ssss);
                                }
                            }
                            proxyDataList2.Clear();
                            proxyDataList3.Clear();
                            checker.LastActivityTime = DateTime.Now;
                        }
                        catch (Exception ex)
                        {
                            string ssss = string.Format("PickUpNewProxySolutions has thrown exception. Message = {0}\r\nStackTrace = {1}", ex.Message, ex.StackTrace);
                            logger.Error(ssss);
                        }
                    }
                }
                // Nothing is enqueued or counted when no checker returned a matching result.
                if (proxyDataList1.Count == 0)
                    return;
                foreach (ProxyData data in proxyDataList1)
                    AutomatedCheckingTaskResults.Enqueue(data);
                CountOfChecked += proxyDataList1.Count;
            }
        }

        /// <summary>
        /// Processes a snapshot of AutomatedCheckingTaskResults, since enumerating a
        /// ConcurrentQueue does not see later additions. A stop found inside the loop returns
        /// before anything is dequeued, so the whole batch stays queued.
        /// </summary>
        private void TakeApart()
        {
            if (AutomatedCheckingTaskResults.Count == 0)
                return;
            if (isStop)
                return;
            List<ProxyUsingData> usingDataList = new List<ProxyUsingData>();
            foreach (ProxyData proxyData in AutomatedCheckingTaskResults)
            {
                if (isStop)
                    return;
                proxyData.RemoveFromOtherCollections();
                ProxyChecker2.ProxyResources.Resource thisProxySourceResource = MasterCore.Instance.ProxyResourcesStorage.GetProxySourceResource(proxyData.ProxySourceId);
                // The flag is read and then cleared, so the forced dead handling and the
                // revived-collection cleanup below happen once per flag setting.
                bool registerProxyUsingData = proxyData.SaveUsingData;
                proxyData.SaveUsingData = false;
                // Live proxies count as alive only when their source has functionality testing
                // enabled. Dead proxies are removed from the alive list when that source's
                // forecast says so, or when the using-data flag was set.
                if (proxyData.IsLive && thisProxySourceResource != null && thisProxySourceResource.FunctionalityTestEnabled)
                    SetTasksFullInfoForAlive(proxyData);
                else if (!proxyData.IsLive && ((thisProxySourceResource != null && thisProxySourceResource.FunctionalityTestEnabled && thisProxySourceResource.FunctionalityTestSettings.ProxyForecast == CommonTypes.ProxySettings.ProxyForecast.UnusableProxiesMoveToDead) | registerProxyUsingData))
                    SetTasksFullInfoForDead(proxyData);
                if (registerProxyUsingData)
                {
                    lock (RevivedProxyUsingDataCollection)
                        RevivedProxyUsingDataCollection.Remove(proxyData.ProxyId);
                }
                // Every result's using data is forwarded, whether it was handled as alive, dead or
                // neither.
                usingDataList.Add(proxyData.UsingData);
            }
            if (IsManualMode)
            {
                CountOfManuallyProcessed += usingDataList.Count;
                UpdState(false, false);
            }
            // Only the results handled above are dequeued; any added since stay for the next pass.
            ProxyData element;
            for (int n = 0; n < usingDataList.Count; n++)
                AutomatedCheckingTaskResults.TryDequeue(out element);
            // Checked again after dequeuing, so a stop requested meanwhile skips the hand-off to
            // the processing manager.
            if (isStop)
                return;
            ((ProxyProcessingManager) MasterCore.Instance.ProxyProcessing).AddUsingDataForUpdate(usingDataList);
        }

        /// <summary>
        /// Builds a Proxy from the checked data only so it can be passed to RemoveFromAliveList.
        /// </summary>
        private void SetTasksFullInfoForDead(ProxyData prD)
        {
            ProxyChecker2.Proxies.Proxy proxy = new ProxyChecker2.Proxies.Proxy();
            proxy.FillFromProxyData(prD);
            RemoveFromAliveList(proxy);
        }

        /// <summary>
        /// Adds or refreshes a live proxy in AliveProxies. It returns early if the proxy is
        /// invalid, is already being refreshed by IP and port, lacks supported geo detection while
        /// that setting is on, or is no longer registered with its source.
        /// </summary>
        private void SetTasksFullInfoForAlive(ProxyData prD)
        {
            ProxyChecker2.Proxies.Proxy proxy = new ProxyChecker2.Proxies.Proxy();
            proxy.FillFromProxyData(prD);
            if (!proxy.IsValid)
                return;
            lock (AliveProxiesIPBasedRefreshStates)
            {
                if (AliveProxiesIPBasedRefreshStates.Any(state => state.Item1.Equals(proxy.IP) && state.Item2 == proxy.Port))
                    return;
            }
            if (CommonSettings.CommonSettings.SettingsContainer.GeoDetectionOnlyForSupported && prD.GeoDetectionStatus != FeatureStatusEnum.Supported)
                return;
            if (!MasterCore.Instance.ProxyResourcesStorage.IsProxyRegistered(prD.ProxySourceId, prD.ProxyId, prD.UsingData))
                return;
            string countryName = null;
            string countryCode = null;
            int continentId = 0;
            ((GeoInfo) MasterCore.Instance.Plugins[PluginName.GeoIp]).GetCountry(proxy.IP, ref countryName, ref countryCode, ref continentId);
            proxy.CountryName = countryName;
            proxy.CountryCode = countryCode;
            proxy.ContitentId = continentId;
            lock (AliveProxies)
            {
                bool replaced = false;
                if (AliveProxies.ContainsKey(proxy.ProxyId))
                {
                    ProxyChecker2.Proxies.Proxy existing = AliveProxies[proxy.ProxyId];
                    if (existing != null)
                        prD.UsingData.FirstTimeAlive = existing.UsingData.FirstTimeAlive;
                    Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_AliveReplaced, 1);
                    // On a replace, this -1 and the +1 below cancel, so the alive count does not
                    // change.
                    Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_AliveCount, -1);
                    AliveProxies.Remove(proxy.ProxyId);
                    replaced = true;
                }
                Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_AliveAdded, 1);
                Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_AliveCount, 1);
                AliveProxies.Add(proxy.ProxyId, proxy);
                // A replaced proxy is already in the alive list, so only a new ProxyId is added to
                // it.
                if (!replaced)
                    AddToAliveList(proxy);
            }
        }

        /// <summary>
        /// Filter predicate over an untyped Proxy. It fails when the proxy's source resource is
        /// unknown and passes only if every filter tied to that source accepts it; a source with no
        /// filters passes, since All on an empty sequence is true.
        /// </summary>
        private static bool proxyItterate(object obj)
        {
            ProxyChecker2.Proxies.Proxy proxy = (ProxyChecker2.Proxies.Proxy)obj;
            ProxyChecker2.ProxyResources.Resource proxySourceResource = MasterCore.Instance.ProxyResourcesStorage.GetProxySourceResource(proxy.ProxySourceId);
            if (proxySourceResource == null)
                return false;

            return proxySourceResource.GetAssociatedFilters().All(procObj => procObj.CanIGo(proxy));
        }

        private bool TakeApartSolutionsFromCheckerService()
        {
            int checkerIndex;
            // The free checker index is found starting from 0 and then discarded; only whether one
            // exists is returned.
            return checkersStarted && TryGetFreeCheckerIndex(out checkerIndex, 0);
        }

        /// <summary>
        /// Returns every proxy still recorded as handled by this checker to the queue of the
        /// current mode. The list lock is released before the checker lock is taken, so the two are
        /// never held together here.
        /// </summary>
        private void UnassignCheckersTaskes(ProxyCheckingManager.StartedCheckerProcess checker)
        {
            int checkerIndex;
            lock (checkersLock)
                checkerIndex = Checkers.IndexOf(checker);
            lock (checker)
            {
                try
                {
                    int number = checker.HandledProxyData.Count;
                    Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.ProxyChecking_TaskAreUnassigned, number);
                    Global.Statistics.StatDict d = new Global.Statistics.StatDict();
                    d.SetStat("ProxyStoreChecker(" + checkerIndex.ToString(CultureInfo.InvariantCulture), -number);
                    Global.Statistics.StatContainer.SetStatsData(MasterCore.Instance.MasterStats, Global.Statistics.StatType.Common, d);
                    // Walking backwards keeps RemoveAt from shifting unvisited entries, so proxies
                    // go back into the queue in reverse of the order they were handed out.
                    for (int index = number - 1; index >= 0; --index)
                    {
                        (IsManualMode ? ManualProxyCheckingQueue : AutomatedProxyCheckingQueue).Enqueue(checker.HandledProxyData[index]);
                        // A requeued manual proxy is counted again when it is sent again.
                        if (IsManualMode)
                            CountOfAllChecked--;
                        checker.HandledProxyData.RemoveAt(index);
                        // Lowered once per returned proxy, matching the amount
                        // PickUpNewProxySolutions added when it sent them.
                        checker.AssignedTasksUnsolvedCount--;
                    }
                }
                catch (Exception ex)
                {
                    string ssss = string.Format("UnassignCheckersTaskes has thrown exception. Message = {0}\r\nStackTrace = {1}", ex.Message, ex.StackTrace);
                    logger.Warn(ssss);
                }
            }
        }
    }
}
