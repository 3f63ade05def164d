/*
 * Rejects Windows when the major version number is 5: it sets a warning that quotes MinVersion and
 * asks the installation to stop. Every other version passes.
 */
using System;
using System.Text;

namespace InstInterface.Requirements
{
	public class WindowsXPRequirement : ProductRequirement
	{
		private string _minVersion;
		
		public override string Name
		{
			get { return "Windows XP(SP3)以降"; }
		}
		
		public string MinVersion
		{
			get { return _minVersion; }
			set { _minVersion = value; }
		}
		
		public override void Define()
		{
			// MinVersion only appears in the message and is never compared with the running
			// version.
			if (Environment.OSVersion.Version.Major == 5)
			{
				StringBuilder message = new StringBuilder();
				message.AppendLine("このバージョンの Windows はサポートされていません。");
				message.Append(string.Format("必要なバージョン: {0}", MinVersion));
				isAvailable = false;
				isWarning = true;
				WarningText = message.ToString();
				BreakProccess = true;
				Logger.Write("依存パッケージ " + Name + " の検査結果: " + isAvailable.ToString());
				return;
			}
			
			isAvailable = true;
			isWarning = false;
			// The flags are cleared on success so that a repeated Define reflects only the current
			// result.
			BreakProccess = false;
			Logger.Write("依存パッケージ " + Name + " の検査結果: " + isAvailable.ToString());
		}
	}
}
