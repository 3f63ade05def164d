using System;
using System.Diagnostics;
using System.Threading;
using CyneRex.ProtectedToken;
using Global.Config;
using Global.SettingsManager;
using NLog;
using Worker = DllCheckingProcessor.Checking.CheckingProcessor;

namespace CheckingProcessorHost
{
    /// <summary>
    /// The checking worker process. ProxyCheckingManager starts it as
    /// CheckingProcessor.exe "{id} {parent pid} -sp \"{settings folder}\"" with the product
    /// config and its protect token in the environment. It hosts the worker service at PC{id} and
    /// performs the requests the worker hands out until its parent ends or the service's Destroy
    /// ends it.
    /// </summary>
    public static class Program
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static int Main(string[] args)
        {
            int index = int.Parse(args[0]);
            int parentPid = int.Parse(args[1]);
            if (!ProtectedTokenHelper.CheckProtectToken(parentPid, "CYNEREX_ENV_PROT", "ZL"))
            {
                Log.Fatal("CheckingProcessor: not started by process {0}.", parentPid);
                return 1;
            }

            CommonConfigHelper.ReadConfigFromEnvironment();
            int sp = Array.IndexOf(args, "-sp");
            if (sp >= 0 && sp + 1 < args.Length)
                SettingsLocationManager.Instance.Init(args[sp + 1]);

            var interaction = Worker.Init(parentPid, index);
            while (IsRunning(parentPid))
            {
                var tasks = interaction.GetTasks();
                if (tasks.Count > 0)
                {
                    CurlExecutor.PerformAll(tasks, interaction.GetThreadCount());
                    interaction.UpdateResults(true);
                }

                Thread.Sleep(100);
            }

            Log.Info("CheckingProcessor: parent process {0} ended.", parentPid);
            // The service's and the worker's threads would keep the process alive.
            Environment.Exit(0);
            return 0;
        }

        private static bool IsRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
