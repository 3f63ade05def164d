/*
 * Runs a worker loop that moves proxy tasks from the processor's shared Tasks queue into a local
 * batch, checks them in rounds and moves finished ones to its Solutions queue. Each Main pass tops
 * _proxies up to ThreadCount. SeriesCheck then waits until an outside caller takes the due curls
 * with GetTasks and answers with UpdateResults(true). GetChannelState, GetChannel and
 * UpdateResults(false) form a second handshake of the same kind through shared flags. The Tasks
 * queue object is the lock for the batch and the clear flag.
 */
using CommonTypes;
using CommonTypes.CheckingProcessor;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyneRex.StreamManager;

namespace DllCheckingProcessor.Checking
{
	public class CheckingInstance : BaseStream, ICheckingInteraction
	{
		public string StaticFileAddress
		{
			get { return "BanCheckRules.txt"; }
		}

		public string StaticBanAddress
		{
			get { return "avalible/ban.html"; }
		}

		/// <summary>
		/// Counts held proxies whose check has finished. AllTaskSize counts all held proxies, and
		/// the processor adds that to its queue length for GetTaskSize and its idle watchdog.
		/// </summary>
		public int WorkSize
		{
			get { return _proxies.Count(p => p.IsDone()); }
		}

		public int AllTaskSize
		{
			get { return _proxies.Count; }
		}

		public bool IsCanWork
		{
			get { return _isCanWork; }
			set { _isCanWork = value; }
		}

