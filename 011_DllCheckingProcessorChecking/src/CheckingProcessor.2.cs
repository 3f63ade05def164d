/*
 * Hosts a single-instance WCF service over a named pipe that holds one process-wide proxy checking
 * job. Callers queue ProxyData tasks, install rules and settings, and collect finished solutions,
 * while a CheckingInstance running on a StreamManager stream does the checking. Init builds the
 * service host, hands its singleton to a new CheckingInstance and starts the stream; the queues
 * and settings stay on the service object and reach that instance through the accessor methods.
 * GetState finds a working script address by asking each candidate for this machine's outside IP,
 * using a raw HTTP request on a helper thread with a 30-second limit. The process kills itself on
 * Destroy, on a failed start, or in CheckRelaxThread after a long idle period with no work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NLog;
using CyneRex.StreamManager;
using CommonTypes;
namespace DllCheckingProcessor.Checking
{
    #region WCF Service
    /// <summary>
    /// InstanceContextMode.Single makes one object serve every WCF call, so the instance fields
    /// below are shared by all clients and by the CheckingInstance created in Init.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class CheckingProcessor : BaseStream, ICheckingProcessor, CyneRex.InterfacesLibrary.IWcfService
    {
        #region Constructors, Statics
        /// <summary>
        /// Write-only: resolves the id to a live Process and stores null instead when
        /// GetProcessById throws, for example because that process has already exited.
        /// </summary>
        public int ParentId { set { try { mParentProcess = System.Diagnostics.Process.GetProcessById(value); } catch (Exception) { mParentProcess = null; } } }
        public static int MaxCheckCount { get; set; }
        private static Logger Logger;
        /// <summary>
        /// Process-wide stream that runs the checking work; Init starts it once the service host
        /// exists.
        /// </summary>
        private static StreamManager MyStream;
        /// <summary>
        /// Null until Init succeeds, so CanWork, ClearTasks, GetTaskSize and CheckRelaxThread all
        /// need Init to have run first.
        /// </summary>
        private static CheckingInstance MyInstance;
        /// <summary>
        /// Статический конструктор
        /// </summary>
        static CheckingProcessor()
        {
            Logger = LogManager.GetCurrentClassLogger();
            MyStream = new StreamManager();
            MaxCheckCount = 0;
            // Temp folder under the startup path; its files are deleted on each start, and the
            // folder is created only when the NLog config step reports true.
            string temptDir = Global.Variables.StartupPath + @"\temp";
            try
            {
                if (Directory.Exists(temptDir))
                {
                    foreach (string item in Directory.GetFiles(temptDir))
                    {
                        // Each file is deleted separately, so one locked file is logged and
                        // skipped without stopping the rest.
                        try
                        {
                            File.Delete(item);
                        }
                        catch (Exception exc)
                        {
                            Logger.Trace(exc, "Can't remove file {0}", item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Can't remove directory {0}", temptDir);
            }
            // The temp folder is not created when ReadAndUpdateNLogConfig returns false.
            if (ReadNLogConfig())
            {
                try
                {
                    if (!Directory.Exists(temptDir))
                    {
                        Directory.CreateDirectory(temptDir);
                    }
                }
                catch (Exception exc)
                {
                    Logger.Debug(exc, "Can't create directory {0}", temptDir);
                }
            }
        }

        private static bool ReadNLogConfig()
        {
            return Global.Utilities.LogHelper.ReadAndUpdateNLogConfig(false);
        }

        /// <summary>
        /// Ends the whole process once it has been idle longer than RelaxTimeout seconds with
        /// nothing queued, nothing in progress and no uncollected solutions.
        /// </summary>
        private void CheckRelaxThread(object o)
        {
            try
            {
                // RelaxTimeout of 0, or settings not yet set, turns the idle kill off.
                if (mCPSettings == null || mCPSettings.RelaxTimeout == 0) { return; }

                // lastTaskUpdateTime moves only when SetTasks receives a non-empty list. Example:
                // RelaxTimeout 600 and the last non-empty SetTasks 700 seconds ago gives 700 >
                // 600, so the queue checks run.
                if ((DateTime.Now - lastTaskUpdateTime).TotalSeconds > mCPSettings.RelaxTimeout)
                {
                    bool check = true;
                    lock (mTasks)
                    {
                        // AllTaskSize counts work already taken by the CheckingInstance, so tasks
                        // in progress also keep the process alive.
                        if (mTasks.Count > 0 || MyInstance.AllTaskSize > 0) { check = false; }
                    }
                    lock (mSolutions)
                    {
                        if (mSolutions.Count > 0) { check = false; }
                    }
                    if (check)
                    {
                        // Kills the current process outright; no cleanup runs after this.
                        Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Trace(exc, "Exception in inactive Checker kill thread {0}");
            }
        }
        #endregion  
        #region ICheckingProcessor
        public void IsAlive()
        {

        }

        /// <summary>
        /// Возвращает текущее состояние чекера
        /// </summary>
        /// <returns>Состояние</returns>
        #region GetState mehtods
        public CheckingProcessorState GetState()
        {
            // Picks the script address to report and fills the shared mCPState; the object
            // returned is always that same mCPState instance, changed in place by
            // CheckScriptAddress.
            string scriptAddressHttp;
            string scriptAddressHttps;
            CheckingProcessorSettings.ScriptAddress currentAddress;
            // Keeps a stale index valid after a settings change that shortened the list.
            if (mCurrentScriptIndex >= CpSettings().ScriptAddressList.Count)
            {
                mCurrentScriptIndex = 0;
            }
            // With no addresses configured the state is BadScript and no network request is made.
            if (CpSettings().ScriptAddressList.Count == 0)
            {
                CpState().HostIPs = new List<System.Net.IPAddress>();
                CpState().CurrentScriptAddressHttp = "";
                CpState().CurrentScriptAddressHttps = "";
                CpState().WorkState = CheckingProcessorState.WorkStateEnum.BadScript;
                return CpState();
            }
            // The random pick uses a new Random seeded from the shared Rnd.
            if (mUseRandomScript)
            {
                var rnd = new Random(Rnd.Next());
                mCurrentScriptIndex = rnd.Next(0, CpSettings().ScriptAddressList.Count - 1);
            }
            currentAddress = CpSettings().ScriptAddressList[mCurrentScriptIndex];
            scriptAddressHttp = currentAddress.HttpAddress;
            currentAddress = CpSettings().ScriptAddressList[mCurrentScriptIndex];
            scriptAddressHttps = currentAddress.HttpsAddress;
            // Success clears the random flag, so later calls start from the index that worked.
            if (CheckScriptAddress(scriptAddressHttp, scriptAddressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Good)
            {
                mUseRandomScript = false;
                return CpState();
            }
            // If a random pick failed, index 0 is tried once before the wider search.
            if (mUseRandomScript)
            {
                mUseRandomScript = false;
                mCurrentScriptIndex = 0;
                currentAddress = CpSettings().ScriptAddressList[mCurrentScriptIndex];
                scriptAddressHttp = currentAddress.HttpAddress;
                currentAddress = CpSettings().ScriptAddressList[mCurrentScriptIndex];
                scriptAddressHttps = currentAddress.HttpsAddress;
                if (CheckScriptAddress(scriptAddressHttp, scriptAddressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Good)
                {
                    return CpState();
                }
            }
            // With one address there is nothing else to try; mCPState already holds BadScript from
            // the failed check.
            if (CpSettings().ScriptAddressList.Count < 2)
            {
                return CpState();
            }
            // Circular search that starts after the current index and stops on reaching it again.
            // Example: 3 addresses and index 1 tries 2, then wraps to 0, then stops at 1; the
            // first good one becomes the current index.
            int tmpI = mCurrentScriptIndex + 1;
            while (tmpI != mCurrentScriptIndex)
            {
                // Wrapping with continue re-tests the loop condition, so a search starting from
                // the last index stops correctly.
                if (tmpI >= CpSettings().ScriptAddressList.Count)
                {
                    tmpI = 0;
                    continue;
                }
                currentAddress = CpSettings().ScriptAddressList[tmpI];
                scriptAddressHttp = currentAddress.HttpAddress;
                currentAddress = CpSettings().ScriptAddressList[tmpI];
                scriptAddressHttps = currentAddress.HttpsAddress;
                if (CheckScriptAddress(scriptAddressHttp, scriptAddressHttps).WorkState == CheckingProcessorState.WorkStateEnum.Good)
                {
                    mCurrentScriptIndex = tmpI;
                    return CpState();
                }
                tmpI++;
            }
            return CpState();
        }
        /// <summary>
        /// Marks the pair Good only if the http address returns an IP and, outside SimpleCheckMode,
        /// the https address does too; otherwise it clears both addresses and the IP list and sets
        /// BadScript.
        /// </summary>
        private CheckingProcessorState CheckScriptAddress(string scriptAddressHttp, string scriptAddressHttps)
        {
            List<System.Net.IPAddress> realIP;
            // In full mode the https address must work first, but the IPs stored come only from
            // the http lookup below.
            if (!CpSettings().SimpleCheckMode)
            {
                realIP = GetMyRealIp(scriptAddressHttps);
                if (realIP == null || realIP.Count == 0)
                {
                    CpState().HostIPs = new List<System.Net.IPAddress>();
                    CpState().CurrentScriptAddressHttp = "";
                    CpState().CurrentScriptAddressHttps = "";
                    CpState().WorkState = CheckingProcessorState.WorkStateEnum.BadScript;
                    return CpState();
                }
            }
            realIP = GetMyRealIp(scriptAddressHttp);
            if (realIP == null || realIP.Count == 0)
            {
                CpState().HostIPs = new List<System.Net.IPAddress>();
                CpState().CurrentScriptAddressHttp = "";
                CpState().CurrentScriptAddressHttps = "";
                CpState().WorkState = CheckingProcessorState.WorkStateEnum.BadScript;
                return CpState();
            }
            // The list is copied, so later changes to realIP do not reach the state.
            CpState().HostIPs = new List<System.Net.IPAddress>(realIP);
            CpState().CurrentScriptAddressHttp = scriptAddressHttp;
            CpState().CurrentScriptAddressHttps = scriptAddressHttps;
            CpState().WorkState = CheckingProcessorState.WorkStateEnum.Good;
            return CpState();
        }
        #endregion
        /// <summary>
        /// Возвращает ip адрес, для данного скрипт-адреса
        /// </summary>
        /// <param name="scriptAddress">Скрипт адрес</param>
        /// <returns>Ip адрес или null, если ip не получен</returns>
        public List<System.Net.IPAddress> GetMyRealIp(string scriptAddress)
        {
            // Null or empty addresses return null without starting a thread.
            if (String.IsNullOrEmpty(scriptAddress))
            {
                return null;
            }
            {
                // The helper thread reads its target from _http and writes its result to
                // htmlContent and httpWebReqHasExc, so each call gets its own result only while
                // calls do not overlap.
                _http = scriptAddress;
                bool isDone = false;
                bool isTimedOut = false;
                List<System.Net.IPAddress> realIp = new List<System.Net.IPAddress>(2);
                Thread thread = new Thread(new ThreadStart(GetRequestWithoutProxy)) { Priority = ThreadPriority.BelowNormal };
                thread.Start();
                DateTime startTime = DateTime.Now;
                // Polls every 100 ms until the thread ends or 30 seconds pass; on timeout the
                // thread is left running and the call returns null.
                while (!(isDone || isTimedOut))
                {
                    Thread.Sleep(100);
                    if (!thread.IsAlive)
                    {
                        isDone = true;
                    }
                    if ((DateTime.Now - startTime).TotalSeconds > 30 && !isDone)
                    {
                        isTimedOut = true;
                    }
                }
                // Null is returned on timeout or when the request thread flagged a failure.
                if (!isDone || httpWebReqHasExc) { return null; }
                // The IP pattern comes from a clone of the current settings and runs on the single
                // address that GetRequestWithoutProxy extracted. Each match goes through
                // IPAddress.Parse.
                var regex = new System.Text.RegularExpressions.Regex(CpSettings().Clone().RegExpForIp);
                var collect = regex.Matches(htmlContent);
                for (int i = 0; i < collect.Count; i++)
                {
                    realIp.Add(System.Net.IPAddress.Parse(collect[i].Value));
                }
                // No matches gives null instead of an empty list, matching the null checks in
                // CheckScriptAddress.
                if (realIp.Count == 0) { return null; }
                return realIp;
            }
        }
        /// <summary>
        /// Runs on the thread started by GetMyRealIp. It sends a minimal GET over a raw TCP
        /// connection to port 80 of the script host and keeps the last dotted four-number group
        /// found in the whole response.
        /// </summary>
        public void GetRequestWithoutProxy()
        {
            // Reset first so a failed run leaves an empty result instead of the previous address.
            htmlContent = "";
            string pageContent = null;
            try
            {
                System.Uri tmpUri = new System.Uri(_http);

                // Only the host of _http is used; its scheme, port and path are ignored and the
                // connection always goes to port 80.
                using (var tcpClient = new System.Net.Sockets.TcpClient(tmpUri.Host, 80))
                using (var networkStream = tcpClient.GetStream())
                using (var writer = new System.IO.StreamWriter(networkStream))
                {
                    // The request line asks for a fixed absolute URL with no HTTP version, while
                    // the Host header carries the script host.
                    writer.WriteLine("GET " + "http://httpbin.org/ip");
                    writer.WriteLine("Host: {0}", tmpUri.Host);
                    writer.WriteLine("Connection: close");
                    // The blank line ends the headers; Connection: close lets ReadToEnd return
                    // once the server closes the socket.
                    writer.WriteLine(string.Empty);
                    writer.Flush();
                    using (var reader = new System.IO.StreamReader(networkStream))
                    {
                        pageContent = reader.ReadToEnd();
                    }
                }
                var regex = new System.Text.RegularExpressions.Regex(@"(\d+\.){3}(\d+)");
                var collection = regex.Matches(pageContent);

                if (collection.Count > 0)
                {
                    htmlContent = collection[collection.Count - 1].Value;
                    httpWebReqHasExc = false;
                }
                else
                {
                    httpWebReqHasExc = true;
                }


            }
            catch
            {
                // Any failure in connecting, writing, reading or matching is reported only through
                // this flag.
                httpWebReqHasExc = true;
            }
        }


        /// <summary>
        /// Total load is work already taken by the CheckingInstance plus tasks still queued, read
        /// under the same lock SetTasks uses.
        /// </summary>
        public int GetTaskSize()
        {
            lock (mTasks)
            {
                return MyInstance.AllTaskSize + mTasks.Count;
            }
        }
        public void CanWork(bool isCanWork)
        {
            MyInstance.IsCanWork = isCanWork;
        }
        /// <summary>
        /// Returns the live queue, not a copy, so callers must lock it as this class does.
        /// </summary>
        public Queue<ProxyData> Tasks()
        {
            return mTasks;
        }
        /// <summary>
        /// Read without taking the queue lock.
        /// </summary>
        public int TasksCount()
        {
            return mTasks.Count;
        }
        public Queue<ProxyData> Solutions()
        {
            return mSolutions;
        }
        public List<CheckRuleData> Rules()
        {
            return mRules;
        }
        /// <summary>
        /// Always the same object; SetState and CheckScriptAddress change it in place, so earlier
        /// references see new values.
        /// </summary>
        public CheckingProcessorState CpState()
        {
            return mCPState;
        }
        public CheckingProcessorSettings CpSettings()
        {
            return mCPSettings;
        }
        public void SetInitInfo(int pid, string path)
        {
            mPid = pid;
            mPath = path;
        }
        /// <summary>
        /// Copies fields into the existing state object instead of replacing it, so references from
        /// CpState stay current; the HostIPs list is shared, not copied.
        /// </summary>
        public void SetState(CheckingProcessorState state)
        {
            mCPState.CurrentScriptAddressHttp = state.CurrentScriptAddressHttp;
            mCPState.CurrentScriptAddressHttps = state.CurrentScriptAddressHttps;
            mCPState.WorkState = state.WorkState;
            mCPState.HostIPs = state.HostIPs;
        }
        public int GetParentId()
        {
            return mPid;
        }
        public string GetParentPath()
        {
            return mPath;
        }


        /// <summary>
        /// Does nothing and always returns true; the work starts in Init.
        /// </summary>
        public bool Run()
        {
            return true;
        }
        /// <summary>
        /// Останавливает чекер
        /// </summary>
        public bool Destroy()
        {
            // Killing the current process ends the host together with the WCF service and the
            // stream.
            Process proc = System.Diagnostics.Process.GetCurrentProcess();
            proc.Kill();
            return true;
        }
        /// <summary>
        /// Очищает коллекцию проксей на проверку
        /// </summary>
        public void ClearTasks()
        {
            // The clear flag is raised on the CheckingInstance while the task lock is held, then
            // the queue is emptied; the solutions lock is taken only after the task lock is
            // released.
            lock (mTasks)
            {
                MyInstance.IsClearTasks = true;
                mTasks.Clear();
            }
            lock (mSolutions)
            {
                mSolutions.Clear();
            }
        }

        /// <summary>
        /// Возвращает решенные задачи и очищает их хранилище
        /// </summary>
        public List<ProxyData> GetSolutions()
        {
            // Copy and clear happen under one lock, so each solution is handed out exactly once,
            // in queue order.
            lock (mSolutions)
            {
                List<ProxyData> sols = new List<ProxyData>();
                if (mSolutions.Count == 0)
                {
                    return sols;
                }
                // AddRange copies the items; the internal queue is then emptied.
                sols.AddRange(mSolutions);
                mSolutions.Clear();
                return sols;
            }
        }
        /// <summary>
        /// Устанавливает список проксей на проверку
        /// </summary>
        /// <param name="newTasks">Новые задачи</param>
        public void SetTasks(List<ProxyData> newTasks)
        {
            lock (mTasks)
            {
                // An empty list returns early and does not reset the idle timer read by
                // CheckRelaxThread.
                if (newTasks.Count == 0)
                {
                    return;
                }
                // Each non-empty batch restarts the idle period measured by CheckRelaxThread.
                lastTaskUpdateTime = DateTime.Now;
                // The input is copied before it is enqueued, so the caller's list is only read
                // once here.
                List<ProxyData> tmpList = new List<ProxyData>(newTasks);
                foreach (var tmpTask in tmpList)
                {
                    mTasks.Enqueue(tmpTask);
                }
            }
        }
        /// <summary>
        /// Устанавливает правила проверки
        /// </summary>
        /// <param name="rules">Новые правила</param>
        public void SetCheckRules(List<CheckRuleData> rules)
        {
            // Rules are replaced in place, so the list returned by Rules() stays the one that is
            // used; a null argument keeps the old rules.
            lock (mRules)
            {
                if (rules == null) { return; }
                mRules.Clear();
                mRules.AddRange(rules);
            }
        }
        /// <summary>
        /// Устанавливает настройки
        /// </summary>
        /// <param name="settings">Новые настройки</param>
        public void SetSettings(CheckingProcessorSettings settings)
        {
            // Replaces the whole settings object; the lock covers only the assignment.
            lock (mCPSettingsLock)
            {
                mCPSettings = settings;
            }
            // A ThreadCount of 0 drops every queued task.
            if (mCPSettings.ThreadCount == 0)
            {
                mTasks.Clear();
            }
        }
        #endregion
        #region Инициализация
        #region Поля экземпляра
        /// <summary>
        /// Состояние обработчика
        /// </summary>
        private CheckingProcessorState mCPState = new CheckingProcessorState();
        /// <summary>
        /// Настройки обработчика
        /// </summary>
        private CheckingProcessorSettings mCPSettings;
        /// <summary>
        /// Guards only the assignment in SetSettings.
        /// </summary>
        private readonly object mCPSettingsLock = new object();
        /// <summary>
        /// Задачи на проверку
        /// </summary>
        private Queue<ProxyData> mTasks = new Queue<ProxyData>();
        /// <summary>
        /// Правила проверки
        /// </summary>
        List<CheckRuleData> mRules = new List<CheckRuleData>();
        /// <summary>
        /// Решения задач
        /// </summary>
        private Queue<ProxyData> mSolutions = new Queue<ProxyData>();
        /// <summary>
        /// When set, the next GetState starts from a random address; GetState clears it after its
        /// first check.
        /// </summary>
        private bool mUseRandomScript;
        /// <summary>
        /// Index into ScriptAddressList of the address last found to work; GetState corrects it
        /// when it is out of range.
        /// </summary>
        private int mCurrentScriptIndex;
        #region Поля для рестарта обработчика
        /// <summary>
        /// Set through ParentId; null when that process could not be found.
        /// </summary>
        private Process mParentProcess;
        private int mPid;
        private string mPath;
        #endregion Поля для рестарта обработчика
        #region HttpReq
        private string htmlContent;
        private string _http;
        private bool httpWebReqHasExc = false;
        /// <summary>
        /// Starts at construction, so a process that never receives tasks is still killed after
        /// RelaxTimeout.
        /// </summary>
        private DateTime lastTaskUpdateTime = DateTime.Now;
        #endregion HttpReq
        #endregion Поля экземпляра
        #endregion Инициализация
        #region Запуск
        /// <summary>
        /// Инициализирует сервис
        /// </summary>
        /// <returns>Интерфейс сервиса или null</returns>
        public static ICheckingInteraction Init(int id, int index)
        {
            // Creates the service host, links its singleton to a new CheckingInstance and starts
            // the stream; any failure is logged and the process is killed.
            try
            {
                string name = "";
                Global.WcfHelpers.HostInfo info = new Global.WcfHelpers.HostInfo();
                info.HostObj = new CheckingProcessor();
                name = "Local";
                // The pipe address and endpoint name carry the index, so several checkers can run
                // side by side on one machine.
                info.HostAdresses = new[] { new Uri("net.pipe://localhost/DllCheckingProcessor" + index) };
                info.HostType = typeof(CheckingProcessor);
                info.EndPointAdresses = new[] { name + "CheckingProcessor" + index };
                info.EndPointType = typeof(ICheckingProcessor);
                // Close, receive and send timeouts are all 20 minutes.
                info.CloseTimeout = new TimeSpan(0, 20, 0);
                info.ReceiveTimeout = new TimeSpan(0, 20, 0);
                info.SendTimeout = new TimeSpan(0, 20, 0);

                System.ServiceModel.ServiceHost serviceHost = null;
                System.ServiceModel.NetNamedPipeBinding EndPointBind = null;
                // CreateHost fills serviceHost and EndPointBind through ref; a false result is
                // turned into the exception below.
                if (Global.WcfHelpers.WcfHelper.CreateHost(ref serviceHost, ref EndPointBind, info))
                {
                    // The parent id is stored only when it names a different process than this
                    // one.
                    if (id != System.Diagnostics.Process.GetCurrentProcess().Id)
                    {
                        ((CheckingProcessor)serviceHost.SingletonInstance).ParentId = id;
                    }
                    // The CheckingInstance gets the host's singleton, so it shares the queues,
                    // rules and settings that WCF clients change.
                    MyInstance = new CheckingInstance(MyStream, (CheckingProcessor)serviceHost.SingletonInstance);
                    // Starts the stream on an STA thread with Methods.MethodCheck as its work
                    // method.
                    MyStream.StartStream(MyInstance, Methods.MethodCheck, null, true, ApartmentState.STA, 65536);
                    return MyInstance;
                }
                throw new System.Exception("Can't start CheckingProcessor ServiceHost");
            }
            catch (Exception exc)
            {
                // Logs the exception and then each inner exception in turn, all at Fatal level,
                // before ending the process.
                string error = string.Format("Произошла непредвиденная ошибка || Message: {0} | Stack: {1}", exc.Message, exc.StackTrace);
                {
                    NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
                    logger.Fatal(error);
                    Exception exc2 = exc.InnerException;
                    while (exc2 != null)
                    {
                        error = string.Format("Произошла непредвиденная ошибка || Message: {0} | Stack: {1}", exc2.Message, exc2.StackTrace);
                        logger.Fatal(error);
                        exc2 = exc2.InnerException;
                    }
                    error = string.Format("Работа программы останавливается, если вы получили это сообщение, обратитесь в техподдержку");
                    logger.Fatal(error);
                }
                // Start-up failure ends the whole process instead of handing the caller a
                // half-built service.
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
                proc.Kill();
            }
            return null;
        }

        #endregion

    }
    #endregion
}
