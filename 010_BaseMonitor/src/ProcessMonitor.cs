using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Global;
using NLog;

namespace BaseMonitor
{
    /// <summary>
    /// Периодически проверяет процессы на превышение допустимой нагрузки.
    /// Если какой-то процесс имеет среднюю нагрузку выше 75 процентов одного ядра за период maxTimeout, то для него будет вызван метод с аргументом Pid процесса.
    /// </summary>
    public class ProcessMonitor
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lazy gives one instance, created on first use.
        /// </summary>
        private static readonly Lazy<ProcessMonitor> _instance =
            new Lazy<ProcessMonitor>(() => new ProcessMonitor());

        /// <summary>
        /// Делегат для метода, который вызывается при большой нагрузке на процесс
        /// </summary>
        /// <param name="processId">айди процесса</param>
        public delegate void ProcessKillMethod(int processId);

        private Timer _timer;

        private readonly Dictionary<string, ProcessKillMethod> _processes = new Dictionary<string, ProcessKillMethod>();

        private readonly ConcurrentDictionary<int, Queue<float>> _cpuUsage =
            new ConcurrentDictionary<int, Queue<float>>();

        private readonly ConcurrentDictionary<int, Tuple<TimeSpan, DateTime>> _timings =
            new ConcurrentDictionary<int, Tuple<TimeSpan, DateTime>>();

        private readonly List<int> _ignorePids = new List<int>();


        private ProcessMonitor()
        {
            _isInit = false;
        }

        /// <summary>
        /// Singleton объект монитора
        /// </summary>
        public static ProcessMonitor Instance => _instance.Value;

