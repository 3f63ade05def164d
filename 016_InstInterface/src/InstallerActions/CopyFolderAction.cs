/*
 * Copies a source folder's files into a target folder for an installer step and records enough to
 * reverse the copy. Do copies the top-level files and then, unless subfolders are turned off,
 * walks the subfolders breadth-first, rebuilding the same relative layout under the target. Each
 * write goes through CopyTracked, which fills the two lists that Undo reads back. Undo relies on
 * Do having run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace InstInterface.InstallerActions
{
    public class CopyFolderAction : InstallerAction
    {
        /// <summary>
        /// Target paths this run wrote, in copy order; Undo deletes each of them.
        /// </summary>
        private List<string> _copiedFiles;
        /// <summary>
        /// Maps a target path to a temp copy of the file it replaced, so Undo can put the earlier
        /// file back.
        /// </summary>
        private Dictionary<string, string> _backups;
        private string _folderPath;
        private string _copyFolderPath;
        private List<string> _whiteList;
        private List<string> _blackList;
        private bool _overwrite;
        /// <summary>
        /// When true, only the files directly in FolderPath are copied.
        /// </summary>
        private bool _notCopySubDirectories;

        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
        public string CopyFolderPath
        {
            get { return _copyFolderPath; }
            set { _copyFolderPath = value; }
        }
        public List<string> WhiteList
        {
            get { return _whiteList; }
            set { _whiteList = value; }
        }
        public List<string> BlackList
        {
            get { return _blackList; }
            set { _blackList = value; }
        }
        public bool Overwrite
        {
            get { return _overwrite; }
            set { _overwrite = value; }
        }
        public bool NotCopySubDirectories
        {
            get { return _notCopySubDirectories; }
            set { _notCopySubDirectories = value; }
        }

        public override string Name { get { return "Copying folder"; } }


        public override bool Do() {
            try {
                // A missing source is logged as a warning, not an error, and still ends in the
                // success report below.
                if (Directory.Exists(FolderPath)) {
                    Processor.ReportProgress(string.Format("Copying from {0} to {1}...", FolderPath, this.CopyFolderPath), this.StartPercent, true);

                    if (!Directory.Exists(CopyFolderPath))
                        Directory.CreateDirectory(CopyFolderPath);

                    // Both collections are recreated on each run, so Undo only covers the latest
                    // Do.
                    _copiedFiles = new List<string>();
                    _backups = new Dictionary<string, string>();

                    string[] files = Directory.GetFiles(FolderPath);
                    for (int i = 0; i < files.Length; i++) {
                        string filePath = files[i];
                        string fileName = Path.GetFileName(filePath);

                        // With Overwrite false, existing targets are left alone, so backups are
                        // made only when an overwrite happens.
                        if (!Overwrite && File.Exists(Path.Combine(CopyFolderPath, fileName)))
                            continue;

                        // A null or empty WhiteList means no name filter; otherwise only listed
                        // names pass. Both lists match the bare file name with case-sensitive
                        // string equality, and a name on both lists is skipped.
                        if (WhiteList != null && WhiteList.Count > 0) {
                            if (!this.WhiteList.Contains(fileName))
                                continue;
                        }
                        if (BlackList != null && BlackList.Count > 0 && this.BlackList.Contains(fileName))
                            continue;

                        // Skips a source file that was removed between listing and copying.
                        if (!File.Exists(filePath))
                            continue;

                        string copyPath = Path.Combine(CopyFolderPath, fileName);
                        CopyTracked(files[i], copyPath);
                    }

                    if (!NotCopySubDirectories) {
                        // Queue-based walk: each dequeued folder's children are queued after it,
                        // so nesting of any depth is reached without recursion.
                        Queue<string> qu = new Queue<string>(Directory.GetDirectories(FolderPath));

                        while (qu.Count > 0) {
                            string entry = qu.Dequeue();

                            // Strips the source prefix to get the relative path, handling a
                            // FolderPath with or without a trailing backslash. Example: FolderPath
                            // "C:\src", entry "C:\src\bin\x86" gives "bin\x86", which is then
                            // placed under CopyFolderPath.
                            string relativeFolder = (FolderPath.EndsWith(@"\") ? entry.Replace(FolderPath, string.Empty) : entry.Replace(FolderPath + @"\", string.Empty));
                            string folderPath = Path.Combine(CopyFolderPath, relativeFolder);

                            if (!Directory.Exists(folderPath))
                                Directory.CreateDirectory(folderPath);

                            files = Directory.GetFiles(entry);
                            for (int i = 0; i < files.Length; i++) {
                                string filePath = files[i];
                                string fileName = Path.GetFileName(filePath);

                                if (WhiteList != null && WhiteList.Count > 0 && !WhiteList.Contains(fileName))
                                    continue;

                                if (BlackList != null && BlackList.Count > 0 && this.BlackList.Contains(fileName))
                                    continue;

                                string copyPath = Path.Combine(folderPath, fileName);

                                if (!Overwrite && File.Exists(copyPath))
                                    continue;

                                if (!File.Exists(filePath))
                                    continue;

                                CopyTracked(filePath, copyPath);
                            }

                            string[] folders = Directory.GetDirectories(entry);
                            for (int i = 0; i < folders.Length; i++)
                            {
                                qu.Enqueue(folders[i]);
                            }
                        }
                    }
                }
                else {
                    Logger.Write(string.Format("{0} progress can't be continued. Cause: {1} is not existed", this.Name, FolderPath), Logger.MessageStatus.Warning);
                }
                Processor.ReportProgress(string.Format("Copying from {0} to {1} was successfully completed", FolderPath, this.CopyFolderPath), this.EndPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                // Files copied before the failure stay on disk but are already in _copiedFiles, so
                // Undo can still reverse them.
                Logger.Write(string.Format("ERROR in {0} progress. Cause: {1}", this.Name, ex), Logger.MessageStatus.Error);
                if (Processor != null) Processor.InstallProcessError(string.Format("ERROR in {0} progress. Cause: {1}", this.Name, ex.Message));
                return false;
            }
        }

        public override void Undo() {
            try {
                // Each target is deleted before its backup is moved back, since File.Move fails
                // when the destination already exists.
                foreach (string file in _copiedFiles) {
                    if (File.Exists(file))
                        File.Delete(file);
                    string backup;
                    if (_backups != null && _backups.TryGetValue(file, out backup) && File.Exists(backup))
                        File.Move(backup, file);
                }
                // Only the top target folder is removed, and only when it holds no files and no
                // subfolders.
                if (Directory.Exists(CopyFolderPath) && Directory.GetFiles(CopyFolderPath).Length == 0 && Directory.GetDirectories(CopyFolderPath).Length == 0) {
                    Directory.Delete(CopyFolderPath);
                }
            }
            catch (Exception ex) { }
            // Reported even if a step above threw, because the catch discards the exception.
            this.Processor.ReportProgress("Delete copied files", this.StartPercent, true);
        }

        /// <summary>
        /// The backup must be taken before the overwrite, because File.Copy with overwrite set
        /// replaces the old contents. Path.GetTempFileName creates an empty temp file, and that
        /// file is then overwritten with the saved copy.
        /// </summary>
        private void CopyTracked(string source, string copyPath) {
            if (File.Exists(copyPath)) {
                string backup = Path.GetTempFileName();
                File.Copy(copyPath, backup, true);
                _backups[copyPath] = backup;
            }
            File.Copy(source, copyPath, true);
            _copiedFiles.Add(copyPath);
        }
    }
}
