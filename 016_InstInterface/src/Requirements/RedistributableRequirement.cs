/*
 * Installs a bundled redistributable as part of a requirement check. Define reads the installer
 * bytes from ResourcesProvider by ResourceName, writes them into a Redistributable folder under
 * the temp path, runs the file with Parameters and waits for it to exit. The exit code is checked
 * against SuccessCodes, and the outcome goes into the inherited isAvailable, isWarning and
 * BreakProccess flags. The nested Wow64 helper decides whether an OnlyForx64 requirement applies
 * on this machine, and the temp folder is deleted in a finally block whatever the result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using InstResources;

namespace InstInterface.Requirements
{
    /// <summary>
    /// Represents a requirement to install software that is shipped 
    /// </summary>
    public class RedistributableRequirement : ProductRequirement
    {
        /// <summary>
        /// Application resource name
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// Command-line arguments passed unchanged to the installer process.
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Used only in Name and in the failure warning text; no version comparison is made.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// When true and Wow64.Is64BitExecution is false, Define marks the requirement satisfied
        /// without running anything.
        /// </summary>
        public bool OnlyForx64 { get; set; }

        /// <summary>
        /// Link para download caso a instalação falhe
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// Success codes
        /// </summary>
        public List<int> SuccessCodes;

        /// <summary>
        /// Nome da disciplina de requerimentos
        /// </summary>
        public override string Name
        {
            get { return string.Format("Redistributable {0}", Version); }
        }

        public override void Define()
        {
            string tempFolder = null;
            int exitCode = 0;

            // NoAddSoftware returns before any file is written, so nothing is installed and the
            // check reports success.
            if (NoAddSoftware)
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write(string.Concat("::Define [", Name, "] - NoAddSoftware"));
                return;
            }

            // caso a instalação tenha que ser feita x64
            if (OnlyForx64)
            {
                // em sistemas x86 esta dependência é ignorada
                if (!Wow64.Is64BitExecution)
                {
                    isAvailable = true;
                    isWarning = false;
                    BreakProccess = false;
                    Logger.Write(string.Concat("::Define [", Name, "] - x64 only"));
                    return;
                }
            }

            // GetTempPath ends with a directory separator, so the folder name is appended
            // directly; this folder is removed again in finally.
            tempFolder = string.Format("{0}Redistributable", Path.GetTempPath());
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);

            try
            {
                var b = (byte[])ResourcesProvider.GetResource(ResourceName);
                var assemblyPath = string.Format("{0}\\{1}", tempFolder, ResourceName);
                File.WriteAllBytes(assemblyPath, b);

                // iniciar processo
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = assemblyPath;
                processStartInfo.Arguments = Parameters;

                var proc = new Process() { StartInfo = processStartInfo };
                proc.Start();
                proc.WaitForExit();

                exitCode = proc.ExitCode;

                // A null or empty SuccessCodes list accepts any exit code; with codes {0, 3010},
                // for example, exit code 1603 sets a warning, stops the process and exposes Link
                // as ExternalLink.
                if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(exitCode))
                {
                    isAvailable = false;
                    isWarning = true;
                    BreakProccess = true;
                    WarningText = string.Format("Redistributable {0} could not be installed", Version);
                    ExternalLink = Link;
                    return;
                }

                isAvailable = true;
            }
            catch (Exception ex)
            {
                // A failure to read, write or start the installer stops the process, while
                // isAvailable and isWarning keep whatever values they already held.
                BreakProccess = true;
                Logger.Write(string.Concat("::Define [", Name, "] - ", ex), Logger.MessageStatus.Warning);
            }
            finally
            {
                Logger.Write(string.Concat("::Define [", Name, "] - ",
                    string.Format("isAvailable:{0}, isWarning:{1}, BreakProccess:{2}, ExitCode:{3}",
                        isAvailable, isWarning, BreakProccess, exitCode)));

                try
                {
                    // Cleanup errors are logged and swallowed, so deleting the folder can never
                    // throw out of Define.
                    if (Directory.Exists(tempFolder))
                        Directory.Delete(tempFolder, true);
                }
                catch (Exception ex)
                {
                    Logger.Write(string.Concat("Fail at remove temp folder [", tempFolder, "] - ", ex), Logger.MessageStatus.Error);
                }
            }
        }

        static class Wow64
        {
            [DllImport("Kernel32.dll")]
            private static extern IntPtr GetCurrentProcess();

            [DllImport("Kernel32.dll")]
            private static extern IntPtr GetModuleHandle(string moduleName);

            [DllImport("kernel32")]
            private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

            [DllImport("Kernel32.dll")]
            private static extern bool IsWow64Process(IntPtr hProcess, out bool lpSystemInfo);

            public static bool Is64BitExecution
            {
                get
                {
                    // An 8-byte pointer means the process itself is 64-bit; a 32-bit process
                    // counts as 64-bit execution only when it runs under WOW64.
                    if (IntPtr.Size == 8)
                        return true;

                    var handle = GetModuleHandle("kernel32");
                    if (handle == IntPtr.Zero)
                        return false;

                    // IsWow64Process is looked up first because older kernel32 versions lack that
                    // export, and calling it through P/Invoke there would throw.
                    var faddhandle = GetProcAddress(handle, "IsWow64Process");
                    if (faddhandle == IntPtr.Zero)
                        return false;

                    bool result = false;

                    // Both a successful call and a true out flag are required, so a failed call
                    // counts as not 64-bit.
                    return IsWow64Process(GetCurrentProcess(), out result) && result;
                }
            }
        }
    }
}
