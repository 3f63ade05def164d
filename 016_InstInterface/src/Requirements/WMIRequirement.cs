/*
 * Checks whether WMI is usable by querying Win32_ComputerSystem, and Define stores the outcome in
 * isAvailable.
 */
using System.Management;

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
			isAvailable = IsWmiAvailable("Win32_ComputerSystem");
		}
		
		private bool IsWmiAvailable(string query)
		{
			try
			{
				// Only whether building and running the search throws matters; the result and its
				// text are discarded.
				new ManagementObjectSearcher("SELECT * FROM " + query).Get().ToString();
			}
			catch (System.Exception e)
			{
				Logger.Write(string.Concat(new object[] { "依存パッケージ ", Name, " の検査に際し、予期せずエラーが発生したようです。", e }), Logger.MessageStatus.Warning);
				return false;
			}
			return true;
		}
	}
}
