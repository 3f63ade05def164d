/*
 * Decides whether the running Windows is at least the version chosen in Version, counting
 * ServicePack on 5.0 and 5.1 systems. One dictionary maps each enum value to the "major.minor"
 * string used in the check, and the other maps it to the display text used by Name. Vista and 2008
 * both map to "6.0", so the check cannot tell them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace InstInterface.Requirements
{
    public class MinOSVersionRequirement: ProductRequirement
    {
        public enum OSNamesEnum
        {
            Windows2000 = 0,
            WindowsXP = 1,
            Windows2003 = 2,
            WindowsVista = 3,
            Windows2008 = 4,
            Windows7OrWindows2008R2 = 5
        }

        /// <summary>
        /// Must hold every enum value, because a missing key throws in Define. Define catches that
        /// exception and logs it.
        /// </summary>
        private readonly Dictionary<OSNamesEnum, string> OSmajorVersionDict = new Dictionary<OSNamesEnum, string>
        {
            { OSNamesEnum.Windows2000, "5.0" },
            { OSNamesEnum.WindowsXP, "5.1" },
            { OSNamesEnum.Windows2003, "5.2" },
            { OSNamesEnum.WindowsVista, "6.0" },
            { OSNamesEnum.Windows2008, "6.0" },
            { OSNamesEnum.Windows7OrWindows2008R2, "6.1" }
        };

        private readonly Dictionary<OSNamesEnum, string > OSmajorVersionDict2 = new Dictionary<OSNamesEnum, string >
        {
            { OSNamesEnum.Windows2000, "Windows 2000" },
            { OSNamesEnum.WindowsXP, "Windows XP" },
            { OSNamesEnum.Windows2003, "Windows 2003" },
            { OSNamesEnum.WindowsVista, "Windows Vista" },
            { OSNamesEnum.Windows2008, "Windows 2008" },
            { OSNamesEnum.Windows7OrWindows2008R2, "Windows 7" }
        }; 

        public OSNamesEnum Version { get; set; }
        /// <summary>
        /// Used in the comparison only when running on 5.0 or 5.1. Name shows it as a suffix when
        /// it is above zero, for example "Windows XP+2".
        /// </summary>
        public int ServicePack { get; set; }

        public override string Name
        {
            get
            {
                // Name calls the display dictionary without a try block, so every enum value needs
                // an entry there too.
                return string.Format("Операционная система {0}{1}", OSmajorVersionDict2[Version],
                    ServicePack > 0 ? "+" + ServicePack : "");
            }
        }

        public override void Define()
        {
            try
            {
                var versionsArray = OSmajorVersionDict[Version].Split('.');
                Version versionRequired = null;
                // On 2000 or XP the service pack takes part in the comparison: the running build is
                // kept and the revision holds the service pack in its high word, as the OS reports it.
                if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor <= 1)
                    versionRequired = new Version(int.Parse(versionsArray[0]), int.Parse(versionsArray[1]), Environment.OSVersion.Version.Build, ServicePack << 16);
                else
                    versionRequired = new Version(int.Parse(versionsArray[0]), int.Parse(versionsArray[1]));

                // Version compares major, minor, build and revision in that order. For an XP SP2
                // requirement on build 2600 the target is 5.1.2600.131072, so passing depends on
                // the reported revision. On 6.x the two-part target has an undefined build, so any
                // 6.1 build reaches 6.1.
                isAvailable = Environment.OSVersion.Version.CompareTo(versionRequired) >= 0;

                Logger.Write("Определение необходимости установки " + Name + ". Результат: isAvailable = " + isAvailable);
            }
            catch (Exception ex)
            {
                // On failure isAvailable keeps its previous value, which is false unless an
                // earlier call set it.
                Logger.Write("Определение необходимости установки " + Name + ". Результат: isAvailable = " + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
