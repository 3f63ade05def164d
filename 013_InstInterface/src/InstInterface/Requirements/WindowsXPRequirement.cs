/*
 * Blocks installation when the Windows major version is 5 and sets warning text that names
 * MinVersion; every other major version passes.
 */
using System;
using System.Text;

namespace InstInterface.Requirements
{
    public class WindowsXPRequirement : ProductRequirement
    {
        private string m_MinVersion;

        public override string Name
        {
            get { return Resources.Requirement_WindowsXP; }
        }

        public string MinVersion
        {
            get { return m_MinVersion; }
            set { m_MinVersion = value; }
        }


        public override void Define()
        {
            StringBuilder sb = null;
            // Only the major number is checked, so versions 5.0, 5.1 and 5.2 all fail; MinVersion
            // is never compared with the running version and appears only in the message.
            if (Environment.OSVersion.Version.Major == 5)
            {
                sb = new StringBuilder();
                sb.AppendLine(Resources.Log_windowXP);
                sb.Append(string.Format(Resources.Log_windowXPNeed, MinVersion));
                isAvailable = false;
                isWarning = true;
                WarningText = sb.ToString();
                BreakProccess = true;
            }
            else
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
            }
            // Runs after both branches, so the log always records the outcome.
            Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RunningProcessRequirement_Define_Available + isAvailable);
        }
    }
}
