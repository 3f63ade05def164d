/*
 * Manages the child checking processes and the queues of proxies that feed them. CheckIteration
 * runs under `locker` at a throttled interval: it recounts working processes from the shared
 * `state` and raises `needForASettingsApply` when the count changes or falls short. UpdateSettings
 * splits the thread budget across working processes, gives broken processes zero threads, and
 * sends check rules when `needForRulesApply` is set. StopBrokenProcesses kills every process in
 * both lists and drops cached results for queued proxies. FillQueue and LoadQueue send blacklisted
 * or already-cached proxies straight to `readyProxiesQueue`, and LoadQueue also queues the rest
 * for checking.
 */
using CommonTypes;
using ProxyChecker2.Managers.Database;
using ProxyChecker2.Proxies;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CyneRex.GeoIp;
using CyneRex.StreamManager;

namespace ProxyChecker2.Managers
{
	public partial class ProxyCheckingManager : BaseStream
	{
		private void CheckIteration()
		{
			lock (this.locker)
			{
				// The thread check count is reused as the recount interval, in seconds, while the
				// state is Working.
				this.numberOfAttempts = AppSettings.Instance.GetThreadCheckCount();
				double num32 = (DateTime.Now - this.lastProcessesRecreatingDateTime).TotalSeconds;
				// Example: with a thread check count of 10 and a Working state, the recount runs
				// only after more than 10 seconds; in any other state the threshold is 5 seconds.
				if ((this.state.WorkState == CheckingProcessorState.WorkStateEnum.Working && num32 > (double)this.numberOfAttempts) || (this.state.WorkState != CheckingProcessorState.WorkStateEnum.Working && num32 > 5.0))
				{
					Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 30);
					// Holds the previous count so a change in the number of working processes can
					// be detected after the recount.
					int num33 = this.workingProcessesCount;
					this.workingProcessesCount = 0;
					this.CheckBrokenProcesses();
					for (int i = 0; i < this.checkingProcesses.Count; i++)
					{
						try
						{
							ProxyCheckingManager.CheckingProcess checkingProcess = this.checkingProcesses[i];
							// Each process is locked while its state is pushed and read; a process
							// that throws is logged, left uncounted, and the loop moves on.
							lock (checkingProcess)
							{
								checkingProcess.Process.Service.UpdateState(this.state);
								checkingProcess.UpdateState(this.state);
								if (checkingProcess.State.WorkState == CheckingProcessorState.WorkStateEnum.Working)
								{
									this.workingProcessesCount++;
								}
							}
						}
						catch (Exception ex)
						{
							logger.Trace("Blocked: update settings: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
					Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 31);
					// Sets the minimum number of processes as threads divided by max threads per
					// process, rounded up. Example: 250 threads with a maximum of 100 gives 3.
					int num34 = (int)Math.Ceiling((double)this.settings.GetThreadsCount() / (double)this.settings.GetMaxThreadsCount());
					// A zero maximum or a non-positive result falls back to one process.
					if (num34 <= 0 || this.settings.GetMaxThreadsCount() == 0)
					{
						num34 = 1;
					}
					// Example: if 3 processes are needed but only 2 report Working, a settings
					// apply is requested even though the count did not change.
					if (this.workingProcessesCount != num33 || this.workingProcessesCount < num34)
					{
						this.needForASettingsApply = true;
					}
					// Per-cycle result lists are emptied only after every process has received the
					// state that contains them.
					this.state.CheckedProxies.Clear();
					this.state.FoundProxies.Clear();
					Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 32);
					// The timestamp moves only when a recount actually ran, so the interval is
					// measured from the last recount.
					this.lastProcessesRecreatingDateTime = DateTime.Now;
				}
			}
		}

