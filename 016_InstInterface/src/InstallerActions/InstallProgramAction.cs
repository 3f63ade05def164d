using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using InstResources;


namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Represents the action to run an executable from a resource.
    /// </summary>
    public class InstallProgramAction : InstallerAction
    {
        private string _resourceName;
        private string _parameters;

        /// <summary>
        /// Gets or sets the namespace path of the executable to run in the installer resources.
        /// </summary>
        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        /// <summary>
        /// Gets or sets the command line parameters to use when running the executable.
        /// </summary>
        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        /// <summary>
        /// Gets or sets the list of acceptable exit codes. If empty, all exit codes will be accepted.
        /// </summary>
        public List<int> SuccessCodes;

        /// <summary>
        /// Gets the action name for this installer action.
        /// </summary>
        public override string Name
        {
            get { return "Run Installer"; }
        }

        /// <summary>
        /// Executes the action to run an executable from the installer resources.
        /// </summary>
        public override bool Do()
        {
            // Progress is reported at StartPercent first and at EndPercent only on success, so a
            // failed run leaves the progress at its start value.
            Processor.ReportProgress("Run Installer", StartPercent, true);
            string tempPath = Path.GetTempPath();
            // Every run shares the same fixed folder under the user's temp path, and the finally
            // block deletes the whole folder with everything in it.
            string tempDirectory = string.Format(@"{0}\BF", tempPath);
            if (!Directory.Exists(tempDirectory))
            {
                Directory.CreateDirectory(tempDirectory);
            }
            try
            {
                byte[] resource = ResourcesProvider.GetResource(ResourceName);
                // ResourceName is used as the file name, so it must be a valid file name and carry
                // an executable extension for the process to start.
                string instPath = string.Format("{0}\\{1}", tempDirectory, ResourceName);
                File.WriteAllBytes(instPath, resource);
                ProcessStartInfo start = new ProcessStartInfo();
                start.FileName = instPath;
                start.Arguments = Parameters;
                Process process = new Process();
                process.StartInfo = start;
                process.Start();
                // This blocks until the program exits, so the installer step takes as long as the
                // bundled program runs.
                process.WaitForExit();
                int exitCode = process.ExitCode;

                // Evaluate exit code if success codes are specified
                if (SuccessCodes != null && SuccessCodes.Count > 0)
                {
                    if (!SuccessCodes.Contains(exitCode))
                    {
                        // Exit code is not a recognized success code; abort the installation
                        throw new Exception("The installer returned an unrecognized exit code.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write("[" + Name + "]" + e, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Error adding registry key values: " + e.Message);
                return false;
            }
            finally
            {
                // Cleanup failures are only logged, so they never change the result of the action.
                try
                {
                    if (Directory.Exists(tempDirectory))
                    {
                        // The delete runs after WaitForExit, so the executable is no longer
                        // running from this folder.
                        Directory.Delete(tempDirectory, true);
                    }
                }
                catch (Exception el2)
                {
                    Logger.Write("Error deleting temp folder " + tempDirectory + "]" + el2, Logger.MessageStatus.Error);
                }
            }
            Processor.ReportProgress("Run Installer", EndPercent, true);
            return true;
        }

        /// <summary>
        /// Rollback logic for the action to run an executable from the installer resources.
        /// </summary>
        public override void Undo()
        {
        }
    }
}
