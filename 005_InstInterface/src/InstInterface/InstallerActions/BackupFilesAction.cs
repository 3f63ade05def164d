/*
 * Backs up the files in SourcePathList by copying each one to the same path rebuilt under
 * BackupDirectory, and recreates directory entries there as empty folders. Do records every
 * successful copy or folder in _fileCopyHistory and BackupPathList. Undo walks that history to
 * move the backups back to their original paths. Undo can only restore what the last Do recorded,
 * so Do must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class BackupFilesAction : InstallerAction
    {
        public override string Name
        {
            get { return "Backup Files"; }
        }

        /// <summary>
        /// Pairs an original location with its backup location so Undo knows where to move each
        /// backup back to.
        /// </summary>
        public class FileCopyHistory
        {
            public FileSystemInfo SourcePath { get; set; }
            public FileSystemInfo BackupPath { get; set; }
        }

        private readonly List<FileCopyHistory> _fileCopyHistory;

        public string BackupDirectory { get; set; }
        public List<FileSystemInfo> SourcePathList { get; set; }
        private readonly List<FileSystemInfo> _backupPathList;

        public List<FileSystemInfo> BackupPathList { get { return _backupPathList; } }

        /// <summary>
        /// Files whose copy fails are logged and skipped, and the loop goes on. Any other
        /// exception, such as a failed directory creation, ends the action, reports an install
        /// error and returns false. Entries recorded before the failure stay in the history for
        /// Undo.
        /// </summary>
        public override bool Do()
        {
            Processor.ReportProgress(this.Name, StartPercent, true);
            try
            {
                for (Int32 i = 0; i < SourcePathList.Count; i++)
                {
                    // For a directory, only an empty folder is created at the backup path, and its
                    // contents are not copied here.
                    if (SourcePathList[i] is DirectoryInfo)
                    {
                        if (!Directory.Exists(SourcePathList[i].FullName))
                        {
                            Logger.WriteW(string.Format("{0} - Directory {1} does not exist (skipping).", Name, SourcePathList[i].FullName));
                            continue;
                        }
                        // The first two characters of the full path are dropped and the rest is
                        // appended to BackupDirectory, so "C:\App\Data" with BackupDirectory
                        // "D:\Bak" becomes "D:\Bak\App\Data".
                        string backupDir = BackupDirectory + (SourcePathList[i].FullName).Remove(0, 2);
                        if (!Directory.Exists(backupDir))
                            Directory.CreateDirectory(backupDir);
                        _fileCopyHistory.Add(new FileCopyHistory
                            {
                                SourcePath = new DirectoryInfo(SourcePathList[i].FullName),
                                BackupPath = new DirectoryInfo(backupDir)
                            });
                        _backupPathList.Add(new DirectoryInfo(backupDir));

                    }
                    else
                    {
                        string source = SourcePathList[i].FullName;
                        string backup = BackupDirectory + (SourcePathList[i].FullName).Remove(0, 2);
                        // The parent folder of the backup file is created first, because File.Copy
                        // does not create missing directories.
                        string backupDir = System.IO.Path.GetDirectoryName(backup);
                        if (!Directory.Exists(backupDir))
                            Directory.CreateDirectory(backupDir);

                        try
                        {
                            // Overwrite is true, so an older backup at the same path is replaced.
                            File.Copy(source, backup, true);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteW(string.Format("{0} - {1}",Name, ex));
                            continue;
                        }
                        _fileCopyHistory.Add(new FileCopyHistory
                            {
                                SourcePath = new FileInfo(source),
                                BackupPath = new FileInfo(backup)
                            });
                        _backupPathList.Add(new FileInfo(backup));
                        // Progress is spread linearly across the list. With StartPercent 10,
                        // EndPercent 50, five entries and i = 2, the value is 10 + 40*2/4 = 30.
                        // Math.Max keeps the divisor at least 1 when the list has a single entry.
                        Processor.ReportProgress(Name + System.IO.Path.GetFileName(SourcePathList[i].Name), (int)(StartPercent + (double)((EndPercent - StartPercent) * i) / Math.Max(SourcePathList.Count - 1, 1)), false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Name + " - Error: " + this.Name + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Error backing up files. Error: " + ex.Message);
                return false;
            }
            Processor.ReportProgress("Backing up files completed.", EndPercent, true);
            return true;
        }

        public override void Undo()
        {
            Processor.ReportProgress("Backing up files completed.", EndPercent, true);
            try
            {
                // Restores entries in the order they were recorded. An exception stops the loop,
                // so later entries are left unrestored.
                foreach (FileCopyHistory FcH in _fileCopyHistory)
                {
                    // A directory entry only needs its original folder to exist again. The files
                    // in it come back through their own file entries.
                    if (FcH.BackupPath is DirectoryInfo)
                    {
                        if (!FcH.SourcePath.Exists)
                            Directory.CreateDirectory(FcH.SourcePath.FullName);
                        continue;
                    }
                    String dir = Path.GetDirectoryName(FcH.SourcePath.FullName);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    // A file already at the original path is removed first so the backup can be
                    // moved back over it.
                    if (File.Exists(FcH.SourcePath.FullName))
                        File.Delete(FcH.SourcePath.FullName);
                    // The backup is moved rather than copied, so after Undo it no longer exists
                    // under BackupDirectory.
                    File.Move(FcH.BackupPath.FullName, FcH.SourcePath.FullName);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Name + " - Error: " + this.Name + ex, Logger.MessageStatus.Error);
                return;
            }
            Processor.ReportProgress("Undo done.", StartPercent, true);
        }
    }
}
