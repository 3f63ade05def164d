/*
 * Runs proxy checking in separate child processes that it talks to over WCF, and picks a working
 * address for detecting the external IP. StartCheckingProcessor launches a child with a fresh
 * random number, which serves both as its first argument and as part of its endpoint address. It
 * then sends the child its init info and check rules, and attaches ConfigureKeeperProcess and
 * InitializeConnectedProcessor as the keeper's reconnect callbacks. The before-connect callback
 * kills the old process, moves its errors to the shared queue, and gives the keeper a new number
 * and endpoint. The after-connect callback pushes init info, rules and state to the new service.
 * _workers is guarded by _workersLock and _numberGenerator by _numberLock. ResolveHostIps shares
 * site, _fetchedIp and timeouterror with its FetchExternalIp thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Global;
using Global.Logging;
using Global.SettingsManager;
using Global.Statistics;
using Global.WcfHelpers;
using CommonTypes;
using ProxyChecker2.Proxies;
using CyneRex.StreamManager;


namespace ProxyChecker2.Managers
{
    /// <summary>
    /// Предоставляет методы и свойства для управления проверкой прокси-серверов.
    /// </summary>
    public partial class ProxyCheckingManager : BaseStream
    {
        /// <summary>
        /// Переносит накопленные ошибки обработчика в общую очередь и обновляет статистику.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecycleProcessor(ProxyWorker worker)
        {
            // The index only labels this worker's statistics entry. IndexOf returns -1 when the
            // worker is no longer in the list, and the label then ends in -1.
            int index;
            lock (_workersLock)
            {
                index = _workers.IndexOf(worker);
            }
            // Locking the worker itself matches InitializeConnectedProcessor, so errors are not
            // moved while that method swaps the worker's channel.
            lock (worker)
            {
                try
                {
                    int errorsCount = worker.LastErrors.Count;
                    // The global error count rises and this worker's entry falls by the same
                    // amount. For example, worker 2 holding 5 errors adds 5 to ErrorsCount and -5
                    // to its own LastErrors entry.
                    StatisticsManager.Instance.UpdateStats(StatType.ErrorsCount, errorsCount);
                    StatDict stats = new StatDict();
                    stats.Add(ValueTable.StringTable.GetString(31842) + index.ToString(CultureInfo.InvariantCulture), -errorsCount);
                    StatisticsManager.Instance.UpdateStats(StatType.LastErrors, stats);
                    // Walking from the end keeps RemoveAt from shifting items not yet visited.
                    // Errors therefore reach the queue in reverse list order, and ErrorsCount
                    // drops by one for each error moved.
                    for (int n = errorsCount - 1; n >= 0; n--)
                    {
                        _errorsQueue.Enqueue(worker.LastErrors[n]);
                        worker.LastErrors.RemoveAt(n);
                        worker.ErrorsCount--;
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the move part way, so errors already enqueued stay moved
                    // and the rest remain on the worker. The failure is only logged.
                    string errorText = string.Format(ValueTable.StringTable.GetString(34646), ex.Message, ex.StackTrace);
                    _mtdLogger.Debug(errorText);
                }
            }
        }
        /// <summary>
        /// Запускает новый процесс-обработчик для проверки прокси-серверов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCheckingProcessor()
        {
            Logger.Trace("ShareProcess_0");
            try
            {
                int iPort;
                lock (_numberLock)
                {
                    // The number generator is shared with ConfigureKeeperProcess, hence the lock.
                    // The same number goes into the command line and the endpoint address, so the
                    // child and this process agree on the channel.
                    iPort = _numberGenerator.GetNext(1000000, 0x7FFFFFFE);
                }
                string localEndPoint = "";
                localEndPoint = ValueTable.StringTable.GetString(15098);
                string str2 = string.Format(CultureInfo.InvariantCulture, ValueTable.StringTable.GetString(30476), _processorDirectory, ValueTable.StringTable.GetString(31880));
                // The arguments are the number, this process's id and the quoted base settings
                // location, in the same format ConfigureKeeperProcess uses on relaunch.
                ProcessStartInfo pStartInfo = new ProcessStartInfo(str2, string.Format("{0} {1} \"{2}\"", iPort, Process.GetCurrentProcess().Id, SettingsLocationManager.Instance.BaseLocation));
                ChannelInfo info = new ChannelInfo();
                info.EndPointAdress = string.Format(ValueTable.StringTable.GetString(34824), iPort, localEndPoint);
                // The connection waits 3 seconds between retries, retries up to 6 times, and
                // allows 20 minutes each for send, receive and open.
                info.DelayForRetry = new TimeSpan(0, 0, 0, 0, 3000);
                info.MaxRetryCount = 6;
                info.SendTimeOut = new TimeSpan(0, 20, 0);
                info.ReceiveTimeout = new TimeSpan(0, 20, 0);
                info.OpenTimeout = new TimeSpan(0, 20, 0);
                ChannelInfo channelInfo = info;
                ProcessInfo pInfo = new ProcessInfo();
                pInfo.ProcessStartInfo = pStartInfo;
                pInfo.MaxCountProcess = 3;
                pInfo.MaxErrorCount = 3;
                pInfo.ProcessPriority = ProcessPriorityClass.BelowNormal;
                pInfo.IsConsoleApp = false;
                ProcessInfo pInfo1 = pInfo;
                Logger.Trace("ShareProcess_1");
                Process process;
                WcfKeeper<ICheckingProcessor> keeper;
                // The reconnect callbacks are assigned only after this initial connection is made.
                // That is why SetInitInfo and SetCheckRules are called directly here first.
                if (WcfHelper.RunAndConnectService<ICheckingProcessor>(out process, pInfo1, out keeper, channelInfo))
                {
                    Logger.Trace("ShareProcess_2");
                    _mtdLogger.Trace("ShareProcess_4");
                    keeper.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
                    _mtdLogger.Trace("ShareProcess_5");
                    keeper.Service.SetCheckRules(CheckRules);
                    _mtdLogger.Trace("ShareProcess_6");
                    keeper.BeforeConnect = ConfigureKeeperProcess;
                    keeper.AfterConnect = InitializeConnectedProcessor;
                    // The keeper and the child's process id go to the two-argument overload before
                    // the started notification is raised.
                    StartCheckingProcessor(keeper, process.Id);
                    OnProcessorStarted();
                }
                else
                {
                    Logger.Trace("ShareProcess_3");
                    // Even on failure, a returned keeper still gets its callbacks. The thrown
                    // exception is caught below and only logged.
                    if (keeper != null)
                    {
                        keeper.BeforeConnect = ConfigureKeeperProcess;
                        keeper.AfterConnect = InitializeConnectedProcessor;
                    }
                    throw new Exception("Error on run " + str2);
                }
                Logger.Trace("ShareProcess_7");
            }
            catch (Exception ex)
            {
                _mtdLogger.Debug("ShareProcess_8", ex.Message, ex.StackTrace);
            }
            finally
            {
                // Runs on success and on failure alike, so the count of spawns in progress always
                // drops once per call.
                _spawningProcesses--;
            }
            Logger.Trace("ShareProcess_9");
        }
        /// <summary>
        /// Событие до подключения к каналу.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConfigureKeeperProcess(WcfKeeper<ICheckingProcessor> keeper)
        {
            ProxyWorker processor;
            lock (_workersLock)
            {
                // The worker is found by matching keeper id. Both callbacks throw when no worker
                // owns the keeper.
                processor = _workers.FirstOrDefault(worker => worker.KeeperChannel.Id == keeper.Id);
            }
            if (processor == null)
            {
                throw new Exception("proc == null");
            }
            // This matches either the worker's recorded process or the process number the service
            // reports. A kill failure is logged and the reconnection continues.
            Process process = Process.GetProcesses().FirstOrDefault(p =>
                (p.Id == processor.AssociatedProcess.Id) || (p.Id == keeper.Service.Info.ProcessNumber));
            try
            {
                if (((process != null) && !process.HasExited))
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                _mtdLogger.Debug(ValueTable.StringTable.GetString(35784), ex.Message, ex.StackTrace);
            }
            // Pending errors are moved out and the checked count reset before the relaunched
            // process takes over.
            RecycleProcessor(processor);
            processor.CheckedCount = 0;
            int instanceNumber;
            lock (_numberLock)
            {
                instanceNumber = _numberGenerator.GetNext(1000000, 0x7FFFFFFE);
            }
            // A new number replaces both the argument and the endpoint, in the same formats as
            // StartCheckingProcessor, so the relaunched child listens where the keeper will
            // connect.
            keeper.StartInfo.ProcessStartInfo.Arguments = String.Format("{0} {1} \"{2}\"", instanceNumber, Process.GetCurrentProcess().Id, SettingsLocationManager.Instance.BaseLocation);
            string localEndPoint = "";
            localEndPoint = ValueTable.StringTable.GetString(15098);
            keeper.Info.EndPointAdress = String.Format(ValueTable.StringTable.GetString(34824), instanceNumber, localEndPoint);
        }
        /// <summary>
        /// Событие после установки соединения с каналом.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeConnectedProcessor(WcfKeeper<ICheckingProcessor> keeper)
        {
            ProxyWorker processor;
            lock (_workersLock)
            {
                processor = _workers.FirstOrDefault(worker => worker.KeeperChannel.Id == keeper.Id);
            }
            if (processor == null)
            {
                throw new Exception("proc == null");
            }
            lock (processor)
            {
                // The worker keeps a clone of the reconnected keeper. It then receives the same
                // init info and rules as at first start, plus the current shared processor state.
                processor.KeeperChannel = (WcfKeeper<ICheckingProcessor>) keeper.Clone();
                _mtdLogger.Trace("ShareProcess_13");
                processor.KeeperChannel.Service.SetInitInfo(Process.GetCurrentProcess().Id, Process.GetCurrentProcess().MainModule.FileName);
                _mtdLogger.Trace("ShareProcess_14");
                processor.KeeperChannel.Service.SetCheckRules(CheckRules);
                _mtdLogger.Trace("ShareProcess_15");
                processor.KeeperChannel.Service.SetState(_processorState);
                processor.State = _processorState;
                processor.CheckedCount = 0;
                // Rnd.Next(-1000, 1000) yields -1000 to 999, so the timeout falls between 9000 and
                // 10999 and workers do not all share one value.
                processor.TimeOut = 10000 + Rnd.Next(-1000, 1000);
                processor.LastUsingTime = DateTime.Now;
                _processorConnected = true;
            }
        }
        /// <summary>
        /// Увеличивает счётчик использования прокси.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncrementProxyUsage(Proxy proxy)
        {
            // The first use of an address stores 1, and each later use adds one.
            if (!(_proxyUsage.ContainsKey(proxy.Address)))
            {
                _proxyUsage.Add(proxy.Address, 1);
                return;
            }
            _proxyUsage[proxy.Address]++;
        }
        /// <summary>
        /// Уменьшает счётчик использования прокси и удаляет его при достижении нуля.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DecrementProxyUsage(Proxy proxy)
        {
            // An unknown address is ignored. An entry is removed when it reaches zero, so the
            // dictionary holds only addresses in use and never counts below one.
            if (!_proxyUsage.ContainsKey(proxy.Address))
            {
                return;
            }
            _proxyUsage[proxy.Address]--;
            if (_proxyUsage[proxy.Address] == 0)
            {
                _proxyUsage.Remove(proxy.Address);
            }
        }
        /// <summary>
        /// Выбирает рабочий адрес скрипта для определения IP-адресов.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectScriptAddress()
        {
            List<CheckingProcessorSettings.ScriptAddress> scripts = _CheckerSettings.ScriptAddressList;
            // Wraps the index when the list has shrunk since the last selection.
            if (_scriptIndex >= scripts.Count)
            {
                _scriptIndex = 0;
            }
            // With no scripts, the state is cleared and marked Error, and no address is tried.
            if (scripts.Count == 0)
            {
                _processorState.HostIPs = new List<IPAddress>();
                _processorState.HttpAddress = "";
                _processorState.HttpsAddress = "";
                _processorState.WorkState = CheckingProcessorState.WorkStateEnum.Error;
                return;
            }
            // Only the very first selection starts at a random index, seeded from Rnd.
            if (_firstScriptSelection)
            {
                Random random = new Random(Rnd.Next());
                _scriptIndex = random.Next(0, scripts.Count);
            }
            CheckingProcessorSettings.ScriptAddress script = scripts[_scriptIndex];
            // A script whose host IPs resolve to an Ok state is kept, and the search ends.
            if (ResolveHostIps(script.HttpAddress, script.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Ok)
            {
                _firstScriptSelection = false;
                return;
            }
            // If the random first pick fails, index 0 is tried once. When the random pick was
            // already 0, the same script is tried again.
            if (_firstScriptSelection)
            {
                _firstScriptSelection = false;
                _scriptIndex = 0;
                script = scripts[_scriptIndex];
                if (ResolveHostIps(script.HttpAddress, script.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Ok)
                {
                    return;
                }
            }
            // With a single script there is nothing else to try, and the failed index is kept.
            if (scripts.Count < 2)
            {
                return;
            }
            // Each other index is visited once, wrapping past the end. With 3 scripts and index 1,
            // it tries 2, wraps to 0, then stops on reaching 1. If none succeeds, _scriptIndex is
            // unchanged.
            int index = _scriptIndex + 1;
            while (index != _scriptIndex)
            {
                if (index >= scripts.Count)
                {
                    index = 0;
                    continue;
                }
                script = scripts[index];
                if (ResolveHostIps(script.HttpAddress, script.HttpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Ok)
                {
                    _scriptIndex = index;
                    return;
                }
                index++;
            }
        }
        /// <summary>
        /// Возвращает коллекции IP-адресов преобразованные из исходного сайта.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IPAddress> ResolveHostIps(string address)
        {
            // Returns null for an empty address, a timeout, a failed fetch or no regex matches.
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            // The address is handed to the parameterless thread method through the site field.
            site = address;
            bool done = false;
            bool timeout = false;
            List<IPAddress> ipAddressesReceived = new List<IPAddress>(2);
            Thread getIpAddressThread = new Thread(FetchExternalIp)
            {
                Priority = ThreadPriority.BelowNormal
            };
            getIpAddressThread.Start();
            DateTime dtStart = DateTime.Now;
            // Polls every 100 ms until the thread ends or 30 seconds pass. A timed-out thread is
            // left running.
            while ((done | timeout) != true)
            {
                Thread.Sleep(100);
                if (getIpAddressThread.IsAlive == false)
                {
                    done = true;
                }
                if (((DateTime.Now - dtStart).TotalSeconds > 30) && (done == false))
                {
                    timeout = true;
                }
            }
            if (!done)
            {
                return null;
            }
            // timeouterror is set by FetchExternalIp when the request fails or nothing matched.
            if (timeouterror)
            {
                return null;
            }
            // Each match of the settings regex is parsed with IPAddress.Parse, which throws on
            // text that is not a valid address.
            Regex r = new Regex(_CheckerSettings.Clone().RegExpForIp);
            MatchCollection mc = r.Matches(_fetchedIp);
            for (int n = 0; n < mc.Count; n++)
            {
                ipAddressesReceived.Add(IPAddress.Parse(mc[n].Value));
            }

            if (ipAddressesReceived.Count == 0)
            {
                return null;
            }
            return ipAddressesReceived;
        }
        /// <summary>
        /// Загружает страницу сайта и извлекает из неё внешний IP-адрес.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FetchExternalIp()
        {
            // Cleared first, so a failed fetch leaves no text from an earlier run.
            _fetchedIp = "";
            try
            {
                Uri uri = new Uri(site);
                string response = null;
                // The request goes over raw TCP to port 80 of the URI's host, whatever scheme or
                // port the URI names.
                using (TcpClient tc = new TcpClient(uri.Host, 80))
                using (NetworkStream ns = tc.GetStream())
                using (StreamWriter sw = new StreamWriter(ns))
                {
                    sw.WriteLine(ValueTable.StringTable.GetString(36192));
                    sw.WriteLine("Host: {0}", uri.Host);
                    // Connection: close lets the server end the stream, so ReadToEnd returns.
                    sw.WriteLine("Connection: close");
                    sw.WriteLine();
                    sw.Flush();

                    using (StreamReader sr = new StreamReader(ns))
                        response = sr.ReadToEnd();
                }

                // The last match in the response is taken as the fetched IP text.
                Regex lastLine = new Regex(ValueTable.StringTable.GetString(13088));
                MatchCollection match = lastLine.Matches(response);
                if (match.Count > 0)
                {
                    _fetchedIp = match[match.Count - 1].ToString();
                    timeouterror = false;
                }
                else
                {
                    timeouterror = true;
                }
            }
            catch
            {
                // Any exception, including a failed connect or a bad URI, is reported as a fetch
                // error.
                timeouterror = true;
            }
        }
    }
}
