/*
 * Raises a warning when a process with the checked name is running, but still reports the
 * requirement as available. A successful check logs its result, and a failed check logs the
 * exception.
 */
namespace InstInterface.Requirements
{
	using System;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;

	public class BitGuardWarningRequirement : ProductRequirement
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Define()
		{
			try
			{
				// Process names carry no ".exe", so the comparison is made against the name
				// without it.
				if (DotNet4Replacement.Linq.ToList<Process>(Process.GetProcesses()).Find(item => !string.IsNullOrEmpty(item.ProcessName) && (item.ProcessName.ToLowerInvariant() == "BitGuardSvc".ToLowerInvariant())) != null)
				{
					// If no process matches, isWarning and WarningText keep whatever values they
					// already had.
					base.isWarning = true;
					base.WarningText = Resources.RequirementBitguardWarningText;
				}
				base.isAvailable = true;
			}
			catch (Exception exception)
			{
				Logger.Write(Resources.LogDefineRequirement + this.Name + Resources.TooltipWait + exception, Logger.MessageStatus.Warning);
				// Returning here skips the success log below and leaves isAvailable unchanged.
				return;
			}
			Logger.Write(Resources.LogDefineRequirement + this.Name + Resources.TooltipWait + base.isAvailable.ToString());
		}

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => 
				Resources.RequirementPlacedText;
		}
	}
}
