using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Global;
using NLog;

namespace BaseMonitor
{
    class Program
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        static void Main()
        {
            List<string> kernelProcesses = new List<string> {"ZenviRex", "ProxyChecker"};
            List<string> procs = new List<string> {"CheckingProcessor"};

            foreach (string val in Variables.SuffixBrowserMap.Values)
            {
                // Every browser suffix gets its own watched process name with a "base" prefix.
                procs.Add("base" + val);
            }

            // Averaging period in ms. With 5000 ms ticks this makes a window of 6 samples.
            const int maxAvgPeriod = 30000;

            ProcessMonitor.Instance.Init(maxAvgPeriod);

            Dictionary<string, ProcessMonitor.ProcessKillMethod> dictionary = new Dictionary<string, ProcessMonitor.ProcessKillMethod>();

            foreach (string p in procs)
            {
                // The kill method swallows every failure, for example when the pid has already
                // exited or access is denied. A kill that fails is still logged as done.
                dictionary.Add(p, id =>
                {
                    try
                    {
                        Log.Trace("Process with pid {0} was killed due to processor overusage", id);
                        var proc = Process.GetProcessById(id);
                        if (!proc.HasExited)
                        {
                            proc.Kill();
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                });
            }

            ProcessMonitor.Instance.AddProcesses(dictionary);

            List<Process> kernels = new List<Process>();

            while (true)
            {
                Thread.Sleep(2500);

                foreach (Process p in kernels)
                {
                    try
                    {
                        var _ = Process.GetProcessById(p.Id).HasExited;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                kernels.Clear();

                foreach (string procName in kernelProcesses)
                {
                    var arr = Process.GetProcessesByName(procName);
                    kernels.AddRange(arr);
                }

                // The monitor ends itself once none of the host applications named above are
                // running. It is checked every 2500 ms.
                if (kernels.Count == 0)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
    }
}
