/*
 * Treats the WMI requirement as met when a query for the Win32_OperatingSystem class runs without
 * throwing.
 */
using System;

namespace InstInterface.Requirements
{
    public class WMIRequirement : ProductRequirement
    {
        public override string Name
        {
            get { return "WMI"; }
        }

        public override void Define()
        {
            isAvailable = IsWMIAvailable("Win32_OperatingSystem");
        }

        private bool IsWMIAvailable(string classType)
        {
            try
            {
                // The query is built and run, and its result is discarded. Any exception is logged
                // as a warning and makes the requirement unavailable.
                new System.Management.ManagementObjectSearcher("select * from " + classType).Get().ToString();
            }
            catch (Exception ex)
            {
                Logger.Write(this.Name + " - Error" + ex, Logger.MessageStatus.Warning);
                return false;
            }
            return true;
        }
    }
}
