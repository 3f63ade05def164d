/*
 * Compares free space on the drive holding the temp folder, in megabytes, with NeedFreeMemory and
 * stores the result in the inherited state fields. A shortfall sets a warning naming the drive and
 * sets BreakProccess, while enough space clears the warning and BreakProccess. Any exception is
 * only logged, and the fields keep their earlier values.
 */
using System;
using System.IO;

namespace InstInterface.Requirements
{
    /// <summary>
    /// The amount of free memory requirement.
    /// </summary>
    public class AmountOfFreeMemoryRequirement : ProductRequirement
    {
        /// <summary>
        /// Gets Name.
        /// </summary>
        public override string Name
        {
            get { return "AmountOfFreeMemory"; }
        }

        /// <summary>
        /// Gets or sets Need free memory.
        /// </summary>
        public int NeedFreeMemory { get; set; }

        /// <summary>
        /// The define.
        /// </summary>
        public override void Define()
        {
            try
            {
                // The first non-empty segment of the temp path split on backslashes is taken as
                // the drive, e.g. C:\Users\x\Temp\ gives C:.
                var tmpPath = Path.GetTempPath().Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries)[0];
                // Dividing by 1048576 turns bytes into whole megabytes, rounding down.
                long freeDiscSpace = new DriveInfo(tmpPath).AvailableFreeSpace/1048576;
                // The comparison is strict, so free space equal to the need counts as too little.
                if (NeedFreeMemory < freeDiscSpace)
                {
                    isAvailable = true;
                    isWarning = false;
                }
                else
                {
                    isAvailable = false;
                    isWarning = true;
                    WarningText = String.Format("Need more free space on disk : {0}", tmpPath.ToUpper());
                    BreakProccess = true;
                    return;
                }
                BreakProccess = false;
            }
            catch (Exception ex)
            {
                Logger.Write("Error in" + Name + ":" + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
