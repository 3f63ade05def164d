/*
 * Checks which .NET Framework versions the registry records as installed and, when the configured
 * version label is missing, runs an installer taken from embedded resources. GetAllDotNetVersions
 * reads the NDP registry subkeys and returns text labels, and Do looks for VersionDotNet among
 * them. When the label is absent, Do writes the resource bytes into a temporary folder, runs them
 * with Parameters and checks the exit code against SuccessCodes. The temporary folder is removed
 * whatever the outcome, and progress is reported through Processor at StartPercent and EndPercent.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using InstResources;

namespace InstInterface.InstallerActions
{
    public class CheckOrInstallDotNetFrameworkAction : InstallerAction
    {
        private string resourceName;
        /// <summary>
        /// Must equal one of the labels produced by GetAllDotNetVersions exactly, such as "Net
        /// v4.0" or ".NET Framework 4.5", or the installer runs every time.
        /// </summary>
        private string versionDotNet;
        /// <summary>
        /// Passed unchanged as the command-line arguments of the extracted installer process.
        /// </summary>
        private string parameters;

        /// <returns>Список кодов с которыми считается, что установка .NET успешно завершена</returns>
        public List<int> SuccessCodes;

        #region InstallerAction Members
        
        public string ResourceName
		{
			get
			{
				return this.resourceName;
			}
			set
			{
				this.resourceName = value;
			}
		}

        public string VersionDotNet
        {
            get
            {
                return this.versionDotNet;
            }
            set
            {
                this.versionDotNet = value;
            }
        }

        public string Parameters
		{
			get
			{
                return this.parameters;
			}
			set
			{
                this.parameters = value;
			}
		}

        /// <summary>
        /// Used as the label in progress reports and error log lines.
        /// </summary>
        public override string Name
        {
            get 
            { 
                return ".NET " + VersionDotNet; 
            }
        }
        #endregion    

        /// <summary>Метод проверки Net Frameworks</summary>		
        public List<string> GetAllDotNetVersions()
        {
            List<string> versions = new List<string>();
            try
            {
                // Each framework is detected by opening its subkey under HKLM NDP and reading the
                // Install value, where 1 means installed.
                RegistryKey NDPKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP");
                if (NDPKey != null)
                {
                    var v11 = NDPKey.OpenSubKey("v1.1");
                    if (v11 != null && (int)v11.GetValue("Install") == 1)
                    {
                        versions.Add("Net v1.1");
                    }

                    var v20 = NDPKey.OpenSubKey("v2.0.50727");
                    if (v20 != null && (int)v20.GetValue("Install") == 1)
                    {
                        versions.Add("v2.0.50727");
                    }

                    var v30 = NDPKey.OpenSubKey("v3.0");
                    if (v30 != null && (int)v30.GetValue("Install") == 1)
                    {
                        versions.Add("v3.0");
                    }
                    
                    var v35 = NDPKey.OpenSubKey("v3.5");
                    if (v35 != null && (int)v35.GetValue("Install") == 1)
                    {
                        versions.Add("Net v3.5");
                    }

                    var v40 = NDPKey.OpenSubKey("v4\\Full");
                    if (v40 != null && (int)v40.GetValue("Install") == 1)
                    {
                        versions.Add("Net v4.0");
                    }

                    // The 4.5 label depends on the Version string of the v4 Full key, so "4.5.1"
                    // compares at least 4.5 and is added, while "4.0.30319" is not.
                    var clientVersion = NDPKey.OpenSubKey("v4\\Full");
                    if (clientVersion != null)
                    {
                        object objVersion = clientVersion.GetValue("Version");
                        var iInstall = (int)clientVersion.GetValue("Install");
                        if (new Version((string)objVersion) >= new Version(4, 5) && iInstall == 1)
                            versions.Add(".NET Framework 4.5");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining checks and is only logged, so the caller
                // receives whatever labels were collected before the failure.
                Logger.Write("Error while get .NET versions!\n" + ex, Logger.MessageStatus.Error);
            }
            return versions;
        }

        /// <summary>Метод установки Net Frameworks</summary>
        public override bool Do()
        {
            string path = null;

            // Progress is reported at the action's starting percentage before any registry or file
            // work begins.
            Processor.ReportProgress(Name, StartPercent, true);

            // сгенерить каталог для временных файлов
            path = string.Format("{0}InstInterface.InstallerActions.CheckOrInstallDotNetFrameworkAction", System.IO.Path.GetTempPath());
            // The folder path is fixed under the user temp directory, so repeated runs reuse and
            // then delete the same folder.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            try
            {
                List<string> installedVersions = GetAllDotNetVersions();

                // Installation is skipped entirely when the exact label is already present, and Do
                // still reports completion and returns true.
                if (!installedVersions.Contains(VersionDotNet))
                {
                    // получить ресурс-установщик
                    byte[] buffer = ResourcesProvider.GetResource(ResourceName);

                    // The installer file keeps the resource name as its file name inside the
                    // temporary folder.
                    string fName = string.Format("{0}\\{1}", path, ResourceName);

                    // записать установщик в файл
                    File.WriteAllBytes(fName, buffer);

                    // запустить установщик из временной папки
                    ProcessStartInfo ps = new ProcessStartInfo();
                    ps.FileName = fName;
                    ps.Arguments = Parameters;
                    Process p = new Process
                    {
                        StartInfo = ps
                    };
                    p.Start();
                    // Waits until the installer process ends so its exit code can be checked and
                    // the folder removed only afterwards.
                    p.WaitForExit();
                    int retCode = p.ExitCode;

                    // A null or empty SuccessCodes list accepts any exit code, while a non-empty
                    // list turns any unlisted code into a failure.
                    if (SuccessCodes != null && SuccessCodes.Count > 0 && !SuccessCodes.Contains(retCode))
                    {
                        throw new Exception("Неудачное выполенение!");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("[" + Name + "] Error : " + ex, Logger.MessageStatus.Error);
                // After logging, the error is passed to Processor and Do returns false, so
                // EndPercent is never reported for a failed run.
                Processor.InstallProcessError(".NET Process error: " + ex.Message);
                return false;
            }
            finally
            {
                // Runs after success, skip or failure alike, deleting the extracted installer
                // together with its folder.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }

            Processor.ReportProgress("Finish CheckOrInstallDotNetFrameworkAction", EndPercent, true);
            return true;
        }

        /// <summary>
        /// Rolling back leaves any installed framework in place.
        /// </summary>
        public override void Undo()
        {
            // nothing to do...
        }
    }
}
