/*
 * Moves proxies through a pipeline of worker processors. AssignProxiesToWorkers takes proxies from
 * one of two queues and gives each processor in metricBlock a batch, recording each proxy in that
 * processor's taskedProxy list. CollectWorkerSolutions reads solutions back, keeps only those
 * found in taskedProxy, and queues them in succesQueue. ProcessCheckedProxies drains succesQueue,
 * updates the alive list or geo data, and passes converted ProxyUsingData on to
 * ProxyProcessingManager. The first two methods hold the sync lock and then each processorData
 * lock. The third method takes neither lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonTypes;
using Global.Statistics;
using ProxyChecker2.Proxies;
using ProxyChecker2.ProxyResources;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Метод потока, выполняющего работу получения прокси
        /// </summary>
        private void AssignProxiesToWorkers()
        {
            // Holding sync for the whole pass means assignment never interleaves with
            // CollectWorkerSolutions, which takes the same lock first.
            lock (sync)
            {
                // проверяем норм ли все параметры
                if (this.metricBlock == null)
                {
                    return;
                }
                if (this.checkingQueue.Count == 0 && this.priorityCheckingQueue.Count == 0)
                {
                    return;
                }
                // processorsCount is the divisor when computing countForTake, so returning on zero
                // avoids a DivideByZeroException.
                if (this.processorsCount == 0)
                {
                    return;
                }
                // Manual mode reads only the priority queue and other modes read only the checking
                // queue, though either queue being non-empty lets the method get this far.
                var useQueue = this.IsManualMode ? this.priorityCheckingQueue : this.checkingQueue;
                // перебираем стадии, определяем каким можно дать задания и берем задания для них
                for (var crId = 0; crId < this.metricBlock.Count; crId++)
                {
                    var tasks = new List<ProxyData>();
                    var processorData = this.metricBlock[crId];
                    // Locks nest in the order sync, processorData, then the processor's task
                    // queue.
                    lock (processorData)
                    {
                        try
                        {
                            this.CheckProcessorTasks(processorData.ProcessorContainer.Service, true);
                            var queue = processorData.ProcessorContainer.Service.Tasks();
                            lock (queue)
                            {
                                // Only a processor in the unactive state and below its task limit
                                // gets work; continue skips to the next processor and releases the
                                // inner locks.
                                if (GetProcessorState(processorData) != CheckingProcessorState.WorkStateEnum.unactive
                                    || GetProcessorTasksCount(processorData) >= GetTasksMaxCount(processorData))
                                {
                                    continue;
                                }
                                // Each processor's target is an even integer share of BatchSize,
                                // minus what it already holds. For example, BatchSize 100 and 4
                                // processors with 10 tasks held gives 25 - 10 = 15; with only 8
                                // queued, the clamps below make it 8.
                                var countForTake = this.BatchSize / this.processorsCount -
                                                   processorData.ProcessorContainer.Service.Tasks().Count;
                                countForTake = Math.Max(countForTake, 0);
                                countForTake = Math.Min(countForTake, useQueue.Count);
                                if (countForTake == 0)
                                {
                                    continue;
                                }
                                for (var j = 0; j < countForTake; j++)
                                {
                                    // A dequeued proxy is tasked only when its resource and
                                    // forecast settings exist, taking the forecast's
                                    // ProxySettings; otherwise it is dropped from the queue and
                                    // not tasked.
                                    useQueue.TryDequeue(out var prData);
                                    var usedResource =
                                        (Resource)Global.ResourceManager.GetResource(prData.UsedServiceId);
                                    if (usedResource != null)
                                    {
                                        if (usedResource.GetForecastProxySettings() != null)
                                        {
                                            prData.ProxySettings = usedResource.GetForecastProxySettings().ProxySettings;
                                            tasks.Add(prData);
                                            // Recording the proxy in taskedProxy lets
                                            // CollectWorkerSolutions recognise results that belong
                                            // to this processor.
                                            processorData.taskedProxy.Add(tasks.Last());
                                        }
                                        else // skip proxy
                                            continue;
                                    }
                                    else
                                        continue;
                                }
                                // The counter grows by countForTake, the number dequeued, which
                                // includes any proxies skipped above.
                                lock (this.takedProxyCountSync)
                                    this.takedProxyCount += countForTake;
                                if (this.IsManualMode)
                                {
                                    this.currentQueueSize += countForTake;
                                    this.UpdateQueueSize(false, false);
                                }

                                var statDictTaked = new StatDict();
                                // The per-processor key is shared with CollectWorkerSolutions,
                                // which adds the negative solution count under the same key.
                                statDictTaked.AddStat("[SERVER][Sync][crId-" + crId.ToString(CultureInfo.InvariantCulture),
                                    countForTake);
                                Global.Statistics.AddOperation(StatType.takedProxyCount, statDictTaked);
                                Global.Statistics.AddOperation(StatType.takedProxy, countForTake);
                                // SetTasks receives only the accepted proxies, while the task
                                // count below is raised by the full countForTake.
                                processorData.ProcessorContainer.Service.SetTasks(tasks);
                                this.SetLatestTakeTasksTime(processorData, DateTime.Now);
                                this.SetProcessorTasksCount(processorData,
                                    this.GetProcessorTasksCount(processorData) + countForTake);
                                // фиксируем статистику
                                this.ShowStatistic(tasks);
                            }
                        }
                        catch (Exception exx)
                        {
                            // Exceptions are logged and the loop goes on to the next processor;
                            // proxies already dequeued for this processor are not requeued.
                            var msg = $"Error in GetProxies(). Description: {exx.Message} Message: {exx.StackTrace} .";
                            this.logger.Error(msg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Метод потока, выполняющего работу проверки и назначения результатов работ
        /// </summary>
        private void CollectWorkerSolutions()
        {
            lock (sync)
            {
                // проверяем норм ли все параметры
                if (this.metricBlock == null)
                {
                    return;
                }
                // The pass ends when successAssinmentQueue is empty, even though the results
                // themselves are read from the processors below.
                if (this.successAssinmentQueue.Count == 0)
                {
                    return;
                }
                // Both lists accumulate across all processors in this pass, so unknownTasks can
                // hold entries from earlier processors.
                var tasksSuccess = new List<ProxyData>();
                var unknownTasks = new List<ProxyData>();
                // перебираем стадии, определяем каким можно проверить задания 
                for (var crId = 0; crId < this.metricBlock.Count; crId++)
                {
                    var processorData = this.metricBlock[crId];
                    lock (processorData)
                    {
                        try
                        {
                            // Marks where this processor's solutions start, so the matching loop
                            // checks only them.
                            var tasksSuccessBefore = tasksSuccess.Count;
                            // назначаем полученные результаты
                            var solutions = processorData.ProcessorContainer.Service.GetSolutions();
                            var statDictSolved = new StatDict();
                            // The negative count offsets what was added under this key when the
                            // tasks were assigned.
                            statDictSolved.AddStat("[SERVER][Sync][crId-" + crId.ToString(CultureInfo.InvariantCulture),
                                -solutions.Count);
                            Global.Statistics.AddOperation(StatType.takedProxyCount, statDictSolved);
                            Global.Statistics.AddOperation(StatType.solvedProxy, solutions.Count);

                            tasksSuccess.AddRange(solutions);
                            // удаляем из очереди стадии
                            for (int j = tasksSuccessBefore; j < tasksSuccess.Count; j++)
                            {
                                // A matching entry is removed once, so a second result equal to
                                // the same proxy finds no entry and is treated as unknown.
                                var taskedIndex = processorData.taskedProxy.IndexOf(tasksSuccess[j]);
                                if (taskedIndex >= 0)
                                {
                                    processorData.taskedProxy.RemoveAt(taskedIndex);
                                }
                                else
                                {
                                    unknownTasks.Add(tasksSuccess[j]);
                                }
                            }

                            // убираем результаты, которые не числились за обработчиком
                            if (unknownTasks.Count > 0)
                            {
                                // Results not held by any processor are taken out of tasksSuccess
                                // so they never reach succesQueue; List.Remove deletes the first
                                // equal item.
                                try
                                {
                                    foreach (var task in unknownTasks)
                                    {
                                        tasksSuccess.Remove(task);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    var msg = $"Error in CheckProcessorsTasks(). Description: {ex.Message} Message: {ex.StackTrace} .";
                                    this.logger.Warn(msg);
                                }
                            }
                            this.ShowStatistic(unknownTasks);
                            // The take time is refreshed for every processor reached, whether or
                            // not it returned solutions.
                            this.SetLatestTakeTasksTime(processorData, DateTime.Now);
                        }
                        catch (Exception exx)
                        {
                            var msg = $"Error in CheckProcessorsTasks(). Description: {exx.Message} Message: {exx.StackTrace} .";
                            this.logger.Error(msg);
                        }
                    }
                }
                if (tasksSuccess.Count == 0)
                {
                    return;
                }
                // добавляем результаты в очередь передачи
                foreach (var task in tasksSuccess)
                {
                    this.succesQueue.Enqueue(task);
                }

                // CountOfChecked counts only results matched to a processor's taskedProxy.
                this.CountOfChecked += tasksSuccess.Count;
            }
        }

        /// <summary>
        /// Метод потока, отдающего проверенные результаты работ в обработчик
        /// </summary>
        private void ProcessCheckedProxies()
        {
            // This method takes neither sync nor a queue lock; isStop is checked at several
            // points, and a stop returns before anything is forwarded.
            if (this.succesQueue.Count == 0)
            {
                return;
            }
            if (this.isStop)
            {
                return;
            }
            // перекладываем результаты в коллекцию
            var usingDatas = new List<ProxyUsingData>();
            // Enumerating does not remove items; they stay queued until the dequeue loop below.
            foreach (var item in this.succesQueue)
            {
                if (this.isStop)
                {
                    return;
                }

                var proxyId = GetProxyId(item);
                var resource = (Resource)Global.ResourceManager.GetResource(item.UsedServiceId);

                var isTesting = IsTestProxyData(item);
                SetFroceFilter(item, false);
                // Items passing IsKprOrTkAndFilter get geo evaluation when their resource exists
                // and is active. Other items are removed from the alive list when they are test
                // data, or when their resource is active with a lookback forecast.
                if (IsKprOrTkAndFilter(item) && resource != null)
                {
                    if (resource.IsActive())
                        EvaluateProxyGeo(item);
                }
                else if (!IsKprOrTkAndFilter(item))
                {
                    if (((resource != null && resource.IsActive()) &&
                         GetProxyForecast(resource.GetForecastProxySettings()) == ProxySettings.ProxyForecast.lookback) ||
                        isTesting)
                    {
                        RemoveDeadProxy(item);
                    }
                }
            
                // Test items are also removed from testingProxyData, keyed by their lock id, under
                // a lock on that dictionary.
                if (isTesting)
                {
                    var dict = this.testingProxyData;
                    lock (dict)
                    {
                        this.testingProxyData.Remove(GetLockId(item));
                    }
                }

                // Every enumerated item is converted whatever branch it took, so usingDatas.Count
                // equals the number of items the dequeue loop removes.
                usingDatas.Add(ConvertProxyDataToProxyUsingData(item));
            }
            if (this.IsManualMode)
            {
                this.checkedQueueSize += usingDatas.Count;
                this.UpdateQueueSize(false, false);
            }
            // Dequeues only the items converted above. Items added by another thread after the
            // loop stay queued for the next pass.
            for (var n = 0; n < usingDatas.Count; n++)
            {
                this.succesQueue.TryDequeue(out var checkedItem);
            }
            // A stop requested at this point leaves the results already dequeued, and they are not
            // forwarded.
            if (this.isStop)
            {
                return;
            }
            Global.ProxyProcessingManager.AddUsingDataForUpdate(usingDatas);
        }

        private void RemoveDeadProxy(ProxyData proxyData)
        {
            // The parsed Proxy is used as the argument for RemoveFromAliveList.
            var proxy = new Proxy();
            proxy.ParseProxyData(proxyData);
            RemoveFromAliveList(proxy);
        }

        private void EvaluateProxyGeo(ProxyData proxyData)
        {
            string countryCode = default;
            string badReason = default;
            int asn = default;

            var proxy = new Proxy();
            proxy.ParseProxyData(proxyData);
            // Evaluation stops early in four cases: the proxy is invalid, its IP and HTTP port are
            // already in ipQualityCheckedList, IQS checking is on and the fraud score is not
            // Completed, or UpdateResource returns false.
            if (!proxy.IsValid())
                return;

            lock (ipQualityCheckedList)
            {
                if (ipQualityCheckedList.Any(x => x.Item1.Equals(proxy.IpInfo.RInfo.IPAddress) && x.Item2.Equals(proxy.IpInfo.RInfo.PortHttp)))
                    return;
            }

            if (Global.Settings.IsCheckingByIQS && proxyData.FraudScoreStatus != FeatureStatusEnum.Completed)
                return;

            if (!Global.ResourceManager.UpdateResource(proxyData.UsedServiceId, GetLockId(proxyData), ConvertProxyDataToProxyUsingData(proxyData)))
                return;

            // GetCountry fills the three locals by ref; whatever it leaves unset keeps its
            // default.
            CyneRex.GeoIp.GeoInfo.GetInstance().GetCountry(proxy.IpInfo.ProxyIp, ref countryCode, ref badReason, ref asn);
            proxy.CountryCode = countryCode;
            proxy.BadReason = badReason;
            proxy.Asn = asn;

            lock (forIsAliveCheckConcurrentDictionary)
            {
                var isReplaced = false;
                // An existing entry for this endpoint is replaced. That records alreadycheck once,
                // and the RAMCache counts of -1 and +1 cancel out, while a new endpoint raises
                // RAMCache by one.
                if (forIsAliveCheckConcurrentDictionary.ContainsKey(proxy.GetProxyEndPoint()))
                {
                    var p = forIsAliveCheckConcurrentDictionary[proxy.GetProxyEndPoint()];
                    if (p != null)
                    {
                        ConvertProxyDataToProxyUsingData(proxyData).ProxyId = p.Info.ProxyId;
                    }
                    Global.Statistics.AddOperation(StatType.alreadycheck, 1);
                    Global.Statistics.AddOperation(StatType.RAMCache, -1);
                    forIsAliveCheckConcurrentDictionary.Remove(proxy.GetProxyEndPoint());
                    isReplaced = true;
                }

                Global.Statistics.AddOperation(StatType.aliveListAdded, 1);
                Global.Statistics.AddOperation(StatType.RAMCache, 1);
                forIsAliveCheckConcurrentDictionary.Add(proxy.GetProxyEndPoint(), proxy);
                // Usage is incremented only when the endpoint was not already in the dictionary.
                if (!isReplaced)
                {
                    IncrementProxyUsage(proxy);
                }
            }
        }

        /// <summary>
        /// Проверяет прокси на наличие у нее соответствующих фильтров чекеров
        /// </summary>
        /// <param name="proxyObject">Прокси</param>
        /// <returns>True - прокси имеет фильтры</returns>
        private static bool IsProxyMatchingFilters(object proxyObject)
        {
            // The cast throws InvalidCastException for any object that is not a Proxy.
            var proxy = (Proxy) proxyObject;
            var res = (Resource)Global.ResourceManager.GetResource(proxy.UsedServiceId);
            if (res == null)
            {
                return false;
            }
            // смотрим все ли фильтры пройдены
            return res.GetAssociatedFilters().All(filter => filter.IsPassed(proxy));
        }

        private bool IsReadyToRun()
        {
            int restartCount;
            // The && short-circuits, so isRestartedStream is not called when AutoRestartStream is
            // false; restartCount is not used.
            return this.AutoRestartStream && isRestartedStream(out restartCount, 0);
        }
    }
}
