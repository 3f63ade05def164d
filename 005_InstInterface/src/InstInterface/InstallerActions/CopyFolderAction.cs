/*
 * Copies the files of FolderPath into CopyFolderPath, filtering them by file name, leaving
 * existing destination files alone unless Overwrite is set, and walking subfolders breadth-first
 * unless NotCopySubDirectories is set. Each destination that Do writes goes through CopyTracked,
 * which records it in copyPathList and first saves any file it replaces to a temporary backup.
 * Undo uses that record to delete the copies, move the backups back and remove the target folder
 * if it is left empty. Both collections are created inside Do, and only when the source folder
 * exists.
 */
using System;
using System.Collections.Generic;
using System.IO;

using InstInterface;

using ProductInstallInterface;

namespace InstInterface.InstallerActions
{
    public class CopyFolderAction : InstallerAction
    {
        /// <summary>
        /// CopyPathList for undo copy operations
        /// </summary>
        private List<string> copyPathList;

        /// <summary>
        /// Temporary copies of destination files that existed before Do, by destination path
        /// </summary>
        private Dictionary<string, string> backups;

        #region Public Members
        /// <summary>
        /// Source folder path
        /// </summary>
        public string FolderPath { get; set; }

        /// <summary>
        /// Copy folder path
        /// </summary>
        public string CopyFolderPath { get; set; }

        /// <summary>
        /// File names allowed to be copied
        /// </summary>
        public List<string> WhiteList { get; set; }

        /// <summary>
        /// File names excluded from copying
        /// </summary>
        public List<string> BlackList { get; set; }

        /// <summary>
        /// Overwrite
        /// </summary>
        public bool Overwrite { get; set; }

