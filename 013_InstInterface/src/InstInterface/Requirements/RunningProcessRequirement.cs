/*
 * Passes only when no running process has the name in ProcessName, comparing case-insensitively
 * and skipping processes with empty names, and logs the outcome.
 */
using System;
using System.Diagnostics;

namespace InstInterface.Requirements
{
    public class RunningProcessRequirement : ProductRequirement
    {
        public string ProcessName { get; set; }

        public override string Name
        {
            get { return string.Format(Resources.Requirement_ProccessRunning, ProcessName); }
        }

        public override void Define()
        {
            try
            {
                // Example: with ProcessName "setup", a running process named "SETUP" fails the
                // predicate, so isAvailable becomes false.
                isAvailable = DotNet4Replacement.Linq.All<Process>(Process.GetProcesses(), a =>
                    string.IsNullOrEmpty(a.ProcessName) || string.Compare(a.ProcessName, ProcessName, StringComparison.InvariantCultureIgnoreCase) != 0);

                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RunningProcessRequirement_Define_Available + isAvailable);
            }
            catch (Exception ex)
            {
                // On an exception isAvailable keeps its previous value; only the error is logged.
                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RunningProcessRequirement_Define_Available + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
