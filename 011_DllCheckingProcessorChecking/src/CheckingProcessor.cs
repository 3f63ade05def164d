/*
 * Hosts a single shared instance of this class as a WCF service on a named pipe, takes proxy
 * tasks, check rules and settings from a calling process, and hands back check results. Init
 * creates the host, wraps the hosted instance in a CheckingInstance and starts that instance on a
 * stream manager thread. Callers then push work through SetTasks, SetCheckRules and SetSettings
 * and drain results through GetSolutions. The Tsk and solutions queues are guarded by locking the
 * queues themselves. GetState chooses a working script address by fetching each candidate over a
 * raw TCP connection and extracting IPv4 addresses from the reply.
 */
using CommonTypes;
using CyneRex.StreamManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Global.WcfHelpers;
using Global;
using CyneRex.InterfacesLibrary;
using NLog;

namespace DllCheckingProcessor.Checking
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public partial class CheckingProcessor : BaseStream, ICheckingProcessor, IWcfService
    {
        /// <summary>
        /// Runs once before the type is first used: sets up the logger and stream manager, deletes
        /// every file in DelphiResults under the startup path, then creates that folder only if the
        /// marker check passes.
        /// </summary>
        static CheckingProcessor()
        {
            Logger = LogManager.GetCurrentClassLogger();
            StreamMgr = new StreamManager();
            MaxCheckCount = 0;
            var pathResults = $"{Variables.StartupPath}\\DelphiResults";
            try
            {
                if (Directory.Exists(pathResults))
                {
                    foreach (var file in Directory.GetFiles(pathResults))
                    {
                        // Each delete has its own try, so one locked or missing file is logged at
                        // trace level and the rest are still removed.
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception e)
                        {
                            Logger.Trace(e, "Ошибка удаления {0}", file);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Ошибка очистки директории с результатами");
            }

            // Cleanup keeps an existing folder; a missing folder is created only when IsHookRunnig
            // is true.
            if (IsHookRunnig())
            {
                try
                {
                    if (!Directory.Exists(pathResults))
                        Directory.CreateDirectory(pathResults);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, "Ошибка создания директрии с результатами");
                }
            }
        }

        /// <summary>
        /// Write-only; an unknown or exited pid makes GetProcessById throw, and pr_mother is then
        /// left null.
        /// </summary>
        public int ParentId { set { try { pr_mother = Process.GetProcessById(value); } catch (Exception ex) { pr_mother = null; } } }

        /// <summary>
        /// Ends the whole process after a quiet period: does nothing when Settings is null or
        /// RelaxTimeout is zero. Example: RelaxTimeout 60, last non-empty SetTasks 61 s ago, empty
        /// queues and AllTaskSize 0, so the process is killed.
        /// </summary>
        private void CheckState(object o)
        {
            try
            {
                if (Settings == null || Settings.RelaxTimeout == 0)
                {
                    return;
                }
                if ((DateTime.Now - LastChangeTask).TotalSeconds > Settings.RelaxTimeout)
                {
                    var isClose = true;
                    // Any queued task, in-progress task or unread solution keeps the process
                    // alive.
                    lock (Tsk)
                    {
                        if (Tsk.Count > 0 || CheckInstance.AllTaskSize > 0)
                            isClose = false;
                    }
                    lock (solutions)
                    {
                        if (solutions.Count > 0)
                            isClose = false;
                    }

                    if (isClose)
                    {
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Ошибка проверки состояния");
            }
        }

        public static int MaxCheckCount { get; set; }

        /// <summary>
        ///     Получить состояние обработки
        /// </summary>
        /// <returns></returns>
        public CheckingProcessorState GetState()
        {
            // Wraps the index back to 0 when the address list has shrunk since the previous call.
            if (CurrentAddressIndex >= Settings.ScriptAddressList.Count)
                CurrentAddressIndex = 0;

            // With no addresses, State is reset to Wait with empty hosts and addresses.
            if (Settings.ScriptAddressList.Count == 0)
            {
                State.HostIPs = new List<IPAddress>();
                State.CurrentScriptAddressHttp = "";
                State.CurrentScriptAddressHttps = "";
                State.WorkState = CheckingProcessorState.WorkStateEnum.Wait;
                return State;
            }

            // Random upper bound is exclusive, so the pick lies in 0..Count-2; with one address it
            // is always 0.
            if (IsNextStates)
            {
                Random rnd = new Random(Rnd.Next());
                CurrentAddressIndex = rnd.Next(0,Settings.ScriptAddressList.Count-1);
            }

            var scriptAddress = Settings.ScriptAddressList[CurrentAddressIndex];
            var httpAddress = scriptAddress.HttpAddress;
            var httpsAddress = scriptAddress.HttpsAddress;
            // GetRequestInner fills the shared State object, so returning State here returns the
            // probe's result.
            if (GetRequestInner(httpAddress, httpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Work)
            {
                IsNextStates = false;
                return State;
            }

            // A failed random pick falls back to the first address once before the full scan.
            if (IsNextStates)
            {
                IsNextStates = false;
                CurrentAddressIndex = 0;
                scriptAddress = Settings.ScriptAddressList[CurrentAddressIndex];
                httpAddress = scriptAddress.HttpAddress;
                httpsAddress = scriptAddress.HttpsAddress;
                if (GetRequestInner(httpAddress, httpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Work)
                {
                    return State;
                }
            }

            // With a single address there is nothing else to try, and State keeps the Wait result
            // of the failed probe.
            if (Settings.ScriptAddressList.Count < 2)
            {
                return State;
            }

            // Scans forward from the address after the current one, wrapping at the end, until it
            // comes back to the current index. Example: Count 3 and current 1 tries 2, then 0,
            // then stops at 1.
            var checkindex = CurrentAddressIndex + 1;
            while (checkindex != CurrentAddressIndex)
            {
                if (checkindex >= Settings.ScriptAddressList.Count)
                {
                    checkindex = 0;
                    // Continue sends the reset index back through the loop test, so index 0 is
                    // skipped only when it is the current one.
                    continue;
                }
                scriptAddress = Settings.ScriptAddressList[checkindex];
                httpAddress = scriptAddress.HttpAddress;
                httpsAddress = scriptAddress.HttpsAddress;
                if (GetRequestInner(httpAddress, httpsAddress).WorkState == CheckingProcessorState.WorkStateEnum.Work)
                {
                    // The first address that responds becomes current for later calls.
                    CurrentAddressIndex = checkindex;
                    return State;
                }
                checkindex++;
            }

            return State;
        }

        /// <summary>
        /// Writes its outcome into State and returns it. Unless SimpleCheckMode is on, the HTTPS
        /// address must yield IPs as well; the stored HostIPs always come from the HTTP probe.
        /// </summary>
        private CheckingProcessorState GetRequestInner(string httpAddress, string httpsAddress)
        {
            List<IPAddress> ips;
            if (!Settings.SimpleCheckMode)
            {
                ips = GetMyRealIp(httpsAddress);
                if (ips == null || ips.Count == 0)
                {
                    State.HostIPs = new List<IPAddress>();
                    State.CurrentScriptAddressHttp = "";
                    State.CurrentScriptAddressHttps = "";
                    State.WorkState = CheckingProcessorState.WorkStateEnum.Wait;
                    return State;
                }
            }

            ips = GetMyRealIp(httpAddress);
            if (ips == null || ips.Count == 0)
            {
                State.HostIPs = new List<IPAddress>();
                State.CurrentScriptAddressHttp = "";
                State.CurrentScriptAddressHttps = "";
                State.WorkState = CheckingProcessorState.WorkStateEnum.Wait;
                return State;
            }

            State.HostIPs = new List<IPAddress>(ips);
            State.CurrentScriptAddressHttp = httpAddress;
            State.CurrentScriptAddressHttps = httpsAddress;
            State.WorkState = CheckingProcessorState.WorkStateEnum.Work;

            return State;
        }

        /// <summary>
        /// True only when the HEY file in the application startup path exists and its text contains
        /// "DllCheckingProcessor"; any read error gives false.
        /// </summary>
        private static bool IsHookRunnig()
        {
            bool result = false;

            try
            {
                string fileName = string.Format("{0}\\HEY", Application.StartupPath);
                if (File.Exists(fileName))
                    if (File.ReadAllText(fileName).Contains("DllCheckingProcessor"))
                        result = true;
            }
            catch { }

            return result;
        }

        /// <summary>
        ///     Получение моего фактического ip адреса через тестируемый скрипт
        /// </summary>
        /// <param name="scriptAddress">Адрес скрипта</param>
        /// <returns>Фактический ip адрес</returns>
        public List<IPAddress> GetMyRealIp(string scriptAddress)
        {
            // An empty or null address yields null, which GetRequestInner treats as a failed
            // probe.
            if (string.IsNullOrEmpty(scriptAddress)) return null;
            // The worker thread takes no arguments, so input and output pass through the
            // RequestAddress, RequestResult and IsRequestError fields; probes must therefore not
            // overlap.
            RequestAddress = scriptAddress;
            var isOk = false;
            var isTimeOut = false;
            var ips = new List<IPAddress>(2);
            var th = new Thread(GetRequestWithoutProxy)
            {
                Priority = ThreadPriority.BelowNormal
            };
            th.Start();
            var startTime = DateTime.Now;
            // Polls every 100 ms and gives up after 30 s; on timeout the worker thread is left
            // running.
            while (!(isOk || isTimeOut))
            {
                Thread.Sleep(100);

                if (!th.IsAlive)
                    isOk = true;

                if ((DateTime.Now - startTime).TotalSeconds > 30)
                {
                    if (!isOk)
                    {
                        isTimeOut = true;
                    }
                }
            }
            if (!isOk || IsRequestError)
            {
                return null;
            }
            // Applies the settings' RegExpForIp to the single address string the worker saved; a
            // match that IPAddress.Parse rejects throws out of this method and out of GetState.
            var regex = new Regex(Settings.Clone().RegExpForIp);
            var matchCollection = regex.Matches(RequestResult);
            for (var ctn = 0; ctn < matchCollection.Count; ctn++)
            {
                ips.Add(IPAddress.Parse(matchCollection[ctn].Value));
            }
            // No matches are reported as null, like a failed request.
            if (ips.Count == 0) return null;
            return ips;
        }

        public void GetRequestWithoutProxy()
        {
            // Cleared first so a failed request leaves an empty result.
            RequestResult = "";
            try
            {
                var url = new Uri(RequestAddress);
                string split = null;

                // Always connects to port 80 in plain text, whatever the scheme of the address;
                // only the host part of the URI is used and the path is always "/".
                using (TcpClient tcpclient = new TcpClient(url.Host, 80))
                using (NetworkStream stream = tcpclient.GetStream())
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine("GET / HTTP/1.1");
                    writer.WriteLine("Host: {0}", url.Host);
                    // Connection: Close makes the server end the stream, so ReadToEnd returns
                    // after the whole response.
                    writer.WriteLine("Connection: Close");
                    writer.WriteLine();
                    writer.Flush();

                    using (StreamReader reader = new StreamReader(stream))
                    {
                        split = reader.ReadToEnd();
                    }
                }
                var regex = new Regex(@"[0-9]+(?:\.[0-9]+){3}"); // 255.255.255.255
                var matchCollection = regex.Matches(split);
                if (matchCollection.Count > 0)
                {
                    // Takes the last match in headers and body together, so an address near the
                    // end of the page wins over earlier ones.
                    RequestResult = matchCollection[matchCollection.Count - 1].Value;
                    IsRequestError = false;
                }
                else
                {
                    IsRequestError = true;
                }


            }
            catch
            {
                // Any connect, write or read failure, including a bad URI, marks the request as
                // failed.
                IsRequestError = true;
            }
        }

        /// <summary>
        ///     Получить размер задачи
        /// </summary>
        /// <returns>количество задач</returns>
        public int GetTaskSize()
        {
            // Sums queued tasks and the tasks the checking instance holds, read under the Tsk
            // lock.
            var lockObject = Tsk;
            lock (lockObject)
            {
                return CheckInstance.AllTaskSize + Tsk.Count;
            }
        }

        /// <summary>
        ///     Разрешить или запретить обработку задач
        /// </summary>
        public void CanWork(bool isCanWork)
        {
            CheckInstance.IsCanWork = isCanWork;
        }

        /// <summary>
        ///     Получить очередь задач
        /// </summary>
        /// <returns>очередь задач</returns>
        public Queue<ProxyData> Tasks()
        {
            // Returns the live queue, not a copy; anyone touching it must lock it as this class
            // does.
            return Tsk;
        }

        /// <summary>
        ///     Получить очередь результатов проверки прокси
        /// </summary>
        /// <returns>очередь результатов</returns>
        public Queue<ProxyData> Solutions()
        {
            return solutions;
        }

        /// <summary>
        ///     Получить правила проверки
        /// </summary>
        /// <returns>список правил для проверки</returns>
        public List<CheckRuleData> Rules()
        {
            return CheckRuleData;
        }

        /// <summary>
        ///     Получить состояние обработки задачи
        /// </summary>
        /// <returns>текущее состояние обработки задачи</returns>
        public CheckingProcessorState CpState()
        {
            return State;
        }

        /// <summary>
        ///     Получить настройки
        /// </summary>
        /// <returns>текущие настройки</returns>
        public CheckingProcessorSettings CpSettings()
        {
            return Settings;
        }

        /// <summary>
        ///     Установить pid и путь вызывающего процесса
        /// </summary>
        public void SetInitInfo(int pid, string path)
        {
            // Only stores the values; the ParentId property setter is what resolves a process.
            _ParentId = pid;
            ParentPath = path;
        }

        /// <summary>
        ///     Установить состояние процесса(типа я еще здесь)
        /// </summary>
        /// <param name="state">состояние процесса</param>
        public void SetState(CheckingProcessorState state)
        {
            // Copies field by field into the existing State object instead of replacing it, so
            // holders of State see the update.
            State.CurrentScriptAddressHttp = state.CurrentScriptAddressHttp;
            State.CurrentScriptAddressHttps = state.CurrentScriptAddressHttps;
            State.HostIPs = state.HostIPs;
            State.WorkState = state.WorkState;
        }

        /// <summary>
        ///     Получить Pid вызывающего процесса
        /// </summary>
        /// <returns>Pid вызывающего процесса</returns>
        public int GetParentId()
        {
            return _ParentId;
        }

        /// <summary>
        ///     Получить путь вызывающего процесса
        /// </summary>
        /// <returns>путь вызывающего процесса</returns>
        public string GetParentPath()
        {
            return ParentPath;
        }

        /// <summary>
        ///     Запустить поток обработки задачи
        /// </summary>
        /// <returns>true всегда</returns>
        public bool Run()
        {
            // Does nothing; the checking stream is already started in Init.
            return true;
        }

        public bool Destroy()
        {
            // Ends the process at once, so the return value never reaches the caller.
            Process.GetCurrentProcess().Kill();
            return true;
        }

        public void ClearTasks()
        {
            lock (Tsk)
            {
                // Sets the clear flag on the checking instance and empties the queue inside the
                // same lock.
                CheckInstance.IsClearTasks = true;
                Tsk.Clear();
            }
            lock (solutions)
            {
                solutions.Clear();
            }
        }

        /// <summary>
        ///     Получить результаты проверки
        /// </summary>
        /// <returns>список задач(результатов проверки)</returns>
        public List<ProxyData> GetSolutions()
        {
            // Copies and clears under one lock, so each solution is handed out exactly once.
            lock (solutions)
            {
                var res = new List<ProxyData>();
                if (solutions.Count == 0)
                    return res;
                res.AddRange(solutions);
                solutions.Clear();
                return res;
            }
        }

        public void SetTasks(List<ProxyData> newTasks)
        {
            lock (Tsk)
            {
                // An empty batch returns early and does not refresh LastChangeTask, so it does not
                // postpone the idle shutdown in CheckState.
                if (newTasks.Count == 0) return;

                LastChangeTask = DateTime.Now;

                // Enqueues from a copy of the incoming list.
                foreach (var newTask in new List<ProxyData>(newTasks))
                {
                    Tsk.Enqueue(newTask);
                }
            }
        }

        public void SetCheckRules(List<CheckRuleData> rules)
        {
            lock (CheckRuleData)
            {
                // A null list keeps the current rules; an empty list clears them.
                if (rules == null) return;

                CheckRuleData.Clear();
                CheckRuleData.AddRange(rules);
            }
        }

        /// <summary>
        ///     Установить настройки
        /// </summary>
        /// <param name="settings">Заполненный объект настроек</param>
        public void SetSettings(CheckingProcessorSettings settings)
        {
            // Locks the old settings object, so Settings must already be non-null before the first
            // call.
            lock (Settings)
            {
                Settings = settings;
            }

            // A thread count of zero discards every queued task.
            if (Settings.ThreadCount == 0)
                Tsk.Clear();
        }


        /// <summary>
        /// Empty body: a call that completes is the only reply.
        /// </summary>
        public void IsAlive()
        {
        }

        #region Инициализаторы

        /// <summary>
        ///     Инициализатор дочернего потока(хоста)
        /// </summary>
        /// <param name="id">Индекс проверяемого потока</param>
        /// <param name="index">Индекс порта для текущего процесса</param>
        public static ICheckingInteraction Init(int id, int index)
        {
            // The index in the pipe address lets several processes host their own endpoints side
            // by side.
            var prefix = "";
            prefix = "net.pipe://";

            var hostInfo = new HostInfo();
            hostInfo.HostAdresses = new[] { new Uri("net.pipe://localhost/Cynerex/Checking" + index) };
            hostInfo.HostType = typeof(CheckingProcessor);
            hostInfo.HostObj = new CheckingProcessor();
            hostInfo.EndPointAdresses = new[] { prefix + "localhost/Cynerex/Checking" + index };
            hostInfo.EndPointType = typeof(ICheckingInteraction);
            // Close, receive and send timeouts are each 20 minutes.
            hostInfo.CloseTimeout = new TimeSpan(0, 20, 0);
            hostInfo.ReceiveTimeout = new TimeSpan(0, 20, 0);
            hostInfo.SendTimeout = new TimeSpan(0, 20, 0);

            try
            {
                ServiceHost host = null;
                NetNamedPipeBinding binding = null;
                if (WcfHelper.CreateHost(ref host, ref binding, hostInfo))
                {
                    // The parent is recorded only when the given id differs from this process's
                    // own id.
                    if (id != Process.GetCurrentProcess().Id)
                        ((CheckingProcessor)host.SingletonInstance).ParentId = id;

                    CheckInstance = new CheckingInstance(StreamMgr, (CheckingProcessor)host.SingletonInstance);

                    // Starts the checking instance as an STA stream; Init returns it as the
                    // interaction object.
                    StreamMgr.StartStream(CheckInstance, "CheckingStream", null, true, ApartmentState.STA, 65536);

                    return CheckInstance;
                }
                else
                {
                    throw new Exception("Невозможно создать хост");
                }

            }
            catch (Exception ex)
            {
                // Logs the exception and each inner exception at Fatal level, then ends the
                // process, so null is never actually returned.
                var str = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
                LogManager.GetCurrentClassLogger().Fatal(str);
                var iex = ex.InnerException;
                while (iex != null)
                {
                    str = string.Format("{0}\n{1}", iex.Message, iex.StackTrace);
                    LogManager.GetCurrentClassLogger().Fatal(str);
                    iex = iex.InnerException;
                }
                str = string.Format("Постановка на очистку из инит классса");
                LogManager.GetCurrentClassLogger().Fatal(str);
                Process.GetCurrentProcess().Kill();
                return null;
            }
        }

        #endregion
    }
}
