/*
 * Finds a process's parent through the Windows "Process" performance counters. The process id is
 * first mapped to its counter instance name. That instance's "Creating Process ID" counter gives
 * the parent id, which is opened as a Process.
 */
using System.Diagnostics;
namespace InstHost
{
    public static class ProcessExtensions
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string FindIndexedProcessName(int pid)
        {
            var processName = (string)Process.GetProcessById(pid).ProcessName;
            var processes = Process.GetProcessesByName(processName);
            string indexedName = null;
            for (var i = 0; i < processes.Length; i++)
            {
                // Same-named instances are labelled name, name#1, name#2, so three matching
                // processes are tried in that order until one reports this pid; if none matches,
                // the last name tried is returned.
                indexedName = i == 0 ? processName : processName + "#" + i;
                var pid2 = new System.Diagnostics.PerformanceCounter("Process", "ID Process", indexedName);
                if ((int)pid2.NextValue() == pid)
                {
                    return indexedName;
                }
            }

            return indexedName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Diagnostics.Process FindPidFromIndexedProcessName(string indexedProcessName)
        {
            // GetProcessById throws if no process runs with the parent id.
            return Process.GetProcessById((int)new System.Diagnostics.PerformanceCounter("Process", "Creating Process ID", indexedProcessName).NextValue());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Diagnostics.Process Parent(System.Diagnostics.Process process)
        {
            return FindPidFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }
    }
}
