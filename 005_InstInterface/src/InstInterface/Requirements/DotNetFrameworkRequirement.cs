/*
 * Ensures a given .NET Framework version is present. It reads the installed versions from the NDP
 * registry keys. If VersionDotNet is not among them, it writes the embedded installer named by
 * ResourceName to a temporary folder, runs it with Parameters and waits for it to finish. The
 * installer's exit code is then matched against SuccessCodes and RebootCodes to set the
 * availability, warning, reboot and break flags inherited from ProductRequirement. The properties
 * must be set before Define runs, and the temporary folder is removed afterwards whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using InstResources;

using Microsoft.Win32;

namespace InstInterface.Requirements
{
    public class DotNetFrameworkRequirement : ProductRequirement
    {
        public override string Name => "DotNetFramework-WebBrowser1-ZB7B60D97-E04A-4291-BCFA-057B56F9F2ED";
        public string ResourceName { get; set; }
        public string VersionDotNet { get; set; }
        public string Parameters { get; set; }
        /// <summary>
        /// Exit codes that count as success; when this is null or empty, every exit code passes the
        /// success check.
        /// </summary>
        public List<int> SuccessCodes;
        /// <summary>
        /// Exit codes meaning the install needs a restart to finish; null means no code does.
        /// </summary>
        public List<int> RebootCodes;

        /// <summary>
        /// Returns labels to compare with VersionDotNet: the NDP subkey names for 1.1 to 3.5,
        /// "v4.Client", then release labels derived from the v4 Client Release value. Any exception
        /// while reading is logged, and the labels gathered so far are returned, so a read failure
        /// looks like the version being absent.
        /// </summary>
        public List<string> GetAllDotNetVersions()
        {
            List<string> _versions = new List<string>();

            try
            {
                RegistryKey _ndpKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
                if (_ndpKey != null)
                {
                    RegistryKey _netKey = _ndpKey.OpenSubKey("v1.1.4322");
                    // A version counts only when its Install value is 1; a missing subkey is
                    // skipped.
                    if (_netKey != null && (int)(_netKey.GetValue("Install")) == 1) _versions.Add("v1.1.4322");
                    _netKey = _ndpKey.OpenSubKey("v2.0.50727");
                    if (_netKey != null && (int)(_netKey.GetValue("Install")) == 1) _versions.Add("v2.0.50727");
                    _netKey = _ndpKey.OpenSubKey("v3.0");
                    if (_netKey != null && (int)(_netKey.GetValue("Install")) == 1) _versions.Add("v3.0");
                    _netKey = _ndpKey.OpenSubKey("v3.5");
                    if (_netKey != null && (int)(_netKey.GetValue("Install")) == 1) _versions.Add("v3.5");

                    _netKey = _ndpKey.OpenSubKey("v4\\Client");
                    if (_netKey != null)
                    {
                        if ((int)(_netKey.GetValue("Install")) == 1) _versions.Add("v4.Client");

                        object _releaseObj = _netKey.GetValue("Release");
                        if (_releaseObj != null)
                        {
                            // The thresholds are cumulative. A Release of 394254 adds 4.5, 4.5.1,
                            // 4.5.2, 4.6 and 4.6.1 but not 4.6.2, so a check for an older label
                            // still succeeds on a newer framework.
                            int _release = (int)_releaseObj;
                            if (_release >= 378389) _versions.Add("4.5");
                            if (_release >= 378675) _versions.Add("4.5.1");
                            if (_release >= 379893) _versions.Add("4.5.2");
                            // The Windows 10 numbers are the lowest of each version and lie above
                            // every Release of the version before, so they hold on any OS.
                            if (_release >= 393295) _versions.Add("4.6");
                            if (_release >= 394254) _versions.Add("4.6.1");
                            if (_release >= 394802) _versions.Add("4.6.2");
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Logger.Write("Error getting versions of .NET Framework: " + _ex, Logger.MessageStatus.Error);
            }

            return _versions;
        }

        public override void Define()
        {
            String _dir = null;

            // With NoAddSoftware set, the requirement is reported as met without checking or
            // installing anything.
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write("Requirements.Define: " + Name + " - NoAddSoftware");
                return;
            }

            // Path.GetTempPath ends with a separator, so this names a ZBI folder inside the temp
            // directory. The finally block deletes it, including when the version is already
            // present.
            _dir = String.Format("{0}ZBI", Path.GetTempPath());

            if (!Directory.Exists(_dir)) Directory.CreateDirectory(_dir);

            try
            {
                // The match is an exact string comparison, so VersionDotNet must use the same
                // labels GetAllDotNetVersions produces, such as "v3.5" or "4.5.2".
                if (!GetAllDotNetVersions().Contains(VersionDotNet))
                {
                    Byte[] _binaryContent = InstResources.ResourcesProvider.GetResource(ResourceName);
                    String _path = String.Format("{0}\\{1}", _dir, ResourceName);

                    File.WriteAllBytes(_path, _binaryContent);

                    ProcessStartInfo _pi = new ProcessStartInfo();
                    _pi.FileName = _path;
                    _pi.Arguments = Parameters;

                    Process _proc = new Process { StartInfo = _pi };

                    _proc.Start();
                    // Blocks until the installer exits, so ExitCode can be read on the next line.
                    _proc.WaitForExit();

                    int _exitCode = _proc.ExitCode;

                    // Only a non-empty SuccessCodes list can fail the run. An exit code outside it
                    // marks the requirement unavailable and sets BreakProccess with a warning.
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(_exitCode))
                    {
                        isAvailable = false;
                        isWarning = true;
                        WarningText = "One or more updates could not be installed! See update.log for details.";
                        BreakProccess = true;

                    }
                    else
                    {
                        NeedReboot = false;

                        // A reboot code passes the success check but still leaves the requirement
                        // unavailable and breaks the process. For example, if SuccessCodes holds 0
                        // and 5 and RebootCodes holds 5, exit code 5 passes the check above and
                        // then sets the reboot warning.
                        if (RebootCodes != null) NeedReboot = RebootCodes.Contains(_exitCode);

                        if (NeedReboot)
                        {
                            isAvailable = false;
                            isWarning = true;
                            WarningText = "The system must be rebooted to complete the installation.";
                            BreakProccess = true;

                        }
                        else
                        {
                            isAvailable = true;
                            isWarning = false;
                            BreakProccess = false;
                        }
                    }
                }
                else
                {
                    // Already installed: only isAvailable is set, so the warning and break flags
                    // keep their current values.
                    isAvailable = true;
                    Logger.Write("Requirements.Define: " + Name + " - " + isAvailable);
                }
            }
            catch (Exception _ex)
            {
                // An exception, such as a missing resource or a failed start, is logged as a
                // warning and leaves the flags as they were before the call.
                Logger.Write("Requirements.Define: " + Name + " - " + _ex, Logger.MessageStatus.Warning);
            }
            finally
            {
                // Cleanup failures are caught and logged on their own, so they cannot change the
                // flags set above.
                try
                {
                    if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
                }
                catch (Exception _ex)
                {
                    Logger.Write("Requirements.Define: " + _dir + " - " + _ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
