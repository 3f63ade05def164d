using System;
using System.Collections.Generic;
using System.Threading;
using NLog;

namespace CyneRex.StreamManager
{
    /// <summary>
    /// A worker that runs on its own thread: Prepearing once, then Main over and over until it is
    /// stopped or aborted. Main runs while a task is queued: a task queued by Prepearing stays in
    /// the queue and keeps Main running; otherwise GetTaskByUserDefine is asked for one, which Main
    /// takes with GetTask. While IsPause is set Main is not run.
    /// </summary>
    public abstract class BaseStream
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        // Wait of an idle or paused loop before it looks again.
        private const int IdleSleepMs = 100;

        protected readonly Queue<object> taskQueue = new Queue<object>();

        protected volatile bool isStop;

        protected Random _rnd = new Random();

        private readonly StreamManager _parentStreamManager;
        private Thread _thread;

        protected BaseStream(StreamManager parentStreamManager)
        {
            _parentStreamManager = parentStreamManager;
        }

        public bool IsPause { get; set; }

        protected Random Rnd
        {
            get { return _rnd; }
            set { _rnd = value; }
        }

        /// <summary>
        /// Runs the loop on the calling thread and returns when the stream is stopped.
        /// </summary>
        public void Start()
        {
            _thread = Thread.CurrentThread;
            try
            {
                Prepearing();
                while (!isStop)
                {
                    if (IsPause || !HasTask())
                    {
                        Thread.Sleep(IdleSleepMs);
                        continue;
                    }

                    try
                    {
                        Main();
                    }
                    catch (Exception e) when (!(e is ThreadAbortException))
                    {
                        // One failed round does not end the stream.
                        Log.Error(e, "Error in {0}.Main", GetType().Name);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error in {0}.Prepearing", GetType().Name);
            }
            finally
            {
                _parentStreamManager?.Remove(this);
            }
        }

        /// <summary>
        /// The loop ends after the current Main.
        /// </summary>
        public void Stop()
        {
            isStop = true;
        }

        /// <summary>
        /// Ends the loop at once, aborting its thread.
        /// </summary>
        public void Abort()
        {
            isStop = true;
            var thread = _thread;
            if (thread != null && thread != Thread.CurrentThread && thread.IsAlive)
                thread.Abort();
        }

        internal void Enqueue(object task)
        {
            lock (taskQueue)
                taskQueue.Enqueue(task);
        }

        protected virtual void Prepearing()
        {
        }

        protected virtual void Main()
        {
        }

        protected virtual object GetTaskByUserDefine()
        {
            return null;
        }

        protected object GetTask()
        {
            lock (taskQueue)
                return taskQueue.Count > 0 ? taskQueue.Dequeue() : null;
        }

        private bool HasTask()
        {
            lock (taskQueue)
                if (taskQueue.Count > 0)
                    return true;

            var task = GetTaskByUserDefine();
            if (task == null)
                return false;
            Enqueue(task);
            return true;
        }
    }
}
