/*
 * Marks the requirement available only when no running process has the configured name, compared
 * case-insensitively.
 */
using System;
using System.Diagnostics;

namespace InstInterface.Requirements
{
    public class RunningProcessRequirement : ProductRequirement
    {
        private string _processName;

        public string ProcessName
        {
            get { return this._processName; }
            set
            {
                this._processName = value;
            }
        }

        public override string Name
        {
            get { return string.Format(Loc.RunningProcessRequirement, ProcessName); }
        }

        public override void Define()
        {
            try
            {
                // All is true when no process matches. Processes with empty names are ignored. If
                // listing processes throws, isAvailable keeps its previous value and the error is
                // logged.
                isAvailable =
                    DotNet4Replacement.Linq.All(Process.GetProcesses(), t => string.IsNullOrEmpty(t.ProcessName) || !string.Equals(t.ProcessName, this.ProcessName, StringComparison.InvariantCultureIgnoreCase));

                Logger.Write("Requirement: " + Name + " " + isAvailable.ToString());
            }
            catch (Exception ex)
            {
                Logger.Write("Requirement: " + Name + " " + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
