/*
 * Installs a set of library files by writing a precompiler executable and an extracted archive
 * into a temporary folder, running that executable on each extracted file, and then removing the
 * folder. Do builds a CompositeAction from four steps that share TempNgenDir, passes it this
 * action's product, processor and percent range, and returns its result. The steps depend on one
 * another in the order they are added: the executable is written and the archive extracted before
 * CheckAssemblies runs, and deletion comes last. Undo and the last step both delete the same
 * folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Extracts Dll library to a temporary directory and precompiles the assemblies
    /// </summary>
    public class InstallDllAction:InstallerAction
    {
        /// <summary>
        /// Filled in Do, after ArchiveResourceDll and TempNgenDir have been set, because both are
        /// used to set up the steps.
        /// </summary>
        private readonly CompositeAction _action = new CompositeAction();

        /// <summary>
        /// Resource names: the first holds the bytes of the precompiler executable and the second
        /// the archive. The second also names the subfolder of TempNgenDir that the archive is
        /// extracted into.
        /// </summary>
        public string ArchiveResourceNgen;
        public string ArchiveResourceDll;

        /// <summary>
        /// When empty, Do fills in a folder named "_ngen" under the system temp path.
        /// </summary>
        public string TempNgenDir = "";

        public override string Name
        {
            get { return "Installing files"; }
        }

        public override bool Do()
        {
            if (string.IsNullOrEmpty(TempNgenDir))
            {
                TempNgenDir = Path.Combine(Path.GetTempPath(), "_ngen");
            }

            _action.Actions.Add(new CustomAction
                                    {
                                        CustomName = @"Precompile",
                                        DoFunc = PrecompileAssemblies
                                    });

            ExtractFilesAction dllAction = new ExtractFilesAction
                                               {
                                                   ArchiveResource = ArchiveResourceDll,
                                                   Overwrite = true
                                               };
            // Extraction goes to TempNgenDir\ArchiveResourceDll, the same path CheckAssemblies
            // rebuilds to find the files.
            dllAction.TargetDir=Path.Combine(TempNgenDir, ArchiveResourceDll);
            _action.Actions.Add(dllAction);

            _action.Actions.Add(new CustomAction
                                    {
                                        CustomName = @"Extracting files",
                                        DoFunc = CheckAssemblies
                                    });
            _action.Actions.Add(new CustomAction
                                    {
                                        CustomName = @"Loading assemblies",
                                        DoFunc = StartDelete
                                    });

            // The composite reports through the same processor and within this action's
            // StartPercent–EndPercent range.
            _action.Product = this.Product;
            _action.Processor = this.Processor;
            _action.StartPercent = this.StartPercent;
            _action.EndPercent = this.EndPercent;
            return _action.Do();
        }

        /// <summary>
        /// Removes the whole temporary folder, including the extracted files and the executable.
        /// Any error, such as a file that is still locked, is swallowed, so Undo does not throw.
        /// </summary>
        public override void Undo()
        {
            try
            {
                if (Directory.Exists(TempNgenDir))
                {
                    Directory.Delete(TempNgenDir, true);
                }
                return;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Saves the precompiler executable from the resources
        /// </summary>
        /// <returns></returns>
        private bool PrecompileAssemblies()
        {
            // Always returns true, so a missing resource or a failed write is only logged and the
            // chain moves on. CheckAssemblies later returns false if the executable is absent.
            try
            {
                byte[] resBytes = InstResources.ResourcesProvider.GetResource(ArchiveResourceNgen);
                string exeName = Path.Combine(TempNgenDir, "ngenfile_ed91d99087bc4ec1.exe");

                // The folder may not exist yet, because this step runs before extraction.
                if (!Directory.Exists(TempNgenDir))
                {
                    Directory.CreateDirectory(TempNgenDir);
                }

                File.WriteAllBytes(exeName, resBytes);
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("Precompiling error: {0}", ex));
            }
            return true;
        }

        /// <summary>
        /// Check assemblies and do ngen if possible
        /// </summary>
        /// <returns></returns>
        private bool CheckAssemblies()
        {
            // Must match the file name that PrecompileAssemblies writes.
            string pathToNgen = Path.Combine(TempNgenDir, "ngenfile_ed91d99087bc4ec1.exe");
            string targetDir = Path.Combine(TempNgenDir, ArchiveResourceDll);
            // If extraction or the executable write left nothing behind, the step fails here and
            // no file is processed.
            if (!Directory.Exists(targetDir))
            {
                return false;
            }
            if (!File.Exists(pathToNgen))
            {
                return false;
            }

            // Every top-level file in the folder is passed to the tool, not only .dll files.
            // Subfolders are not searched.
            string[] dlls = Directory.GetFiles(targetDir);
            for (int i = 0; i < dlls.Length; i++)
            {
                string s = dlls[i];
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(pathToNgen);
                    // The path is quoted so that a path with spaces reaches the tool as a single
                    // argument.
                    startInfo.Arguments = string.Format("\"{0}\"", s);
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;

                    Process proc = new System.Diagnostics.Process();
                    proc.StartInfo = startInfo;

                    // Each file reports at StartPercent, so the message changes per file but the
                    // percentage does not advance.
                    if (Processor != null)
                        Processor.ReportProgress(string.Format("Start optimalization for dll {0}... ",Path.GetFileName(s)), StartPercent,false);

                    proc.Start();
                    // Output is drained while the tool runs, so a full pipe cannot block it.
                    string output = "";
                    try
                    {
                        StreamReader reader = new StreamReader(proc.StandardOutput.BaseStream);
                        output = reader.ReadToEnd();
                    }
                    catch
                    {
                    }
                    // A non-zero exit code is logged with the tool's output but does not stop the
                    // loop or fail the step. Exceptions, such as a failed start, are logged by the
                    // catch below.
                    proc.WaitForExit();
                    if (proc.ExitCode != 0)
                    {
                        // Output was read before the process exited.
                        Logger.WriteE(string.Format("Assembly {0} precompilation failed! Exception: {1}", s, output));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteE(string.Format("Assembly {0} precompilation failed! Exception: {1}", s, ex));
                }
            }
            // Reaching here returns true even if every file failed.
            return true;
        }

        /// <summary>
        /// Deletion runs on a new thread and this method returns true at once, so the composite
        /// finishes without waiting for the folder to be removed. Errors on that thread are
        /// swallowed in Delete.
        /// </summary>
        private bool StartDelete()
        {
            new Thread(new ThreadStart(Delete)).Start();
            return true;
        }

        private void Delete()
        {
            try
            {
                if (Directory.Exists(TempNgenDir))
                {
                    Directory.Delete(TempNgenDir, true);
                }
                return;
            }
            catch
            {
            }
        }
    }
}
