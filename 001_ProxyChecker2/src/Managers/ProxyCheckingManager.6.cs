/*
 * Resets all checking state, runs a manual check over the proxies of chosen resources, and reports
 * manual progress to listeners. ClearAll calls AdjustThreadCount(false), clears and aborts every
 * processor, empties the alive lists and result queue, zeroes ThreadCount, then calls
 * AdjustThreadCount(true). StartManualChecking fills m_manualProxyQueue and resets the shared
 * counters. CountProxyPerMinute reads those counters and leaves manual mode once they reach twice
 * totalProxyCount. OnManualCheckingProgressChanged turns the same counters into a per-mille
 * progress value, and AbortManualChecking drops pending manual work.
 */
#pragma warning disable RefCounter005
using CommonTypes;
using Global;
using Global.Statistics;
using NLog;
using ProxyChecker2.Configuration;
using ProxyChecker2.Forms;
using ProxyChecker2.Managers.Database;
using ProxyChecker2.Proxies;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Timers;
using CyneRex.StreamManager;
using Timer = System.Timers.Timer;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAll()
        {
            AdjustThreadCount(wantAlive: false);
            List<ICheckingProcessor> processors;
            lock (processorsLocker)
            {
                // A snapshot is taken so the per-processor clearing and aborting below run without
                // holding processorsLocker.
                processors = new List<ICheckingProcessor>(checkingProcessors);
            }
            foreach (ICheckingProcessor iCheckingProcessor in processors)
            {
                // A failure while clearing one processor's service is only traced, and
                // AbortChecking still runs for that processor.
                try
                {
                    lock (iCheckingProcessor)
                    {
                        iCheckingProcessor.GetState().Service.ClearAll();
                    }
                }
                catch (Exception e)
                {
                    logger.Trace(e, "Processor cleared");
                }
                AbortChecking(iCheckingProcessor);
            }
            lock (aliveProxies)
            {
                // Stats are recorded before Clear, while Count still holds the old size; with 40
                // alive proxies, RemovedAliveProxies gets 40 and AliveProxiesDelta gets -40.
                StatsCollector.Instance.SetStats(StatType.RemovedAliveProxies, aliveProxies.Count);
                StatsCollector.Instance.SetStats(StatType.AliveProxiesDelta, -aliveProxies.Count);
                aliveProxies.Clear();
                aliveProxyIds.Clear();
            }
            lock (m_resultQueue)
            {
                // Items are dequeued and discarded until the queue is empty.
                while (m_resultQueue.TryDequeue(out _)) { }
            }
            lock (threadLocker)
            {
                ThreadCount = 0;
            }
            AdjustThreadCount(wantAlive: true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnManualCheckingProgressChanged(bool isProcessorAdded, bool isProcessorOver)
        {
            int progressTimeout;
            // Without subscribers nothing is computed or raised.
            if (ManualCheckingProgressChanged == null)
            {
                return;
            }
            if (totalProxyCount == 0)
            {
                progressTimeout = 0;
            }
            else
            {
                // Progress is in thousandths of twice the proxy count; with totalProxyCount 100,
                // completed 60, last 50 and stop count 10, this gives 1000*(60+40)/200 = 500.
                // Math.Max keeps the second term from going negative, and integer division
                // truncates.
                progressTimeout = 1000 * (mCompletedProxiesCount + Math.Max(0, mLastCompletedProxiesCount - mManualCheckingStopCount)) / (totalProxyCount * 2);
            }
            ManualCheckingProgressChanged(this, new ManualCheckingProgressInfoEventArgs()
            {
                IsProcessorOver = isProcessorOver,
                IsProcessorAdded = isProcessorAdded,
                ProgressTimeout = progressTimeout
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CountProxyPerMinute()
        {
            if (!IsManualMode)
            {
                return;
            }
            // While StartManualChecking is still filling the queue, the counters are incomplete,
            // so the end test is skipped.
            if (mIsManualCheckingStarting)
            {
                return;
            }
            // This is the same sum as the progress formula, without the Math.Max clamp, reaching
            // the point where progress would be 1000; with zero proxies, 0 >= 0 ends manual mode
            // on the first call.
            if (mCompletedProxiesCount + mLastCompletedProxiesCount - mManualCheckingStopCount >= totalProxyCount * 2)
            {
                IsManualMode = false;
                OnManualCheckingProgressChanged(isProcessorAdded: false, isProcessorOver: true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartManualChecking(List<ProxyChecker2.ProxyResources.Resource> selectedResources, bool isAliveOnly = false)
        {
            List<Proxy> proxies;
            // A call made while manual mode is already on does nothing.
            if (!IsManualMode)
            {
                // The starting flag is set before IsManualMode, so CountProxyPerMinute cannot see
                // manual mode with half-built counters.
                mIsManualCheckingStarting = true;
                IsManualMode = true;
                OnManualCheckingProgressChanged(isProcessorAdded: true, isProcessorOver: false);
                lock (m_manualProxyQueue)
                {
                    while (m_manualProxyQueue.TryDequeue(out _)) { }
                }
                if (isAliveOnly)
                {
                    // Only proxies in the alive list whose ResourceId is among the selected
                    // resources are checked.
                    List<Proxy> liveProxies = CopyOfAliveList;
                    List<int> resourceIds = selectedResources.ConvertAll((ProxyChecker2.ProxyResources.Resource r) => r.Id);
                    proxies = (from p in liveProxies
                               where resourceIds.Contains(p.Data.ResourceId)
                               select p).ToList();
                }
                else
                {
                    // A null result from the data manager is treated as an empty list.
                    proxies = (GlobalManager.NewDataManager.GetProxies((from res in selectedResources
                                                                        select res.Id).ToList()) ?? new List<Proxy>());
                }
                // Counters restart at zero so the progress and end test only count this run.
                totalProxyCount = proxies.Count;
                mCompletedProxiesCount = 0;
                mLastCompletedProxiesCount = 0;
                mManualCheckingStopCount = 0;
                List<ICheckingProcessor> processors;
                lock (processorsLocker)
                {
                    processors = new List<ICheckingProcessor>(checkingProcessors);
                }
                foreach (ICheckingProcessor item2 in processors)
                {
                    // All current processors are aborted before the manual queue is filled.
                    AbortChecking(item2);
                }
                foreach (Proxy item in proxies)
                {
                    // Proxies flagged DoNotAliveCheck or EmptyCheck get a default result, go
                    // straight to mFinishedList and count as completed; only the rest are queued
                    // for checking.
                    if (item.Data.DoNotAliveCheck)
                    {
                        item.Data.AliveDefaultResult();
                        mFinishedList.Enqueue(item.Data);
                        mCompletedProxiesCount++;
                    }
                    else if (item.Data.EmptyCheck)
                    {
                        item.Data.EmptyDefaultResult();
                        mFinishedList.Enqueue(item.Data);
                        mCompletedProxiesCount++;
                    }
                    else
                    {
                        m_manualProxyQueue.Enqueue(item.Data);
                    }
                }
                // The flag is cleared only after the queue is full, then listeners get a progress
                // update.
                mIsManualCheckingStarting = false;
                OnManualCheckingProgressChanged(isProcessorAdded: false, isProcessorOver: false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AbortManualChecking()
        {
            if (IsManualMode)
            {
                // Manual mode and the starting flag are cleared before the queue is drained, and
                // listeners are told the run is over.
                IsManualMode = false;
                mIsManualCheckingStarting = false;
                lock (m_manualProxyQueue)
                {
                    while (m_manualProxyQueue.TryDequeue(out _)) { }
                }
                OnManualCheckingProgressChanged(isProcessorAdded: false, isProcessorOver: true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ProxyCheckingManager()
        {
            // The shared random generator is seeded from Variables.MainRandom.
            random = new Global.SpecialClass.MyRandom(Variables.MainRandom.Next());
            logger = LogManager.GetCurrentClassLogger();
        }
    }

}
