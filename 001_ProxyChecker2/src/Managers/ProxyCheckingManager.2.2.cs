/*
 * Runs one maintenance pass of a proxy-checking stream: it pauses, drops idle and worn-out
 * processors, resizes the processor pool to match the proxy list, checks the LAN, then resets
 * checks or hands out queued proxies and finishes the pass. CheckingProcessors is the shared pool;
 * the pruning and resizing steps lock processorsLock, and queuedProcessors and the ProcessorsLack
 * counter feed new processors into it. Timestamps (lastSpecialTick, backDelay, lastLanCheck,
 * lastDistribution) limit how often some stages run. Before each stage a progress number is
 * written to the cycle statistic, so the last value written shows where a pass is or where it
 * stalled. isStop is checked between stages so that a stop request ends the pass early.
 */
using CommonTypes;
using Global;
using Global.Proxy;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Returns silently if the manager is not initialized or has no processor collection.
        /// Values 0 to 48 are written here, and the helper methods write the odd values in between
        /// (3, 5, 7, 9 to 29), so one counter traces the whole pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Main()
        {
            if (!isInitialized) return;
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 0);
            Thread.Sleep(1000);
            if (CheckingProcessors == null) return;
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 1);
            if (isStop) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 2);
            // These four steps run in this order: idle and saturated processors are removed before
            // the pool is resized. This keeps RunCheckingLoop from counting processors that are
            // about to go.
            RemoveIdleProxies();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 4);
            ReleaseAllProxies();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 6);
            PruneSaturatedProxies();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 8);
            RunCheckingLoop();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 33);
            if (isStop) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 34);
            // RunCheckingLoop may have just switched the state to WaitingInternet. In that case
            // the rest of the pass is skipped.
            if (ProcessorState.State != CheckingProcessorState.WorkStateEnum.Working) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 35);
            if (!IsManualMode)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 36);
                CheckNetworkState();
            }
            if (!IsManualMode)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 37);
                SyncBlackList();
            }

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 38);
            if (isStop) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 39);
            // Queued proxies are handed out when their count reaches the current list size, when
            // 20 seconds have passed since the last distribution, or when any urgent proxy is
            // waiting. Example: with 50 listed, 10 incoming wait up to 20 s, but 60 incoming go at
            // once. With an empty list, any incoming proxy meets the threshold.
            distributionThreshold = proxyList.Count;
            if (CheckerSettings.Current.RecheckAll)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 40);
                // Clears each processor's checking flag under that processor's own lock.
                // Refreshing LastActivity stops RemoveIdleProxies from treating the processor as
                // idle. Each failure is logged so the remaining processors are still reset.
                for (var i = 0; i < CheckingProcessors.Count; i++)
                {
                    try
                    {
                        var st = CheckingProcessors[i];
                        lock (st)
                        {
                            st.GetProxy().Service.SetChecking(false);
                            st.LastActivity = DateTime.Now;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Trace("Processors", ex.Message, ex.StackTrace);
                    }
                }
            }

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 41);
            // In recheck-all mode no queued proxies are distributed.
            if (!CheckerSettings.Current.RecheckAll)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 42);
                if ((incomingProxies.Count > 0 && (incomingProxies.Count >= distributionThreshold || (DateTime.Now - lastDistribution).TotalMilliseconds > 20000))
                    || urgentProxies.Count > 0)
                {
                    Statistics.Instance.SetStat(Statistics.StatType.cycle, 43);
                    DistributeQueuedProxies();
                    lastDistribution = DateTime.Now;
                }
            }

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 44);
            if (isStop) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 45);
            // These final stages run only if no stop was requested after distribution.
            RefreshProxySolutions();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 46);
            if (isStop) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 47);
            FinishProcessingProxies();
            Statistics.Instance.SetStat(Statistics.StatType.cycle, 48);
            CheckingOnOffNetwork();
        }
        /// <summary>
        /// At most once every 30 seconds, this passes any processor whose LastActivity is older
        /// than the previous tick to RemoveFromCheckingList. Example: with the tick at T and this
        /// run at T+31 s, a processor last active at T-5 s is removed and one active at T+10 s is
        /// kept. The tick is then moved to now.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveIdleProxies()
        {
            TimeSpan tickTime = DateTime.Now - lastSpecialTick;
            if (!(tickTime.TotalMilliseconds > 30000)) return;

            lock (processorsLock)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 3);
                foreach (var st in CheckingProcessors)
                {
                    if (!(st.LastActivity < lastSpecialTick)) continue;
                    RemoveFromCheckingList(st);
                }

                lastSpecialTick = DateTime.Now;
            }
        }
        /// <summary>
        /// Only when the proxy list is empty, this passes every processor to
        /// RemoveFromCheckingList. The processors stay in CheckingProcessors here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseAllProxies()
        {
            if (proxyList.Count != 0) return;

            lock (processorsLock)
            {
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 5);
                foreach (var st in CheckingProcessors)
                    RemoveFromCheckingList(st);
            }
        }
        /// <summary>
        /// Walks backwards so that RemoveAt does not shift the entries not yet visited. A processor
        /// is dropped only when Stopings has reached StopingsLimit and its service has no active
        /// checks. Example: with limit 3, Stopings 3 and ActiveChecks 1, it waits for a later pass.
        /// On an exception the proxy is still saved as bad, but the processor stays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PruneSaturatedProxies()
        {
            lock (processorsLock)
                for (int index = CheckingProcessors.Count - 1; index >= 0; index--)
                {
                    var st = CheckingProcessors[index];
                    try
                    {
                        if (st.Stopings >= st.StopingsLimit && st.GetProxy().Service.ActiveChecks == 0)
                        {
                            Statistics.Instance.SetStat(Statistics.StatType.cycle, 7);
                            Log.Trace("STOPPED(Stopings >= StopingsLimit) {0}", ProxyTypeAndNumberAndServiceMonitor.ProxyIpValue(st.GetProxy().Address));
                            BadProxySQLManager.SaveBadProxy(st.GetProxy());
                            RemoveFromCheckingList(st);
                            CheckingProcessors.RemoveAt(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug("ProxyChecking", ex.Message, ex.StackTrace);
                        BadProxySQLManager.SaveBadProxy(st.GetProxy());
                    }
                }
        }
        /// <summary>
        /// Skipped unless more than a second has passed since backDelay. The pool is resized only
        /// when a rebalance was requested or proxyList differs from pendingProxyList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunCheckingLoop()
        {
            TimeSpan timeToBack = DateTime.Now - backDelay;
            if (!(timeToBack.TotalMilliseconds > 1000)) return;

            Statistics.Instance.SetStat(Statistics.StatType.cycle, 9);
            PrepareCycle();
            lock (processorsLock)
            {
                if (rebalanceNeeded || proxyList != pendingProxyList)
                {
                    Statistics.Instance.SetStat(Statistics.StatType.cycle, 10);
                    rebalanceNeeded = false;
                    if (CheckerSettings.Default.ThreadTimeout == 0)
                        CheckerSettings.Default.ThreadTimeout = 300;
                    // An empty working list is refilled from the pending list before the thread
                    // count is computed from it.
                    if (proxyList.Count == 0 && pendingProxyList != null && pendingProxyList.Count != 0)
                    {
                        Statistics.Instance.SetStat(Statistics.StatType.cycle, 11);
                        LoadPendingProxies();
                    }

                    //вычисление необходимого кол-ва поточков
                    var threadsToWork = (int)Math.Round(proxyList.Count / (double)proxyList.ProxiesPerThread);
                    // A zero ProxiesPerThread makes the quotient meaningless, so at least one
                    // thread is always targeted.
                    if (threadsToWork <= 0 || proxyList.ProxiesPerThread == 0)
                        threadsToWork = 1;
                    //вычисление расхождения по кол-ву поточков
                    var lackOfWorksCount = threadsToWork - CheckingProcessors.Count - ProcessorsLack;
                    Log.Trace("ProxyChecking", CheckingProcessors.Count, lackOfWorksCount);
                    //увеличивать или уменьшать кол-во поточков
                    if (lackOfWorksCount > 0)
                    {
                        Statistics.Instance.SetStat(Statistics.StatType.cycle, 12);
                        // Queued processors are reused before new threads are started. A queued
                        // processor that throws is dropped without reducing the shortfall.
                        while (queuedProcessors.Count > 0 && lackOfWorksCount > 0)
                        {
                            Statistics.Instance.SetStat(Statistics.StatType.cycle, 13);
                            lock (processorsLock)
                            {
                                try
                                {
                                    CheckingProcessors.Add(queuedProcessors[0]);
                                    CheckingProcessors.Last().LastActivity = DateTime.Now;
                                    queuedProcessors.RemoveAt(0);
                                }
                                catch (Exception ex)
                                {
                                    Log.Debug("ProxyChecking", ex.Message, ex.StackTrace);
                                    queuedProcessors.RemoveAt(0);
                                    continue;
                                }
                            }
                            lackOfWorksCount--;
                        }
                        Statistics.Instance.SetStat(Statistics.StatType.cycle, 14);
                        if (lackOfWorksCount > 0)
                        {
                            Statistics.Instance.SetStat(Statistics.StatType.cycle, 15);
                            // Each remaining missing processor gets its own thread running
                            // StartCheckingService.
                            for (var i = 0; i < lackOfWorksCount; i++)
                            {
                                ProcessorsLack++;
                                var t = new Thread(new ThreadStart(StartCheckingService));
                                t.Name = "ThreadCheckStart";
                                t.Start();
                            }
                        }
                    }
                    Statistics.Instance.SetStat(Statistics.StatType.cycle, 16);
                    if (lackOfWorksCount < 0)
                    {
                        // This loop ends only once ReleaseProcessor(null) has brought
                        // CheckingProcessors.Count down to threadsToWork.
                        while (threadsToWork < CheckingProcessors.Count)
                        {
                            Statistics.Instance.SetStat(Statistics.StatType.cycle, 17);
                            ReleaseProcessor(null);
                        }
                    }
                }
                // Runs on every pass, whether or not the pool was resized.
                UpdateProcessorsCount();
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 25);
                if (isStop) return;

                Statistics.Instance.SetStat(Statistics.StatType.cycle, 26);
                timeToBack = DateTime.Now - lastLanCheck;
                // The LAN is probed at most every 4 seconds. A failed probe while Working switches
                // to WaitingInternet, which makes Main stop after this stage.
                if (timeToBack.TotalMilliseconds > 4000)
                {
                    Statistics.Instance.SetStat(Statistics.StatType.cycle, 27);
                    LanState = IsLanAlive();
                    if (ProcessorState.State == CheckingProcessorState.WorkStateEnum.Working && !LanState)
                    {
                        ProcessorState.SetState(CheckingProcessorState.WorkStateEnum.WaitingInternet);
                    }

                    lastLanCheck = DateTime.Now;
                }
                Statistics.Instance.SetStat(Statistics.StatType.cycle, 28);
                if (isStop) return;

                Statistics.Instance.SetStat(Statistics.StatType.cycle, 29);
                // Still inside processorsLock, so the completion count is updated against the pool
                // as it stands after resizing.
                UpdateCompleteCount();
            }
        }
    }
}
