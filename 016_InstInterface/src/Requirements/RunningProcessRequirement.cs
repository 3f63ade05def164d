/*
 * Checks that a named process is not currently running: Define scans the running processes and
 * sets isAvailable only when none of them has ProcessName, compared without regard to case.
 */
using System;
using System.Diagnostics;

namespace InstInterface.Requirements
{
    /// <summary>
    /// Execução de processo
    /// </summary>
    public class RunningProcessRequirement : ProductRequirement
    {
        /// <summary>
        /// Nome do processo
        /// </summary>
        public string ProcessName { get; set; }

        public override string Name
        {
            get
            {
                return string.Format("Process {0}", ProcessName);
            }
        }

        public override void Define()
        {
            try
            {
                // Processes with an empty name never block the check; with ProcessName "notepad"
                // and NOTEPAD running, for example, the result is false.
                this.isAvailable = 
                    DotNet4Replacement.Linq.All(Process.GetProcesses(), f => string.IsNullOrEmpty(f.ProcessName) || !string.Equals(f.ProcessName, ProcessName, StringComparison.InvariantCultureIgnoreCase));
                Logger.Write("::Define [" + Name + "] - " + this.isAvailable.ToString());
            }
            catch (Exception ex)
            {
                // On failure isAvailable keeps its earlier value.
                Logger.Write("::Define [" + Name + "] - " + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
