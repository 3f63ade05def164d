/*
 * Makes sure a required .NET Framework version is present and, if it is not, runs an installer
 * stored as an embedded resource. GetAllDotNetVersions reads the NDP registry keys into a list of
 * version labels, and Do looks for VersionDotNet in that list. Only when the label is missing does
 * Do extract ResourceName to a temporary folder, run it with Parameters and check its exit code
 * against SuccessCodes. Progress and errors go through the Processor inherited from
 * InstallerAction, and the temporary folder is removed on every path out of the try.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using InstResources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// This action checks that DotNetFramework 4 or higher is installed, if not tries to install it.
    /// </summary>
    public class CheckOrInstallDotNetFrameworkAction : InstallerAction
    {
        #region Private fields

        /// <summary>
        /// Key passed to ResourcesProvider.GetResource, and also the file name given to the
        /// extracted installer.
        /// </summary>
        string resourceName;
        /// <summary>
        /// Compared by exact string to the labels GetAllDotNetVersions produces, so it must be
        /// written the same way, for example "4.0" to match the v4\Full check.
        /// </summary>
        string versionToCheckOrInstall;
        /// <summary>
        /// Command-line arguments handed unchanged to the installer process.
        /// </summary>
        string parameters;

        #endregion

        #region Public fields

        /// <summary>
        /// Resource name
        /// </summary>
        public string ResourceName
        {
            get
            {
                return resourceName;
            }
            set
            {
                resourceName = value;
            }
        }

        /// <summary>
        /// Dot Net version to check or install
        /// </summary>
        public string VersionDotNet
        {
            get 
            {
                return versionToCheckOrInstall;
            }
            set
            {
                versionToCheckOrInstall = value;
            }
        }

        /// <summary>
        /// Parameters
        /// </summary>
        public string Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        /// <summary>
        /// Name of the action
        /// </summary>
        public override string Name
        {
            get 
            {
                return "Check and install .NetFramework version";
            }
        }

        /// <summary>
        /// Exit codes which considers the successful execution of installer
        /// </summary>
        public List<int> SuccessCodes;

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the list by opening one registry subkey per known release and adding its label
        /// when its Install value is 1. If the NDP key is missing, the list comes back empty. If
        /// any read throws, the exception is logged and the labels found before it are returned.
        /// </summary>
        public List<string> GetAllDotNetVersions()
        {
            List<string> versions = new List<string>();

            try
            {
                RegistryKey installed_versions = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
                if (installed_versions != null)
                {
                    RegistryKey sub_key = installed_versions.OpenSubKey(@"v1.0");
                    if (sub_key != null && (int)sub_key.GetValue("Install") == 1)
                        versions.Add("1.0");

                    sub_key = installed_versions.OpenSubKey(@"v1.1.4322");
                    if (sub_key != null && (int)sub_key.GetValue("Install") == 1)
                        versions.Add("v1.1.4322");

                    sub_key = installed_versions.OpenSubKey(@"v2.0.50727");
                    if (sub_key != null && (int)sub_key.GetValue("Install") == 1)
                        versions.Add("v2.0.50727");

                    sub_key = installed_versions.OpenSubKey(@"v3.0");
                    if (sub_key != null && (int)sub_key.GetValue("Install") == 1)
                        versions.Add("3.0");

                    // The "3.5" entry is taken from the v3.5 key, so it is present exactly when
                    // v3.5 has Install == 1.
                    sub_key = installed_versions.OpenSubKey(@"v3.5");
                    if (sub_key != null && (int)sub_key.GetValue("Install") == 1)
                        versions.Add("3.5");

                    sub_key = installed_versions.OpenSubKey(@"v4\Full");
                    if (sub_key != null)
                    {
                        // Any Version beginning with "4." yields "4.0", so a later 4.x build
                        // under the same key also counts as version 4.
                        string release = (string)sub_key.GetValue("Version");
                        int install = (int)sub_key.GetValue("Install");
                        // For example, Version "4.8.x" with Install 1 adds "4.0", while a 4.x key
                        // with Install 0 adds nothing.
                        if (release.StartsWith("4.") && install == 1)
                            versions.Add("4.0");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Failed to get .NET versions: " + ex, Logger.MessageStatus.Error);
            }

            return versions;
        }

        /// <summary>
        /// Do the action
        /// </summary>
        /// <returns>True if the action performed sucessfully, otherwise false</returns>
        public override bool Do()
        {
            string path = null;

            Processor.ReportProgress(Name, StartPercent, true);

            // GetTempPath ends with a separator, so this names a PDMSInstall folder directly
            // inside the temp directory.
            path = string.Format("{0}PDMSInstall", System.IO.Path.GetTempPath());
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            try
            {
                // The installer runs only when the requested label is absent. If the label is
                // already present, the try ends without writing or starting anything and Do
                // reports success.
                if (!GetAllDotNetVersions().Contains(VersionDotNet))
                {
                    byte[] data = ResourcesProvider.GetResource(ResourceName);
                    string pathToFile = string.Format(@"{0}\{1}", path, ResourceName);
                    File.WriteAllBytes(pathToFile, data);

                    ProcessStartInfo psi =
                        new ProcessStartInfo
                        {
                            FileName = pathToFile
                        };
                    psi.Arguments = Parameters;

                    Process process = new Process { StartInfo = psi };
                    process.Start();
                    // Blocks until the installer exits, so its exit code can be read and the
                    // folder can be deleted afterwards.
                    process.WaitForExit();

                    int exitCode = process.ExitCode;

                    // A null or empty SuccessCodes accepts any exit code. Otherwise, with
                    // SuccessCodes {0} an exit code of 5 throws and leads to the catch below.
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(exitCode))
                        throw new Exception("The exit code unsuccessful");
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Action [" + Name + "] got the exception: " + ex, Logger.MessageStatus.Error);
                // The error is reported to Processor as well as logged, and Do returns false
                // without the final "Finished" progress report.
                Processor.InstallProcessError("Error occured: " + ex.Message);

                return false;
            }
            finally
            {
                // Runs after both success and failure, removing the extracted installer together
                // with its folder.
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }

            Processor.ReportProgress("Finished", EndPercent, true);
            return true;
        }

        /// <summary>
        /// Undo the action
        /// </summary>
        public override void Undo()
        {
        }

        #endregion
    }
}
