/*
 * Checks whether the drive holding the temp folder has more free space than NeedFreeMemory,
 * counted in whole MiB, and sets the inherited availability, warning and break flags from the
 * result. On an exception it only logs, and the flags keep their earlier values.
 */
namespace InstInterface.Requirements
{
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;

	public class AmountOfFreeMemoryRequirement : ProductRequirement
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Define()
		{
			try
			{
				// Splitting the temp path on ":\" leaves the drive letter first, for example "C"
				// from C:\Users\x\AppData\Local\Temp\, and DriveInfo accepts that letter.
				string str = Path.GetTempPath().Split(new string[] { @":\" }, StringSplitOptions.RemoveEmptyEntries)[0];
				// Converts bytes to MiB: 5,368,709,120 / 1,048,576 = 5120.
				long num = new DriveInfo(str).AvailableFreeSpace / 0x100000L;
				// The comparison is strict, so free space exactly equal to NeedFreeMemory is
				// treated as too little.
				if (this.NeedFreeMemory < num)
				{
					base.isAvailable = true;
					base.isWarning = false;
					base.BreakProccess = false;
				}
				else
				{
					base.isAvailable = false;
					base.isWarning = true;
					base.WarningText = string.Format(Resources.WarningFreeMemoryHasLower, str.ToUpper());
					base.BreakProccess = true;
				}
			}
			catch (Exception exception)
			{
				Logger.Write(Resources.LogDefineRequirement + base.Name + Resources.TooltipWait + exception, Logger.MessageStatus.Warning);
			}
		}

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => 
				Resources.RequirementFreeMemory;
		}

		public int NeedFreeMemory { get; set; }
	}
}
