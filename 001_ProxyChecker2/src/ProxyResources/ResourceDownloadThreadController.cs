/*
 * Keeps the number of running download streams on the shared RTManager equal to a planned count. A
 * 100 ms timer calls OnTimer, which pauses the timer and then loops. Each pass compares the
 * planned count with the manager's live stream count. If too few are running it starts one stream;
 * if too many are running it stops the surplus, taking ids from the front of the manager's id
 * list. The loop ends when the two counts match, and the timer is then re-armed. Both the plan and
 * the comparison are guarded by locking the manager object.
 */
namespace ProxyChecker2.ProxyResources {
    
    
    /// <summary>
    /// Класс отвечающий за управление числом экланционных потоков загружающих прокси
    /// </summary>
    public class ResourceDownloadThreadController : ProxyChecker2.Statistics.IThreadController {
        private const string StreamName = "STREAM_NAME";

        private bool selected;
        private int countOfThreads;
        private System.Threading.Timer timer;

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ResourceDownloadThreadController() {
            // The first call comes after 100 ms and then every 100 ms; OnTimer itself pauses the
            // timer while it works.
            this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimer), null, 100, 100);
        }
        
        public string Name {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return "ResourceDownLoad";
            }
        }
        
        public int CurrentThreads {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ProxyChecker2.Managers.GlobalManager.RTManager.CountOfStreams;
            }
        }
        
        /// <summary>
        /// Plan count of threads
        /// </summary>
        public int CountOfThreads {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.countOfThreads;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                // A negative plan is ignored and the previous value is kept; a plan of 0 stops
                // every stream on the next tick.
                if (value < 0) {
                    return;
                }
                // This locks the same manager object that OnTimer locks while it compares, so a
                // new plan is never read in the middle of a comparison.
                lock (ProxyChecker2.Managers.GlobalManager.RTManager) {
                    this.countOfThreads = value;
                }
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Select() {
            this.selected = true;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnTimer(object state) {
            try {
                // Passing -1 for both arguments disables the timer so it does not schedule more
                // callbacks while this loop is adjusting streams.
                this.timer.Change(-1, -1);
                while (true) {
                    int difference;
                    var manager = ProxyChecker2.Managers.GlobalManager.RTManager;
                    lock (manager) {
                        // Example: a plan of 5 with 3 live gives 2, so the next two passes each
                        // start one stream; a plan of 1 with 4 live gives -3.
                        difference = this.CountOfThreads - this.CurrentThreads;
                    }
                    if (difference == 0) {
                        return;
                    }
                    if (difference > 0) {
                        manager = ProxyChecker2.Managers.GlobalManager.RTManager;
                        lock (manager) {
                            // Only one stream is started per pass; the loop then re-reads the live
                            // count before it decides again.
                            manager.StartStream(new ResourceDownloadInstance(manager), StreamName, null, true, System.Threading.ApartmentState.STA, 65536);
                        }
                    }
                    if (difference < 0) {
                        manager = ProxyChecker2.Managers.GlobalManager.RTManager;
                        lock (manager) {
                            long[] ids = manager.IDS;
                            // Example: a difference of -3 stops ids[0], ids[1] and ids[2], after
                            // which the loop recomputes the difference.
                            for (int i = 0; i < -difference; i++) {
                                manager.StopStream(ids[i], false);
                            }
                        }
                    }
                }
            }
            finally {
                // Runs on every exit, including the return on a match and any exception, so
                // checking always resumes every 100 ms.
                this.timer.Change(100, 100);
            }
        }
    }
}