        /// <summary>
        /// Добавить pid процессов, которые не нужно отслеживать
        /// </summary>
        /// <param name="pids"></param>
        public void AddIgnorePids(IEnumerable<int> pids)
        {
            lock (this)
            {
                foreach (int p in pids)
                {
                    if (!_ignorePids.Contains(p))
                    {
                        _ignorePids.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Убрать pid процессов из списка игнорируемых
        /// </summary>
        /// <param name="pids"></param>
        public void RemoveIgnorePids(IEnumerable<int> pids)
        {
            lock (this)
            {
                foreach (int p in pids)
                {
                    if (_ignorePids.Contains(p))
                    {
                        _ignorePids.Remove(p);
                    }
                }
            }
        }

        /// <summary>
        /// Добавить процессы для отслеживания
        /// </summary>
        /// <param name="processes"></param>
        public void AddProcesses(Dictionary<string, ProcessKillMethod> processes)
        {
            lock (this)
            {
                foreach (KeyValuePair<string, ProcessKillMethod> pair in processes)
                {
                    if (!_processes.ContainsKey(pair.Key))
                    {
                        _processes.Add(pair.Key, pair.Value);
                    }
                    else
                    {
                        // A name that is already registered has its kill method replaced.
                        _processes[pair.Key] = pair.Value;
                    }
                }
            }
        }

        private const int TIMER_CALLBACK_TIMEOUT = 5000;
        private const float DEFAULT_MAX_LOAD = 0.75f;

        private int _queueMaxSize;
        private int _maxTimeout;
        private int _waitTimeout;

        private bool _isInit;

        /// <summary>
        /// Задать параметры ProcessMonitor
        /// </summary>
        /// <param name="period">Максимальное время усреднения в миллисекундах</param>
        public void Init(int period)
        {
            lock (this)
            {
                _maxTimeout = period;
                _waitTimeout = GlobalSettings.Settings.ReadSetting<int>("ZenviRex", "Instance",
                    "high_priority_timeout"
                    , 3000);
                if (!_isInit)
                {
                    // The timer is created only once. Later Init calls update the period and wait
                    // time but do not start a second timer.
                    _timer = new Timer(TimerCallback, null, TIMER_CALLBACK_TIMEOUT, Timeout.Infinite);
                    _isInit = true;
                }
            }
        }

        private void TimerCallback(object state)
        {
            #region Debug settings

            // No sampling happens in these modes, and the timer is not re-armed.
            if (Variables.IsProjectMaker || Variables.IsCodeCreator)
            {
                return;
            }

            #endregion

            try
            {
                const int threadsCount = 1;
                Thread[] threads = new Thread[threadsCount];
                List<ConcurrentQueue<Process>> processesQueues = new List<ConcurrentQueue<Process>>();
                for (int i = 0; i < threadsCount; i++)
                {
                    processesQueues.Add(new ConcurrentQueue<Process>());
                }

                Queue<Process> queue = new Queue<Process>();
                List<int> ids = new List<int>();

                lock (this)
                {
                    // The window length is a count of timer ticks. With a 30000 ms period and 5000
                    // ms ticks it holds 6 samples. A period under 5000 gives 0, and since every
                    // new queue already holds one sample, no load check ever runs.
                    _queueMaxSize = _maxTimeout / TIMER_CALLBACK_TIMEOUT;
                    foreach (KeyValuePair<string, ProcessKillMethod> pair in _processes)
                    {
                        foreach (var p in Process.GetProcessesByName(pair.Key))
                        {
                            ids.Add(p.Id);
                            queue.Enqueue(p);
                        }
                    }
                }

                // With one thread this hands every process to that thread. The +1 only rounds up
                // when there are several threads.
                int processesPerThread = (queue.Count + 1) / threadsCount;
                foreach (var processesQueue in processesQueues)
                {
                    for (int i = 0; i < processesPerThread; i++)
                    {
                        if (queue.Count == 0)
                        {
                            break;
                        }

                        processesQueue.Enqueue(queue.Dequeue());
                    }
                }

                for (int i = 0; i < threadsCount; i++)
                {
                    var t = new Thread(CheckProcessesThread) {Name = "ProcessMonitor.CheckProcessesThread"};
                    t.Start(processesQueues[i]);
                    threads[i] = t;
                }

                for (int i = 0; i < threadsCount; i++)
                {
                    threads[i].Join();
                }

                #region Clear unnecessary data

                // A pid that was not found on this pass loses its history and timings, so a reused
                // pid starts clean.
                foreach (int key in _cpuUsage.Keys.Where(key => ids.All(id => key != id)).ToList())
                {
                    _cpuUsage.TryRemove(key, out _);
                    _timings.TryRemove(key, out _);
                }

                #endregion
            }
            catch (Exception)
            {
            }
            finally
            {
                // The timer is one-shot and is only re-armed here, after all worker threads have
                // joined. Ticks therefore never overlap, even when a pass runs longer than 5000
                // ms.
                _timer.Change(TIMER_CALLBACK_TIMEOUT, Timeout.Infinite);
            }
        }

        private void CheckProcessesThread(object processes)
        {
            var processesQueue = (ConcurrentQueue<Process>) processes;
            CheckProcesses(processesQueue);
        }

        private void CheckProcesses(ConcurrentQueue<Process> processes)
        {
            // A process that throws (access refused, or it exits during its check) is already
            // taken off the queue, so the outer loop goes on with the rest.
            while (!processes.IsEmpty)
            try
            {
                while (!processes.IsEmpty)
                {
                    processes.TryDequeue(out var p);

                    if (p != null)
                    {
                        lock (this)
                        {
                            // The ignore list is read under the same lock that AddIgnorePids and
                            // RemoveIgnorePids take.
                            if (_ignorePids.Contains(p.Id))
                            {
                                continue;
                            }
                        }

                        int pid = p.Id;

                        bool needKill = false;
                        if (!p.HasExited)
                        {
                            // Idle and BelowNormal processes are raised one step while they are
                            // sampled, then lowered again below. Higher classes are left as they
                            // are.
                            bool prioritySet = false;
                            switch (p.PriorityClass)
                            {
                                case ProcessPriorityClass.Idle:
                                    p.PriorityClass = ProcessPriorityClass.BelowNormal;
                                    prioritySet = true;
                                    break;
                                case ProcessPriorityClass.BelowNormal:
                                    p.PriorityClass = ProcessPriorityClass.Normal;
                                    prioritySet = true;
                                    break;
                            }

                            // Every watched process costs _waitTimeout of sleep on the single
                            // worker thread. A pass therefore takes at least process count times
                            // _waitTimeout, and the real gap between samples grows with it.
                            Thread.Sleep(_waitTimeout);

                            var initProcTime = TimeSpan.Zero;
                            var initTime = p.StartTime;
                            if (_timings.ContainsKey(pid))
                            {
                                var initTuple = _timings[pid];
                                initProcTime = initTuple.Item1;
                                initTime = initTuple.Item2;
                            }

                            var procTime = p.TotalProcessorTime;
                            var dtTime = DateTime.Now;

                            // Percent of the whole machine since the last sample, or since process
                            // start on the first pass. Example: 2400 ms of CPU over 6000 ms of
                            // wall time on 4 cores gives 2400/6000*100/4 = 10.
                            float usage = (float) ((procTime - initProcTime).TotalMilliseconds /
                                                   (dtTime - initTime).TotalMilliseconds * 100d /
                                                   Environment.ProcessorCount);

                            if (_timings.ContainsKey(pid))
                            {
                                _timings[pid] = new Tuple<TimeSpan, DateTime>(procTime, dtTime);
                            }
                            else
                            {
                                _timings.TryAdd(pid, new Tuple<TimeSpan, DateTime>(procTime, dtTime));
                            }

                            #region Fill cpu usage for process

                            // The queues inside _cpuUsage are plain Queue<float>. This lock covers
                            // the check, dequeue and enqueue as one step.
                            lock (_cpuUsage)
                            {
                                if (_cpuUsage.ContainsKey(pid))
                                {
                                    // The average is tested only once the window is full, which
                                    // takes _queueMaxSize samples. Until then a busy process is
                                    // never reported.
                                    if (_cpuUsage[pid].Count == _queueMaxSize)
                                    {
                                        // The limit is expressed in the same whole-machine percent
                                        // as the samples. 0.75 of one core on 4 cores is 0.75*25 =
                                        // 18.75.
                                        if (_cpuUsage[pid].Average() >
                                            DEFAULT_MAX_LOAD * (100f / Environment.ProcessorCount))
                                        {
                                            needKill = true;
                                            // The history is dropped on kill, so a process that
                                            // survives the kill method starts a fresh window. Its
                                            // _timings entry stays, so the next sample is measured
                                            // from this one.
                                            _cpuUsage.TryRemove(pid, out _);
                                        }
                                        else
                                        {
                                            _cpuUsage[pid].Dequeue();
                                            _cpuUsage[pid].Enqueue(usage);
                                        }
                                    }
                                    else
                                    {
                                        _cpuUsage[pid].Enqueue(usage);
                                    }
                                }
                                else
                                {
                                    _cpuUsage.TryAdd(pid, new Queue<float>(new[] {usage}));
                                }
                            }

                            if (prioritySet)
                            {
                                // This restores the class only if it still equals the raised
                                // value. A class changed by something else in the meantime is left
                                // alone.
                                switch (p.PriorityClass)
                                {
                                    case ProcessPriorityClass.Normal:
                                        p.PriorityClass = ProcessPriorityClass.BelowNormal;
                                        break;
                                    case ProcessPriorityClass.BelowNormal:
                                        p.PriorityClass = ProcessPriorityClass.Idle;
                                        break;
                                }
                            }

                            #endregion
                        }

                        // The kill method is looked up by the current process name. Nothing is
                        // invoked if that name is no longer registered.
                        if (needKill && _processes.ContainsKey(p.ProcessName))
                        {
                            _processes[p.ProcessName].Invoke(p.Id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Trace(ex, "Error in ProcessMonitor.CheckProcesses.");
            }
        }
    }
}
