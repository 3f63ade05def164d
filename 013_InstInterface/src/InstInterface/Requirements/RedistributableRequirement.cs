/*
 * Extracts an embedded redistributable installer into a temporary folder, runs it with the
 * configured arguments and judges the requirement by the process exit code. Define has two early
 * exits that mark the requirement available without running anything: NoAddSoftware set, or
 * OnlyForx64 set while Wow64Detector.IsWow64 returns false. After the run, an exit code missing
 * from a non-empty SuccessCodes list turns the requirement into a blocking warning with a link.
 * The finally block logs the resulting flags and exit code and deletes the temporary folder,
 * whether the run succeeded or threw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace InstInterface.Requirements
{
    public class RedistributableRequirement : ProductRequirement
    {
        public string ResourceName { get; set; }
        public string Parameters { get; set; }
        public string Version { get; set; }
        public bool OnlyForx64 { get; set; }
        public string Link { get; set; }
        /// <summary>
        /// Exit codes counted as success; when null or empty, any exit code is accepted.
        /// </summary>
        public List<int> SuccessCodes;

        public override string Name
        {
            // The display name embeds Version, so the same text appears in logs and in the
            // warning.
            get { return string.Format(Resources.Requirement_RedistPackage, Version); }
        }

        public override void Define()
        {
            string directory = null;
            Int32 code = 0;
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RedistributableRequirement_Define_NoAdd);
                return;
            }
            if (OnlyForx64 && !Wow64Detector.IsWow64())
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RedistributableRequirement_Define_Skipped);
                return;
            }
            // The folder path comes from a resource format applied to the user's temp path;
            // CreateDirectory does nothing if the folder already exists.
            directory = string.Format(Resources.RedistributableRequirement_Define_TempDirectory, Path.GetTempPath());
            Directory.CreateDirectory(directory);
            code = 0;
            try
            {
                // If the provider returns something other than a byte array, the cast throws and
                // the catch below handles it.
                byte[] resource = (Byte[]) InstResources.ResourcesProvider.GetResource(ResourceName);
                // The extracted file takes the resource name, so ResourceName must be a valid file
                // name with the extension the shell needs to start it.
                string filename = string.Format(@"{0}\{1}", directory, ResourceName);
                File.WriteAllBytes(filename, resource);
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = filename;
                processStartInfo.Arguments = Parameters;
                Process msiProcess = new Process {StartInfo = processStartInfo};
                msiProcess.Start();
                // Blocks until the installer finishes; ExitCode can only be read after the process
                // has exited.
                msiProcess.WaitForExit();
                code = msiProcess.ExitCode;
                // Example: with SuccessCodes {0, 1}, exit code 5 gives a blocking warning, while
                // exit code 1 marks the requirement available.
                if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(code))
                {
                    isAvailable = false;
                    isWarning = true;
                    BreakProccess = true;
                    WarningText = string.Format(Resources.Warning_RedistPackage, Version);
                    ExternalLink = Link;
                }
                else
                {
                    isAvailable = true;
                }
            }
            catch (Exception ex)
            {
                // Only BreakProccess is set here; isAvailable and isWarning keep whatever values
                // they had before Define ran.
                BreakProccess = true;
                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RunningProcessRequirement_Define_Available + ex, Logger.MessageStatus.Warning);
            }
            finally
            {
                // The logged code stays 0 when the failure happened before the installer exited.
                Logger.Write(Resources.RunningProcessRequirement_Define_Proccessrqs + Name + Resources.RunningProcessRequirement_Define_Available +
                             string.Format("{0}  isWarning {1}  brkP{2} code {3}", isAvailable, isWarning, BreakProccess, code));
                // Cleanup errors are caught separately, so a locked file is only logged and does
                // not replace the result or an earlier exception.
                try
                {
                    if (Directory.Exists(directory))
                    {
                        Directory.Delete(directory, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(Resources.Error_RedistPackage + directory + Resources.RunningProcessRequirement_Define_Available + ex, Logger.MessageStatus.Error);
                }
            }
        }

        private static class Wow64Detector
        {
            [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
            private static extern IntPtr GetCurrentProcess();

            [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle")]
            private static extern IntPtr GetModuleHandle(string moduleName);

            [DllImport("kernel32", EntryPoint = "GetProcAddress")]
            private static extern IntPtr GetProcAddress(IntPtr module, string procName);

            [DllImport("kernel32.dll", EntryPoint = "IsWow64Process")]
            private static extern bool IsWow64Process(IntPtr process, out bool isWow64);

            /// <summary>
            /// In a 64-bit process (pointer size 8) this returns true without calling the API. In a
            /// 32-bit process it first checks that kernel32 exports IsWow64Process and returns
            /// false if the module or the export is missing.
            /// </summary>
            public static bool IsWow64()
            {
                if (IntPtr.Size == 8)
                {
                    return true;
                }
                IntPtr module = GetModuleHandle("kernel32.dll");
                if (module == IntPtr.Zero)
                {
                    return false;
                }
                if (GetProcAddress(module, "IsWow64Process") == IntPtr.Zero)
                {
                    return false;
                }
                bool isWow64;
                // The out value is used only when the call itself succeeds; a failed call yields
                // false.
                return IsWow64Process(GetCurrentProcess(), out isWow64) && isWow64;
            }
        }
    }
}
