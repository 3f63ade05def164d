using System;
using System.Text;

namespace InstInterface.Requirements
{
    /// <summary>
    ///     Requirement of version of Windows XP OS
    /// </summary>
    public class WindowsXPRequirement : ProductRequirement
    {
        private string _minVersion;

        /// <summary>
        ///     Name of product needed for installation
        /// </summary>
        public override string Name
        {
            get { return Loc.WindowsXPRequirement; }
        }

        /// <summary>
        ///     String presentation of minimum version of Windows installation required to perform software installation
        /// </summary>
        public string MinVersion
        {
            get { return _minVersion; }
            set
            {
                _minVersion = value;
            }
        }

        /// <summary>
        ///     Defining of requirements of minimum version of Windows XP OS
        /// </summary>
        public override void Define()
        {
            // Only the major version is checked; MinVersion is shown in the warning text but never
            // compared.
            Version OSVersion = Environment.OSVersion.Version;

            // Major version 5 covers Windows 2000, XP and Server 2003, and all of them block
            // setup.
            if (OSVersion.Major == 5)
            {
                var stbuilder = new StringBuilder();

                stbuilder.AppendLine(Loc.WindowsXPVersion);
                stbuilder.Append(string.Format(Loc.WindowsRecomendsVersion, MinVersion));
                isAvailable = false;
                isWarning = true;
                WarningText = stbuilder.ToString();
                // Setup is stopped, not just warned, on these systems.
                BreakProccess = true;
            }
            else
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
            }

            Logger.Write("Requirement: " + Name + " " + isAvailable.ToString());
        }


    }
}
