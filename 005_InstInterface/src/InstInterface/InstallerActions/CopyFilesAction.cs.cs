/*
 * Copies files from a source directory into a target directory and records each directory it
 * creates and each file it writes in one shared path list. Do creates the target root if it is
 * absent, then the subdirectories listed in the relative list, then the listed files, then the
 * renamed files, reporting progress between StartPercent and EndPercent. On success it passes the
 * recorded list to RegisterFiles when registration is requested. Undo works from the same list: it
 * unregisters the files only after a complete copy, deletes the recorded files, and then deletes
 * the recorded directories, deepest first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using InstInterface;

#endregion

namespace InstInterface.InstallerActions
{
    public class CopyFilesAction : InstallerAction
    {
        #region Fields

        /// <summary>
        /// Last reported progress value. Undo uses it as the upper bound, so removal progress
        /// counts down from where copying stopped.
        /// </summary>
        private int _tmpPercent;
        /// <summary>
        /// True only after every copy step has succeeded. Undo calls UnRegisterFiles only in that
        /// case.
        /// </summary>
        private bool _wasRecovered;
        /// <summary>
        /// Holds only the items this action created or overwrote, not directories that already
        /// existed, so Undo removes only what Do produced.
        /// </summary>
        private readonly List<FileSystemInfo> _pathList = new List<FileSystemInfo>();

        #endregion

        #region Properties

        public override string Name { get { return "CopyFilesAction"; } }

        public string SourceDir { get; set; }

        /// <summary>
        /// Mixes DirectoryInfo and FileInfo entries. Their string form is appended to SourceDir and
        /// TargetDir after a backslash, so each entry must be built from a relative path.
        /// </summary>
        public List<FileSystemInfo> RelativePathList { get; set; }

        /// <summary>
        /// Matched by Name only. A file is skipped when its source is absent and an entry with the
        /// same name is here. Any other missing source makes File.Copy throw, and Do fails.
        /// </summary>
        public List<FileSystemInfo> RelativeMissList { get; set; }

        /// <summary>
        /// Optional. When it is null, no renamed copies are made.
        /// </summary>
        public List<FileWithRename> WithRenameList { get; set; }

        public string TargetDir { get; set; }

        /// <summary>
        /// Нужно ли регистрировать dll-ку
        /// </summary>
        public bool NeedRegister { get; set; }

        public List<FileSystemInfo> PathList { get { return _pathList; } }

        #endregion

        // ----------------------------------------------
        #region Methods

        /// <summary>
        /// Копирование файлов
        /// </summary>
        /// <returns></returns>
        public override bool Do()
        {
            // Cleared first, so Undo after a failed Do does not unregister anything.
            _wasRecovered = false;

            #region Copying files

            try
            {
                Processor.ReportProgress("Copying files...", StartPercent, true);

                int j = 0;
                // Создание рутовой папки, если ее не было до этого
                if (!Directory.Exists(TargetDir))
                {
                    Directory.CreateDirectory(TargetDir);
                    // The root is recorded only when this action created it, so Undo removes it
                    // only in that case.
                    PathList.Add(new DirectoryInfo(TargetDir));
                }

                #region Creating directories

                foreach (var fsInfo in RelativePathList)
                {
                    String targetPath = TargetDir + "\\" + fsInfo;

                    // Если у файла нет поддиректории - не создаем папку
                    if (!(fsInfo is DirectoryInfo))
                        continue;

                    // Existing directories are neither recorded nor counted, so progress can stop
                    // short of EndPercent. The final report at EndPercent covers that gap.
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                        j++;
                        // j counts the created directories and copied files against the whole
                        // list. For example, with Start 10, End 50 and 4 entries, the 2nd item
                        // gives 10 + 2/4*40 = 30.
                        _tmpPercent = (int)(StartPercent + (((double)(j) / RelativePathList.Count) * (EndPercent - StartPercent)));
                        Processor.ReportProgress("Directory " + targetPath.Replace("/", "\\").Replace("//", "\\"),
                                                 _tmpPercent, false);
                        PathList.Add(new DirectoryInfo(targetPath));
                    }
                }

                #endregion

                #region Copying files

                FileInfo fullNameInfo;
                foreach (var fsInfo in RelativePathList)
                {
                    // Если файл не является файлом в полном смысле этого слова (в него входит и директория)
                    if (!(fsInfo is FileInfo))
                        continue;

                    fullNameInfo = fsInfo as FileInfo;

                    string sourcePath = SourceDir + @"\" + fsInfo;

                    var targetPath = TargetDir + @"\" + fsInfo;

                    // Если это файл из списка файлов не для загрузки
                    if (!File.Exists(sourcePath) && RelativeMissList.Find(f => f.Name == fullNameInfo.Name) != null)
                        continue;

                    // Копирование файлов
                    File.Copy(sourcePath, targetPath, true);
                    j++;
                    _tmpPercent = (int)(StartPercent + (((double)(j) / RelativePathList.Count) * (EndPercent - StartPercent)));

                    Processor.ReportProgress("File " + fsInfo.Name.Replace("/", "\\").Replace("//", "\\"),
                                             _tmpPercent, false);

                    // Files that overwrote existing ones are recorded too, so Undo deletes them.
                    PathList.Add(new FileInfo(TargetDir + @"\" + fsInfo));
                }

                if (WithRenameList != null)
                    foreach (var fileWithRename in WithRenameList)
                    {
                        // Entries that are not files, such as directories, are skipped.
                        if (!(fileWithRename.FileInfo is FileInfo))
                            continue;

                        string sourcePath = SourceDir + @"\" + fileWithRename.FileInfo;

                        // The source keeps its original relative path, while the target uses
                        // NewName under TargetDir.
                        string targetPath = TargetDir + @"\" + fileWithRename.NewName;

                        FileSystemInfo renameInfo = fileWithRename.FileInfo;

                        if (!File.Exists(sourcePath) && RelativeMissList.Find(f => f.Name == renameInfo.Name) != null)
                            continue;

                        File.Copy(sourcePath, targetPath, true);
                        // Renamed copies are not stepped; each one reports EndPercent.
                        _tmpPercent = EndPercent;

                        Processor.ReportProgress("File " + fileWithRename.FileInfo.Name.Replace("/", "\\").Replace("//", "\\"),
                                                 _tmpPercent, false);

                        PathList.Add(new FileInfo(targetPath));
                    }

                #endregion
            }
            catch (Exception e)
            {
                // Items created before the exception stay in PathList, so Undo can remove a
                // partial copy.
                Logger.Write("Installer [" + this.Name + "] - error:\r\n" + e, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Copy files process failed");
                return false;
            }

            #endregion

            _wasRecovered = true;
            Processor.ReportProgress("Files copied", EndPercent, true);

            if (NeedRegister)
                return RegisterFiles(PathList, EndPercent, EndPercent);
            return true;
        }

        /// <summary>
        /// Удаление файлов
        /// </summary>
        public override void Undo()
        {
            if (_wasRecovered)
                UnRegisterFiles(PathList);

            #region Removing files

            if (PathList != null && PathList.Count != 0)
            {
                // For 3 files with Start 10 and a last value of 40, the reports are 40, 25 and 10.
                // Math.Max keeps a single file from dividing by zero.
                EndPercent = _tmpPercent;
                // Files are separated from directories and deleted first, so the directories are
                // empty when their turn comes.
                var listFiles = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(PathList.FindAll(p => p is FileInfo)));
                var listDirs = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(PathList.FindAll(p => p is DirectoryInfo)));
                for (int i = 0; i < listFiles.Count; i++)
                {
                    try
                    {
                        // A failed delete is logged and the loop goes on to the remaining files.
                        File.Delete(listFiles[i].FullName);
                    }
                    catch (Exception e)
                    {
                        Logger.Write("Installer [" + this.Name + "] - error:\r\n" + e, Logger.MessageStatus.Error);
                    }

                    _tmpPercent = (int)(StartPercent + (double)((EndPercent - StartPercent) * (listFiles.Count - 1 - i)) / Math.Max(listFiles.Count - 1, 1));
                    Processor.ReportProgress("File " + Path.GetFileName(listFiles[i].Name) + " removed", _tmpPercent, false);
                }
                // Sorts the directories by path segment count, largest first, so that children
                // come before parents. For example, C:\App\bin\x (4 segments) is deleted before
                // C:\App (2).
                listDirs.Sort((p1, p2) => p2.FullName.Split(new[] { @"\", "/", "\\\\", "//" }, StringSplitOptions.RemoveEmptyEntries).Length - p1.FullName.Split(new[] { @"\", "/", "\\\\", "//" }, StringSplitOptions.RemoveEmptyEntries).Length);
                for (int i = 0; i < listDirs.Count; i++)
                {
                    try
                    {
                        // This delete is non-recursive, so a directory that still holds other
                        // content throws. The error is logged and the directory stays.
                        Directory.Delete(listDirs[i].FullName);
                    }
                    catch (Exception e)
                    {
                        Logger.Write("Installer [" + this.Name + "] - error:\r\n" + e, Logger.MessageStatus.Error);
                    }
                }
                Processor.ReportProgress("Removing directories...", StartPercent, true);
            }

            #endregion
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// Класс для хранения файлов с переименованием при копировании.
        /// </summary>
        public class FileWithRename
        {
            #region Properties

            /// <summary>
            /// The relative source path, which is resolved against SourceDir.
            /// </summary>
            public FileSystemInfo FileInfo { get; set; }

            /// <summary>
            /// The target name, which is resolved against TargetDir.
            /// </summary>
            public string NewName { get; set; }

            #endregion
        }

        #endregion
    }
}
