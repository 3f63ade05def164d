/*
 * Runs one pass of the proxy-checking manager: it records numbered checkpoints under
 * StatType.PauseTime, then maintains the worker pool and finally moves proxies through the
 * workers. Pool maintenance runs first in a fixed order: restart stale workers, recycle all of
 * them when no threads are configured, stop exhausted ones, then balance the worker count. Only
 * when the processor state is Working does the pass refresh automatic sources, assign queued
 * proxies, collect results and update counters. MainProxyChecker is shared under workersLock with
 * idleWorkers and startingWorkers, and timestamp fields throttle each periodic step.
 */
using System;
using System.Linq;
using Global;
using Global.Statistics;
using CyneRex.StreamManager;
using CyneRex.InterfacesLibrary.ProjectModel;
using CommonTypes;
using System.Threading;

namespace ProxyChecker2.Managers
{
    public partial class ProxyCheckingManager : BaseStream
    {
        protected override void Main()
        {
			if (!isInitialized) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 0);
			// The one-second sleep sets the pace of a pass; the throttled helpers compare elapsed
			// time against their own timestamps.
			Thread.Sleep(1000);

			if (MainProxyChecker == null) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 1);
			if (isStop) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 2);
			// Pool maintenance runs before the Working check below, so workers are kept up even
			// while paused or idle.
			RestartStaleWorkers();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 4);
			RecycleWorkersWithoutThreads();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 6);
			RemoveExhaustedWorkers();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 8);
			BalanceWorkerThreads();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 33);
			if (isStop) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 34);
			// A Paused state, which BalanceWorkerThreads sets when IsReadyToRun fails, ends the
			// pass here, before any assignment.
			if (processorState.WorkState != CheckingProcessorState.WorkStateEnum.Working) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 35);

			if (!IsManualMode)
			{
				NewStatisticsService.Instance.AddData(StatType.PauseTime, 36);
				RefreshAutomaticSources();
			}

			if (!IsManualMode)
			{
				NewStatisticsService.Instance.AddData(StatType.PauseTime, 37);
				ApplyAutomaticSources();
			}

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 38);
			if (isStop) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 39);
			// threadCount is refreshed each pass and is the batch size in the assignment test
			// below.
			threadCount = currentSettings.ThreadCount;

			// While paused, each worker is marked not working and its LastActivity is touched, so
			// RestartStaleWorkers does not recycle it as stale; a failure on one worker is logged
			// and the loop goes on.
			if (CheckingControl.Instance.IsPaused)
			{
				NewStatisticsService.Instance.AddData(StatType.PauseTime, 40);

				for (int i = 0; i < MainProxyChecker.Count; i++)
				{
					try
					{
						ProxyWorker item = MainProxyChecker[i];
						lock (item)
						{
							item.GetData().Service.IsWorking = false;
							item.LastActivity = DateTime.Now;
						}
					}
					catch(Exception ex)
					{
						logger.Trace(Global.LogMessagesService.GetMessageText(LogMessagesService.MessageTypeCodes.startStopErrorPool), ex.Message, ex.StackTrace);
					}
				}
			}

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 41);

			if (!CheckingControl.Instance.IsPaused)
			{
				NewStatisticsService.Instance.AddData(StatType.PauseTime, 42);

				// Assigns when the queue holds a full batch or has waited too long, or when
				// retries are pending; with threadCount 50 and 10 queued, nothing is sent until 20
				// s after lastAssignTime, but any retry forces assignment.
				if ((MyProxyQueue.Count > 0 && (MyProxyQueue.Count >= threadCount || DateTime.Now.Subtract(lastAssignTime).TotalMilliseconds > 20000)) || retryQueue.Count > 0)
				{
					NewStatisticsService.Instance.AddData(StatType.PauseTime, 43);
					AssignProxiesToWorkers();
					lastAssignTime = DateTime.Now;
				}
			}

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 44);
			if (isStop) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 45);
			// Results are collected before checked proxies are processed and counters updated, so
			// each pass reports what it just gathered.
			CollectWorkerSolutions();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 46);
			if (isStop) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 47);
			ProcessCheckedProxies();

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 48);
			UpdateCounters();
		}

		private void RestartStaleWorkers()
		{
			// Runs at most once per 30 s; a worker whose LastActivity predates the previous check
			// showed no activity for a whole interval and is recycled.
			TimeSpan timeSpan = DateTime.Now.Subtract(lastStaleCheckTime);
			if (timeSpan.TotalMilliseconds > 30000)
			{
				lock (workersLock)
				{
					NewStatisticsService.Instance.AddData(StatType.PauseTime, 3);

					foreach (ProxyWorker item in MainProxyChecker)
					{
						if (item.LastActivity < lastStaleCheckTime)
						{
							RecycleProcessor(item);
						}
					}

					lastStaleCheckTime = DateTime.Now;
				}
			}
		}

		private void RecycleWorkersWithoutThreads()
		{
			// A configured thread count of zero recycles every worker on each pass.
			if (currentSettings.ThreadCount != 0) return;

			lock (workersLock)
			{
				NewStatisticsService.Instance.AddData(StatType.PauseTime, 5);

				foreach (ProxyWorker item in MainProxyChecker)
				{
					RecycleProcessor(item);
				}
			}
		}

		private void RemoveExhaustedWorkers()
		{
			lock (workersLock)
			{
				// Walks from the end, so entries removed at the current index do not shift workers
				// not yet visited.
				for (int i = MainProxyChecker.Count - 1; i >= 0; i--)
				{
					ProxyWorker item = MainProxyChecker[i];

					try
					{
						// A worker that reached its ProcessedLimit is stopped only once it has no
						// current tasks; any error while checking it also stops it.
						if (item.ProcessedCount >= item.ProcessedLimit)
						{
							if (item.GetData().Service.CurWorkTasks == 0)
							{
								NewStatisticsService.Instance.AddData(StatType.PauseTime, 7);
								logger.Trace(Global.LogMessagesService.GetMessageText(LogMessagesService.MessageTypeCodes.checkerOfflineTimeout), item.GetData().Id.ToString());
								item.GetData().Stop();
							}
						}
					}
					catch(Exception ex)
					{
						logger.Debug(Global.LogMessagesService.GetMessageText(LogMessagesService.MessageTypeCodes.refreshCheckersListError), ex.Message, ex.StackTrace);
						item.GetData().Stop();
					}
				}
			}
		}

		private void BalanceWorkerThreads()
		{
			TimeSpan timeSpan = DateTime.Now.Subtract(lastBalanceTime);
			// Throttled to passes more than 1000 ms after lastBalanceTime.
			if (timeSpan.TotalMilliseconds <= 1000) return;

			NewStatisticsService.Instance.AddData(StatType.PauseTime, 9);
			ReloadSettings();

			lock (workersLock)
			{
				if (settingsChanged || currentSettings != pendingSettings)
				{
					NewStatisticsService.Instance.AddData(StatType.PauseTime, 10);
					settingsChanged = false;

					// A CheckTimeout of 0 is replaced by 300 before workers are sized.
					if (AppSettings.Instance.CheckTimeout == 0)
					{
						AppSettings.Instance.CheckTimeout = 300;
					}

					if (currentSettings.ThreadCount == 0 && pendingSettings != null && pendingSettings.ThreadCount != 0)
					{
						NewStatisticsService.Instance.AddData(StatType.PauseTime, 11);
						ApplyPendingSettings();
					}

					// With 25 threads and 10 per worker, ceil(2.5) gives 3 workers; a zero thread
					// count or zero ThreadsPerWorker forces 1.
					int requiredWorkers = (int)Math.Ceiling((double)currentSettings.ThreadCount / (double)currentSettings.ThreadsPerWorker);
					if (requiredWorkers <= 0 || currentSettings.ThreadsPerWorker == 0)
					{
						requiredWorkers = 1;
					}

					// Workers still starting count as present: 3 required, 1 running and 1
					// starting gives 1 to start.
					int workersToStart = requiredWorkers - MainProxyChecker.Count - startingWorkers;
					logger.Trace("Workers: {0}, to start: {1}", MainProxyChecker.Count, workersToStart);

					if (workersToStart > 0)
					{
						NewStatisticsService.Instance.AddData(StatType.PauseTime, 12);

						// Idle workers are reused first, from the front; a failed activation drops
						// that idle entry without reducing the count to start.
						while (idleWorkers.Count > 0 && workersToStart > 0)
						{
							NewStatisticsService.Instance.AddData(StatType.PauseTime, 13);

							// Re-entering workersLock on the same thread is allowed by Monitor.
							lock (workersLock)
							{
								try
								{
									MainProxyChecker.Add(idleWorkers[0]);
									MainProxyChecker.Last().LastActivity = DateTime.Now;
									idleWorkers.RemoveAt(0);
									workersToStart--;
								}
								catch (Exception ex)
								{
									logger.Debug("Worker activation failed: {0} {1}", ex.Message, ex.StackTrace);
									idleWorkers.RemoveAt(0);
								}
							}
						}

						NewStatisticsService.Instance.AddData(StatType.PauseTime, 14);

						if (workersToStart > 0)
						{
							NewStatisticsService.Instance.AddData(StatType.PauseTime, 15);

							for (int i = 0; i < workersToStart; i++)
							{
								// startingWorkers rises before each thread starts, so the next
								// balance does not start the same worker twice.
								startingWorkers++;
								Thread thread = new Thread(StartCheckingProcessor);
								thread.Name = "CheckingProcessor";
								thread.Start();
							}
						}
					}

					NewStatisticsService.Instance.AddData(StatType.PauseTime, 16);

					if (workersToStart < 0)
					{
						// This loop ends only if each StopCheckingProcessor call shrinks
						// MainProxyChecker.
						while (requiredWorkers < MainProxyChecker.Count)
						{
							NewStatisticsService.Instance.AddData(StatType.PauseTime, 17);
							StopCheckingProcessor(null);
						}
					}
				}

				SyncWorkerStates();

				NewStatisticsService.Instance.AddData(StatType.PauseTime, 25);
				if (isStop) return;

				NewStatisticsService.Instance.AddData(StatType.PauseTime, 26);
				timeSpan = DateTime.Now.Subtract(lastLanCheckTime);
				// Readiness is checked at most every 4 s; when not ready while Working, the state
				// drops to Paused.
				if (timeSpan.TotalMilliseconds > 4000)
				{
					NewStatisticsService.Instance.AddData(StatType.PauseTime, 27);
					LanState = IsReadyToRun();

					if (processorState.WorkState == CheckingProcessorState.WorkStateEnum.Working && !LanState)
					{
						processorState.WorkState = CheckingProcessorState.WorkStateEnum.Paused;
					}

					lastLanCheckTime = DateTime.Now;
				}

				NewStatisticsService.Instance.AddData(StatType.PauseTime, 28);
				if (isStop) return;

				NewStatisticsService.Instance.AddData(StatType.PauseTime, 29);
				ReportProgress();
			}
		}
    }
}
