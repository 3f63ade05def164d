/*
 * Looks for a running process named bitguard, ignoring case, and sets a warning advising the user
 * to stop it if one is found; the requirement is marked available either way.
 */
using System;

namespace InstInterface.Requirements
{
	public class BitGuardWarningRequirement : ProductRequirement
	{
		#region Overrides of ProductRequirement

		public override string Name => "";
		public override void Define()
		{
			try
			{
				// ProcessName carries no .exe suffix, so it is compared with the bare name.
				if (DotNet4Replacement.Linq.ToList(System.Diagnostics.Process.GetProcesses()).Find(item=>!string.IsNullOrEmpty(item.ProcessName) && item.ProcessName.ToLowerInvariant() == "bitguard") != null)
				{
					isWarning = true;
					WarningText = "bitguard.exe was detected!\nThe installation will less stable, therefore it is recommended that you stop the bitguard.exe";
				}
				isAvailable = true;
				Logger.Write("Requariemnt \"" + Name + @""" error:" + isAvailable.ToString());
			}
			catch (Exception exception)
			{
				Logger.Write("Requariemnt \"" + Name + @""" error:" + exception, Logger.MessageStatus.Warning);
			}
		}

		#endregion
	}
}
