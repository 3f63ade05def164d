/*
 * Checks that the running Windows version is at least a configured minimum, given as an
 * OSNamesEnum value plus a service pack number. Two tables map each enum value to its
 * major.minor.build string and to a display name. Define builds a Version from the first table and
 * compares it with Environment.OSVersion.Version, while Name uses the second table in its message.
 */
using System;
using System.Collections.Generic;

namespace InstInterface.Requirements
{
    public class MinOSVersionRequirement : ProductRequirement
    {
        public enum OSNamesEnum
        {
            Windows2000, WindowsXP, Windows2003, WindowsVista, Windows2008,
            Windows7OrWindows2008R2
        };

        public OSNamesEnum Version { get; set;  }
        public int ServicePack { get; set; }

        /// <summary>
        /// Every enum value has an entry here and in osNames, so the lookups in Name and Define
        /// find a key for any declared member.
        /// </summary>
        private readonly Dictionary<OSNamesEnum, string> osVersions =
            new Dictionary<OSNamesEnum, string>
                {
                    {OSNamesEnum.Windows2000, "5.0.2195"},
                    {OSNamesEnum.WindowsXP, "5.1.2600"},
                    {OSNamesEnum.Windows2003, "5.2.3790"},
                    {OSNamesEnum.WindowsVista, "6.0.6000"},
                    {OSNamesEnum.Windows2008, "6.0.6001"},
                    {OSNamesEnum.Windows7OrWindows2008R2, "6.1.7600"},
                };

        private readonly Dictionary<OSNamesEnum, string> osNames =
            new Dictionary<OSNamesEnum, string>
                {
                    {OSNamesEnum.Windows2000, "Windows 2000"},
                    {OSNamesEnum.WindowsXP, "Windows XP"},
                    {OSNamesEnum.Windows2003, "Windows Server 2003"},
                    {OSNamesEnum.WindowsVista, "Windows Vista"},
                    {OSNamesEnum.Windows2008, "Windows Server 2008"},
                    {OSNamesEnum.Windows7OrWindows2008R2, "Windows 7 or Windows Server 2008 R2"},
                };

        public override string Name
        {
            get
            {
                return "Minimum OS version required: " + osNames[Version]  +
                       (ServicePack > 0 ? ("SP" + ServicePack) : "") +
                       @". You use Version: 
" + Environment.OSVersion.Version;
            }
        }

        public override void Define()
        {
            Version v;
            try
            {
                var splittedValue = osVersions[Version].Split('.');
                // ServicePack fills the high 16 bits of the revision, so WindowsXP with 2 gives 5.1.2600.131072
                // and is compared with the full OS version including its revision.
                v = new Version(int.Parse(splittedValue[0]), int.Parse(splittedValue[1]), int.Parse(splittedValue[2]),
                    ServicePack << 16);
                // Version.CompareTo compares major, minor, build and revision in turn, so the
                // build decides before the service pack does: requiring Windows7OrWindows2008R2
                // (6.1.7600) passes on 6.1.7601 whatever its revision.
                isAvailable = Environment.OSVersion.Version.CompareTo(v) >= 0;
                Logger.Write("Name: " + Name + ". IsAvailable: " + isAvailable);
            }
            catch (Exception ex)
            {
                // On failure, isAvailable is left as it was.
                Logger.Write("Name: " + Name + ". IsAvailable: " + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
