/*
 * Starts and restarts the external ProxyChecker.exe helper processes, and picks the script address
 * whose page reports an IP. CreateNetProcess launches a helper, connects to it over a named pipe,
 * initialises it and adds it to the processor pool. It installs BeforeConnectAction and
 * CreateProcessAndWaitConnection as the keeper's BeforeConnect and AfterConnect handlers: the
 * first kills the old helper and moves it to a new pipe address, the second pushes init info,
 * rules and current state again. SelectWorkingScriptAddress walks the address list through
 * CheckScriptAddress, which fetches pages via GetHostIpsFromPage and DownloadIpPage and writes the
 * outcome into the shared processorState. BusyProxy and ChekedProxyRemoveBusyTask keep a per-proxy
 * count, and CorrectCheckRules strips a rule id from proxy filters.
 */
namespace ProxyChecker2.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using CommonTypes;
    using CommonTypes.CheckingProcessorSettings;
    using Global.WcfHelpers;
    using ProxyChecker2.Proxies;

    // Логика проверки
    public partial class ProxyCheckingManager : CyneRex.StreamManager.BaseStream
    {
        /// <summary>
        /// Launches one helper and registers it as a processor. Every failure, including the
        /// exception thrown below when the start does not succeed, is caught and only logged, so
        /// the caller never sees an error. creatingProcessesCount is lowered in finally, once per
        /// call, whether the start worked or not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateNetProcess()
        {
            Process process = null;
            WcfKeeper<ICheckingProcessor> keeper = null;

            this.WriteLog("CreateNetProcess_Start");
            try
            {
                int port;
                lock (IdPortCreationKey)
                {
                    port = this.random.GetNext(1000000, 2147483646);
                }

                var id = "ProxyChecker_";

                var scriptAddress = string.Concat(System.Windows.Forms.Application.StartupPath, @"\", this.checkerFolderName, @"\ProxyChecker.exe");

                // /pi passes this process's id and /pisl the settings base location.
                // BeforeConnectAction rebuilds the same argument string with a new value, so the
                // two formats must stay in step.
                var exeArgs = string.Format(@"/p {0} /pi {1} /pisl ""{2}""", port, Process.GetCurrentProcess().Id, Global.SettingsManager.SettingsLocationManager.Instance.BaseLocation);

                var startInfo = new ProcessStartInfo(scriptAddress, exeArgs);
                // The pipe address carries the same value as /p, which is how this side and the
                // helper find each other. Opening waits 3 seconds with OpenTimeoutRepCount 6, and
                // send, receive and close may each take up to 20 minutes.
                ChannelInfo channelInfo = new ChannelInfo { EndPointAdress = string.Format("net.pipe://localhost/{0}/{1}/CheckingProcessor", port, id), OpenTimeout = new TimeSpan(0, 0, 0, 0, 3000), OpenTimeoutRepCount = 6, SendTimeout = new TimeSpan(0, 20, 0), ReceiveTimeout = new TimeSpan(0, 20, 0), CloseTimeOut = new TimeSpan(0, 20, 0) };
                ProcessInfo processInfo = new ProcessInfo { ProcessStartInfo = startInfo, StartRepCount = 3, StartSpecInterval = 3, ProcessPriority = ProcessPriorityClass.BelowNormal, UseSpecialLicenseKey = false };

                this.WriteLog("RunAndConnectService2");
                if (WcfHelper.RunAndConnectService(out process, processInfo, out keeper, channelInfo))
                {
                    this.WriteLog("RunAndConnectService");
                    LogEx.Debug("Создание процесса проверки: SetInitInfo");
                    // The helper gets this process's id and executable path, then the default
                    // rules, before the handlers are attached and it joins the pool.
                    // CreateProcessAndWaitConnection repeats the same sequence after a restart.
                    keeper.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);

                    LogEx.Debug("Создание процесса проверки: SetCheckRules");

                    keeper.Service.SetCheckRules(this.defaultCheckRules);

                    LogEx.Debug("Создание процесса проверки: ОКЭй");

                    // These handlers let a reconnect restart the helper: BeforeConnectAction tears
                    // it down and re-addresses it, CreateProcessAndWaitConnection initialises it
                    // again.
                    keeper.BeforeConnect = this.BeforeConnectAction;
                    keeper.AfterConnect = this.CreateProcessAndWaitConnection;
                    this.AddProcessor(keeper, process.Id);
                    this.RefreshProcessorsInfo();
                }
                else
                {
                    this.WriteLog("CreateNetProcess_Error");
                    // The handlers are attached even after a failed start, as long as a keeper
                    // came back.
                    if (keeper != null)
                    {
                        keeper.BeforeConnect = this.BeforeConnectAction;
                        keeper.AfterConnect = this.CreateProcessAndWaitConnection;
                    }

                    // Caught by the catch below, so this only reaches the debug log.
                    throw new Exception("Не смог запустить " + scriptAddress);
                }

                this.WriteLog("CreateNetProcess_End");
            }
            catch (Exception exc)
            {
                LogEx.Debug("Создание процесса проверки ProxyCheckingManager", exc.Message, exc.StackTrace);
            }
            finally
            {
                this.creatingProcessesCount--;
            }

            this.WriteLog("CreateNetProcess_Exit");
        }

        /// <summary>
        /// Installed as the keeper's BeforeConnect handler. The keeper must belong to a pooled
        /// processor, otherwise it throws. It kills the helper whose pid the keeper recorded,
        /// releases the processor and zeroes its speed. It then draws a fresh random value and
        /// rewrites both the start arguments and the pipe address with it, so the next start
        /// listens on a new pipe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeforeConnectAction(WcfKeeper<ICheckingProcessor> keeper)
        {
            CheckingProcessor processor;
            lock (this.syncProcessorsPool)
            {
                processor = this.processorsPool.FirstOrDefault(p => p.GetKeeper() == keeper);
            }

            if (processor == null)
            {
                throw new Exception("processor == null");
            }

            // The old helper is the process the keeper last started. A failed kill is only logged,
            // and the restart goes on.
            var process = Process.GetProcesses().FirstOrDefault(p => p.Id == keeper.StartInfo.Pid);
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                }
            }
            catch (Exception exc)
            {
                LogEx.Debug("Проверка прокси", exc.Message, exc.StackTrace);
            }

            this.ReleaseProcessor(processor);
            processor.SetSpeed(0);

            int port;
            lock (this.IdPortCreationKey)
            {
                port = this.random.GetNext(1000000, 2147483646);
            }

            // The /p value here must equal the one in the endpoint set below. The format mirrors
            // CreateNetProcess.
            keeper.StartInfo.ProcessStartInfo.Arguments = $@"/p {port} /pi {Process.GetCurrentProcess().Id} /pisl ""{Global.SettingsManager.SettingsLocationManager.Instance.BaseLocation}""";

            var id = string.Empty;
            id = "ProxyChecker_";
            keeper.Info.EndPointAdress = $"net.pipe://localhost/{port}/{id}/CheckingProcessor";
        }

        /// <summary>
        /// Installed as the keeper's AfterConnect handler, and throws if the keeper matches no
        /// pooled processor. Under a lock on the processor it stores a clone of the keeper and
        /// re-sends init info, default rules and the manager's current processorState. It then
        /// mirrors that state locally and resets speed and last-use time. The timeout becomes 10000
        /// ms shifted by a random amount of up to about 1000 either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateProcessAndWaitConnection(WcfKeeper<ICheckingProcessor> keeper)
        {
            CheckingProcessor processor;
            lock (this.syncProcessorsPool)
            {
                processor = this.processorsPool.FirstOrDefault(p => p.GetKeeper() == keeper);
            }

            if (processor == null)
            {
                throw new Exception("processor == null");
            }

            lock (processor)
            {
                processor.SetKeeper((WcfKeeper<ICheckingProcessor>)keeper.Clone());

                LogEx.Trace("Перезапустили процесс");

                processor.GetKeeper().Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
                LogEx.Trace("Перезапустили процесс2");

                processor.GetKeeper().Service.SetCheckRules(this.defaultCheckRules);
                LogEx.Trace("Перезапустили процесс3");

                processor.GetKeeper().Service.SetState(this.processorState);

                processor.State = this.processorState;
                processor.SetSpeed(0);
                processor.SetTimeout(10000 + Rnd.Next(-1000, 1000));
                processor.LastUsingTime = DateTime.Now;

                // Raised only after the helper has been fully set up again.
                this.NeedRestartProc = true;
            }
        }

        /// <summary>
        /// Keeps a count per proxy id in keysProxyToStart: the first call for an id stores 1, later
        /// calls add one. No lock is taken here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BusyProxy(Proxy proxy)
        {
            if (!this.keysProxyToStart.ContainsKey(proxy.Id))
            {
                this.keysProxyToStart.Add(proxy.Id, 1);
            }
            else
            {
                this.keysProxyToStart[proxy.Id]++;
            }
        }

        /// <summary>
        /// Undoes one BusyProxy. After two BusyProxy calls the count is 2, one call here leaves 1,
        /// and a second call removes the entry. An id with no entry is ignored, so a stored count
        /// is never 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ChekedProxyRemoveBusyTask(Proxy proxy)
        {
            if (this.keysProxyToStart.ContainsKey(proxy.Id))
            {
                this.keysProxyToStart[proxy.Id]--;
                if (this.keysProxyToStart[proxy.Id] == 0)
                {
                    this.keysProxyToStart.Remove(proxy.Id);
                }
            }
        }

        /// <summary>
        /// Ends with currentScriptIndex on an address that works, or with processorState marked
        /// NotWorking. It tries the current or a random index first, then index 0 if the random one
        /// failed, then the remaining addresses in a ring.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectWorkingScriptAddress()
        {
            // A shrunken list can leave the stored index past its end, so it is reset to 0 before
            // use.
            if (this.currentScriptIndex >= this.informationAboutProxy.ScriptAddressList.Count)
            {
                this.currentScriptIndex = 0;
            }

            if (this.informationAboutProxy.ScriptAddressList.Count == 0)
            {
                this.processorState.HostIPs = new List<IPAddress>();
                this.processorState.HttpAddress = "";
                this.processorState.HttpsAddress = "";
                this.processorState.WorkState = CheckingProcessorState.WorkStateEnum.NotWorking;
                return;
            }

            if (this.randomScriptIndex)
            {
                // A fresh Random seeded from Rnd gives an index in [0, Count).
                var scriptRandom = new Random(Rnd.Next());
                this.currentScriptIndex = scriptRandom.Next(0, this.informationAboutProxy.ScriptAddressList.Count);
            }

            ScriptAddress address = this.informationAboutProxy.ScriptAddressList[this.currentScriptIndex];
            if (this.CheckScriptAddress(address.HttpAddress, address.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Working)
            {
                // Once an address works the random start is used up, and later calls begin from
                // the remembered index.
                this.randomScriptIndex = false;
                return;
            }

            if (this.randomScriptIndex)
            {
                // случайный адрес не ответил, начинаем с первого
                this.randomScriptIndex = false;
                this.currentScriptIndex = 0;
                address = this.informationAboutProxy.ScriptAddressList[this.currentScriptIndex];
                if (this.CheckScriptAddress(address.HttpAddress, address.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Working)
                {
                    return;
                }
            }

            // With a single address there is nothing else to try, and processorState stays as the
            // failed check left it.
            if (this.informationAboutProxy.ScriptAddressList.Count < 2)
            {
                return;
            }

            // перебираем остальные адреса по кругу
            var next = this.currentScriptIndex + 1;
            while (next != this.currentScriptIndex)
            {
                if (next >= this.informationAboutProxy.ScriptAddressList.Count)
                {
                    next = 0;
                    // continue re-tests the loop condition, so wrapping onto currentScriptIndex
                    // itself ends the search.
                    continue;
                }

                address = this.informationAboutProxy.ScriptAddressList[next];
                if (this.CheckScriptAddress(address.HttpAddress, address.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Working)
                {
                    this.currentScriptIndex = next;
                    return;
                }

                next++;
            }
        }

        /// <summary>
        /// Returns the manager's own processorState object after changing it, so callers read
        /// WorkState from shared state. Unless OnlyHttpCheck is set, the HTTPS page must yield
        /// addresses too, or the state is cleared to NotWorking.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CheckingProcessorState CheckScriptAddress(string httpAddress, string httpsAddress)
        {
            List<IPAddress> hostIps;
            if (!this.informationAboutProxy.OnlyHttpCheck)
            {
                hostIps = this.GetHostIpsFromPage(httpsAddress);
                if (hostIps == null || hostIps.Count == 0)
                {
                    this.processorState.HostIPs = new List<IPAddress>();
                    this.processorState.HttpAddress = "";
                    this.processorState.HttpsAddress = "";
                    this.processorState.WorkState = CheckingProcessorState.WorkStateEnum.NotWorking;
                    return this.processorState;
                }
            }

            // Only the HTTP page's addresses are stored. The HTTPS result serves only as a pass or
            // fail gate.
            hostIps = this.GetHostIpsFromPage(httpAddress);
            if (hostIps == null || hostIps.Count == 0)
            {
                this.processorState.HostIPs = new List<IPAddress>();
                this.processorState.HttpAddress = "";
                this.processorState.HttpsAddress = "";
                this.processorState.WorkState = CheckingProcessorState.WorkStateEnum.NotWorking;
                return this.processorState;
            }

            // непустой список, проставляем найденные строки
            this.processorState.HostIPs = new List<IPAddress>(hostIps);
            this.processorState.HttpAddress = httpAddress;
            this.processorState.HttpsAddress = httpsAddress;
            this.processorState.WorkState = CheckingProcessorState.WorkStateEnum.Working;
            return this.processorState;
        }

        /// <summary>
        /// Returns null for an empty address, an unfinished or failed download, or no matches,
        /// never an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IPAddress> GetHostIpsFromPage(string startPage)
        {
            if (string.IsNullOrEmpty(startPage))
            {
                return null;
            }

            // uri, ipPage and Error are shared instance fields, so overlapping calls would
            // overwrite each other's input and result.
            this.uri = startPage;
            var listCopyComplete = false;
            var listCopyTimeout = false;
            var hostIps = new List<IPAddress>(2);
            var thread = new Thread(this.DownloadIpPage) { Priority = ThreadPriority.BelowNormal };
            thread.Start();
            var startTime = DateTime.Now;
            // Polls every 100 ms. After about 30 seconds it stops waiting and the method returns
            // null.
            while (!(listCopyComplete | listCopyTimeout))
            {
                Thread.Sleep(100);
                if (!thread.IsAlive)
                {
                    listCopyComplete = true;
                }

                if ((DateTime.Now - startTime).TotalSeconds > 30 && !listCopyComplete)
                {
                    listCopyTimeout = true;
                }
            }

            if (!listCopyComplete || this.Error)
            {
                return null;
            }

            // DownloadIpPage leaves at most one dotted address in ipPage, so this pattern usually
            // yields zero or one match. A match that IPAddress.Parse rejects throws out of this
            // method.
            var ipPattern = this.informationAboutProxy.Clone().RegExpForIp;
            var regex = new Regex(ipPattern);
            var ips = regex.Matches(this.ipPage);
            for (var i = 0; i < ips.Count; i++)
            {
                hostIps.Add(IPAddress.Parse(ips[i].Value));
            }

            if (hostIps.Count == 0)
            {
                return null;
            }

            return hostIps;
        }

        /// <summary>
        /// Runs on the thread started by GetHostIpsFromPage and reports back only through ipPage
        /// and Error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadIpPage()
        {
            this.ipPage = string.Empty;
            try
            {
                var uri = new Uri(this.uri);
                string response = null;
                // Only the host is taken from the address. The request always goes to port 80 as
                // plain HTTP for the root path, whatever the scheme, port or path.
                using (var c = new TcpClient(uri.Host, 80))
                {
                    using (var n = c.GetStream())
                    {
                        using (var writer = new StreamWriter(n))
                        {
                            writer.WriteLine("GET / HTTP/1.1");
                            writer.WriteLine("Host: " + uri.Host);
                            // Connection: close makes the server end the stream, which lets
                            // ReadToEnd return.
                            writer.WriteLine("Connection: close");
                            writer.WriteLine(string.Empty);
                            writer.Flush();
                            using (var reader = new StreamReader(n))
                            {
                                response = reader.ReadToEnd();
                            }
                        }
                    }
                }

                var regex = new Regex("([0-9]{1,3}[.]){3}[0-9]{1,3}");
                var matches = regex.Matches(response);
                if (matches.Count > 0)
                {
                    this.ipPage = matches[matches.Count - 1].Value;
                    this.Error = false;
                }
                else
                {
                    this.Error = true;
                }
            }
            catch
            {
                this.Error = true;
            }
        }

        /// <summary>
        /// Removes the text "{Id};" from the current rule filter of every proxy held by the
        /// checker, under a lock on that dictionary. With Id 7, the filter "3;7;12;" becomes
        /// "3;12;". It is a plain substring replace of every occurrence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CorrectCheckRules(CheckRuleData data)
        {
            lock (this.allProxyInsideChecker)
            {
                foreach (var pr in this.allProxyInsideChecker.Values)
                {
                    var filter = data.Id + ";";
                    pr.CurrentCheckRule.Filter = pr.CurrentCheckRule.Filter.Replace(filter, "");
                }
            }
        }
    }
}
