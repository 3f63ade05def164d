/*
 * Installs a redistributable that is bundled as an embedded resource, and decides from the
 * installer's exit code whether the requirement is met. Define writes the resource bytes into a
 * temp subfolder, runs the file with Parameters and waits for it to finish. It then checks the
 * exit code against SuccessCodes and deletes the whole folder. The requirement counts as satisfied
 * without running anything when NoAddSoftware is set, or when OnlyForx64 is set on an OS that is
 * not 64-bit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using InstResources;

namespace InstInterface.Requirements
{
    public class RedistributableRequirement : ProductRequirement
    {
        private string _resourceName;
        private string _parameters;
        private string _version;
        private bool _onlyForx64;
        private string _link;
        /// <summary>
        /// Lists the exit codes treated as success. When it is null or empty, any exit code is
        /// accepted, so only a non-empty list can fail the requirement.
        /// </summary>
        public List<int> SuccessCodes;

        private static class Is64BitEvaluator
        {
            [DllImport("kernel32.dll")]
            static extern IntPtr GetCurrentProcess();

            [DllImport("kernel32.dll")]
            static extern IntPtr GetModuleHandle(string moduleName);

            [DllImport("kernel32")]
            static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

            [DllImport("kernel32.dll")]
            static extern bool IsWow64Process(IntPtr hProcess, out bool lpSystemInfo);

            /// <summary>
            /// Reports whether the OS is 64-bit, not just the process. A process with 8-byte
            /// pointers implies a 64-bit OS. A 32-bit process is on a 64-bit OS only if it runs
            /// under WOW64.
            /// </summary>
            public static bool IsTrulyX64()
            {
                if (IntPtr.Size == 8)
                {
                    return true;
                }

                IntPtr moduleHandle = GetModuleHandle("kernel32.dll");
                if (moduleHandle == IntPtr.Zero)
                {
                    return false;
                }

                // Older Windows versions do not export IsWow64Process, so a missing export is
                // taken as a 32-bit OS. A failed call below also counts as not 64-bit.
                if (GetProcAddress(moduleHandle, "IsWow64Process") == IntPtr.Zero)
                {
                    return false;
                }

                bool flag;
                return IsWow64Process(GetCurrentProcess(), out flag) && flag;
            }
        }

        /// <summary>
        ///     Resource name in "Resources" folder
        /// </summary>
        public string ResourceName
        {
            get { return _resourceName; }
            set
            {
                _resourceName = value;
            }
        }

        /// <summary>
        ///     Command line parameters
        /// </summary>
        public string Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
            }
        }

        /// <summary>
        ///     Version
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
            }
        }

        /// <summary>
        ///     Install only for x64 OS
        /// </summary>
        public bool OnlyForx64
        {
            get { return _onlyForx64; }
            set
            {
                _onlyForx64 = value;
            }
        }

        /// <summary>
        ///     Link with additional information about this product
        /// </summary>
        public string Link
        {
            get { return _link; }
            set
            {
                _link = value;
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            // Version is placed directly before ".NET Framework" and after the localized prefix,
            // so any separating space must come from Version or the prefix.
            get { return string.Format(Loc.RequirementNeeded + "{0}.NET Framework", Version); }
        }

        /// <summary>
        ///     Defining of current requirement
        /// </summary>
        public override void Define()
        {
            int errorCode;


            if (!NoAddSoftware)
            {
                // On a non-64-bit OS an x64-only package is reported as available with no warning.
                // The method returns before the temp folder exists, so there is nothing to clean
                // up.
                if (OnlyForx64 && !Is64BitEvaluator.IsTrulyX64())
                {

                    isAvailable = true;
                    isWarning = false;
                    BreakProccess = false;
                    Logger.Write("Requirement: " + Name + " skipped: x64 only");
                    return;
                }

                // GetTempPath ends with a separator, so the subfolder name is appended directly.
                // The trailing backslash lets the resource name be appended the same way.
                string tempDir = string.Format(@"{0}SofwareRequirement.Resources\",
                    Path.GetTempPath()
                    );


                if (Directory.Exists(tempDir) == false)
                {
                    Directory.CreateDirectory(tempDir);
                }

                // Preset so the final log shows 0 when the installer never ran or failed before
                // returning a code.
                errorCode = 0;

                try
                {

                    // The local named File hides System.IO.File, so the write below needs the full
                    // type name. A resource that is not a byte array fails the cast and is handled
                    // by the catch.
                    byte[] File = (byte[])ResourcesProvider.GetResource(ResourceName);
                    string filePath = string.Format("{0}{1}", tempDir, ResourceName);
                    System.IO.File.WriteAllBytes(filePath, File);


                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = filePath,

                       
                    };

                    startInfo.Arguments = Parameters;

                    Process myProcess = new Process();
                    myProcess.StartInfo = startInfo;
                    myProcess.Start();
                    // Blocks until the installer exits; ExitCode can only be read after that.
                    myProcess.WaitForExit();
                    errorCode = myProcess.ExitCode;



                    if ((SuccessCodes != null) && (SuccessCodes.Count > 0))
                    {
                        // For example, with SuccessCodes {0, 5}, exit code 5 makes the requirement
                        // available. Exit code 2 raises the localized reinstall warning, sets Link
                        // as the external link and stops the process.
                        if (!SuccessCodes.Contains(errorCode))
                        {
                            isAvailable = false;
                            isWarning = true;
                            BreakProccess = true;
                            WarningText = string.Format(Loc.ErrorReinstallFramework, Version);
                            ExternalLink = Link;
                        }
                        else
                        {
                            isAvailable = true;
                        }
                    }
                    else
                    {
                        isAvailable = true;
                    }

                }
                catch (Exception ex)
                {
                    // A failure during extraction or launch only sets BreakProccess; isAvailable
                    // and isWarning keep their previous values.
                    BreakProccess = true;
                    Logger.Write("Requirement: " + Name + " " + ex, Logger.MessageStatus.Warning);
                }
                finally
                {
                    Logger.Write("Requirement: " + Name + " " + string.Format("isAvailable={0}, isWarning={1}, BreakProccess={2}, ExitCode={3}", isAvailable, isWarning, BreakProccess, errorCode));
                    //удаление
                    try
                    {
                        if (Directory.Exists(tempDir))
                        {
                            // The recursive delete removes the extracted installer along with the
                            // folder. Errors here are logged, not rethrown, so they cannot replace
                            // the requirement's result.
                            Directory.Delete(tempDir, true);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Write(Loc.Dir + tempDir + " " + e, Logger.MessageStatus.Error);
                    }
                }
            }
            else
            {
                isAvailable = true;
                isWarning = false;
                BreakProccess = false;
                Logger.Write("Requirement: " + Name + Loc.NoAddSoftware);
            }
        }
    }
}