		public bool IsClearTasks
		{
			get { return _isClearTasks; }
			// Takes the Tasks lock so it cannot race Main's fill step. A true request is kept only
			// while proxies are held, and false always resets the flag.
			set
			{
				lock (checkingProcessor.Tasks())
				{
					if (_proxies.Count > 0 & value)
						_isClearTasks = true;
					if (value == false)
						_isClearTasks = false;
				}
			}
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private static readonly Random RndSelf = new Random();

		private readonly ICheckingProcessor checkingProcessor;

		private readonly List<CurlWrapper> _curls = new List<CurlWrapper>();
		/// <summary>
		/// Holds one timestamp per entry of _proxies at the same index, so both passes of
		/// SeriesCheck test IsMayWork against the same moment.
		/// </summary>
		private readonly List<DateTime> _nowWorks = new List<DateTime>();
		private readonly List<ProxyStateContainer> _proxies = new List<ProxyStateContainer> { };

		private readonly ChannelState channelState = new ChannelState();

		private CheckingProcessorSettings cpSettings;
		private CheckingProcessorState cpState;

		private List<CheckRuleData> cpyRules;
		private bool _isCanWork;
		private bool _isClearTasks;
		/// <summary>
		/// isGetAddress, reportAddress and isGetResults carry the GetChannelState handshake, and
		/// isGetTask and isTryReport carry the ExecuteQuery one; one side sets each flag and the
		/// other resets it.
		/// </summary>
		private bool isGetAddress;
		private string reportAddress;
		private bool isTryReport;
		private bool isGetResults;

		private bool isGetTask;

		public CheckingInstance(StreamManager parentStreemManager, ICheckingProcessor processor) : base(
			parentStreemManager)
		{
			this.checkingProcessor = processor;
			this.IsCanWork = true;
			// RndSelf is shared by all instances, so it is locked while it seeds this instance's
			// generator, which gives instances built in quick succession distinct seeds.
			lock (RndSelf)
			{
				this._rnd = new Random(RndSelf.Next());
			}
		}

		protected override void Prepearing()
		{
			this.taskQueue.Enqueue(new object());
		}

		protected override void Main()
		{
			Thread.CurrentThread.Priority = ThreadPriority.Lowest;

			Thread.Sleep(this._rnd.Next(1000, 2000));
			if (this.isStop)
				return;

			if (this.IsCanWork == false)
				return;

			lock (this.checkingProcessor.Tasks())
			{
				// A clear request drops what was held before it, not the tasks queued after it.
				if (this.IsClearTasks)
				{
					this._proxies.Clear();

					this.IsClearTasks = false;
				}

				if (this.checkingProcessor.Tasks().Count == 0 && this._proxies.Count == 0)
				{
					return;
				}

				// The settings and state are cloned under the lock, so the whole pass uses one
				// snapshot even if SetSettings or SetState run meanwhile.
				this.cpSettings = this.checkingProcessor.CpSettings().Clone();
				this.cpState = this.checkingProcessor.CpState().Clone();
				this.cpyRules = this.checkingProcessor.Rules();

				// ThreadCount 0 means no checking: held proxies go back to the shared queue
				// unchanged and the pass ends. Example: 3 held and 0 queued becomes 0 held and 3
				// queued.
				if (this.cpSettings.ThreadCount == 0)
				{
					foreach (ProxyStateContainer proxy in this._proxies)
					{
						lock (this.checkingProcessor.Tasks())
						{
							this.checkingProcessor.Tasks().Enqueue(proxy.Data);
						}
					}

					this._proxies.Clear();

					return;
				}

				// Publishes the snapshot through static members, so every container in the batch
				// sees the same settings, state and rules.
				ProxyStateContainer.CpSettings = this.cpSettings;
				ProxyStateContainer.CpState = this.cpState;
				ProxyStateContainer.CheckRules = this.cpyRules;

				// Example: with ThreadCount 10, 7 held and 5 queued, this takes 3 tasks and leaves
				// 2 queued; each new container starts with Next.
				while (this.checkingProcessor.Tasks().Count > 0 && this._proxies.Count < this.cpSettings.ThreadCount)
				{
					ProxyStateContainer proxyStateContainer = new ProxyStateContainer
					{
						Data = this.checkingProcessor.Tasks().Dequeue(),
						AddressHttp = this.cpState.CurrentScriptAddressHttp,
						AddressHttps = this.cpState.CurrentScriptAddressHttps,
						AddressFile = this.StaticFileAddress
					};

					proxyStateContainer.AddressBan = proxyStateContainer.Data.Settings.AddressBan;

					this._proxies.Add(proxyStateContainer);
					proxyStateContainer.Next();
				}
			}

			if (this.isStop)
			{
				return;
			}

			// The clear flag is checked again after the check round, because ClearTasks can set it
			// at any moment.
            // проводим Checking
            #region Checking

            SeriesCheck();
			#endregion

			if (this.IsClearTasks)
			{
				this._proxies.Clear();

				this.IsClearTasks = false;
			}

			List<ProxyStateContainer> doneProxies = new List<ProxyStateContainer>();

			// A finished container moves on only once IsMayWork also allows it now; the rest wait
			// for a later pass.
			lock (this.checkingProcessor.Solutions())
			{
				foreach (ProxyStateContainer proxyStateContainer in this._proxies)
				{
					if (proxyStateContainer.IsDone() && proxyStateContainer.IsMayWork(DateTime.Now))
					{
						proxyStateContainer.Data.UsingData.LastCheckTime =
							DateTimeUtil.ConvertToUint64(DateTime.Now);

						this.checkingProcessor.Solutions().Enqueue(proxyStateContainer.Data);
						doneProxies.Add(proxyStateContainer);
					}
				}
			}

            // Removal runs after the loop, because removing inside the foreach would break its
            // enumerator.
            try
            {
                foreach (ProxyStateContainer proxyStateContainer in doneProxies)
                {
                    this._proxies.Remove(proxyStateContainer);
                }
            }
            catch (Exception e)
            {
                Logger.Debug(string.Format(new NLogFormat("Main: _proxies.remove.exception"))
                ,e.Message,e.StackTrace);
            }
        }

        #region Последовательная проверка

        private void SeriesCheck()
		{
			this._curls.Clear();
			this._nowWorks.Clear();

			foreach (ProxyStateContainer proxyStateContainer in this._proxies)
			{
				// The time is added before the IsDone skip, so _nowWorks stays index-aligned with
				// _proxies for the second loop.
				this._nowWorks.Add(DateTime.Now);
				if (proxyStateContainer.IsDone())
					continue;

				if (proxyStateContainer.IsMayWork(this._nowWorks.Last()))
					this._curls.Add(proxyStateContainer.Curl);
			}

			if (this._curls.Count > 0)
				this.ExecuteQuery();

			for (int i = 0; i < this._proxies  .Count; i++)
			{
				ProxyStateContainer proxyStateContainer = this._proxies[i];

				DateTime nowtime = this._nowWorks[i];
				if (proxyStateContainer.IsDone())
					continue;


				if (proxyStateContainer.IsMayWork(nowtime))
				{
					proxyStateContainer.Analize();
					proxyStateContainer.Next();
				}
			}
		}

		/// <summary>
		/// isTryReport is reset before isGetTask is raised, so a stale true cannot end the wait.
		/// The loop polls every second with no timeout.
		/// </summary>
		private void ExecuteQuery()
		{
			this.isTryReport = false;
			this.isGetTask = true;
			while (this.isTryReport == false)
			{
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// The address is stored before the flag is raised. GetChannel hands it out once, and
		/// UpdateResults(false) ends this wait.
		/// </summary>
		public ChannelState GetChannelState(string address)
		{
			this.reportAddress = address;
			this.isGetResults = false;
			this.isGetAddress = true;
			while (this.isGetResults == false)
			{
				Thread.Sleep(1000);
			}

			return this.channelState;
		}

		/// <summary>
		/// Returns _curls itself once per ExecuteQuery and an empty list otherwise; the next round
		/// clears that same list.
		/// </summary>
		public List<CurlWrapper> GetTasks()
		{
			if (this.isGetTask == true)
			{
				this.isGetTask = false;
				return this._curls;
			}

			return new List<CurlWrapper>();
		}

		public void UpdateResults(bool check)
		{
			if (check == true)
			{
                this.isTryReport = true;
			}
			else
			{
				this.isGetResults = true;
			}
		}

		/// <summary>
		/// Address is blanked on each call, so it is non-empty only on the first call after
		/// GetChannelState posted one.
		/// </summary>
		public ChannelState GetChannel()
		{
			this.channelState.Address = string.Empty;

			if (this.isGetAddress == true)
			{
				this.isGetAddress = false;
				this.channelState.Address = this.reportAddress;
			}

			return this.channelState;
		}

		#endregion

		#region Воспомогат
		public string GetParentPath()
		{
			return this.checkingProcessor.GetParentPath();
		}

		public int GetParentId()
		{
			return this.checkingProcessor.GetParentId();
		}

		public bool IsReady()
		{
			return !string.IsNullOrEmpty(this.checkingProcessor.GetParentPath());
		}

		public int GetThreadCount()
		{
			return this.checkingProcessor.CpSettings().MaxCheckProcCount;
		}	
		#endregion
	}

}
