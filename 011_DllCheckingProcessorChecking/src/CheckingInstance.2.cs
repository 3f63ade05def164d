/*
 * Runs a background loop that moves proxy check tasks from the processor's shared queue into
 * in-flight containers, advances each container through its stages, and passes finished ones to
 * the processor's solutions queue. The network work is handed to an outside caller through polled
 * flags. StepTasks collects curl wrappers, and WaitResults raises isTasksReady and blocks until
 * UpdateResults(true). The caller takes the list once through GetTasks. Channel requests use a
 * second handshake: GetChannelState blocks until UpdateResults(false), and GetChannel hands the
 * requested address out once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonTypes;
using CyneRex.StreamManager;

#region LogsAlias

using NLog;

#endregion

namespace DllCheckingProcessor.Checking
{
    /// <summary>
    /// Класс - исполнитель проверки прокси
    /// </summary>
    public partial class CheckingInstance : BaseStream, ICheckingInteraction
    {
        private static readonly Random random = new Random();
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private ICheckingProcessor processor;
        /// <summary>
        /// In-flight containers; Main never adds more than settings.ThreadCount of them, and
        /// finished ones stay until IsMayWork lets them go to solutions.
        /// </summary>
        private readonly List<ProxyStateContainer> containers = new List<ProxyStateContainer>();
        private readonly List<CurlWrapper> curlTasks = new List<CurlWrapper>();
        /// <summary>
        /// One timestamp per container at the same index, so the second pass in StepTasks re-tests
        /// IsMayWork with the same moment used when the curl list was built.
        /// </summary>
        private readonly List<DateTime> checkTimes = new List<DateTime>();
        private readonly ChannelState channelState = new ChannelState();
        private string channelAddress;
        private bool isCanWork;
        private bool isClearTasks;
        private bool isResultsReady;
        private bool isTasksReady;
        private bool isChannelFree;
        private bool isChannelRequested;

        public string StaticFileAddress
        {
            get { return "http://static.example/file"; }
        }

        public string StaticBanAddress
        {
            get { return "http://static.example/ban"; }
        }

        /// <summary>
        /// Counts only unfinished containers, while AllTaskSize also includes finished ones still
        /// waiting to be handed over.
        /// </summary>
        public int WorkSize { get { return containers.Count(p => p.IsDone() == false); } }

        public int AllTaskSize { get { return containers.Count; } }

        public bool IsCanWork
        {
            get { return isCanWork; }
            set { isCanWork = value; }
        }

        public bool IsClearTasks
        {
            get { return isClearTasks; }
            set
            {
                // Locks the same task queue object that Main locks while filling containers.
                // Setting true has effect only while containers exist, and setting false always
                // resets the flag.
                lock (processor.Tasks())
                {
                    if (containers.Count > 0 & value)
                    {
                        isClearTasks = true;
                    }
                    if (value == false)
                    {
                        isClearTasks = false;
                    }
                }
            }
        }

        protected override void Prepearing()
        {
            // Puts a single placeholder object into the base class's taskQueue.
            taskQueue.Enqueue(new object());
        }

        protected override void Main()
        {
            System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Lowest;
            System.Threading.Thread.Sleep(Rnd.Next(1000, 2000));
            if (isStop) { return; }
            if (IsCanWork == false) { return; }
            var fullTask = processor.Tasks();
            lock (fullTask)
            {
                // With nothing queued and nothing in flight, the pass returns without changing any
                // state.
                if (processor.Tasks().Count == 0 && containers.Count == 0)
                {
                    return;
                }
                // 0. get data from controller
                var settings = (CheckingProcessorSettings)processor.CpSettings().Clone();
                // The pass works from clones of the settings and state taken under the lock.
                var state = (CheckingProcessorState)processor.CpState().Clone();
                var rules = processor.Rules();
                // 0.2. check clear stack
                if (settings.ThreadCount == 0)
                {
                    // A ThreadCount of zero drains the instance: each container's Data goes back
                    // into the processor queue, and the container list is emptied. The nested lock
                    // on the same object is re-entrant for the thread that already holds it.
                    foreach (var item in containers)
                    {
                        lock (processor.Tasks())
                        {
                            processor.Tasks().Enqueue(item.Data);
                        }
                    }
                    containers.Clear();
                    return;
                }
                // 0.0 update settings
                ProxyStateContainer.CpSettings = settings;
                ProxyStateContainer.CpState = state;
                ProxyStateContainer.CheckRules = rules;
                // Fills up to the thread count. For example, with ThreadCount 10, 7 containers and
                // 5 queued tasks, 3 are dequeued and 2 stay in the queue.
                while (processor.Tasks().Count > 0 && containers.Count < settings.ThreadCount)
                {
                    ProxyStateContainer psc = new ProxyStateContainer();
                    // 1. generate
                    psc.Data = processor.Tasks().Dequeue();
                    psc.AddressHttp = state.CurrentScriptAddressHttp;
                    psc.AddressHttps = state.CurrentScriptAddressHttps;
                    psc.AddressFile = StaticFileAddress;
                    psc.AddressBan = psc.Data.Settings.AddressBan;
                    containers.Add(psc);
                    // 2. send -> take to send in control flow
                    psc.Next();
                }
            }
            // 3. check abort signal
            if (isStop) { return; }
            // The clear request is checked both before and after StepTasks, because StepTasks can
            // block in WaitResults while IsClearTasks is set through the public setter.
            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }
            StepTasks(); // select done tasks
            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }
            // Finished containers whose IsMayWork passes for the current time get LastCheckTime
            // stamped and go to solutions under its lock. They are collected here and removed
            // after the loop, because removing from the list being enumerated would throw.
            var doneTasks = new List<ProxyStateContainer>();
            var solutions = processor.Solutions();
            lock (solutions)
            {
                foreach (var item in containers)
                {
                    if (item.IsDone() == false) { continue; }
                    if (item.IsMayWork(DateTime.Now) == false) { continue; }
                    item.Data.UsingData.LastCheckTime = DateTimeUtil.ConvertToUint64(DateTime.Now);
                    solutions.Enqueue(item.Data);
                    doneTasks.Add(item);
                }
            }
            try
            {
                foreach (var item in doneTasks)
                {
                    containers.Remove(item);
                }
            }
            catch (Exception ex)
            {
                Log.Debug("Main: {0} {1}", ex.Message, ex.StackTrace);
            }
        }

        private void StepTasks()
        {
            //простой алгоритм фильтрации
            curlTasks.Clear();
            checkTimes.Clear();
            // The timestamp is added before the skip checks, so checkTimes stays index-aligned
            // with containers even for skipped entries.
            foreach (ProxyStateContainer psc in containers)
            {
                checkTimes.Add(DateTime.Now);
                if (psc.IsDone()) { continue; }
                if (psc.IsMayWork(checkTimes.Last()) == false) { continue; }
                curlTasks.Add(psc.Curl);
            }
            // Blocks for results only when at least one curl task was collected.
            if (curlTasks.Count > 0)
            {
                WaitResults();
            }
            // The second pass analyses and advances only those containers that passed both checks
            // in the first pass, using the stored time.
            for (int i = 0; i < containers.Count; i++)
            {
                var curTask = containers[i];
                var checkTime = checkTimes[i];
                if (curTask.IsDone()) { continue; }
                if (curTask.IsMayWork(checkTime) == false) { continue; }
                curTask.Analize();
                curTask.Next();
            }
        }

        /// <summary>
        /// ожидание готовности (для большей производительности)
        /// </summary>
        private void WaitResults()
        {
            // isResultsReady is reset before isTasksReady is raised, so a true left from an
            // earlier round cannot end this wait early.
            isResultsReady = false;
            isTasksReady = true;
            while (isResultsReady == false)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Запросить канал для работы потока (проверки)
        /// </summary>
        /// <param name="address">адрес : http:ip:port@user:password </param>
        /// <returns></returns>
        public ChannelState GetChannelState(string address)
        {
            // Publishes the address for GetChannel and polls once per second until
            // UpdateResults(false) marks the channel free. It then returns the shared channelState
            // object.
            channelAddress = address;
            isChannelFree = false;
            isChannelRequested = true;
            while (isChannelFree == false) { System.Threading.Thread.Sleep(1000); }
            return channelState;
        }

        /// <summary>
        /// Альтернатива событию: метод запроса заданий
        /// </summary>
        /// <returns></returns>
        public List<CurlWrapper> GetTasks()
        {
            // Hands out the collected list once per WaitResults round; later calls get an empty
            // list until the next round.
            if (isTasksReady)
            {
                isTasksReady = false;
                return curlTasks;
            }
            return new List<CurlWrapper>();
        }

        /// <summary>
        /// метод подтверждения готовности результатов
        /// </summary>
        /// <param name="check"> true - доступно </param>
        public void UpdateResults(bool check)
        {
            // true ends the wait in WaitResults, and false ends the wait in GetChannelState.
            if (check)
            {
                isResultsReady = true;
                return;
            }
            isChannelFree = true;
        }

        /// <summary>
        /// Закрыть канал потока (проверки)
        /// </summary>
        /// <returns></returns>
        public ChannelState GetChannel()
        {
            // Returns an empty address unless a request is pending, and consumes the request so
            // the address is returned only once.
            channelState.Address = string.Empty;
            if (isChannelRequested)
            {
                isChannelRequested = false;
                channelState.Address = channelAddress;
            }
            return channelState;
        }

        /// <summary>
        /// Запросить родительский процесс
        /// </summary>
        /// <returns></returns>
        public string GetParentPath()
        {
            return processor.GetParentPath();
        }

        /// <summary>
        /// Запросить ID родителя
        /// </summary>
        /// <returns></returns>
        public int GetParentId()
        {
            return processor.GetParentId();
        }

        /// <summary>
        /// Метод для проверки готовности задачника управления
        /// </summary>
        /// <returns>true: выполнил всю инициализацию и принимает запросы</returns>
        public bool IsReady()
        {
            // Ready means the processor reports a non-empty parent path.
            return string.IsNullOrEmpty(processor.GetParentPath()) == false;
        }

        /// <summary>
        /// возвращает количество запущенных потоков
        /// </summary>
        /// <returns></returns>
        public int GetThreadCount()
        {
            // Reports the configured MaxCheckProcCount setting, not a count taken from the
            // containers.
            return processor.CpSettings().MaxCheckProcCount;
        }

    }
}
