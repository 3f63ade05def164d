/*
 * Checks whether the .NET Framework version named in VersionDotNet is installed by reading install
 * markers from the local machine registry. If it is missing, the code writes an embedded installer
 * resource into a temporary folder, runs it with Parameters and maps its exit code onto the
 * requirement state. Define compares VersionDotNet against the labels that GetAllDotNetVersions
 * returns. The exit code is checked against SuccessCodes first and then RebootCodes, and both a
 * failure and a needed reboot set BreakProccess. The temporary folder is removed after the check
 * on every path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using InstResources;

namespace InstInterface.Requirements
{
    public class DotNetFrameworkRequirement : ProductRequirement
    {
        public string ResourceName { get; set; }
        public string VersionDotNet { get; set; }
        /// <summary>
        /// Exit codes that count as a successful install; when the list is null or empty, any exit
        /// code passes this check.
        /// </summary>
        public List<int> SuccessCodes;
        /// <summary>
        /// Exit codes that mean the machine must restart after the install; null means no code asks
        /// for a reboot.
        /// </summary>
        public List<int> RebootCodes;
        public string Parameters { get; set; }
        public override string Name
        {
            get { return "NET Framework"; }
        }

        /// <summary>
        /// Adds a label from "v1.0" to "v3.5" for each NDP subkey whose Install value equals 1. It
        /// then adds every 4.5-or-later label whose Release threshold is reached. An exception is
        /// logged, and the labels collected before it are still returned.
        /// </summary>
        public List<string> GetAllDotNetVersions()
        {
            var result = new List<string>();
            try
            {
                var ndpKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP");
                if (ndpKey != null)
                {
                    var subKey = ndpKey.OpenSubKey("v1.0");
                    if (subKey != null)
                    {
                        if ((int)subKey.GetValue("Install") == 1)
                            result.Add("v1.0");
                    }
                    subKey = ndpKey.OpenSubKey("v1.1");
                    if (subKey != null)
                    {
                        if ((int)subKey.GetValue("Install") == 1)
                            result.Add("v1.1");
                    }
                    subKey = ndpKey.OpenSubKey("v2.0");
                    if (subKey != null)
                    {
                        if ((int)subKey.GetValue("Install") == 1)
                            result.Add("v2.0");
                    }
                    subKey = ndpKey.OpenSubKey("v3.0");
                    if (subKey != null)
                    {
                        if ((int)subKey.GetValue("Install") == 1)
                            result.Add("v3.0");
                    }
                    subKey = ndpKey.OpenSubKey("v3.5");
                    if (subKey != null)
                    {
                        if ((int)subKey.GetValue("Install") == 1)
                            result.Add("v3.5");
                    }
                    subKey = ndpKey.OpenSubKey("v4\\Full");
                    if (subKey != null)
                    {
                        // Release is read from the v4\Full subkey, where the 4.5 and later
                        // installs store it.
                        var value = subKey.GetValue("Release");
                        if (value != null)
                        {
                            // The thresholds are cumulative. For example, a Release of 379893 adds
                            // v4.5, v4.5.1 and v4.5.2 but not v4.6, so a requirement for an older
                            // 4.x label is also met by a newer install.
                            var result45 = (int) value;

                            if (result45 >= 378389)
                                result.Add("v4.5");
                            if (result45 >= 378675)
                                result.Add("v4.5.1");
                            if (result45 >= 379893)
                                result.Add("v4.5.2");
                            // The Windows 10 numbers are the lowest of each version and lie above
                            // every Release of the version before, so they hold on any OS.
                            if (result45 >= 393295)
                                result.Add("v4.6");
                            if (result45 >= 394254)
                                result.Add("v4.6.1");
                            if (result45 >= 394802)
                                result.Add("v4.6.2");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("При определении версий .net framework произошла ошибка: " + ex, Logger.MessageStatus.Error);
            }
            return result;
        }

        /// <summary>
        /// With NoAddSoftware set, the requirement is reported available without looking at the
        /// registry or running anything.
        /// </summary>
        public override void Define()
        {
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write("Определение необходимости установки " + Name + ". Значение NoAddSoftware = true, к установке не отмечен.");
                return;
            }

            // GetTempPath ends with a separator, so this gives a path such as
            // "...\Temp\NetFrameworkSetup\" that the resource name can be appended to directly.
            var tempDir = string.Format("{0}NetFrameworkSetup\\", Path.GetTempPath());
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            try
            {
                // Contains compares strings exactly, so VersionDotNet must be spelled like one of
                // the generated labels, for example "v4.6.1".
                if (!GetAllDotNetVersions().Contains(VersionDotNet))
                {
                    // The resource bytes are written to a file that has the same name as the
                    // resource, so ResourceName must also be a usable executable file name.
                    var resource = (byte[]) ResourcesProvider.GetResource(ResourceName);
                    var filePath = string.Format("{0}{1}", tempDir, ResourceName);
                    File.WriteAllBytes(filePath, resource);

                    var startInfo = new ProcessStartInfo {FileName = filePath};
                    startInfo.Arguments = Parameters;
                    var process = new Process {StartInfo = startInfo};
                    process.Start();
                    // Blocks until the installer exits, because ExitCode can only be read after
                    // the process has finished.
                    process.WaitForExit();
                    var resultCode = process.ExitCode;
                    // For example, with SuccessCodes {0, 3010} an exit code of 1603 fails here and
                    // stops the process. The success check runs before the reboot check, so any
                    // reboot code must also be listed as a success code when SuccessCodes is not
                    // empty.
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(resultCode))
                    {
                        isAvailable = false;
                        isWarning = true;
                        WarningText = "Начальная загрузка не выполнена. Поскольку не выполнена загрузка, результат определения установки ваших программных средств невозможен.";
                        BreakProccess = true;
                        return;
                    }
                    // Reset first, so that a value left from an earlier Define call does not
                    // survive when RebootCodes is null.
                    NeedReboot = false;
                    if (RebootCodes != null)
                        NeedReboot = RebootCodes.Contains(resultCode);
                    // A needed reboot marks the requirement unavailable and halts the process,
                    // even though the installer succeeded.
                    if (NeedReboot)
                    {
                        isAvailable = false;
                        isWarning = true;
                        WarningText = "Необходимо перезагрузить компьютер после установки Начальной загрузки.";
                        BreakProccess = true;
                    }
                    else
                    {
                        isAvailable = true;
                        isWarning = false;
                        BreakProccess = false;
                    }   
                }
                else
                {
                    // This branch does not touch isWarning or BreakProccess, so they keep whatever
                    // values they already held.
                    isAvailable = true;
                    Logger.Write("Определение необходимости установки " + Name + ". Результат: isAvailable = " + isAvailable);
                }
            }
            catch (Exception ex)
            {
                // After an exception the state fields keep their earlier values and only a warning
                // is logged.
                Logger.Write("Определение необходимости установки " + Name + ". Результат: isAvailable = " + ex, Logger.MessageStatus.Warning);
            }
            finally
            {
                // The finally block also runs after the early return on failure. The delete is
                // recursive, and if it fails the error is only logged.
                try
                {
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }
                catch (Exception ex)
                {
                    Logger.Write("Ошибка удаления временных файлов дирректории в которой разворачивалась Начальная загрузка" + tempDir + ". Результат: isAvailable = " + ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
