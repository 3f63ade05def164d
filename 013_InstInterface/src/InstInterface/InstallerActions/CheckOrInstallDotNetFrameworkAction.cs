/*
 * Checks the registry for installed .NET Framework versions and, if the requested one is absent,
 * extracts an embedded installer into a temp folder, runs it and waits for it to finish.
 * GetAllDotNetVersions builds the list of version strings that Do compares with VersionDotNet by
 * exact match, so VersionDotNet must use the same spelling, such as "4.0" or "4.0-Full". The
 * installer's exit code is checked only when SuccessCodes has entries. Failures are logged,
 * reported to Processor and returned as false, and the temp folder is removed either way.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using InstResources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Проверяет и при необходимости устанавливает указанную версию .NET Framework.
    /// 
    /// Если указанная версия .NET Framework не установлена, то её установщик
    /// запускается в тихом режиме и ждет завершения установки.
    /// 
    /// После установки проверка, что установка выполнена, не производится.
    /// 
    /// RebootNeededException не распознаётся.
    /// </summary>
    public class CheckOrInstallDotNetFrameworkAction : InstallerAction
    {
        public string ResourceName { get; set; }
        public string VersionDotNet { get; set; }
        public string Parameters { get; set; }
        /// <summary>
        /// Null or empty means any exit code is accepted; otherwise the installer's exit code must
        /// be in this list.
        /// </summary>
        public List<int> SuccessCodes = null;

        /// <summary>
        /// Имя действия.
        /// </summary>
        public override string Name
        {
            get { return "Check and install .NET Framework"; }
        }


        /// <summary>
        /// Метод, возвращающий список установленных на машине версий .NET Framework.
        /// </summary>
        /// <returns>Список установленных версий .NET Framework.</returns>
        public List<string> GetAllDotNetVersions()
        {
            List<string> retVal = new List<string>();
            try
            {
                // A missing NDP key leaves the returned list empty.
                RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
                if (ndpKey != null)
                {
                    RegistryKey versionKey = null;
                    // Проверяем версии 2.0, 3.0, 3.5 и 4.0 (Client и Full) по значению Install == 1
                    // в соответствующих подразделах HKLM\SOFTWARE\Microsoft\NET Framework Setup\NDP.
                    versionKey = ndpKey.OpenSubKey("v2.0.50727");
                    // Each probe casts the Install value to int, so a subkey that exists without
                    // an integer Install value throws, and the catch below returns only the
                    // versions added before that point.
                    if (versionKey != null && (int)versionKey.GetValue("Install") == 1)
                    {
                        retVal.Add("2.0");
                    }

                    versionKey = ndpKey.OpenSubKey(@"v3.0\Setup");
                    if (versionKey != null && (int)versionKey.GetValue("Install") == 1)
                    {
                        // For 3.0 the key path text itself is added, and for 3.5 below likewise,
                        // so VersionDotNet must be written that way to match.
                        retVal.Add(@"v3.0\Setup");
                    }

                    versionKey = ndpKey.OpenSubKey(@"v3.5");
                    if (versionKey != null && (int)versionKey.GetValue("Install") == 1)
                    {
                        retVal.Add(@"v3.5");
                    }

                    versionKey = ndpKey.OpenSubKey(@"v4\Client");
                    if (versionKey != null && (int)versionKey.GetValue("Install") == 1)
                    {
                        retVal.Add("4.0-Client");
                    }

                    versionKey = ndpKey.OpenSubKey(@"v4\Full");
                    if (versionKey != null && (int)versionKey.GetValue("Install") == 1)
                    {
                        retVal.Add("4.0");
                    }

                    // The same v4\Full key is read again: "4.0-Full" is added only when its
                    // Version string starts with "4." and Install is 1, so a full 4.x install
                    // yields both "4.0" and "4.0-Full".
                    versionKey = ndpKey.OpenSubKey(@"v4\Full");
                    if (versionKey != null)
                    {
                        string v4 = (string) versionKey.GetValue("Version");
                        int installed = (int) versionKey.GetValue("Install");
                        if (v4.StartsWith("4.") && installed == 1)
                        {
                            retVal.Add("4.0-Full");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the caller still gets whatever was collected.
                Logger.Write("GetAllDotNetVersions: " + e, Logger.MessageStatus.Error);
            }
            return retVal;
        }

        public override bool Do()
        {
            string tempPath = "";

            Processor.ReportProgress("Check and install .NET Framework", StartPercent, true);

            // Path.GetTempPath ends with a directory separator, so the folder is .NETTEMP directly
            // inside the user's temp directory.
            tempPath = String.Format(@"{0}.NETTEMP", Path.GetTempPath()); //temporary folder
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            try
            {
                // List.Contains compares strings exactly and case-sensitively against the list
                // built above.
                if (!GetAllDotNetVersions().Contains(VersionDotNet))
                {
                    byte[] resource = ResourcesProvider.GetResource(ResourceName);
                    // The resource name doubles as the file name of the extracted installer.
                    string temporaryFile = String.Format(@"{0}\{1}", tempPath, ResourceName);

                    File.WriteAllBytes(temporaryFile, resource);
                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = temporaryFile;
                    processStartInfo.Arguments = Parameters;
                    Process performCommandProcess = new Process {StartInfo = processStartInfo};
                    performCommandProcess.Start();
                    // Blocks with no timeout until the installer process exits.
                    performCommandProcess.WaitForExit();
                    int exitCode = performCommandProcess.ExitCode;
                    if (SuccessCodes != null && SuccessCodes.Count > 0)
                    {
                        if (!SuccessCodes.Contains(exitCode))
                        {
                            throw new Exception("Exit code is wrong.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write("Error in " + Name + ": " + e, Logger.MessageStatus.Error);
                Processor.InstallProcessError("One of the steps was failed\r" + e.Message);
                return false;
            }
            finally
            {
                // Runs on success and failure alike, deleting the extracted installer together
                // with its folder.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
            }

            Processor.ReportProgress("Install .NET framework... Ok!", EndPercent, true);
            return true;
        }

        /// <summary>
        /// Nothing is rolled back; an installed framework stays in place.
        /// </summary>
        public override void Undo() {}
    }
}
