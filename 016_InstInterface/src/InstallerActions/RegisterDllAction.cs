/*
 * Installs a library by copying it from LibDirectory into the Windows System32 folder and, when a
 * SysWOW64 folder exists, into that folder too, registering each copy with regsvr32. Do calls
 * Register for System32 first and tries SysWOW64 only if that call succeeds. Register removes old
 * copies, copies the file, runs regsvr32 hidden and silent, waits up to about ten seconds, and
 * treats exit code 0 as success. Each failure is reported through Processor.InstallProcessError
 * and logged with Logger.WriteE. Undo does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace InstInterface.InstallerActions
{
    public class RegisterDllAction : InstallerAction
    {
        public override string Name
        {
            get { return "Register dll action"; }
        }
        public string LibName { get; set; }
        public string LibDirectory { get; set; }

        public override bool Do()
        {
            // Both paths end with a backslash because Register joins the folder and file name by
            // plain concatenation.
            string system32 = Environment.GetEnvironmentVariable("WINDIR") + @"\System32\";
            string wow64 = Environment.GetEnvironmentVariable("WINDIR") + @"\SysWOW64\";

            // A System32 failure returns false at once, so SysWOW64 is never touched in that case.
            if (!Register(system32, LibDirectory, LibName))
            {
                return false;
            }
            if (Directory.Exists(wow64))
            {
                if (Register(wow64, LibDirectory, LibName))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// fullPath and libPath are joined directly to libName, so each must already end with a
        /// path separator.
        /// </summary>
        private bool Register(string fullPath, string libPath, string libName)
        {
            List<string> filesForDelete = new List<string>();
            // libName is used as a search pattern, so any wildcard characters in it would match,
            // and delete, several files.
            filesForDelete.AddRange(Directory.GetFiles(fullPath, libName, SearchOption.TopDirectoryOnly));

            foreach (var file in filesForDelete)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    // ignored
                }
            }

            try
            {
                // The copy overwrites the target, so a file that could not be deleted above is
                // still replaced here if it is not locked.
                File.Copy(libPath + libName, fullPath + libName, true);
            }
            catch (Exception e)
            {
                Processor.InstallProcessError("Failed to copy the library");
                Logger.WriteE("Copy librarys failure " + e);
                return false;
            }

            ProcessStartInfo info = new ProcessStartInfo();
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.FileName = @"regsvr32.exe";
            info.UseShellExecute = false;
            // /s stops regsvr32 from showing message boxes, and the quotes keep a path containing
            // spaces as one argument.
            info.Arguments = @"/s """ + fullPath + libName + @"""";
            Process process = null;
            try
            {
                process = Process.Start(info);

                if (process == null)
                {
                    throw new Exception("Failed to start library registration");
                }
            }
            catch (Exception e)
            {
                Processor.InstallProcessError("Library registration failed");
                Logger.WriteE("Registering failure " + e);
                return false;
            }

            // Polls once a second for at most ten checks and stops early as soon as the process
            // has exited.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(1000);
                if (process.HasExited)
                {
                    break;
                }
            }

            if (!process.HasExited)
            {
                //kill not responding process
                try
                {
                    process.Kill();
                }
                catch
                {
                    // ignored
                }

                Processor.InstallProcessError("Library registration timed out");
                Logger.WriteE("Library registration failed");
                return false;
            }

            // A zero exit code from regsvr32 is the only result counted as success.
            if (process.ExitCode == 0)
            {
                return true;
            }

            Processor.InstallProcessError("Library registration returned an error");
            Logger.WriteE("Registering failure: regsvr32 exited with code " + process.ExitCode);
            return false;
        }

        public override void Undo()
        {
        }
    }
}
