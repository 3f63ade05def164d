/*
 * Checks that the drive holding the temp folder has more free megabytes than NeedFreeMemory and
 * sets the inherited availability, warning and break flags to match; any exception is only logged.
 */
using System;
using System.IO;

namespace InstInterface.Requirements
{
	public class AmountOfFreeMemoryRequirement : ProductRequirement
	{
		private int _needFreeMemory;
		public override string Name => "Amount of free memory";
		public int NeedFreeMemory
		{
			get { return _needFreeMemory; }
			set { _needFreeMemory = value; }
		}

		public override void Define()
		{
			try
			{
				// For a temp path such as C:\Users\x\Temp\ the first segment, C:, names the drive.
				string currentDriveMapping = Path.GetTempPath().Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)[0];
				// Free bytes become whole megabytes; an exact match still counts as too little.
				if (NeedFreeMemory < (new DriveInfo(currentDriveMapping).AvailableFreeSpace / 1024 / 1024))
				{
					isAvailable = true;
					isWarning = false;
					BreakProccess = false;
				}
				else
				{
					isAvailable = false;
					isWarning = true;
					WarningText =
						string.Format("Not enough free space on disk for installing product on the drive {0}!",
							currentDriveMapping.ToUpper());
					BreakProccess = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Write(@"Requariemnt """ + Name + @""" error:" + ex, Logger.MessageStatus.Warning);
			}
		}
	}
}
