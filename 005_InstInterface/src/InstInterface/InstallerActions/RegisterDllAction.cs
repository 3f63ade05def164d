/*
 * Copies a DLL from LibDirectory into the Windows system directory and registers it there with
 * regsvr32. Do runs this first for System32 and then, only if the folder exists, for SysWOW64.
 * Each pass deletes existing copies, copies the file over, runs regsvr32 silently and waits about
 * ten seconds for it. Any failure is reported to Processor and Logger and makes Do return false.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class RegisterDllAction : InstallerAction
    {
        private string _libName;
        private string _libDirectory;

        public override string Name
        {
            get { return "Register dll"; }
        }

        public String LibName
        {
            get { return _libName; }
            set { _libName = value; }
        }

        public string LibDirectory
        {
            get { return _libDirectory; }
            set { _libDirectory = value; }
        }

        public override bool Do()
        {
            String path2 = System.Environment.GetEnvironmentVariable("SystemRoot") + "\\System32\\";
            String path = System.Environment.GetEnvironmentVariable("SystemRoot") + "\\SysWOW64\\";

            // A System32 failure returns false before SysWOW64 is attempted.
            if (!registerDll(path2, LibDirectory, LibName)) return false;

            // When SysWOW64 is absent, success in System32 alone is enough for Do to return true.
            if (!Directory.Exists(path)) return true;

            return registerDll(path, LibDirectory, LibName);
        }

        private bool registerDll(string systemDirectory, string fromDirectory, string libName)
        {
            List<string> existingFiles = new List<string>();
            // libName is used as a GetFiles search pattern, so any wildcard characters in it would
            // match and delete more than one file.
            existingFiles.AddRange(Directory.GetFiles(systemDirectory, libName, SearchOption.TopDirectoryOnly));
            foreach (string existingFile in existingFiles)
            {
                try
                {
                    // Deletion errors are ignored; the copy below overwrites with true, so a file
                    // that could not be deleted either gets replaced or makes the copy fail.
                    File.Delete(existingFile);
                }
                catch
                {
                }
            }

            try
            {
                // Paths are joined by plain concatenation, so fromDirectory must end with a path
                // separator, as systemDirectory does.
                File.Copy(fromDirectory + libName, systemDirectory + libName, true);
            }
            catch (System.Exception exp)
            {
                Processor.InstallProcessError("Couldn't copy dll to system directory");
                Logger.WriteE("Не удалось скопировать DLL: " + exp);
                return false;
            }

            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
            info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            info.FileName = "regsvr32.exe";
            info.UseShellExecute = false;
            // /s suppresses regsvr32's message boxes, and the quotes keep a path with spaces as
            // one argument.
            info.Arguments = "/s \"" + systemDirectory + libName + "\"";

            System.Diagnostics.Process proc = null;

            try
            {
                proc = System.Diagnostics.Process.Start(info);
                if (proc == null) throw new Exception("Регистрация DLL провалилась");
            }
            catch (System.Exception exp)
            {
                Processor.InstallProcessError("Register dll");
                Logger.WriteE("Не удалось зарегистрировать DLL: " + exp);
                return false;
            }

            // The process is polled once a second for up to ten checks, so the wait is about ten
            // seconds and ends early once it exits.
            for (int i = 0; i < 10; i++)
            {
                System.Threading.Thread.Sleep(1000);
                if (proc.HasExited) break;
            }

            if (!proc.HasExited)
            {
                try
                {
                    // Errors from Kill are ignored, because the pass reports a timeout regardless.
                    proc.Kill();
                }
                catch
                {
                }
                Processor.InstallProcessError("Dll registration timed out");
                Logger.WriteE("Register dll");
                return false;
            }

            // A nonzero regsvr32 exit code is treated as a failed registration, even though the
            // process ended in time.
            if (proc.ExitCode != 0)
            {
                Processor.InstallProcessError("Dll registration failed");
                Logger.WriteE("regsvr32 завершился с кодом: " + proc.ExitCode);
                return false;
            }

            return true;
        }

        public override void Undo()
        {
            
        }
    }
}
