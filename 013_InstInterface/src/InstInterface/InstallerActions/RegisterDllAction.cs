/*
 * Installs a library into the Windows system folder and registers it. Do copies LibDirectory plus
 * LibName into SystemRoot\system32, and also into SystemRoot\syswow64 when that folder exists,
 * then runs regsvr32 silently on each copy. For each folder, ReqisterDll deletes files matching
 * the name, copies with overwrite, starts regsvr32 and polls for its exit. Any failure is reported
 * through Processor and the Logger and makes Do return false, and a failure in system32 stops
 * before syswow64 is tried. Undo does nothing.
 */
using System;
using System.IO;
using System.Diagnostics;


namespace InstInterface.InstallerActions
{
    public class RegisterDllAction: InstallerAction
    {
        private string m_libName;
        private string m_libDirectory;

        public override string Name
        {
            get { return "RegisterDll";}
        }

        public string LibName
        {
            get { return m_libName;}
            set { m_libName = value;}
        }

        public string LibDirectory
        {
            get { return m_libDirectory;}
            set { m_libDirectory = value;}
        }


        public override bool Do()
        {
            // Both target paths end with a backslash because ReqisterDll appends the file name to
            // them directly.
            string systemRootPath = Environment.GetEnvironmentVariable("SystemRoot") + @"\system32\";
            string secondPath = Environment.GetEnvironmentVariable("SystemRoot") + @"\syswow64\";

            if(!ReqisterDll(systemRootPath, LibDirectory, LibName))
                return false;

            // The syswow64 pass is optional, so on a machine without that folder only system32
            // gets the library.
            if(Directory.Exists(secondPath))
            {
                if(!ReqisterDll(secondPath, LibDirectory, LibName))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Paths are built by plain concatenation, so extPath must end with a separator too:
        /// extPath "C:\lib\" and libName "a.dll" give "C:\lib\a.dll". Returns true only when
        /// regsvr32 exits with code 0.
        /// </summary>
        private bool ReqisterDll(string regSvrPath, string extPath, string libName)
        {
            Process process = null;
            int tryCount = 0;

            var list = new System.Collections.Generic.List<string>();
            // libName is used as a search pattern, so wildcards in it would match, and delete,
            // several files.
            list.AddRange(Directory.GetFiles(regSvrPath, libName, System.IO.SearchOption.TopDirectoryOnly));

            foreach (var o in list)
            {
                try {
                    // Delete errors are swallowed, and a file that could not be removed is either
                    // overwritten by the copy below or makes that copy fail.
                    File.Delete(o);
                } catch {   }
            }

            try {
                File.Copy(extPath + libName, regSvrPath + libName, true);
            } catch (Exception ex){
                ((IProductInstallInstructionProcessor)Processor).InstallProcessError("Failed to copy system registruvation utility");
                Logger.WriteE("RegisterDll: Copy system regsvr32: " + ex);
                return false;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "regsvr32.exe",
                UseShellExecute = false,
                Arguments = "/s " + regSvrPath + libName
            };

            try {
                process = Process.Start(startInfo);
                if(process == null)
                    throw new Exception("Failed to start registration process");
            } catch (Exception ex){
                ((IProductInstallInstructionProcessor)Processor).InstallProcessError("Failed to start register DLL");
                Logger.WriteE(@"Failed to start register DLL: " + ex);
                return false;
            }

            // Checks once a second for at most 10 tries, so regsvr32 gets roughly ten seconds to
            // finish.
            for(tryCount = 0; tryCount < 10; tryCount++)
            {
                System.Threading.Thread.Sleep(1000);
                if(process.HasExited)
                    break;
            }

            if(process.HasExited)
            {
                if(process.ExitCode == 0)
                    return true;

                Processor.InstallProcessError("Registration of DLL failed");
                Logger.WriteE("RegisterDll: regsvr32 exit code: " + process.ExitCode);
                return false;
            }

            // A process still running after the wait counts as a failure and is killed, and errors
            // from Kill are ignored.
            try {
                process.Kill();
            } catch {};

            ((IProductInstallInstructionProcessor)Processor).InstallProcessError("Cannot register DLL");
            Logger.WriteE("Failed to start register DLL");

            return false;
        }

        public override void Undo()
        {
        }
    }
}
