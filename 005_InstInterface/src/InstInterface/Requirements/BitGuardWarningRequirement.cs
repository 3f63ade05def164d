/*
 * Searches the running processes for one named bgclient, ignoring case, and sets a warning asking
 * to disable it if one is found. isAvailable is set true whether or not the process is found. An
 * exception while listing processes is logged as a warning.
 */
using System;
using System.Diagnostics;

namespace InstInterface.Requirements
{
    /// <summary>
    /// BitGuard warning requirement.
    /// </summary>
    public class BitGuardWarningRequirement : ProductRequirement
    {
        /// <summary>
        /// Gets Name.
        /// </summary>
        public override string Name
        {
            get { return "BitGuardWarning"; }
        }

        /// <summary>
        /// The define.
        /// </summary>
        public override void Define()
        {
            try
            {
                var BgClient = DotNet4Replacement.Linq.ToList<Process>(Process.GetProcesses()).Find(item => !String.IsNullOrEmpty(item.ProcessName) && item.ProcessName.ToLowerInvariant() =="bgclient");
                // Find returns null when no process matches, and then isWarning and WarningText
                // keep their earlier values.
                if (BgClient != null)
                {
                    isWarning = true;
                    WarningText = "BitGuard, please disable.";
                }
                isAvailable = true;
                Logger.Write("Error in" + Name + ":" + isAvailable.ToString());
            }
            catch (Exception ex)
            {
                Logger.Write("Error in" + Name + ":" + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