		private void UpdateSettings()
		{
			lock (this.locker)
			{
				Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 18);
				// `settings` is cloned twice: one copy becomes the working snapshot, and the other
				// is changed per process so `settings` itself stays unchanged.
				this.workingSettings = (CheckingProcessorSettings)this.settings.Clone();
				CheckingProcessorSettings checkingProcessorSettings = (CheckingProcessorSettings)this.settings.Clone();
				// Re-entering `locker` on the same thread is allowed by Monitor, so this nested
				// lock does not block.
				lock (this.locker)
				{
					this.workingProcessesCount = 0;
					for (int i = 0; i < this.checkingProcesses.Count; i++)
					{
						try
						{
							ProxyCheckingManager.CheckingProcess checkingProcess = this.checkingProcesses[i];
							lock (checkingProcess)
							{
								checkingProcess.Process.Service.UpdateState(this.state);
								checkingProcess.UpdateState(this.state);
								if (checkingProcess.State.WorkState == CheckingProcessorState.WorkStateEnum.Working)
								{
									this.workingProcessesCount++;
								}
							}
						}
						catch (Exception ex)
						{
							logger.Trace("Blocked: update settings: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
				}
				Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 19);
				// Example: 300 threads across 4 working processes with a per-process cap of 50
				// gives min(75, 50) = 50. Max(1, …) prevents division by zero when no process is
				// working.
				checkingProcessorSettings.SetThreads(Math.Min(checkingProcessorSettings.GetThreadsCount() / Math.Max(1, this.workingProcessesCount), AppSettings.Instance.GetMaxProcessThreadsCount()));
				lock (this.locker)
				{
					for (int m = 0; m < this.checkingProcesses.Count; m++)
					{
						try
						{
							ProxyCheckingManager.CheckingProcess checkingProcess = this.checkingProcesses[m];
							lock (checkingProcess)
							{
								checkingProcess.Process.Service.ApplySettings(checkingProcessorSettings);
							}
						}
						catch (Exception ex)
						{
							logger.Trace("Blocked: update settings: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
				}
				Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 20);
				// The same settings object is reused with zero threads, so broken processes get
				// the current settings but do no checking.
				checkingProcessorSettings.SetThreads(0);
				List<int> list = new List<int>();
				for (int n = 0; n < this.brokenProcesses.Count; n++)
				{
					try
					{
						ProxyCheckingManager.CheckingProcess checkingProcess = this.brokenProcesses[n];
						lock (checkingProcess)
						{
							checkingProcess.Process.Service.ApplySettings(checkingProcessorSettings);
						}
					}
					catch (Exception ex)
					{
						logger.Trace("Blocked: update broken service settings: {0}: {1}.", ex.Message, ex.StackTrace);
						// Collects the index of each broken process whose apply failed, for
						// removal below.
						list.Add(n);
					}
				}
				Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 21);
				// Removing from the highest index first keeps the lower indices valid. Example:
				// [1, 3] removes 3, then 1.
				list.Reverse();
				foreach (int index in list)
				{
					lock (this.brokenProcesses)
					{
						try
						{
							this.brokenProcesses.RemoveAt(index);
						}
						catch (Exception ex)
						{
							logger.Debug("Blocked: remove broken: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
					// Runs once for each removed entry, even if its removal threw.
					this.lastCheckingAddition = DateTime.Now;
				}
				Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 22);
				// Rules go to both working and broken processes; the flag is not reset here.
				if (this.needForRulesApply)
				{
					Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 23);
					for (int j = 0; j < this.checkingProcesses.Count; j++)
					{
						try
						{
							ProxyCheckingManager.CheckingProcess checkingProcess = this.checkingProcesses[j];
							lock (checkingProcess)
							{
								checkingProcess.Process.Service.SetCheckRules(this.proxyCheckRules);
							}
						}
						catch (Exception ex)
						{
							logger.Trace("Blocked: set check rules: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
					Global.Statistics.AddReqSess(Global.Statistics.StatType.CheckingProcessorInternal, 24);
					for (int k = 0; k < this.brokenProcesses.Count; k++)
					{
						try
						{
							ProxyCheckingManager.CheckingProcess checkingProcess = this.brokenProcesses[k];
							lock (checkingProcess)
							{
								checkingProcess.Process.Service.SetCheckRules(this.proxyCheckRules);
							}
						}
						catch (Exception ex)
						{
							logger.Trace("Blocked: set check rules: {0}: {1}.", ex.Message, ex.StackTrace);
						}
					}
				}
			}
		}

		private void StopBrokenProcesses()
		{
			lock (this.locker)
			{
				// The loop runs backwards because `finally` removes each entry whether or not the
				// kill succeeds.
				for (int i = this.brokenProcesses.Count - 1; i >= 0; i--)
				{
					ProxyCheckingManager.CheckingProcess checkingProcess = this.brokenProcesses[i];
					this.DisconnectProcess(checkingProcess);
					try
					{
						// Kill failures and cast failures are ignored, so one bad process does not
						// stop the cleanup.
						Process process = (Process)checkingProcess.Process.Service.ProcessWrapper.Process;
						if (!process.HasExited)
						{
							process.Kill();
						}
					}
					catch
					{
					}
					finally
					{
						this.brokenProcesses.RemoveAt(i);
					}
				}
				for (int j = this.checkingProcesses.Count - 1; j >= 0; j--)
				{
					ProxyCheckingManager.CheckingProcess checkingProcess = this.checkingProcesses[j];
					this.DisconnectProcess(checkingProcess);
					try
					{
						Process process = (Process)checkingProcess.Process.Service.ProcessWrapper.Process;
						if (!process.HasExited)
						{
							process.Kill();
						}
					}
					catch
					{
					}
					finally
					{
						this.checkingProcesses.RemoveAt(j);
					}
				}
				// Cacheable queued proxies lose their cache entry and recorded failures so they
				// are not reported from stale data; the queue itself is left intact.
				foreach (ProxyData pd in this.proxiesQueue)
				{
					if (ProxyCheckingManager.IsProxyCacheable(pd))
					{
						lock (this.checkedProxiesCache)
						{
							this.checkedProxiesCache.Remove(ProxyCheckingManager.GetCacheId(pd));
						}
						ProxyCheckingManager.RemoveAllCheckingFailures(pd, false);
						ProxyCheckingManager.UpdateSelectResult(pd);
					}
				}
			}
		}

		private void FillQueue()
		{
			// Only proxies that can be resolved without a check are enqueued here; the others stay
			// where they are.
			List<Proxy> list = ((DataManager)Factory.Resolve(typeof(DataManager))).SelectProxiesWithoutChecking();
			if (list.Count == 0)
			{
				return;
			}
			foreach (Proxy current in list)
			{
				if (ProxyCheckingManager.IsBlacklisted(current.Proxy))
				{
					ProxyCheckingManager.MarkAsBlacklisted(current.Proxy);
					this.readyProxiesQueue.Enqueue(current.Proxy);
				}
				else if (ProxyCheckingManager.HasCachedResult(current.Proxy))
				{
					ProxyCheckingManager.ApplyCachedResult(current.Proxy);
					this.readyProxiesQueue.Enqueue(current.Proxy);
				}
			}
		}

		private void LoadQueue()
		{
			// Example: 100 threads with 40 already queued requests 60 more; a full or overfilled
			// queue loads nothing.
			this.proxiesToLoadCount = this.settings.GetThreadsCount() - this.proxiesQueue.Count;
			if (this.proxiesToLoadCount <= 0)
			{
				return;
			}
			List<Proxy> proxiesFromCache = ((ProxyProcessingManager)Factory.Resolve(typeof(ProxyProcessingManager))).GetProxiesFromCache(this.proxiesToLoadCount);
			if (proxiesFromCache.Count == 0)
			{
				return;
			}
			foreach (Proxy current in proxiesFromCache)
			{
				if (ProxyCheckingManager.IsBlacklisted(current.Proxy))
				{
					ProxyCheckingManager.MarkAsBlacklisted(current.Proxy);
					this.readyProxiesQueue.Enqueue(current.Proxy);
				}
				else if (ProxyCheckingManager.HasCachedResult(current.Proxy))
				{
					ProxyCheckingManager.ApplyCachedResult(current.Proxy);
					this.readyProxiesQueue.Enqueue(current.Proxy);
				}
				else
				{
					// Proxies that are neither blacklisted nor cached wait in `proxiesQueue` for a
					// checking process.
					this.proxiesQueue.Enqueue(current.Proxy);
				}
			}
		}
	}
}
