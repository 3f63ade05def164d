/*
 * Installs a library in four steps run by a composite action. First it writes an embedded resource
 * into a temp folder as the executable "__ngened_files.7z", then extracts the DLL archive into a
 * subfolder named after that resource. Next it runs the executable once for each extracted file,
 * and last it deletes the temp folder on a background thread. All steps share TempNgenDir, which
 * Do fills with a default under the system temp path when it is empty. Product, Processor and the
 * percent range are copied onto the composite, so its progress and errors go to the same objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using InstInterface;

namespace InstInterface.InstallerActions
{
    public class InstallDllAction : InstallerAction
    {
        /// <summary>
        /// The composite is created once per instance and Do appends its steps to it, so calling Do
        /// twice on one object adds every step again.
        /// </summary>
        private readonly CompositeAction _install = new CompositeAction();
        public string ArchiveResourceNgen;
        public string ArchiveResourceDll;
        public string TempNgenDir = "";

        public override string Name
        {
            get
            {
                return "Install talraNia Collection dll";
            }
        }

        public override bool Do()
        {
            // A default is set only when the folder is empty, so a folder the caller sets is kept.
            if (string.IsNullOrEmpty(TempNgenDir))
                TempNgenDir = Path.Combine(Path.GetTempPath(), "____talrania_collection");

            _install.Actions.Add(new CustomAction
                {
                    CustomName = "Preparing native image installer...",
                    DoFunc = () => SaveNgenInstaller()
                });

            _install.Actions.Add(new ExtractFilesAction()
            {
                ArchiveResource = ArchiveResourceDll,
                Overwrite = true,
                TargetDir = Path.Combine(TempNgenDir, ArchiveResourceDll)
            });

            _install.Actions.Add(new CustomAction
                {
                    CustomName = "Installing dependent libraries...",
                    DoFunc = () => NgenLibraries()
                });

            _install.Actions.Add(new CustomAction
                {
                    CustomName = "Checking previous installation...",
                    DoFunc = () =>
                        {
                            // Deletion runs on its own thread and the step returns true at once,
                            // so the composite can finish before cleanup ends, and delete errors
                            // are swallowed in RemoveTempDir.
                            new Thread(() =>
                                {
                                    RemoveTempDir();
                                }).Start();
                            return true;
                        }
                });

            _install.Product = Product;
            _install.Processor = Processor;
            _install.StartPercent = StartPercent;
            _install.EndPercent = EndPercent;

            return _install.Do();
        }

        /// <summary>
        /// Removes the whole temp folder recursively and ignores any exception, so rollback goes on
        /// even if files are locked.
        /// </summary>
        public override void Undo()
        {
            try
            {
                if (Directory.Exists(TempNgenDir))
                {
                    Directory.Delete(TempNgenDir, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true even when reading or writing fails and only logs the exception; the failure
        /// shows up later, when NgenLibraries finds no executable and returns false.
        /// </summary>
        private bool SaveNgenInstaller()
        {
            try
            {
                byte[] f = InstResources.ResourcesProvider.GetResource(ArchiveResourceNgen);

                string ngenTemp = string.Format(@"{0}\{1}", TempNgenDir, "__ngened_files.7z");

                if (!Directory.Exists(TempNgenDir))
                    Directory.CreateDirectory(TempNgenDir);

                File.WriteAllBytes(ngenTemp, f);
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format(
@"Saving native image installer failed
Error:
{0}", ex));
            }

            return true;
        }

        /// <summary>
        /// Returns false only when the extracted folder or the executable is missing. Per-file
        /// failures are logged and the loop goes on, so true means every top-level file was tried,
        /// not that every one worked.
        /// </summary>
        bool NgenLibraries()
        {
            string exePath = Path.Combine(TempNgenDir, "__ngened_files.7z");
            string libDir = Path.Combine(TempNgenDir, ArchiveResourceDll);

            if (!Directory.Exists(libDir))
                return false;

            if (!File.Exists(exePath))
                return false;

            foreach (string ngenTemp in Directory.GetFiles(libDir))
            {
                try
                {
                    ProcessStartInfo pr = new ProcessStartInfo();

                    pr.FileName = exePath;
                    // The path is quoted so one with spaces stays a single argument.
                    pr.Arguments = string.Format(@"""{0}""", ngenTemp);
                    pr.CreateNoWindow = true;
                    pr.UseShellExecute = false;
                    // Output is redirected and read to the end before waiting for exit, so the
                    // tool never blocks on a full pipe.
                    pr.RedirectStandardOutput = true;

                    Process proc2 = new Process {StartInfo = pr};
                    if (Processor != null)
                        Processor.ReportProgress(string.Format("Installing {0}",Path.GetFileName(ngenTemp)), StartPercent, false);
                    proc2.Start();
                    // Output is read to the end before WaitForExit, so a large output cannot stall
                    // the child; standard error is not captured.
                    string stdout = proc2.StandardOutput.ReadToEnd();
                    proc2.WaitForExit();

                    if (proc2.ExitCode != 0)
                    {
                        Logger.WriteE(string.Format(
@"Native Image Generation failed for {0}
Error:
{1}", ngenTemp, stdout));
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteE(string.Format(
@"Native Image Generation failed for {0}
Error:
{1}", ngenTemp, ex));
                }
            }

            return true;
        }

        private void RemoveTempDir()
        {
            try
            {
                if (Directory.Exists(TempNgenDir))
                {
                    Directory.Delete(TempNgenDir, true);
                }
            }
            catch
            {
            }
        }
    }
}
