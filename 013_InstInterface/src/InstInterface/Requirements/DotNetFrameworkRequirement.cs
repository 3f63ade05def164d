/*
 * Makes sure a given .NET Framework version is present, and installs it from an embedded resource
 * when it is not. Define looks VersionDotNet up in the list that GetAllDotNetVersions builds from
 * the NDP registry keys. If the version is absent, Define writes the resource to a temporary
 * folder and runs it with Parameters. It then maps the exit code through SuccessCodes and
 * RebootCodes onto the inherited availability, warning, reboot and break flags, and removes the
 * temporary folder whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using InstResources;
using System.IO;
using Microsoft.Win32;

namespace InstInterface.Requirements
{
    public class DotNetFrameworkRequirement : ProductRequirement
    {
        public string ResourceName { get; set; }

        public string VersionDotNet { get; set; }

        public string Parameters { get; set; }

        /// <summary>
        /// Exit codes of the installer that count as success; when null or empty, every exit code
        /// passes the success check.
        /// </summary>
        public List<int> SuccessCodes;

        /// <summary>
        /// Exit codes that mean the install worked but a reboot is needed; they are consulted only
        /// for codes that passed the SuccessCodes check.
        /// </summary>
        public List<int> RebootCodes;

        public override string Name
        {
            get { return "Microsoft .NET Framework " + VersionDotNet; }
        }

        /// <summary>
        ///  Даёт список установлённых версий DotNet
        /// </summary>
        public List<string> GetAllDotNetVersions()
        {
            var result = new List<string>();
            try
            {
                // Each known subkey under NDP is checked on its own, and a version is listed only
                // when its Install value is 1; the label added is the literal string shown, which
                // VersionDotNet must match exactly.
                var localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
                if (localKey != null)
                {
                    RegistryKey subkey = localKey.OpenSubKey("v2.0.50727");
                    if (subkey != null)

                        if ((int)subkey.GetValue("Install") == 1)
                            result.Add("v2.0.50727");

                    subkey = localKey.OpenSubKey("v3.0");
                    if (subkey != null)
                        if ((int)subkey.GetValue("Install") == 1)
                            result.Add("v3.0");

                    subkey = localKey.OpenSubKey("v3.5");
                    if (subkey != null)
                        if ((int)subkey.GetValue("Install") == 1)
                            result.Add("v3.5");

                    subkey = localKey.OpenSubKey("v4\\Client");
                    if (subkey != null)
                        if ((int)subkey.GetValue("Install") == 1)
                            result.Add("v4.0.0");

                    subkey = localKey.OpenSubKey("v4\\Full");

                    if (subkey != null)
                    {
                        if ((int)subkey.GetValue("Install") == 1)
                            result.Add("4.0.0.0");

                        // Release is read only from the Full subkey. The thresholds below rise in
                        // order and do not exclude each other, so one Release value adds every
                        // version it reaches: 379893 adds v4.5.0, v4.5.1 and v4.5.2.
                        var releaseValue = subkey.GetValue("Release");
                        if (releaseValue != null)
                        {
                            var release = (int)releaseValue;
                            if (release >= 378389)
                                result.Add("v4.5.0");
                            if (release >= 378675)
                                result.Add("v4.5.1");
                            if (release >= 379893)
                                result.Add("v4.5.2");

                            // The Windows 10 numbers are the lowest of each version and lie above
                            // every Release of the version before, so they hold on any OS.
                            if (release >= 393295)
                                result.Add("v4.6.0");
                            if (release >= 394254)
                                result.Add("v4.6.1");
                            if (release >= 394802)
                                result.Add("v4.6.2");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the versions gathered before it are still returned, so
                // Define may receive a partial list.
                Logger.Write(@"Name: " + ex, Logger.MessageStatus.Error);
            }
            return result;
        }

        public override void Define()
        {
            string tempDirInstFiles = null;

            // With NoAddSoftware set, the requirement is treated as met without reading the
            // registry or running anything.
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write("Name: " + Name + ". Skipped");
                return;
            }

            // A single fixed folder under the temp path; everything in it is deleted recursively
            // in the finally block below.
            tempDirInstFiles = string.Format(@"{0}\Instal_", Path.GetTempPath());
            if (!Directory.Exists(tempDirInstFiles))
                Directory.CreateDirectory(tempDirInstFiles);

            try
            {

                // List.Contains is an exact, case-sensitive string match: "v4.5.1" is found, but
                // "4.5.1" is not and would trigger an install.
                if (!GetAllDotNetVersions().Contains(VersionDotNet))
                {

                    var resArray = (byte[])ResourcesProvider.GetResource(ResourceName);
                    string path = string.Format(@"{0}\{1}", tempDirInstFiles, ResourceName);
                    File.WriteAllBytes(path, resArray);
                    var info = new System.Diagnostics.ProcessStartInfo();
                    info.FileName = path;
                    info.Arguments = Parameters;
                    var process = new System.Diagnostics.Process { StartInfo = info };
                    process.Start();
                    process.WaitForExit();
                    int exiteCode = process.ExitCode;
                    //Проверка кода завершения
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(exiteCode))
                    {
                        isAvailable = false;
                        isWarning = true;
                        WarningText = "[Код: 3010] Необходимо закрыть запущеные программы и перезапустить инсталлятор";
                        BreakProccess = true;
                        return;
                    }

                    // Reset before the RebootCodes lookup so that a value left by an earlier
                    // Define call does not carry over.
                    NeedReboot = false;

                    if (RebootCodes != null)
                    {
                        NeedReboot = RebootCodes.Contains(exiteCode);
                    }
                    if (NeedReboot)
                    {
                        isAvailable = false;
                        isWarning = true;
                        WarningText = "[Код: 3010] Необходимо перезагрузить компьютер, чтобы отобразить изменения";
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
                    isAvailable = true;
                    Logger.Write("Name: " + Name + ". IsAvailable: " + isAvailable);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and state fields not yet assigned in this call
                // keep their earlier values.
                Logger.Write("Name: " + Name + ". IsAvailable: " + ex, Logger.MessageStatus.Warning);
            }
            finally
            {
                // Cleanup has its own try so that a failed delete, such as one on a locked file,
                // is logged rather than thrown out of finally.
                try
                {
                    if (Directory.Exists(tempDirInstFiles))
                        Directory.Delete(tempDirInstFiles, true);
                }
                catch (Exception ex)
                {
                    Logger.Write("MSBuildRequirement-> Finnaly-> Delete: " + tempDirInstFiles + ". IsAvailable: " + ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
