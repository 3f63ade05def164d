/*
 * Runs as a WCF service on a named pipe that queues ProxyData tasks, collects ProxyData solutions
 * and keeps check rules, settings and a state record shared with a CheckingInstance worker started
 * in Init. A host calls SetSettings, SetCheckRules and SetTasks, polls GetTaskSize and
 * GetSolutions, and calls GetState to find a working script address and this host's external IPs.
 * _tasksQueue and _solutionQueue serve as their own locks, and CheckSettings kills the process
 * once it has stayed idle past RelaxTimeout. Init must run first, since it builds the host, the
 * singleton and _instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using CommonTypes;
using Global;
using Global.Utilities;
using Global.WcfHelpers;
using NLog;
using CyneRex.InterfacesLibrary;
using CyneRex.StreamManager;

namespace DllCheckingProcessor.Checking
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public partial class CheckingProcessor : BaseStream, ICheckingProcessor, IWcfService
	{
		public int ParentId
		{
			// Process.GetProcessById throws when no process has that id, so an unknown id leaves
			// _parentProcess null.
			set
			{
				try
				{
					_parentProcess = Process.GetProcessById(value);
				}
				catch (Exception)
				{
					_parentProcess = null;
				}
			}
		}

		public static int MaxCheckCount { get; set; }

		static CheckingProcessor()
		{
			log = LogManager.GetCurrentClassLogger();
			_streamManager = new CyneRex.StreamManager.StreamManager();
			MaxCheckCount = 0;
			// Deletes every file left in the temp folder, logging each failed delete and going on
			// with the rest.
			var tempPath = Variables.StartupPath + "TempExtractData";
			try
			{
				if (Directory.Exists(tempPath))
				{
					foreach (var file in Directory.GetFiles(tempPath))
					{
						try
						{
							File.Delete(file);
						}
						catch (Exception e)
						{
							log.Trace(e, "Не удалось удалить файл {0}", file);
						}
					}
				}
			}
			catch (Exception e)
			{
				log.Trace(e, "Ошибка удаления временных файлов ");
			}

			// When CheckFreeMemory returns false, the temp folder is not created here.
			if (!CheckFreeMemory())
				return;

			try
			{
				if (!Directory.Exists(tempPath))
					Directory.CreateDirectory(tempPath);
			}
			catch (Exception e)
			{
				log.Debug(e, "Не удалось создать папку временных файлов");
			}
		}

		/// <summary>
		/// Has the timer-callback signature; the state argument is unused.
		/// </summary>
		private void CheckSettings(object state)
		{
			try
			{
				if (_settings == null || _settings.RelaxTimeout == 0)
				{
					return;
				}

				// The process kills itself once RelaxTimeout seconds have passed since the last
				// non-empty SetTasks, both queues are empty and the instance holds no tasks. A RelaxTimeout of 0 turns this
				// off.
				if ((DateTime.Now - _startTime).TotalSeconds > _settings.RelaxTimeout)
				{
					var delete = true;
					// AllTaskSize is read under the task-queue lock, as in GetTaskSize.
					lock (_tasksQueue)
					{
						if (_tasksQueue.Count > 0 || _instance.AllTaskSize > 0) delete = false;
					}
					lock (_solutionQueue)
					{
						if (_solutionQueue.Count > 0) delete = false;
					}
					if (delete)
					{
						Process.GetCurrentProcess().Kill();
					}
				}
			}
			catch (Exception ex)
			{
				log.Trace(ex, "Ошибка проверки времени простоя");
			}
		}

		/// <summary>
		/// Returns whatever LogHelper.ReadAndUpdateNLogConfig(false) returns.
		/// </summary>
		private static bool CheckFreeMemory() =>
			LogHelper.ReadAndUpdateNLogConfig(false);

		/// <inheritdoc />
		public CheckingProcessorState GetState()
		{
			// Wraps the stored index to 0 if the address list has shrunk since the last call.
			if (checkScript >= CpSettings().ScriptAddressList.Count)
				checkScript = 0;

			if (CpSettings().ScriptAddressList.Count == 0)
			{
				CpState().HostIPs = new List<System.Net.IPAddress>();
				CpState().CurrentScriptAddressHttp = "";
				CpState().CurrentScriptAddressHttps = "";
				CpState().WorkState = CommonTypes.CheckingProcessorState.WorkStateEnum.Error;
				return CpState();
			}

			// With jitterState set, starts from a random index from 0 up to but not including
			// Count-1; with one or two addresses this gives 0.
			if (jitterState)
			{
				var ownedRandom = new Random(Rnd.Next());
				checkScript = ownedRandom.Next(0, CpSettings().ScriptAddressList.Count - 1);
			}

			var addr = CpSettings().ScriptAddressList[checkScript];
			var addrHttp = addr.HttpAddress;
			var addrHttps = addr.HttpsAddress;
			if (GetMyRealIpScriptChecksAddress(addrHttp, addrHttps).WorkState ==
			    CommonTypes.CheckingProcessorState.WorkStateEnum.Ok)
			{
				jitterState = false;
				return CpState();
			}

			// A failed random pick falls back to index 0 once and clears jitterState.
			if (jitterState)
			{
				jitterState = false;
				checkScript = 0;
				addr = CpSettings().ScriptAddressList[checkScript];
				addrHttp = addr.HttpAddress;
				addrHttps = addr.HttpsAddress;
				if (GetMyRealIpScriptChecksAddress(addrHttp, addrHttps).WorkState ==
				    CommonTypes.CheckingProcessorState.WorkStateEnum.Ok)
				{
					return CpState();
				}
			}

			if (CpSettings().ScriptAddressList.Count < 2)
				return CpState();

			// Tries every other address once, wrapping past the end. Example: Count 3, checkScript
			// 1 tries 2, then 0, and stops on reaching 1. If none answers, checkScript is kept and
			// the state holds the Error set by the last failed check.
			var i = checkScript + 1;
			while (i != checkScript)
			{
				if (i < CpSettings().ScriptAddressList.Count)
				{
					addr = CpSettings().ScriptAddressList[i];
					addrHttp = addr.HttpAddress;
					addrHttps = addr.HttpsAddress;
					if (GetMyRealIpScriptChecksAddress(addrHttp, addrHttps).WorkState ==
					    CommonTypes.CheckingProcessorState.WorkStateEnum.Ok)
					{
						checkScript = i;
						return CpState();
					}
					i++;
				}
				else
				{
					i = 0;
				}
			}

			return CpState();
		}

		private CommonTypes.CheckingProcessorState GetMyRealIpScriptChecksAddress(string httpAddr, string httpsAddr)
		{
			List<System.Net.IPAddress> ips;
			// Unless SimpleCheckMode is set, the HTTPS address must answer first; only the IPs
			// from the HTTP address are stored in HostIPs.
			if (!CpSettings().SimpleCheckMode)
			{
				ips = GetMyRealIp(httpsAddr);
				if (ips == null || ips.Count == 0)
				{
					CpState().HostIPs = new List<System.Net.IPAddress>();
					CpState().CurrentScriptAddressHttp = "";
					CpState().CurrentScriptAddressHttps = "";
					CpState().WorkState = CommonTypes.CheckingProcessorState.WorkStateEnum.Error;
					return CpState();
				}
			}

			ips = GetMyRealIp(httpAddr);
			if (ips == null || ips.Count == 0)
			{
				CpState().HostIPs = new List<System.Net.IPAddress>();
				CpState().CurrentScriptAddressHttp = "";
				CpState().CurrentScriptAddressHttps = "";
				CpState().WorkState = CommonTypes.CheckingProcessorState.WorkStateEnum.Error;
				return CpState();
			}
			CpState().HostIPs = new List<System.Net.IPAddress>(ips);
			CpState().CurrentScriptAddressHttp = httpAddr;
			CpState().CurrentScriptAddressHttps = httpsAddr;
			CpState().WorkState = CommonTypes.CheckingProcessorState.WorkStateEnum.Ok;
			return CpState();
		}

		public List<System.Net.IPAddress> GetMyRealIp(string scriptAddress)
		{
			if (String.IsNullOrEmpty(scriptAddress))
				return null;
			// Stored so that GetRequestWithoutProxy can repeat the request for the same address.
			_scriptAddress = scriptAddress;
			var done = false;
			var time = false;
			var rIps = new List<System.Net.IPAddress>(2);
			// The request runs on its own thread and reports back through locals owned by this
			// call.
			var result = "";
			var failed = true;
			var trad = new Thread(() => failed = !RequestWithoutProxy(scriptAddress, out result)) { Priority = ThreadPriority.BelowNormal };
			trad.Start();
			var startWait = DateTime.Now;
			// Polls every 100 ms; after 30 seconds without the thread finishing it returns null
			// and does not wait for the thread any longer.
			while (!(done || time))
			{
				Thread.Sleep(100);
				if (!trad.IsAlive)
					done = true;
				if ((DateTime.Now - startWait).TotalSeconds > 30 && !done)
					time = true;
			}

			if (!done || failed)
				return null;
			// Runs the configured RegExpForIp over the single address RequestWithoutProxy
			// returned; each match must parse as an IPAddress.
			var regx = new Regex(CpSettings().Clone().RegExpForIp);
			var matches = regx.Matches(result);
			for (var i = 0; i < matches.Count; i++)
			{
				rIps.Add(System.Net.IPAddress.Parse(matches[i].Value));
			}
			if (rIps.Count == 0)
				return null;
			return rIps;
		}

		public void GetRequestWithoutProxy()
		{
			string result;
			// Sets _antictrlloop to true when the request fails and keeps the text result in
			// _result.
			_antictrlloop = !RequestWithoutProxy(_scriptAddress, out result);
			_result = result;
		}

		private static bool RequestWithoutProxy(string scriptAddress, out string result)
		{
			result = "";
			try
			{
				var uri = new Uri(scriptAddress);
				string serverResponse = null;
				// Connects to port 80 of the URI's host and sends a GET for the root path,
				// whatever scheme, port or path the URI has.
				using (var tcpClient = new System.Net.Sockets.TcpClient(uri.Host, 80))
				using (var netStream = tcpClient.GetStream())
				using (var streamWriter = new StreamWriter(netStream))
				{
					streamWriter.WriteLine("GET / HTTP/1.1");
					streamWriter.WriteLine("Host: {0}", uri.Host);
					streamWriter.WriteLine("Version: HTTP/1.1");
					streamWriter.WriteLine("Connection: close");
					streamWriter.WriteLine("");
					streamWriter.Flush();

					using (var streamReader = new StreamReader(netStream))
					{
						serverResponse = streamReader.ReadToEnd();
					}
				}

				// Matches dotted IPv4 addresses; the last one in the response, headers included,
				// is taken as the result.
				var pars = new Regex("\\b(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\b");
				var matches = pars.Matches(serverResponse);
				if (matches.Count > 0)
				{
					result = matches[matches.Count - 1].Value;
					return true;
				}
				else
				{
					// No address or any failure returns false, which makes GetMyRealIp return
					// null.
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		public int GetTaskSize()
		{
			lock (_tasksQueue)
			{
				return _instance.AllTaskSize + _tasksQueue.Count;
			}
		}

		public void CanWork(bool isCanWork)
		{
			_instance.IsCanWork = isCanWork;
		}

		/// <summary>
		/// Returns the live queue; callers should lock on it as the methods here do.
		/// </summary>
		public Queue<ProxyData> Tasks()
		{
			return _tasksQueue;
		}

		public int TasksCount()
		{
			return _tasksQueue.Count;
		}

		public Queue<ProxyData> Solutions()
		{
			return _solutionQueue;
		}

		public List<CheckRuleData> Rules()
		{
			return _rulesList;
		}

		public CheckingProcessorState CpState()
		{
			return _state;
		}

		public CheckingProcessorSettings CpSettings()
		{
			return _settings;
		}

		public void SetInitInfo(int pid, string path)
		{
			_parentId = pid;
			_parentPath = path;
		}

		public void SetState(CheckingProcessorState state)
		{
			// Copies fields into the existing _state, so the object returned by CpState stays the
			// same.
			_state.WorkState = state.WorkState;
			_state.CurrentScriptAddressHttp = state.CurrentScriptAddressHttp;
			_state.CurrentScriptAddressHttps = state.CurrentScriptAddressHttps;
			_state.HostIPs = state.HostIPs;
		}

		public int GetParentId()
		{
			return _parentId;
		}

		public string GetParentPath()
		{
			return _parentPath;
		}

		/// <summary>
		/// Does no work and always reports success.
		/// </summary>
		public bool Run()
		{
			return true;
		}

		public bool Destroy()
		{
			// Kill ends the whole process; the return follows the Kill call.
			Process.GetCurrentProcess().Kill();
			return true;
		}

		public void ClearTasks()
		{
			lock (_tasksQueue)
			{
				// The flag is set under the same lock as the clear, so nothing enqueued by
				// SetTasks runs between them.
				_instance.IsClearTasks = true;
				_tasksQueue.Clear();
			}
			lock (_solutionQueue)
				_solutionQueue.Clear();
		}

		public List<ProxyData> GetSolutions()
		{
			// Takes and empties the queue under one lock, so each solution is handed out only
			// once.
			lock (_solutionQueue)
			{
				var tmpSolutions = new List<ProxyData>();
				if (_solutionQueue.Count == 0)
					return tmpSolutions;
				tmpSolutions.AddRange(_solutionQueue);
				_solutionQueue.Clear();
				return tmpSolutions;
			}
		}

		public void SetTasks(List<ProxyData> newTasks)
		{
			lock (_tasksQueue)
			{
				// An empty list returns before _startTime is reset, so it does not extend the idle
				// time CheckSettings measures. A null list throws.
				if (newTasks.Count == 0)
					return;
				_startTime = DateTime.Now;
				// Enqueues from a copy, so later changes to the caller's list do not affect the
				// loop.
				foreach (var proxyData in new List<ProxyData>(newTasks))
					_tasksQueue.Enqueue(proxyData);
			}
		}

		public void SetCheckRules(List<CheckRuleData> rules)
		{
			lock (_rulesList)
			{
				// A null list keeps the current rules; otherwise the rules are replaced as a
				// whole.
				if (rules == null)
					return;
				_rulesList.Clear();
				_rulesList.AddRange(rules);
			}
		}

		public void SetSettings(CheckingProcessorSettings settings)
		{
			lock (_settings)
				_settings = settings;
			// A ThreadCount of 0 drops every queued task.
			if (_settings.ThreadCount == 0)
			{
				_tasksQueue.Clear();
			}
		}

		/// <summary>
		/// Has an empty body, so a call completes as soon as the service receives it.
		/// </summary>
		public void IsAlive()
		{
		}

		public static ICheckingInteraction Init(int id, int index)
		{
			var Name = "net.pipe://localhost/CheckingProcessor";
			HostInfo my = new HostInfo();
			// The index makes the pipe address and the endpoint unique for each processor on the
			// machine.
			var AddressArray = new Uri[] { new Uri("net.pipe://localhost/CheckingProcessor_" + index) };
			my.HostAdresses = AddressArray;
			my.HostType = typeof(CheckingProcessor);
			my.HostObj = new CheckingProcessor();
			var EndPointAdr = new string[] { Name + "/Service_" + index };
			my.EndPointAdresses = EndPointAdr;
			my.EndPointType = typeof(ICheckingProcessor);
			// Close, receive and send timeouts are each 20 minutes.
			my.CloseTimeout = new TimeSpan(0, 20, 0);
			my.ReceiveTimeout = new TimeSpan(0, 20, 0);
			my.SendTimeout = new TimeSpan(0, 20, 0);
			try
			{
				ServiceHost host = null;
				NetNamedPipeBinding ep = null;
				if (WcfHelper.CreateHost(ref host, ref ep, my))
				{
					var base_ = (CheckingProcessor)host.SingletonInstance;
					// ParentId is set only when the given id is not this process's own id.
					if (id != Process.GetCurrentProcess().Id)
						base_.ParentId = id;
					_instance = new CheckingInstance(_streamManager, base_);
					// Starts the worker through the shared stream manager on an STA thread.
					_streamManager.StartStream(_instance, "CheсkingProcessorDebug", null, true, ApartmentState.STA, 65536);
				}
				else
				{
					throw new Exception("Не удалось инициализировать WCF-контракт");
				}
			}
			catch (Exception ex)
			{
				// Logs the exception and each inner exception, then kills the process; the null
				// return follows the Kill call.
				var message = String.Format("Ошибка:{0}!, {1}", ex.Message, ex.StackTrace);
				log.Fatal(message);
				var inEx = ex.InnerException;
				while (inEx != null)
				{
					message = String.Format("Ошибка:{0}!, {1}", inEx.Message, inEx.StackTrace);
					log.Fatal(message);
					inEx = inEx.InnerException;
				}
				message = String.Format("При подключении произошла ошибка", new object[] { });
				log.Fatal(message);
				var process = Process.GetCurrentProcess();
				process.Kill();
				return null;
			}
			return _instance;
		}
	}
}
