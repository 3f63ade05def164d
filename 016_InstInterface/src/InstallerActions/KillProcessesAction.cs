using System;
using System.Diagnostics;
using System.IO;

namespace InstInterface.InstallerActions
{
    //Kill all processes that are running under the installation folder (_workingDirectory).

    public class KillProcessesAction : InstallerAction
    {
        /// <summary>
        /// Gets the action name for this installer action.
        /// </summary>
        public override string Name
        {
            get { return "Kill Processes Action"; }
        }

        private string _workingDirectory;
        /// <summary>
        /// Gets or sets the folder whose running executables are killed.
        /// </summary>
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set { _workingDirectory = value; }
        }

        /// <summary>
        /// Kills every process whose executable lies under the working directory.
        /// </summary>
        public override bool Do()
        {
            try
            {
                Processor.ReportProgress("Kill any processes", StartPercent, true);
                // This takes a snapshot of the process list, so a process started after this call
                // is not killed.
                Process[] ps = Process.GetProcesses();
                foreach (Process p in ps)
                {
                    // Reading MainModule throws for processes this installer cannot inspect, such
                    // as system or other-bitness processes, so each process gets its own catch and
                    // one failure doesn't stop the loop.
                    try
                    {
                        // This is a case-insensitive prefix match on the folder path ending with a
                        // separator, so only executables inside the working directory match.
                        string dir = Path.GetFullPath(WorkingDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (p.MainModule.FileName.StartsWith(dir, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.Write("Killing: " + p.ProcessName);
                            p.Kill();
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
            catch (Exception e)
            {
                Logger.Write("[" + Name + "]" + e, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Error in kill processing: " + e.Message);
                return false;
            }
            // The step returns true even if some kills failed, because those errors are swallowed
            // per process.
            return true;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
