/*
 * Part of the proxy checking manager that exposes the alive-proxy collection, checker state and a
 * manual-checking progress event, sets up monitoring of an external checker process, and runs two
 * background timers. One timer periodically prunes expired ban entries; the other meters out
 * pending checks using a credit that grows with backlog and a slowly rising speed factor. Both
 * timers are one-shot and re-armed in their finally blocks, so a handler never overlaps itself.
 * Script addresses, safe-check options and check rules are pulled from the global application
 * settings into the processor settings and a local rule list.
 */
using BaseMonitor;
using CommonTypes;
using ProxyChecker2.Configuration;
using ProxyChecker2.Proxies;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using CyneRex.StreamManager;
using Timer = System.Timers.Timer;

namespace ProxyChecker2.Managers
{
	public partial class ProxyCheckingManager : BaseStream
	{
		/// <summary>
		/// Returns the dictionary's live Values view without taking the lock, so callers
		/// enumerating it can race with writers; the Copy properties below take the lock instead.
		/// </summary>
		public IEnumerable<Proxy> AliveList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._aliveList.Values;
			}
		}

		public int AliveListCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._aliveList.Count;
			}
		}

		/// <summary>
		/// Takes the lock on _aliveList and builds a snapshot list, so the result stays stable
		/// while the dictionary changes.
		/// </summary>
		public List<Proxy> CopyOfAliveList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object aliveList = this._aliveList;
				List<Proxy> result;
				lock (aliveList)
				{
					result = this._aliveList.Values.ToList<Proxy>();
				}
				return result;
			}
		}

		public HashSet<long> CopyOfAliveListIds
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object aliveList = this._aliveList;
				HashSet<long> result;
				lock (aliveList)
				{
					result = new HashSet<long>(this._aliveList.Keys);
				}
				return result;
			}
		}

		public List<ProxyData> CopyOfAliveListData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				object aliveList = this._aliveList;
				List<ProxyData> result;
				lock (aliveList)
				{
					result = (from x in this._aliveList.Values
					select x.ToProxyData()).ToList<ProxyData>();
				}
				return result;
			}
		}

		public CheckingProcessorState ProcessorState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._processorState;
			}
		}

		public CheckingProcessorSettings ProcessorSettings
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._processorSettings;
			}
		}

		public int CountOfChecked
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._countOfChecked;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._countOfChecked = value;
			}
		}

		public bool LanState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._lanState;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this._lanState = value;
			}
		}

		public bool IsManualMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._isManualMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this._isManualMode = value;
			}
		}

		/// <summary>
		/// Lock-free subscription: the loop retries Delegate.Combine until CompareExchange sees no
		/// other thread replaced the delegate between the read and the swap.
		/// </summary>
		public event EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> ManualCheckingProgressInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> manualCheckingProgressInfo = this._manualCheckingProgressInfo;
				EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> eventHandler;
				do
				{
					eventHandler = manualCheckingProgressInfo;
					EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> value2 = (EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs>)Delegate.Combine(eventHandler, value);
					manualCheckingProgressInfo = Interlocked.CompareExchange<EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs>>(ref this._manualCheckingProgressInfo, value2, eventHandler);
				}
				while (manualCheckingProgressInfo != eventHandler);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> manualCheckingProgressInfo = this._manualCheckingProgressInfo;
				EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> eventHandler;
				do
				{
					eventHandler = manualCheckingProgressInfo;
					EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs> value2 = (EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs>)Delegate.Remove(eventHandler, value);
					manualCheckingProgressInfo = Interlocked.CompareExchange<EventHandler<ProxyCheckingManager.ManualCheckingProgressInfoEventArgs>>(ref this._manualCheckingProgressInfo, value2, eventHandler);
				}
				while (manualCheckingProgressInfo != eventHandler);
			}
		}

		/// <summary>
		/// Runs its body once; the flag is set only at the end, so if ProcessMonitor setup throws,
		/// a later call tries again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitCPType()
		{
			if (this._cpTypeInitialized)
			{
				return;
			}
			this._closeCPOnStart = GlobalManager.AppSettings.EnableCPCloseAppOnStart;
			if (this._closeCPOnStart)
			{
				this.cpName = "CPProcess";
			}
			else
			{
				this.cpName = "CommonCPType";
			}
			// A failure to delete the pipe file is logged and does not stop registration with the
			// process monitor.
			try
			{
				this.DeletePipeFile(this.cpName + "_logReaderPipe");
			}
			catch (Exception ex)
			{
				this._logger.Error(ex, "Кажется, я не смог удалить pipe-файл {0}");
			}
			GlobalManager.ProcessMonitor.Init(30000);
			// Registers KillCP as the kill callback for processes under the chosen name.
			GlobalManager.ProcessMonitor.AddProcesses(new Dictionary<string, ProcessMonitor.ProcessKillMethod>
			{
				{
					this.cpName,
					new ProcessMonitor.ProcessKillMethod(this.KillCP)
				}
			});
			this._cpTypeInitialized = true;
		}

		/// <summary>
		/// A vanished process makes GetProcessById throw; that and any Kill failure are logged, not
		/// rethrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void KillCP(int pid)
		{
			try
			{
				this._logger.Info("[PID]:{0}", pid);
				Process proc = Process.GetProcessById(pid);
				if (!proc.HasExited)
				{
					proc.Kill();
				}
			}
			catch (Exception e)
			{
				this._logger.Error(e, "Ошибка при попытке закрыть процесс:'{0}'");
			}
		}

		/// <summary>
		/// Both timers have AutoReset off, so each fires once and the handlers restart them in
		/// finally; the 500 ms interval is also the factor used in CheckRulesHandlerTick's credit
		/// formula.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitTimers()
		{
			this._checkRulesTimer = new Timer();
			this._checkRulesTimer.AutoReset = false;
			this._checkRulesTimer.Interval = 500.0;
			this._checkRulesTimer.Elapsed += this.CheckRulesHandlerTick;
			this._checkRulesTimer.Enabled = true;
			this._broadcastBanlistCheckTimer = new Timer();
			this._broadcastBanlistCheckTimer.AutoReset = false;
			this._broadcastBanlistCheckTimer.Interval = 1000.0;
			this._broadcastBanlistCheckTimer.Elapsed += this.BroadcastBanlistCheckHandlerTick;
			this._broadcastBanlistCheckTimer.Enabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BroadcastBanlistCheckHandlerTick(object sender, ElapsedEventArgs e)
		{
			try
			{
				List<Tuple<IPAddress, int, DateTime>> proxyBanlist = this._proxyBanlist;
				lock (proxyBanlist)
				{
					// Drops every entry whose DateTime item is now or earlier, under the list
					// lock.
					this._proxyBanlist.RemoveAll((Tuple<IPAddress, int, DateTime> p) => p.Item3 <= DateTime.Now);
				}
			}
			catch (Exception e2)
			{
				this._logger.Error(e2, "Error in BroadcastBanlistCheckHandlerTick(...)");
			}
			finally
			{
				this._broadcastBanlistCheckTimer.Start();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckRulesHandlerTick(object sender, ElapsedEventArgs e)
		{
			try
			{
				if (Global.Variables.IsClosePending)
				{
					return;
				}
				if (GlobalManager.MainForm == null || GlobalManager.MainForm.IsDisposed)
				{
					return;
				}
				if (this._processorSettings.ThreadsCount == 0)
				{
					return;
				}
				object checkRulesLock = this._checkRulesLock;
				// Shared lock keeps _pendingCheckCount, _checkCredit and _speedFactor consistent
				// with other code that uses _checkRulesLock.
				lock (checkRulesLock)
				{
					if (this._pendingCheckCount < 0)
					{
						return;
					}
					if (GlobalManager.CheckSpeedLimit.MaxChecks == 0)
					{
						return;
					}
					double period = GlobalManager.CheckSpeedLimit.PeriodMs;
					// Credit grows with backlog and speed factor per 500 ms tick. Example: pending
					// 100, factor 1.0, PeriodMs 1000 gives 1.0*100*0.5 = 50 credit, so 50 checks
					// are released and pending drops to 50; next tick adds sqrt(1.01)*50*0.5 ≈
					// 25.1, releasing 25.
					this._checkCredit += Math.Sqrt(this._speedFactor) * this._pendingCheckCount * (500.0 / period);
					// The factor ramps up by 0.01 per tick while below 1.35, so throughput rises
					// gradually under sustained backlog.
					if (this._speedFactor < 1.35)
					{
						this._speedFactor += 0.01;
					}
					// An empty backlog resets the factor to 0.785, restarting the ramp for the
					// next burst.
					if (this._pendingCheckCount == 0)
					{
						this._speedFactor = 0.785;
					}
					int count = 0;
					// Caps credit at the current backlog so more checks than are pending cannot be
					// released.
					if (this._checkCredit - this._pendingCheckCount > 0.0)
					{
						this._checkCredit = this._pendingCheckCount;
					}
					// Below 5 pending, credit is forced to 1, releasing one check per tick; with 0
					// pending the Math.Min below keeps the count at 0.
					if (this._pendingCheckCount < 5)
					{
						this._checkCredit = 1.0;
					}
					// Only the whole part of the credit is spent; the fraction carries into the
					// next tick.
					if (this._checkCredit >= 1.0)
					{
						count = (int)this._checkCredit;
						this._checkCredit -= count;
					}
					this._pendingCheckCount -= Math.Min(count, this._pendingCheckCount);
				}
			}
			catch (Exception e2)
			{
				this._logger.Error(e2, "Error in CheckRulesHandlerTick(...)");
			}
			finally
			{
				this._checkRulesTimer.Start();
			}
		}

		/// <summary>
		/// Accepts a server certificate only when the TLS policy check reported no errors.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ValidateServerCertificate(object sender, object certificate, object chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitDefaultScriptAddresses()
		{
			try
			{
				// Entries are separated by CRLF only; blank lines are dropped, and lines split by
				// a bare LF stay joined in one entry.
				string[] array = GlobalManager.AppSettings.ScriptSuccessAddressList.Split(new string[]
				{
					"\r\n"
				}, StringSplitOptions.RemoveEmptyEntries);
				lock (this._processorSettings.ScriptAddressList)
				{
					this._processorSettings.ScriptAddressList.Clear();
					foreach (string text in array)
					{
						this._processorSettings.ScriptAddressList.Add(new CheckingProcessorSettings.ScriptAddress
						{
							HttpAddress = "http://" + text,
							HttpsAddress = "https://" + text
						});
					}
				}
				this._processorSettings.Md5HashOfStaticFile = GlobalManager.Md5HashOfStaticFile;
				this._processorSettings.StaticFile = GlobalManager.StaticFile;
				this._processorSettings.EnableSafeCheck = GlobalManager.AppSettings.EnableSafeCheck;
				// A null header string is replaced with empty in the global settings too, so later
				// readers also see a non-null value.
				if (GlobalManager.AppSettings.CheckSafeAdditionalHttpHeaders == null)
				{
					GlobalManager.AppSettings.CheckSafeAdditionalHttpHeaders = string.Empty;
				}
				this._processorSettings.AdditionalHttpHeaders = GlobalManager.AppSettings.CheckSafeAdditionalHttpHeaders;
				this._processorSettings.SafeRetries = GlobalManager.AppSettings.CheckSafeHttpRetries;
				this._processorSettings.SafeTimeout = GlobalManager.AppSettings.CheckSafeHrrpTimeoutMs;
				this._checkRulesChanged = false;
				List<CheckRuleData> checkRules = GlobalManager.AppSettings.CheckRules;
				// Adds clones of settings rules missing from the local list; membership uses the
				// rules' equality, so an equal rule already present is kept rather than replaced.
				using (List<CheckRuleData>.Enumerator enumerator = checkRules.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CheckRuleData item = enumerator.Current;
						if (!this._currentCheckRules.Contains(item))
						{
							this._currentCheckRules.Add(item.Clone());
							this._checkRulesChanged = true;
						}
					}
				}
				// Walks backwards so RemoveAt does not shift unvisited items; any add or removal
				// marks the rules as changed.
				for (int j = this._currentCheckRules.Count - 1; j >= 0; j--)
				{
					CheckRuleData item2 = this._currentCheckRules[j];
					if (!checkRules.Contains(item2))
					{
						this._currentCheckRules.RemoveAt(j);
						this._checkRulesChanged = true;
					}
				}
			}
			catch (Exception ex)
			{
				this._logger.Debug("InitDefaultScriptAddreses(..)", ex.Message, ex.StackTrace);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Prepearing()
		{
			this.taskQueue.Enqueue(new object());
		}
	}
}
