/*
 * Starts a helper checker process and talks to it over a local net.tcp WCF channel. When the
 * channel reconnects, the code rebinds the helper to a new port and hands it to an unconnected
 * ProxyWorker. It also keeps a per-proxy usage count and chooses a working script address by
 * fetching each address's external IP. StartCheckingService installs PrepareProcessBeforeConnect
 * and AfterConnect as the keeper's hooks. ResolveScriptAddresses calls CheckProxyState, which
 * calls ResolveHostIps, which runs FetchExternalIp on its own thread. The request and its result
 * travel between those two only through the fields lCurrentGetIpByDnsUrl, IpByDnsResult and
 * IpByDnsErrorFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;
using System.Net.Sockets;
using System.Net;
using CommonTypes;
using ProxyChecker2.Proxies;
using Global;
using Global.WcfHelpers;
using Global.SettingsManager;
using System.Diagnostics;
using System.ServiceModel;
using System.IO;
using System.Timers;

using CyneRex.StreamManager;
using CyneRex.FTP;
using CyneRex.Analytics;
using System.Threading;
using BlackListManager;

namespace ProxyChecker2.Managers
{
	public partial class ProxyCheckingManager : BaseStream
	{
		private void StartCheckingService()
		{
			Console.WriteLine("StartCheckingService");

			try
			{
				int kPort;
				// PortLocker serialises calls to the shared PortGenerator, since this method and
				// PrepareProcessBeforeConnect both draw from it.
				lock (PortLocker)
				{
					kPort = PortGenerator.GetNext(1000000, Int32.MaxValue - 1);
				}

				string address = "";
				address = "EasyProxyCheckerEndpoint";

				string exeFileName = String.Concat(System.Windows.Forms.Application.StartupPath, "\\", CheckerFolder, "\\ProxyChecker2.exe");

				// This argument format is rebuilt in PrepareProcessBeforeConnect, so a change here
				// must be made there as well.
				string startArguments = String.Format(@"p={0} pid={1} set={2} rif=1 ip=1", kPort, Process.GetCurrentProcess().Id, SettingsLocationManager.Instance.BaseLocation);

				ProcessStartInfo processInfo = new ProcessStartInfo(exeFileName, startArguments);

				ChannelInfo optionsInfo = new ChannelInfo();
				// The endpoint port must equal the p= argument, or the keeper will dial a port
				// nobody listens on.
				optionsInfo.EndPointAdress = String.Format("net.tcp://127.0.0.1:{0}/{1}", kPort, address);
				// The open timeout is 3000 ms (3 seconds); the close, send and receive timeouts
				// are 20 minutes each.
				optionsInfo.OpenTimeout = new TimeSpan(0, 0, 0, 0, 3000);
				optionsInfo.MessageSize = 6;
				optionsInfo.CloseTimeout = new TimeSpan(0, 20, 00);
				optionsInfo.SendTimeout = new TimeSpan(0, 20, 00);
				optionsInfo.ReceiveTimeout = new TimeSpan(0, 20, 00);

				ProcessInfo aProcessInfo = new ProcessInfo();
				aProcessInfo.ProcessStartInfo = processInfo;
				aProcessInfo.MaximumValueOfRestATempts = 3;
				aProcessInfo.MaximumAttemptsOfContact = 3;
				aProcessInfo.Priority = ProcessPriorityClass.BelowNormal;
				aProcessInfo.ResetContactTries = false;

				Console.WriteLine("Тест");

				Process process;
				WcfKeeper<ICheckingProcessor> keeper;

				// On success, init info and check rules are pushed before the reconnect hooks are
				// attached. StartProcessor then takes the keeper, and Wait() blocks this call.
				if (WcfHelper.RunAndConnectService(out process, aProcessInfo, out keeper, optionsInfo))
				{
					Console.WriteLine("Rft");
					Logger.Trace("SetInitInfo");
					keeper.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
					Logger.Trace("SetCheckRules");
					keeper.Service.SetCheckRules(CheckRulesBaseParameters);
					Logger.Trace("Rft2");
					keeper.BeforeConnect = new WcfKeeper<ICheckingProcessor>.ActionBeforeConnect(PrepareProcessBeforeConnect);
					keeper.AfterConnect = AfterConnect;
					StartProcessor(keeper, process.Id);

					Wait();
				}
				else
				{
					Console.WriteLine("Test1");

					// A failed start can still yield a keeper, so the hooks are attached to it
					// before the exception is thrown.
					if (keeper != null)
					{
						keeper.BeforeConnect = new WcfKeeper<ICheckingProcessor>.ActionBeforeConnect(PrepareProcessBeforeConnect);
						keeper.AfterConnect = AfterConnect;
					}

					throw new Exception("Can't run process " + processInfo.FileName);
				}

				Console.WriteLine("Test2");
			}
			catch (Exception e)
			{
				// Failures are logged at Debug level and swallowed, so the caller never sees them.
				Logger.Debug("При работе проверяющего произошла ошибка", e.Message, e.StackTrace);
			}
			finally
			{
				// The finally block runs only after Wait() returns or something throws, so
				// PendingStartsCount stays raised for the whole life of a started helper.
				PendingStartsCount--;
			}

			Console.WriteLine("StartCheckingService end");
		}

		private void PrepareProcessBeforeConnect(WcfKeeper<ICheckingProcessor> keeper)
		{
			ProxyWorker selectedProcessor;

			lock (ListLocker)
			{
				// This picks the first worker whose IsConnected is false; AfterConnect repeats the
				// same query and expects to get the same worker.
				selectedProcessor = ProcessorsList.FirstOrDefault(x => !x.IsConnected);
			}

			// With no free worker the reconnect stops here, before any process is killed.
			if (selectedProcessor == null) throw new Exception("Can't connect");

			// The old helper is the process the keeper last started, not the first one with its
			// name.
			Process aProcess = Process.GetProcesses().FirstOrDefault(x => x.Id == keeper.StartInfo.Pid);

			try
			{
				if (aProcess != null)
					if (!aProcess.HasExited)
						aProcess.Kill();
			}
			catch (Exception e)
			{
				Logger.Debug("Can't close no finished process", e.Message, e.StackTrace);
			}

			// The worker is taken off the checking list and reset with Set(0) before its helper is
			// replaced.
			RemoveFromCheckingList(selectedProcessor);
			selectedProcessor.Set(0);
			int kPort;
			lock (PortLocker)
			{
				kPort = PortGenerator.GetNext(1000000, Int32.MaxValue - 1);
			}
			// The new port goes into both the start arguments and the endpoint, keeping the
			// relaunched helper and the channel in step.
			keeper.StartInfo.ProcessStartInfo.Arguments = String.Format(@"p={0} pid={1} set={2} rif=1 ip=1", kPort, Process.GetCurrentProcess().Id, SettingsLocationManager.Instance.BaseLocation);

			string address = "";
			address = "EasyProxyCheckerEndpoint";

			keeper.Info.EndPointAdress = String.Format("net.tcp://127.0.0.1:{0}/{1}", kPort, address);
		}



		private void AfterConnect(WcfKeeper<ICheckingProcessor> keeper)
		{
			ProxyWorker connectedProcessor;

			lock (ListLocker)
			{
				// This must find the worker that PrepareProcessBeforeConnect chose; if another
				// worker is marked connected in between, a different worker is selected.
				connectedProcessor = ProcessorsList.FirstOrDefault(x => !x.IsConnected);
			}

			if (connectedProcessor == null) throw new Exception("Can't connect");

			lock (connectedProcessor)
			{
				// Each worker receives its own clone of the keeper rather than the shared hook
				// keeper.
				connectedProcessor.SetKeeper((WcfKeeper<ICheckingProcessor>)keeper.Clone());
				Logger.Trace("Tst");
				connectedProcessor.GetKeeper().Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
				Logger.Trace("Tst2");
				connectedProcessor.GetKeeper().Service.SetCheckRules(CheckRulesBaseParameters);
				Logger.Trace("Tst3");
				connectedProcessor.GetKeeper().Service.SetState(ProcessorState);
				connectedProcessor.State = ProcessorState;
				connectedProcessor.Set(0);
				// Rnd.Next(-1000, 1000) yields -1000 to 999, so the span falls between 9000 and
				// 10999.
				connectedProcessor.EvolutionateTimeSpan(10000 + Rnd.Next(-1000, 1000));
				connectedProcessor.LastUsingTime = DateTime.Now;
				ProcessorsCreated = true;
			}
		}


		private void IncrementProxyUsage(Proxy processor)
		{
			// The count is keyed by the proxy string; the first use adds an entry with 1.
			if (connectedToProxy.ContainsKey(processor.GetProxyString))
				connectedToProxy[processor.GetProxyString]++;
			else
				connectedToProxy.Add(processor.GetProxyString, 1);
		}

		private void DecrementProxyUsage(Proxy processor)
		{
			// An unknown key is ignored. At zero the entry is removed, so the dictionary holds
			// only proxies in use. For example, two increments and then two decrements go 2, 1,
			// removed.
			if (connectedToProxy.ContainsKey(processor.GetProxyString))
			{
				connectedToProxy[processor.GetProxyString]--;
				if (connectedToProxy[processor.GetProxyString] == 0)
					connectedToProxy.Remove(processor.GetProxyString);
			}
		}

		#region GetIpByUrl

		/// <summary>
		/// Список проверяющих url для определения ip
		/// </summary>
		private void ResolveScriptAddresses()
		{
			// This resets the index to 0 if the list has shrunk below it.
			if (ActiveScriptIndex >= ProcessorSettings.ScriptAddressList.Count)
				ActiveScriptIndex = 0;

			// An empty list clears the addresses and marks the state as Error.
			if (ProcessorSettings.ScriptAddressList.Count == 0)
			{
				ProcessorState.HostIPs = new List<IPAddress>();
				ProcessorState.HttpAddress = "";
				ProcessorState.HttpsAddress = "";
				ProcessorState.StateEnum = CheckingProcessorState.WorkStateEnum.Error;
				return;
			}

			CheckingProcessorSettings.ScriptAddress currentScriptAddress;

			// When bMinuteReady is set, a random script is tried first.
			if (bMinuteReady)
			{
				Random randomMix = new Random(Rnd.Next());
				ActiveScriptIndex = randomMix.Next(0, ProcessorSettings.ScriptAddressList.Count);
			}

			currentScriptAddress = ProcessorSettings.ScriptAddressList[ActiveScriptIndex];
			if (CheckProxyState(currentScriptAddress.HttpAddress, currentScriptAddress.HttpsAddress).StateEnum == CheckingProcessorState.WorkStateEnum.Fine)
			{
				bMinuteReady = false;
				return;
			}

			// If the random pick failed, index 0 is tried next and the flag is cleared.
			if (bMinuteReady)
			{
				bMinuteReady = false;
				ActiveScriptIndex = 0;

				currentScriptAddress = ProcessorSettings.ScriptAddressList[ActiveScriptIndex];
				if (CheckProxyState(currentScriptAddress.HttpAddress, currentScriptAddress.HttpsAddress).StateEnum == CheckingProcessorState.WorkStateEnum.Fine)
					return;
			}

			if (ProcessorSettings.ScriptAddressList.Count < 2) return;

			// The loop scans forward, wrapping to 0, and stops on reaching ActiveScriptIndex
			// again. With 3 scripts and active index 1 it tries 2, then 0. If none passes, the
			// index is kept and ProcessorState holds the last Error.
			int i = ActiveScriptIndex + 1;
			while (i != ActiveScriptIndex)
			{
				if (i >= ProcessorSettings.ScriptAddressList.Count)
				{
					i = 0;
					continue;
				}

				currentScriptAddress = ProcessorSettings.ScriptAddressList[i];
				if (CheckProxyState(currentScriptAddress.HttpAddress, currentScriptAddress.HttpsAddress).StateEnum == CheckingProcessorState.WorkStateEnum.Fine)
				{
					ActiveScriptIndex = i;
					return;
				}

				i++;
			}
		}

		/// <summary>
		/// Достает ip адреса из ответа, полученного по url
		/// </summary>
		/// <param name="url">Адрес хоста</param>
		/// <returns>Список ip адресов</returns>
		private List<IPAddress> ResolveHostIps(string url)
		{
			// A null or empty URL returns null without starting a thread.
			if (String.IsNullOrEmpty(url)) return null;

			lCurrentGetIpByDnsUrl = url;

			bool bTaskCompleted = false, bTaskAcborted = false;

			List<IPAddress> ret = new List<IPAddress>(2);

			Thread getIpByDnsThread = new Thread(FetchExternalIp);

			getIpByDnsThread.Priority = ThreadPriority.BelowNormal;

			getIpByDnsThread.Start();

			DateTime currentTime = DateTime.Now;

			// This polls every 100 ms and gives up after 30 seconds; the worker thread is not
			// stopped.
			while (!(bTaskCompleted || bTaskAcborted))
			{
				Thread.Sleep(100);

				if (!getIpByDnsThread.IsAlive)
					bTaskCompleted = true;

				if ((DateTime.Now - currentTime).TotalSeconds > 30 && !bTaskCompleted)
				{
					bTaskAcborted = true;
				}
			}

			// Null means either a timeout or a failed fetch.
			if (!bTaskCompleted || IpByDnsErrorFlag) return null;

			// IpByDnsResult holds only one dotted match. The settings regex is applied to it, and
			// IPAddress.Parse throws if a match is not a valid address.
			Regex r = new Regex(ProcessorSettings.Clone().RegExpForIp);

			MatchCollection containString = r.Matches(IpByDnsResult);

			for (int i = 0; i < containString.Count; i++)
			{
				ret.Add(IPAddress.Parse(containString[i].Value));
			}

			if (ret.Count == 0)
				return null;

			return ret;
		}

		private void FetchExternalIp()
		{
			IpByDnsResult = "";

			try
			{
				Uri myUri = new Uri(lCurrentGetIpByDnsUrl);
				string host = null;

				// Only the URL's host is used. The request is a plain HTTP GET / on port 80,
				// whatever the URL's scheme or path.
				using (TcpClient client = new TcpClient(myUri.Host, 80))
				using (NetworkStream n = (NetworkStream)client.GetStream())
				using (StreamWriter w = new StreamWriter(n))
				{
					w.WriteLine("GET / HTTP/1.1");
					w.WriteLine("Host: {0}", myUri.Host);
					w.WriteLine("Connection: Close");
					w.WriteLine();
					w.Flush();

					using (StreamReader r = new StreamReader(n))
					{
						// Connection: Close lets ReadToEnd finish once the server closes the
						// stream; the result includes the headers.
						host = r.ReadToEnd();
					}
				}

				MatchCollection containString = new Regex(@"\d+\.\d+\.\d+\.\d+").Matches(host);
				if (containString.Count > 0)
				{
					IpByDnsResult = containString[containString.Count - 1].ToString();
					IpByDnsErrorFlag = false;
				}
				else
				{
					IpByDnsErrorFlag = true;
				}
			}
			catch
			{
				IpByDnsErrorFlag = true;
			}

		}

		/// <summary>
		/// Получает ip по адресам скрипта
		/// </summary>
		/// <param name="httpAddress">Http адрес скрипта</param>
		/// <param name="httpsAddress">Https адрес скрипта</param>
		/// <returns></returns>
		private CheckingProcessorState CheckProxyState(string httpAddress, string httpsAddress)
		{
			List<IPAddress> addresses = null;

			// When RespondToUrlNeeded is false, the HTTPS address must resolve first. Its IPs are
			// only checked, never kept.
			if (!ProcessorSettings.RespondToUrlNeeded)
			{
				addresses = ResolveHostIps(httpsAddress);

				if (addresses == null || addresses.Count == 0)
				{
					ProcessorState.HostIPs = new List<IPAddress>();
					ProcessorState.HttpAddress = "";
					ProcessorState.HttpsAddress = "";
					ProcessorState.StateEnum = CheckingProcessorState.WorkStateEnum.Error;
					return ProcessorState;
				}
			}

			addresses = ResolveHostIps(httpAddress);

			if (addresses == null || addresses.Count == 0)
			{
				ProcessorState.HostIPs = new List<IPAddress>();
				ProcessorState.HttpAddress = "";
				ProcessorState.HttpsAddress = "";
				ProcessorState.StateEnum = CheckingProcessorState.WorkStateEnum.Error;
				return ProcessorState;
			}

			// Only the HTTP address's IPs are stored. The shared ProcessorState object itself is
			// returned, not a copy.
			ProcessorState.HostIPs = new List<IPAddress>(addresses);
			ProcessorState.HttpAddress = httpAddress;
			ProcessorState.HttpsAddress = httpsAddress;
			ProcessorState.StateEnum = CheckingProcessorState.WorkStateEnum.Fine;

			return ProcessorState;
		}

		#endregion
	}
}
