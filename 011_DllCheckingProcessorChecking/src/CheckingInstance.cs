/*
 * Runs one checking cycle per call to Main, pulling ProxyData items from the parent's task queue
 * into up to Settings.ThreadCount ProxyStateContainer objects, advancing them, and pushing
 * finished ones into the parent's solutions queue. Network work is handed to another party through
 * polled flags: UpdateContainers collects each ready container's Curl, WaitForResults blocks until
 * that party has fetched them with GetTasks and called UpdateResults(true), and only then are the
 * containers analysed and stepped. GetChannelState uses the same pattern with GetChannel and
 * UpdateResults(false). Main and the handshake methods must run on different threads, since each
 * waiting side sleeps in one-second steps until the other flips its flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CommonTypes;
using NLog;

namespace DllCheckingProcessor.Checking
{
    public partial class CheckingInstance : CyneRex.StreamManager.BaseStream, ICheckingInteraction
    {
        static CheckingInstance()
        {
            logger                  = LogManager.GetCurrentClassLogger();
            random                  = new Random();
        }

        public string       StaticFileAddress           { get { return "Output\\proxy.txt"; } }
        public string       StaticBanAddress            { get { return "Output\\ban.txt"; } }

        /// <summary>
        /// Counts containers still in progress; AllTaskSize also counts finished ones not yet moved
        /// to solutions.
        /// </summary>
        public int          WorkSize                    { get { return containers.Where(p => !p.IsDone()).Count(); } }
        public int          AllTaskSize                 { get { return containers.Count; } }

        public bool         IsCanWork                   { get; set; }  = true;
        public bool         IsClearTasks
        {
            get 
            {
                return isClearTasks;
            }

            set
            {
                Queue<ProxyData> tasks;

                // Taken under the parent's task-queue lock, the same object Main locks while
                // filling containers, so a clear request is not recorded while containers are
                // being created.
                lock (tasks = parent.Tasks())
                {
                    // A request to clear is only recorded when there is something to clear; with
                    // no containers, setting true leaves the flag false.
                    if (containers.Count > 0 && value)
                    {
                        isClearTasks = true;
                    }

                    if (!value)
                    {
                        isClearTasks = false;
                    }
                }
            }
        }

        protected override void Prepearing()
        {
            taskQueue.Enqueue(new object());
        }

        protected override
        void Main()
        {
            List<ProxyStateContainer>   deadContainers;
            Queue<ProxyData>            solutions;
            Queue<ProxyData>            tasks;
            bool                        lockTaken = false;

            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            Thread.Sleep(Rnd.Next(1000, 2000));

            if (isStop)
            {
                return;
            }

            if (!IsCanWork)
            {
                return;
            }

            tasks           = parent.Tasks();

            try
            {
                // The task queue stays locked while the settings snapshot is taken and containers
                // are filled; the early return below still releases it through the finally block.
                Monitor.Enter(tasks, ref lockTaken);

                if (parent.Tasks().Count == 0 && containers.Count == 0)
                {
                    return;
                }

                // This cycle works on clones of the parent's settings and state, which are also
                // handed to every container through the static fields set below.
                Settings            = (CheckingProcessorSettings)((parent as ICheckingProcessor).CpSettings()).Clone();
                State               = (CheckingProcessorState)((parent as ICheckingProcessor).CpState()).Clone();
                rules               = parent.Rules();

                // A thread count of zero stops checking: every unfinished item goes back to the
                // parent's task queue and the containers are dropped.
                if (Settings.ThreadCount == 0)
                {
                    foreach (var p in containers)
                    {
                        lock (parent.Tasks())
                        {
                            parent.Tasks().Enqueue(p.Data);
                        }
                    }

                    containers.Clear();
                    return;
                }

                ProxyStateContainer.CpSettings      = Settings;
                ProxyStateContainer.CpState         = State;
                ProxyStateContainer.CheckRules      = rules;

                // Tops containers up to ThreadCount. For example, with ThreadCount 10, three live
                // containers and 20 queued items, seven items are dequeued and each container is
                // started with Next.
                while (parent.Tasks().Count > 0 && containers.Count < Settings.ThreadCount)
                {
                    ProxyStateContainer container       = new ProxyStateContainer();

                    container.Data                      = parent.Tasks().Dequeue(); 
                    container.AddressHttp               = State.CurrentScriptAddressHttp;
                    container.AddressHttps              = State.CurrentScriptAddressHttps;
                    container.AddressFile               = StaticFileAddress;
                    container.AddressBan                = container.Data.Settings.AddressBan;

                    containers.Add(container);
                    container.Next();
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(tasks);
            }
                
            if (isStop)
            {
                return;
            }

            // Checked both before and after UpdateContainers because that call can block for a
            // long time in WaitForResults, during which a clear may be requested.
            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }

            UpdateContainers();

            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }

            deadContainers          = new List<ProxyStateContainer>();
            solutions               = parent.Solutions();
            lockTaken               = false;

            try
            {
                Monitor.Enter(solutions, ref lockTaken);

                foreach (var p in containers)
                {
                    // A container leaves only when it is done and IsMayWork allows it now; it is
                    // stamped with the check time and queued as a solution.
                    if (p.IsDone() && p.IsMayWork(DateTime.Now))
                    {
                        p.Data.UsingData.LastCheckTime = DateTimeUtil.ConvertToUint64(DateTime.Now);
                        solutions.Enqueue(p.Data);
                        deadContainers.Add(p);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(solutions);
            }

            // Removal happens after the loop because changing the list while enumerating it would
            // throw.
            try
            {
                foreach (var f in deadContainers)
                {
                    containers.Remove(f);
                }
            }
            catch (Exception e)
            {
                logger.Debug(e.Message, e.StackTrace);
            }
        }
        
        /// <summary>
        /// thingTime gets one timestamp per container, including finished ones, so thingTime[i]
        /// always matches containers[i] in the second loop, and each container is judged by the
        /// same moment in both passes.
        /// </summary>
        void                        UpdateContainers()
        {
            tasksQueueResult.Clear();
            thingTime.Clear();

            foreach (var p in containers)
            {
                thingTime.Add(DateTime.Now);

                if (p.IsDone())
                {
                    continue;
                }

                if (p.IsMayWork(thingTime.Last()))
                {
                    tasksQueueResult.Add(p.Curl);
                }
            }

            // Blocks only when at least one Curl is waiting; otherwise the analysis loop runs
            // straight away and skips every container because none qualified.
            if (tasksQueueResult.Count > 0)
            {
                WaitForResults();
            }

            for (int i = 0; i < containers.Count; i++)
            {
                ProxyStateContainer container   = containers[i];
                DateTime            time        = thingTime[i];

                if (container.IsDone() || !container.IsMayWork(time))
                {
                    continue;
                }

                container.Analize();
                container.Next();
            }
        }

        /// <summary>
        /// disposePass is reset before isResultsReady is raised so that a previous
        /// UpdateResults(true) cannot release this wait early.
        /// </summary>
        void                        WaitForResults()
        {
            disposePass     = false;
            isResultsReady  = true;

            while (!disposePass)
            {
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Publishes the address for GetChannel and sleeps until UpdateResults(false) sets
        /// flipPass, then returns the shared currentChannel object.
        /// </summary>
        public ChannelState         GetChannelState(string address)
        {
            channelAddress  = address;
            flipPass        = false;
            doPass          = true;

            while (!flipPass)
            {
                Thread.Sleep(1000);
            }

            return currentChannel;
        }

        /// <summary>
        /// Hands over tasksQueueResult itself, not a copy, and only once per WaitForResults; later
        /// calls get a new empty list until the next batch is raised.
        /// </summary>
        public List<CurlWrapper>    GetTasks()
        {
            List<CurlWrapper>       resultTasks;

            if (isResultsReady)
            {
                isResultsReady = false;
                resultTasks = tasksQueueResult;
            }
            else
            {
                resultTasks = new List<CurlWrapper>();
            }

            return resultTasks;
        }

        public void                 UpdateResults(bool check)
        {
            if (check)
            {
                disposePass = true;
            }
            else
            {
                flipPass = true;
            }
        }

        /// <summary>
        /// Returns the same currentChannel object each time; its Address is empty unless
        /// GetChannelState has a request pending, which this call consumes by clearing doPass.
        /// </summary>
        public ChannelState         GetChannel()  
        {
            currentChannel.Address = string.Empty;

            if (doPass)
            {
                doPass = false;
                currentChannel.Address = channelAddress;
            }

            return currentChannel;
        }

        public string               GetParentPath()
        {
            return parent.GetParentPath();
        }
        
        public int                  GetParentId()
        {
            return parent.GetParentId();
        }

        /// <summary>
        /// Ready means the parent reports a non-empty path.
        /// </summary>
        public bool                 IsReady()
        {
            return !string.IsNullOrEmpty(parent.GetParentPath());
        }

        /// <summary>
        /// Reads MaxCheckProcCount from the parent's live settings, not from the snapshot taken in
        /// Main.
        /// </summary>
        public int                  GetThreadCount()
        {
            return (parent as CommonTypes.ICheckingProcessor).CpSettings().MaxCheckProcCount;
        }
    }
}
