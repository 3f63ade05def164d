/*
 * Runs proxy checks in repeated passes: each Main call moves queued proxy tasks from the processor
 * into ProxyStateContainer objects, up to the configured thread count, and advances them. The
 * actual requests are handed off through the interaction methods. WaitForResults raises
 * tasksReady, the other side collects the work with GetTasks, and it releases the wait with
 * UpdateResults(true). GetChannelState uses the same handshake through GetChannel and
 * UpdateResults(false). Finished containers go to the processor's Solutions queue. The lock on
 * processor.Tasks() guards the task queue and the clear flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonTypes;
using NLog;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;
using CyneRex.InterfacesLibrary.ProjectModel.Collections.WebStorage;
using CyneRex.InterfacesLibrary.ProjectModel.Enums;
using CyneRex.InterfacesLibrary.ProjectModel.Interfaces;
using CyneRex.StreamManager;

namespace DllCheckingProcessor.Checking
{
    public partial class CheckingInstance : BaseStream, ICheckingInteraction
    {
        #region Static

        static CheckingInstance()
        {
            logger = LogManager.GetCurrentClassLogger();
            random = new Random();
        }

        #endregion
        
        #region Data

        public string StaticFileAddress
        {
            // The path is built with a backslash separator under FolderPathWebInterface, and every
            // new container receives it as AddressFile.
            get => $@"{FolderPathWebInterface}\black_list.txt";
        }

        public string StaticBanAddress
        {
            get => $@"{FolderPathWebInterface}\init-script\{PluginPath}";
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Counts only containers that are not yet done, while AllTaskSize counts all of them.
        /// </summary>
        public int WorkSize
        {
            get => containers.Count(p => !p.IsDone());
        }

        public int AllTaskSize
        {
            get => containers.Count;
        }

        public bool IsCanWork { get; set; }

        /// <summary>
        /// Setting true only takes effect while containers exist, and setting false always resets
        /// the flag. For example, with 0 containers, assigning true leaves clearTasks false.
        /// </summary>
        public bool IsClearTasks
        {
            get => clearTasks;
            set
            {
                lock (processor.Tasks())
                {
                    if (containers.Count > 0 && value)
                        clearTasks = true;
                    else if (!value)
                        clearTasks = false;
                }
            }
        }

        #endregion

        #region Work

        protected override void Prepearing() => taskQueue.Enqueue(new object());

        /// <summary>
        /// Each pass runs at lowest priority after a random 1–2 second pause, and it exits early
        /// when stopped or not allowed to work.
        /// </summary>
        protected override void Main()
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            Thread.Sleep(Rnd.Next(1000, 2000));

            if (isStop)
                return;

            if (!IsCanWork)
                return;

            lock (processor.Tasks())
            {
                //проверки
                if (processor.Tasks().Count == 0 && containers.Count == 0) return;

                // Clones give this pass a fixed copy of settings and state, even if the processor
                // changes them meanwhile.
                settings = (CheckingProcessorSettings) processor.CpSettings().Clone();
                state = (CheckingProcessorState) processor.CpState().Clone();
                rules = processor.Rules();

                // A thread count of zero returns every container's data to the task queue and
                // drops all containers. The nested lock on the same queue is reentrant.
                if (settings.ThreadCount == 0)
                {
                    foreach (ProxyStateContainer container in containers)
                    {
                        lock (processor.Tasks())
                        {
                            processor.Tasks().Enqueue(container.Data);
                        }
                    }

                    containers.Clear();
                    return;
                }

                //настройка всех параметров
                ProxyStateContainer.CpSettings = settings;
                // These values are static, so all containers share the settings, state and rules
                // of the latest pass.
                ProxyStateContainer.CpState = state;
                ProxyStateContainer.CheckRules = rules;
                // Fills free slots only. With ThreadCount 5, 3 containers and 10 queued tasks, 2
                // tasks are dequeued and started with Next().
                while (processor.Tasks().Count > 0 && containers.Count < settings.ThreadCount)
                {
                    ProxyStateContainer container = new ProxyStateContainer();

                    container.Data = processor.Tasks().Dequeue();
                    container.AddressHttp = state.CurrentScriptAddressHttp;
                    container.AddressHttps = state.CurrentScriptAddressHttps;
                    container.AddressFile = StaticFileAddress;
                    container.AddressBan = container.Data.Settings.AddressBan;

                    containers.Add(container);

                    container.Next();
                }
            }

            if (isStop)
                return;

            // A pending clear request is honored both before and after processing, and it discards
            // the containers' data.
            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }

            ProcessContainers();

            if (IsClearTasks)
            {
                containers.Clear();
                IsClearTasks = false;
            }

            // Only done containers whose IsMayWork holds are stamped and moved to solutions. Other
            // done containers stay in the list.
            List<ProxyStateContainer> clearProxies = new List<ProxyStateContainer>();
            Queue<ProxyData> solutions = processor.Solutions();

            lock (solutions)
            {
                foreach (ProxyStateContainer container in containers)
                {
                    if (!container.IsDone())
                        continue;

                    if (container.IsMayWork(DateTime.Now))
                    {
                        container.Data.UsingData.LastCheckTime = DateTimeUtil.ConvertToUint64(DateTime.Now);
                        solutions.Enqueue(container.Data);
                        clearProxies.Add(container);
                    }
                }
            }

            // Removal happens after the enumeration, so the list is not modified inside the
            // foreach.
            try
            {
                foreach (ProxyStateContainer container in clearProxies)
                    containers.Remove(container);
            }
            catch (Exception ex)
            {
                logger.Debug("{0} {1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Collects the curl of each ready container, waits for results, and then analyzes and
        /// advances the same containers using the time recorded for each one.
        /// </summary>
        private void ProcessContainers()
        {
            curlWrappers.Clear();
            timestamps.Clear();

            foreach (ProxyStateContainer container in containers)
            {
                // Added before the IsDone skip, so timestamps[i] stays aligned with containers[i]
                // in the second loop.
                timestamps.Add(DateTime.Now);

                if (container.IsDone())
                    continue;

                if (container.IsMayWork(timestamps.Last()))
                    curlWrappers.Add(container.Curl);
            }

            if (curlWrappers.Count > 0)
                WaitForResults();

            for (int i = 0; i < containers.Count; i++)
            {
                ProxyStateContainer container = containers[i];
                DateTime time = timestamps[i];

                if (container.IsDone())
                    continue;

                if (!container.IsMayWork(time))
                    continue;

                container.Analize();
                container.Next();
            }
        }

        /// <summary>
        /// Blocks, polling once per second, until UpdateResults(true) is called.
        /// </summary>
        private void WaitForResults()
        {
            resultsUpdated = false;
            tasksReady = true;

            while (!resultsUpdated)
                Thread.Sleep(1000);
        }

        #endregion

        #region Interaction

        /// <summary>
        /// Publishes the address for GetChannel, then blocks until UpdateResults(false) sets
        /// isChecked. It returns the shared channelState object.
        /// </summary>
        public ChannelState GetChannelState(string address)
        {
            channelAddress = address;
            isChecked = false;
            addressChanged = true;

            while (!isChecked)
                Thread.Sleep(1000);

            return channelState;
        }

        /// <summary>
        /// Hands out curlWrappers once per WaitForResults call, and later calls get an empty list.
        /// The returned list is the same instance that the next pass clears.
        /// </summary>
        public List<CurlWrapper> GetTasks()
        {
            if (tasksReady)
            {
                tasksReady = false;
                return curlWrappers;
            }

            return new List<CurlWrapper>();
        }

        /// <summary>
        /// True releases WaitForResults and false releases GetChannelState.
        /// </summary>
        public void UpdateResults(bool check)
        {
            if (check)
                resultsUpdated = true;
            else
                isChecked = true;
        }

        /// <summary>
        /// The address is cleared unless a new one is pending, so each address set by
        /// GetChannelState is delivered once.
        /// </summary>
        public ChannelState GetChannel()
        {
            channelState.Address = string.Empty;

            if (addressChanged)
            {
                addressChanged = false;
                channelState.Address = channelAddress;
            }

            return channelState;
        }

        public string GetParentPath() => processor.GetParentPath();

        public int GetParentId() => processor.GetParentId();

        public bool IsReady() => !string.IsNullOrEmpty(processor.GetParentPath());

        /// <summary>
        /// Uses MaxCheckProcCount, not the ThreadCount that limits the container count.
        /// </summary>
        public int GetThreadCount() => processor.CpSettings().MaxCheckProcCount;

        #endregion
    }
}
