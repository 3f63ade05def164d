/*
 * Hosts the checking service as a single WCF instance on a named pipe and owns the queues that
 * CheckingInstance works from. SetTasks fills the task queue, the instance moves finished items to
 * the solutions queue, and GetSolutions drains it. GetState picks a script address by fetching
 * this machine's address from hosts with a raw HTTP request. A timer kills the process once it has
 * been idle past RelaxTimeout with no work left.
 */
using CommonTypes;
using CommonTypes.CheckingProcessor;
using Global;
using Global.WcfHelpers;
using Global.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using CyneRex.InterfacesLibrary;
using CyneRex.StreamManager;
namespace DllCheckingProcessor.Checking
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class CheckingProcessor : BaseStream, ICheckingProcessor, IWcfService
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private CheckingProcessorSettings cpSettings = new CheckingProcessorSettings();
		private readonly CheckingProcessorState cpState = new CheckingProcessorState();
		private readonly Queue<ProxyData> tasks = new Queue<ProxyData>();
		private readonly List<CheckRuleData> rules = new List<CheckRuleData>();
		private readonly Queue<ProxyData> solutions = new Queue<ProxyData>();
        
		private Process parent;
		/// <summary>
		/// These fields are static, so Init's CheckingInstance and the WCF singleton share them.
		/// GetTaskSize, CanWork and ClearTasks need Init to have set checkingInstance.
		/// </summary>
		private static readonly StreamManager streamManager = new StreamManager();

		private static CheckingInstance checkingInstance;

		private DateTime lastGetTask;
		private Timer timer;
		private int parentId;
		private string parentPath;
		private string myIp;
		private string scriptAddress;
		private bool errorLoadAtMyIp;
		private int scriptAddressIndex;

		private bool isFirstWork = true;

		/// <summary>
		/// Empties the avalible folder under the startup path and logs any file it cannot delete.
		/// It creates the folder again only when ReadAndUpdateNLogConfig(false) returns true.
		/// </summary>
		static CheckingProcessor()
		{
			MaxCheckCount = 0;

            string directory = Variables.StartupPath + Path.DirectorySeparatorChar + "avalible";
            try
            {
                if (Directory.Exists(directory))
                {
                    foreach (string file in Directory.GetFiles(directory))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception exception)
                        {
                            Logger.Trace(exception, new NLogFormat("CheckingProcessor: static.Directory.GetFiles.Exception"), file);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, new NLogFormat("CheckingProcessor: static.ClearDirectory.Exception"));
            }

            if (LogHelper.ReadAndUpdateNLogConfig(false) == true)
            {
                try
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, new NLogFormat("RunGui.Config.Directory.Exception"));
                }
            }
        }

		public int ParentId
		{
			// GetProcessById throws when no such process runs, which leaves parent null.
			set
			{
				try
				{
					parent = Process.GetProcessById(value);
				}
				catch (Exception)
				{
					parent = null;
				}
			}
		}

		public static int MaxCheckCount { get; set; }

		public CheckingProcessor() : base(streamManager)
		{
            lastGetTask = DateTime.Now;
			// The watchdog first fires after 3 s and then every 3 s. Idle time counts from
			// construction until SetTasks refreshes lastGetTask.
			timer = new Timer(OnTimerTick, null, 3000, 3000);
		}

		private void OnTimerTick(object state)
		{
			//watchdog

			try
			{
				// A RelaxTimeout of 0 turns the watchdog off.
				if (cpSettings == null || cpSettings.RelaxTimeout == 0)
				{
					return;
				}

                // The process kills itself once no tasks have arrived for RelaxTimeout seconds,
                // both queues are empty and CheckingInstance holds no proxies.
                if ((DateTime.Now - lastGetTask).TotalSeconds > cpSettings.RelaxTimeout)
                {
                    bool allWorkDone = true;
                    // Example: with RelaxTimeout 60 and the last SetTasks 90 s ago, 2 proxies held
                    // by the instance still keep the process alive.
                    lock (tasks)
                    {
                        if (tasks.Count > 0 || (checkingInstance != null && checkingInstance.AllTaskSize > 0))
                        {
                            allWorkDone = false;
                        }
                    }

                    lock (solutions)
                    {
                        if (solutions.Count > 0)
                        {
                            allWorkDone = false;
                        }
                    }

                    if (allWorkDone == true)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, new NLogFormat("CheckingProcessor: OnTimerTick.Exception"));
            }
		}

        /// <summary>
        /// Clamps a stale index first, because new settings may carry a shorter list, and an empty
        /// list gives NetError. The first call tries a random entry and then entry 0; later calls
        /// start at the current index. After that, with two or more entries, the rest are tried
        /// with wrap-around. Example: 3 entries and index 1 fails, so it tries 2 and then 0, and it
        /// stops on reaching 1. The first Ready entry becomes scriptAddressIndex; if none is Ready,
        /// cpState keeps the last NetError.
        /// </summary>
        public CheckingProcessorState GetState()
		{
			if (scriptAddressIndex >= this.cpSettings.ScriptAddressList.Count)
			{
				scriptAddressIndex = 0;
			}
			if (this.cpSettings.ScriptAddressList.Count == 0)
			{
				cpState.HostIPs = new List<IPAddress>();
				cpState.CurrentScriptAddressHttp = string.Empty;
				cpState.CurrentScriptAddressHttps = string.Empty;
				cpState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
				return cpState;
			}

			if (this.isFirstWork == true)
			{
				Random rnd = new Random(_rnd.Next());
				scriptAddressIndex = rnd.Next(0,this.cpSettings.ScriptAddressList.Count-1);
			}

			string addressHttp = this.cpSettings.ScriptAddressList[scriptAddressIndex].HttpAddress;
			string addressHttps = this.cpSettings.ScriptAddressList[scriptAddressIndex].HttpsAddress;

			if (this.CheckMyIp(addressHttp, addressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
			{
				this.isFirstWork = false;
				return cpState;
			}

			if (this.isFirstWork == true)
			{
				this.isFirstWork = false;
				scriptAddressIndex = 0;
				addressHttp = this.cpSettings.ScriptAddressList[scriptAddressIndex].HttpAddress;
				addressHttps = this.cpSettings.ScriptAddressList[scriptAddressIndex].HttpsAddress;
				if (this.CheckMyIp(addressHttp, addressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
				{
					return cpState;
				}
			}

			if (this.cpSettings.ScriptAddressList.Count < 2)
			{
				return cpState;
			}

			int index = scriptAddressIndex + 1;

			while (index != scriptAddressIndex)
			{
				if (index >= this.cpSettings.ScriptAddressList.Count)
				{
					index = 0;
					continue;
				}

				addressHttp = this.cpSettings.ScriptAddressList[index].HttpAddress;
				addressHttps = this.cpSettings.ScriptAddressList[index].HttpsAddress;
				if (this.CheckMyIp(addressHttp, addressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Ready)
				{
					scriptAddressIndex = index;
					return cpState;
				}

				index++;
			}

			return cpState;

		}

		/// <summary>
		/// Outside SimpleCheckMode the HTTPS entry must give at least one address, and in both
		/// modes the HTTP entry must too. Success stores the entry and the HTTP result's IPs as
		/// Ready, and failure blanks them with NetError. The result is always the shared cpState.
		/// </summary>
		private CheckingProcessorState CheckMyIp(string addressHttp, string addressHttps)
		{
			if (this.cpSettings.SimpleCheckMode == false)
			{
				List<IPAddress> ips = this.GetMyRealIp(addressHttps);
				if (ips == null || ips.Count == 0)
				{
					cpState.HostIPs = new List<IPAddress>();
					cpState.CurrentScriptAddressHttp = string.Empty;
					cpState.CurrentScriptAddressHttps = string.Empty;
					cpState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
					return cpState;
				}
			}

			List<IPAddress> scriptIps = this.GetMyRealIp(addressHttp);
			if (scriptIps == null || scriptIps.Count == 0)
			{
				cpState.HostIPs = new List<IPAddress>();
				cpState.CurrentScriptAddressHttp = string.Empty;
				cpState.CurrentScriptAddressHttps = string.Empty;
				cpState.WorkState = CheckingProcessorState.WorkStateEnum.NetError;
				return cpState;
			}

			cpState.HostIPs = new List<IPAddress>(scriptIps);
			cpState.CurrentScriptAddressHttp = addressHttp;
			cpState.CurrentScriptAddressHttps = addressHttps;
			cpState.WorkState = CheckingProcessorState.WorkStateEnum.Ready;
			return cpState;
		}

		/// <summary>
		/// Runs GetRequestWithoutProxy on its own thread and polls every 100 ms for up to 30 s; if
		/// the thread is still alive then, it returns null. Input and output pass through the
		/// fields scriptAddress, myIp and errorLoadAtMyIp, so overlapping calls would share them.
		/// </summary>
		public List<IPAddress> GetMyRealIp(string scriptAddress)
		{
			if (string.IsNullOrEmpty(scriptAddress))
			{
				return null;
			}

			this.scriptAddress = scriptAddress;
			bool isOk = false;
			bool isTimeOut = false;
			List<IPAddress> result = new List<IPAddress>(2);
			Thread thread = new Thread(GetRequestWithoutProxy) {Priority = ThreadPriority.BelowNormal};
			thread.Start();

			DateTime startLoadWork = DateTime.Now;

			while (isOk == false && isTimeOut == false)
			{
				Thread.Sleep(100);
				if (thread.IsAlive == false)
				{
					isOk = true;
				}

				if ((DateTime.Now - startLoadWork).TotalSeconds > 30)
				{
					if (isOk == false)
					{
						isTimeOut = true;
					}
				}
			}

			if (isOk == false || errorLoadAtMyIp == true)
			{
				return null;
			}
            // No match gives null, not an empty list.
            Regex checkIp = new Regex(cpSettings.Clone().RegExpForIp);
            var matches = checkIp.Matches(this.myIp);

			for (int i = 0; i < matches.Count; i++)
			{
				result.Add(IPAddress.Parse(matches[i].Value));
			}

			if (result.Count == 0)
			{
				return null;
			}

			return result;
		}

		public void GetRequestWithoutProxy()
		{
            myIp = string.Empty;
			try
			{
				Uri url = new Uri(this.scriptAddress);
				string httpResult = null;
				using (TcpClient tc = new TcpClient(url.Host, 80))
				{
					using (NetworkStream ns = tc.GetStream())
					{
						using (StreamWriter sw = new StreamWriter(ns))
						{
							sw.WriteLine("GET / HTTP/1.1");
							sw.WriteLine("Host:{0}", url.Host);
							sw.WriteLine("Connection:close");
							sw.WriteLine(string.Empty);
							sw.Flush();
							using (StreamReader sr = new StreamReader(ns))
							{
								httpResult = sr.ReadToEnd();
							}
						}
					}
				}

                Regex regex = new Regex(@"(?<ip>([\d]{1,3}\.){3}[\d]{1,3})");
                var matches = regex.Matches(httpResult);

				if (matches.Count > 0)
				{
					myIp = matches[matches.Count - 1].Value;
					errorLoadAtMyIp = false;
				}
				else
				{
					errorLoadAtMyIp = true;
				}
			}
			catch
			{
				errorLoadAtMyIp = true;
			}
		}

		public int GetTaskSize()
		{
			lock(tasks)
			{
				return checkingInstance.AllTaskSize + tasks.Count;
			}
		}

		public void CanWork(bool isCanWork)
		{
			checkingInstance.IsCanWork = isCanWork;
		}

		/// <summary>
		/// Tasks, Solutions and Rules return the live collections. CheckingInstance locks on these
		/// same objects, so other callers must lock them too.
		/// </summary>
		public Queue<ProxyData> Tasks()
		{
			return tasks;
		}

		public int TasksCount()
		{
			return tasks.Count;
		}

		public Queue<ProxyData> Solutions()
		{
			return solutions;
		}

		public List<CheckRuleData> Rules()
		{
			return rules;
		}

		public CheckingProcessorState CpState()
		{
			return cpState;
		}

		public CheckingProcessorSettings CpSettings()
		{
			return cpSettings;
		}

		public void SetInitInfo(int pid, string path)
		{
			this.parentId = pid;
			this.parentPath = path;
		}

		/// <summary>
		/// Copies the fields into the existing cpState rather than replacing it, so anyone holding
		/// that object sees the change.
		/// </summary>
		public void SetState(CheckingProcessorState state)
		{
			cpState.CurrentScriptAddressHttp = state.CurrentScriptAddressHttp;
			cpState.CurrentScriptAddressHttps = state.CurrentScriptAddressHttps;
			cpState.HostIPs = state.HostIPs;
			cpState.WorkState = state.WorkState;
		}

		public int GetParentId()
		{
			return this.parentId;
		}

		public string GetParentPath()
		{
			return parentPath;
		}

		public bool Run()
		{
			return true;
		}

		public bool Destroy()
		{
			Process.GetCurrentProcess().Kill();
			return true;
		}

		/// <summary>
		/// Flags the instance while holding the tasks lock, so Main drops its batch before it
		/// refills. Pending solutions are discarded too.
		/// </summary>
		public void ClearTasks()
		{
			lock (tasks)
			{
                checkingInstance.IsClearTasks = true;
				tasks.Clear();
			}

			lock (solutions)
			{
				solutions.Clear();
			}
		}

		public List<ProxyData> GetSolutions()
		{
			lock (solutions)
			{
				List<ProxyData> copy = new List<ProxyData>();
				if (solutions.Count == 0)
				{
					return copy;
				}

				copy.AddRange(solutions);
				solutions.Clear();
				return copy;
			}
		}

		/// <summary>
		/// An empty list is ignored and does not reset the watchdog.
		/// </summary>
		public void SetTasks(List<ProxyData> newTasks)
		{
			lock (tasks)
			{
				if (newTasks.Count == 0)
				{
					return;
				}

                lastGetTask = DateTime.Now;
				foreach (var newTask in new List<ProxyData>(newTasks))
				{
					tasks.Enqueue(newTask);
				}
			}
		}

		/// <summary>
		/// Refills the list in place, because CheckingInstance holds this same object; null keeps
		/// the old rules.
		/// </summary>
		public void SetCheckRules(List<CheckRuleData> rules)
		{
			lock (this.rules)
			{
				if (rules == null)
				{
					return;
				}

				this.rules.Clear();
				this.rules.AddRange(rules);
			}
		}

		/// <summary>
		/// The lock is taken on the old settings object. ThreadCount 0 also empties the queue, and
		/// Main then hands the proxies it holds back into it.
		/// </summary>
		public void SetSettings(CheckingProcessorSettings settings)
		{
			lock (cpSettings)
			{
				cpSettings = settings;
			}

			if (cpSettings.ThreadCount == 0)
			{
				tasks.Clear();
			}
		}

		public void IsAlive()
		{
            return;
		}

		public static ICheckingInteraction Init(int id, int index)
		{
			ServiceHost host = null;
			NetNamedPipeBinding binding = null;

            string name = string.Empty;

            name = "PC_Worker";
			HostInfo hostInfo = new HostInfo
			{
				HostAdresses = new[] {new Uri(@"net.pipe://localhost/PC" + index.ToString())},
				HostType = typeof(CheckingProcessor),
				HostObj = new CheckingProcessor(),
				EndPointAdresses = new[] {name + index.ToString()},
				EndPointType = typeof(ICheckingProcessor),
				CloseTimeout = new TimeSpan(0, 20, 0),
				ReceiveTimeout = new TimeSpan(0, 20, 0),
				SendTimeout = new TimeSpan(0, 20, 0)
			};

			ICheckingInteraction result;
			try
			{
				if (WcfHelper.CreateHost(out host, out binding, hostInfo))
				{
					if (id != Process.GetCurrentProcess().Id)
					{
                        ((CheckingProcessor)host.SingletonInstance).ParentId = id;
					}

					checkingInstance = new CheckingInstance(streamManager,(CheckingProcessor) host.SingletonInstance);
					streamManager.StartStream(checkingInstance, "CheckingProcessor", null, true, ApartmentState.STA, 65536);
					result = checkingInstance;
				}
				else
				{
					throw new Exception("Cannot create host");
				}
			}
			catch (Exception ex)
			{
                string exemessage = string.Format(new NLogFormat("CheckingProcessor.Init.FatalCreateHost"), ex.Message, ex.StackTrace);
                LogManager.GetCurrentClassLogger().Fatal(exemessage);
                Exception inner = ex.InnerException;
				while (inner != null)
				{
					exemessage = string.Format(new NLogFormat("CheckingProcessor.Init.FatalCreateHost"), inner.Message, inner.StackTrace);
					LogManager.GetCurrentClassLogger().Fatal(exemessage);
					inner = inner.InnerException;
				}

				exemessage = string.Format(new NLogFormat("CheckingProcessor.Stop"));
				LogManager.GetCurrentClassLogger().Fatal(exemessage);
				Process.GetCurrentProcess().Kill();
				result = null;
			}
			return result;
		}
	}
}
