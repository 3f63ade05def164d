/*
 * Checks that the running Windows version is at least the one named by Version, and also requires
 * a minimum service pack when the major and minor numbers match exactly.
 */
using System;
using System.Collections.Generic;

namespace InstInterface.Requirements
{
    public class MinOSVersionRequirement : ProductRequirement
    {
        public override string Name
        {
            // The name includes the OS title and service pack, so requirements with different
            // settings get different names and are unequal under ProductRequirement.Equals.
            get { return "MinOSVersion-WebBrowser1-Z26478C51-73DC-4ea0-928C-EC109CCEB95E" + TitleValue[Version] + (ServicePack > 0 ? " SP" + ServicePack : "") + ")"; }
        }

        public enum OSNamesEnum
        {
            Windows2000,
            WindowsXP,
            Windows2003,
            WindowsVista,
            Windows2008,
            Windows7OrWindows2008R2
        }

        public OSNamesEnum Version { get; set; }
        public int ServicePack { get; set; }

        /// <summary>
        /// Only major and minor numbers are stored, so the build always becomes 0, and Vista and
        /// 2008 behave the same here.
        /// </summary>
        private readonly Dictionary<OSNamesEnum, string> MinVersionValue = new Dictionary<OSNamesEnum, string>() 
                {
                    { OSNamesEnum.Windows2000, "5.0" }, { OSNamesEnum.WindowsXP, "5.1" }, { OSNamesEnum.Windows2003, "5.2" },
                    { OSNamesEnum.WindowsVista, "6.0" }, { OSNamesEnum.Windows2008, "6.0" }, { OSNamesEnum.Windows7OrWindows2008R2, "6.1" }
                };

        private readonly Dictionary<OSNamesEnum, string> TitleValue = new Dictionary<OSNamesEnum, string>()
                {
                    { OSNamesEnum.Windows2000, "Windows 2000" }, { OSNamesEnum.WindowsXP, "Windows XP" }, { OSNamesEnum.Windows2003, "Windows 2003" },
                    { OSNamesEnum.WindowsVista, "Windows Vista" }, { OSNamesEnum.Windows2008, "Windows 2008" }, { OSNamesEnum.Windows7OrWindows2008R2, "Windows 7 or Windows 2008 R2" }
                };

        public override void Define()
        {
            System.Version _ver = null;

            try
            {
                var _minVersion = MinVersionValue[Version].Split('.');

                int _build = _minVersion.Length > 2 ? Int32.Parse(_minVersion[2]) : 0;
                // Only the major and minor parts of _ver are compared below; the build and
                // ServicePack placed in it play no part in the result.
                _ver = new System.Version(Int32.Parse(_minVersion[0]), Int32.Parse(_minVersion[1]), _build, ServicePack);
                var _os = Environment.OSVersion.Version;
                int _cmp = new System.Version(_os.Major, _os.Minor).CompareTo(new System.Version(_ver.Major, _ver.Minor));
                // Example: Version WindowsXP (5.1) with ServicePack 2 passes on 6.1 because 6.1 is
                // newer. On 5.1 it passes only if the OS version's MajorRevision is 2 or more.
                isAvailable = _cmp > 0 || (_cmp == 0 && _os.MajorRevision >= ServicePack);

                Logger.Write("Requirements.Define: " + Name + " - " + isAvailable);
            }
            catch (Exception _ex)
            {
                // On an exception, such as a Version missing from the dictionary, isAvailable
                // keeps its previous value.
                Logger.Write("Requirements.Define: " + Name + " - " + _ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