        /// <summary>
        /// Do not copy subfolders
        /// </summary>
        public bool NotCopySubDirectories { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return Constants.CopyingFolder; }
        }
        #endregion
        /// <summary>
        /// Copy folder and files
        /// </summary>
        public override bool Do()
        {
            // Any exception is logged, reported through Processor.InstallProcessError and turned
            // into a false result; files copied before the failure stay recorded, so Undo can
            // still remove them.
            try
            {
                // A missing source folder is not treated as a failure: it only logs a warning,
                // still reports completion and returns true, without creating the undo
                // collections.
                if (Directory.Exists(FolderPath))
                {

                    Processor.ReportProgress(string.Format(Constants.CopyingFolder, this.FolderPath, this.CopyFolderPath), this.StartPercent, true);

                    string[] current;
                    int i;
                    string dir;

                    // Create the copy directory           
                    if (!Directory.Exists(this.CopyFolderPath))
                        Directory.CreateDirectory(this.CopyFolderPath);

                    // The collections are recreated on every Do, so Undo only reverses the most
                    // recent run.
                    this.copyPathList = new List<string>();
                    this.backups = new Dictionary<string, string>();

                    current = Directory.GetFiles(FolderPath);

                    // Copy the local files
                    for (i = 0; i < current.Length; i++)
                    {
                        dir = current[i];

                        // CheckString returns true for a file that must be skipped.
                        if (this.CheckString(dir))
                            continue;

                        string filename = System.IO.Path.GetFileName(dir);
                        string destFile = string.Format("{0}\\{1}", this.CopyFolderPath, filename);

                        // Without Overwrite, an existing destination file is skipped and never
                        // recorded, so Undo leaves it untouched.
                        if (!Overwrite)
                        {
                            if (File.Exists(destFile))
                                continue;
                        }

                        if (File.Exists(dir))
                        {
                            CopyTracked(dir, destFile);
                        }
                    }

                    if (!this.NotCopySubDirectories)
                    {
                        //Changet the strategy of copying files usin BFS algorithms
                        Queue<string> dirsToVisit = new Queue<string>(Directory.GetDirectories(FolderPath));

                        while (dirsToVisit.Count > 0)
                        {
                            string currentDir = dirsToVisit.Dequeue();

                            // add2Queue
                            string[] childDirs = Directory.GetDirectories(currentDir);

                            for (i = 0; i < childDirs.Length; i++)
                            {
                                dirsToVisit.Enqueue(childDirs[i]);
                            }

                            // Strips the source root to get the relative path, with or without a
                            // trailing separator on FolderPath; for example, FolderPath "C:\src"
                            // and currentDir "C:\src\a\b" give "a\b", so copyDir becomes
                            // CopyFolderPath\a\b.
                            string toSaveDir = FolderPath.EndsWith("\\") ? currentDir.Replace(this.FolderPath, string.Empty) : currentDir.Replace(FolderPath + "\\", string.Empty);

                            string copyDir = Path.Combine(CopyFolderPath, toSaveDir);// Copy path directory

                            if (!Directory.Exists(copyDir))
                                System.IO.Directory.CreateDirectory(copyDir);

                            current = Directory.GetFiles(currentDir);

                            // Copy the local files
                            for (i = 0; i < current.Length; i++)
                            {
                                dir = current[i];

                                // The name filters apply to the bare file name only, so a listed
                                // name matches in every subfolder.
                                if (this.CheckString(dir))
                                    continue;

                                string saveDestFileLocation = string.Format("{0}\\{1}", copyDir, System.IO.Path.GetFileName(dir));

                                if (!Overwrite)
                                {
                                    if (File.Exists(saveDestFileLocation))
                                        continue;
                                }

                                if (File.Exists(dir))
                                {
                                    CopyTracked(dir, saveDestFileLocation);
                                }
                            }// end of copy local files
                        }// end of queue
                    }
                }
                else
                {
                    Logger.Write(string.Format(Constants.SourceFolderIsntExist, Name, this.FolderPath), Logger.MessageStatus.Warning);
                }

                // Completion is reported at EndPercent on both the copy path and the
                // missing-source path.
                Processor.ReportProgress(string.Format(Constants.CopyingFolderDone, FolderPath, this.CopyFolderPath), this.EndPercent, true);
                return true;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format(Constants.CopyingFolderError, Name, e), Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError(string.Format(Constants.CopyingFolderError, Name, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Undo folder copy
        /// </summary>
        public override void Undo()
        {
            try
            {
                // Each recorded destination is deleted, and if a backup was taken for it, the
                // original is moved back into place.
                foreach (string s in copyPathList)
                {
                    if (File.Exists(s))
                        File.Delete(s);
                    string backup;
                    if (backups != null && backups.TryGetValue(s, out backup) && File.Exists(backup))
                        File.Move(backup, s);
                }

                // The target folder is removed only when it is completely empty; subfolders
                // created by Do are kept, which also keeps the root.
                if (Directory.Exists(this.CopyFolderPath) && Directory.GetFiles(this.CopyFolderPath).Length == 0 && Directory.GetDirectories(this.CopyFolderPath).Length == 0)
                    Directory.Delete(this.CopyFolderPath);
            }
            catch (Exception)
            {
            }
            // Progress is reported even when the cleanup above failed, because its exceptions are
            // swallowed.
            Processor.ReportProgress(Constants.CopyingFolderUndoDone, this.StartPercent, true);
        }

        /// <summary>
        /// A non-empty WhiteList admits only the names it lists, and a non-empty BlackList then
        /// excludes names. For example, WhiteList {"a.dll","b.dll"} with BlackList {"b.dll"} copies
        /// only "a.dll". Names are compared with exact, case-sensitive string equality.
        /// </summary>
        private bool CheckString(string s)
        {
            string file = System.IO.Path.GetFileName(s);

            if (this.WhiteList != null && this.WhiteList.Count > 0)
            {
                if (!this.WhiteList.Contains(file))
                    return true;
            }

            if (this.BlackList != null && this.BlackList.Count > 0)
            {
                if (this.BlackList.Contains(file))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// An existing destination is copied to a new temporary file first, keyed by destination
        /// path, so Undo can restore it. Only then is the source copied over it and the destination
        /// recorded for removal.
        /// </summary>
        private void CopyTracked(string source, string destination)
        {
            if (File.Exists(destination))
            {
                string backup = Path.GetTempFileName();
                File.Copy(destination, backup, true);
                backups[destination] = backup;
            }
            File.Copy(source, destination, true);
            copyPathList.Add(destination);
        }
    }
}
