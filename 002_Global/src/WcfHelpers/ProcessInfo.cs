using System.Diagnostics;

namespace Global.WcfHelpers
{
    /// <summary>
    /// The worker process behind a WcfKeeper: how to start it, how many times to try, and, once
    /// it runs, its id and name.
    /// </summary>
    public class ProcessInfo
    {
        public ProcessStartInfo ProcessStartInfo { get; set; }

        /// <summary>
        /// Starts tried by WcfHelper.RunAndConnectService before it gives up.
        /// </summary>
        public int StartProcessCount { get; set; }

        /// <summary>
        /// Starts tried by one WcfKeeper.Restart before it gives up.
        /// </summary>
        public int RestartProcessCount { get; set; }

        public ProcessPriorityClass? Priority { get; set; }

        /// <summary>
        /// A running process with the file's name is taken instead of starting another one.
        /// </summary>
        public bool SearchByName { get; set; }

        public int Pid { get; set; }

        public string Name { get; set; }
    }
}
