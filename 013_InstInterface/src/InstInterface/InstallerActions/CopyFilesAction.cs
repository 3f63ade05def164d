/*
 * Copies the listed files and folders from SourceDir to TargetDir, reports progress through
 * Processor, and records everything it creates in PathList. Do first makes TargetDir and the
 * listed folders, then copies the listed files, then copies the renamed ones. A file that is
 * missing from the source is skipped only when the miss list names it; any other failure stops the
 * copy. Undo reads PathList to delete the copied files and then the created folders, deepest
 * first. Undo unregisters files only when Do reached its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utils;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// CopyFilesAction для копирования файлов(директорий).
    /// </summary>
    public class CopyFilesAction : InstallerAction
    {
        /// <summary>
        /// Текущий процент выполнения.
        /// </summary>
        private int percent;

        /// <summary>
        /// Можно ли откатывать действие.
        /// </summary>
        private bool isReadyToUndo;

        /// <summary>
        /// Fixed action name, used in log messages.
        /// </summary>
        public override string Name
        {
            get
            {
                return "CopyFilesAction";
            }
        }

        /// <summary>
        /// Путь, откуда должны быть скопированы файлы
        /// </summary>
        private string sourceDir = null;

        public string SourceDir
        {
            get { return sourceDir; }
            set { sourceDir = value; }
        }

        /// <summary>
        /// Список путей к файлам, копируемым из данной директории, по отношению к данной директории
        /// </summary>
        private List<FileSystemInfo> relativePathList = null;

        public List<FileSystemInfo> RelativePathList
        {
            get { return relativePathList; }
            set { relativePathList = value; }
        }

        /// <summary>
        /// Список файлов, которые пропускаются, если их нет в исходной директории
        /// </summary>
        private List<FileSystemInfo> relativeMissList = null;

        public List<FileSystemInfo> RelativeMissList
        {
            get { return relativeMissList; }
            set { relativeMissList = value; }
        }

        /// <summary>
        /// Список копируемых файлов с новыми именами
        /// </summary>
        private List<FileWithRename> withRenameList = null;

        public List<FileWithRename> WithRenameList
        {
            get { return withRenameList; }
            set { withRenameList = value; }
        }

        /// <summary>
        /// Путь, куда копировать
        /// </summary>
        private string targetDir = null;

        public string TargetDir
        {
            get { return targetDir; }
            set { targetDir = value; }
        }

        /// <summary>
        /// Нужно ли регистрировать скопированные файлы для данного действия.
        /// </summary>
        private bool needRegister = false;

        public bool NeedRegister
        {
            get { return needRegister; }
            set { needRegister = value; }
        }
        /// <summary>
        /// Список созданных файлов и директорий.
        /// </summary>
        private readonly List<FileSystemInfo> pathList = new List<FileSystemInfo>();

        /// <summary>
        /// Has no setter, so callers can read and add to this list but cannot replace it; Undo
        /// works only from its entries.
        /// </summary>
        public List<FileSystemInfo> PathList
        {
            get { return pathList; }
        }
        /// <summary>
        /// Создать действие.
        /// </summary>
        /// <returns>True, если действие успешно создано.</returns>
        public override bool Do()
        {
            // Reset first, so Undo unregisters files only after a Do that ran to the end.
            isReadyToUndo = false;
            try
            {
                Processor.ReportProgress("Подготовка к копированию файлов!", StartPercent, true);
                int j = 0;
                // TargetDir is recorded only when this action creates it, so Undo never removes a
                // folder that was already there; having the fewest path segments, it is deleted
                // last.
                if (!Directory.Exists(TargetDir))
                {
                    Directory.CreateDirectory(TargetDir);
                    PathList.Add(new DirectoryInfo(TargetDir));
                }
                foreach (FileSystemInfo path in RelativePathList)
                {
                    if (path is DirectoryInfo)
                    {
                        // Folders are created here by the path they were given, relative to TargetDir.
                        // Files in nested subfolders need those folders listed in RelativePathList
                        // themselves.
                        string tempPath = TargetDir + @"\" + path;
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                            // Uses j, which the folder pass never raises, so every folder reports
                            // StartPercent.
                            percent = (int)(StartPercent + (double)j / (double)RelativePathList.Count * (double)(EndPercent - StartPercent));
                            Processor.ReportProgress("Файл " + tempPath.Replace("/", @"\").Replace(Path.AltDirectorySeparatorChar.ToString(), @"\"), percent, false);
                            PathList.Add(new DirectoryInfo(tempPath));
                        }
                    }
                }
                // копируем файлы
                foreach (FileSystemInfo path in RelativePathList)
                {
                    if (!(path is FileInfo))
                    {
                        continue;
                    }
                    // The entry's string form is appended to each root after a backslash to build
                    // the source and target paths.
                    string from = SourceDir + @"\" + path;
                    string to = TargetDir + @"\" + path;
                    // Miss-list entries are matched by Name alone, without folders, so one entry
                    // skips any missing file of that name in any subfolder; a missing file not on
                    // the list reaches File.Copy and throws.
                    if (!File.Exists(from) && RelativeMissList.Find(delegate(FileSystemInfo f) { return f.Name == path.Name; }) != null)
                    {
                        continue;
                    }
                    // An existing target is overwritten, and its path is still added to PathList,
                    // so Undo deletes it.
                    File.Copy(from, to, true);
                    ++j;
                    // Progress runs from StartPercent to EndPercent over the count of all entries,
                    // folders included; for example Start 10, End 50, four entries, second file
                    // copied: 10 + 2/4 * 40 = 30.
                    percent = (int)(StartPercent + (double)j / (double)RelativePathList.Count * (double)(EndPercent - StartPercent));
                    Processor.ReportProgress("Файл " + path.Name.Replace("/", @"\").Replace(Path.AltDirectorySeparatorChar.ToString(), @"\"), percent, false);
                    PathList.Add(new FileInfo(to));
                }
                if (WithRenameList != null)
                {
                    foreach (FileWithRename fileWithRename in WithRenameList)
                    {
                        // The is-test is false for a null entry or a DirectoryInfo, so only file
                        // entries are copied.
                        if (!(fileWithRename.FileInfo is FileInfo))
                        {
                            continue;
                        }
                        string from = SourceDir + @"\" + fileWithRename.FileInfo;
                        // The target takes NewName in place of the source name.
                        string to = TargetDir + @"\" + fileWithRename.NewName;
                        if (!File.Exists(from) && RelativeMissList.Find(delegate(FileSystemInfo f) { return f.Name == fileWithRename.FileInfo.Name; }) != null)
                        {
                            continue;
                        }
                        File.Copy(from, to, true);
                        percent = EndPercent;
                        Processor.ReportProgress("Файл " + fileWithRename.FileInfo.Name.Replace("/", @"\").Replace(Path.AltDirectorySeparatorChar.ToString(), @"\"), percent, false);
                        PathList.Add(new FileInfo(to));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, so isReadyToUndo stays false, while PathList keeps
                // what was created up to this point so Undo can still remove it.
                Logger.Write("Error in function Do() of " + Name + " : " + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Произошли ошибки при распаковки файлов этого продукта!");
                return false;
            }
            isReadyToUndo = true;
            Processor.ReportProgress("Завершено!", EndPercent, true);
            // With registration on, the registration result becomes the result of Do, and it is
            // given a zero-width progress range at EndPercent.
            if (NeedRegister == true)
            {
                return RegisterFiles(PathList, EndPercent, EndPercent);
            }
            return true;
        }

        /// <summary>
        /// Откатить создание действия.
        /// </summary>
        public override void Undo()
        {
            if (isReadyToUndo)
            {
                UnRegisterFiles(PathList);
            }
            // With nothing recorded, nothing is deleted and no final progress is reported.
            if (PathList == null || PathList.Count == 0)
            {
                return;
            }
            // The range is narrowed to the last percentage Do reported, so undo progress counts
            // down from where copying stopped.
            EndPercent = percent;
            int i = 0;
            // Entries are split by type so that all files are deleted before any folder.
            List<FileInfo> FiList = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(PathList.FindAll(delegate(FileSystemInfo p) { return p is FileInfo; })));
            List<DirectoryInfo> DiList = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(PathList.FindAll(delegate(FileSystemInfo p) { return p is DirectoryInfo; })));
            while (i < FiList.Count)
            {
                try
                {
                    // A file that cannot be deleted is logged and skipped, so the rest of the
                    // rollback still runs.
                    File.Delete(FiList[i].FullName);
                }
                catch (Exception ex)
                {
                    Logger.Write("Error in function Undo() of " + Name + " : " + ex, Logger.MessageStatus.Error);
                }
                // Counts down from EndPercent to StartPercent; for example Start 10, End 30, five
                // files: i=0 gives 30, i=2 gives 20, i=4 gives 10. The ternary avoids dividing by
                // zero for a single file.
                percent = FiList.Count > 1
                    ? (int)(StartPercent + (double)((EndPercent - StartPercent) * (FiList.Count - 1 - i)) / ((double)FiList.Count - 1))
                    : StartPercent;
                Processor.ReportProgress("Файл " + Path.GetFileName(FiList[i].Name) + " удален.", percent, false);
                ++i;
            }
            DiList.Sort((p1, p2) =>
            {
                // Sorts by descending count of path segments, so child folders come before their
                // parents.
                return p2.FullName.Split(new string[] { @"\", "/", Path.DirectorySeparatorChar.ToString(), Path.AltDirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries).Length - p1.FullName.Split(new string[] { @"\", "/", Path.DirectorySeparatorChar.ToString(), Path.AltDirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
            );
            i = 0;
            while (i < DiList.Count)
            {
                try
                {
                    // The non-recursive delete fails on a folder that is not empty, for example
                    // one holding files this action did not create; the error is logged and the
                    // folder stays.
                    Directory.Delete(DiList[i].FullName);
                }
                catch (Exception ex)
                {
                    Logger.Write("Error in function Undo() of " + Name + " : " + ex, Logger.MessageStatus.Error);
                }
                ++i;
            }
            // Reported whether or not single deletions failed above.
            Processor.ReportProgress("Откат выполнен корректно!", StartPercent, true);
        }
        /// <summary>
        /// Файл с новым именем.
        /// </summary>
        public class FileWithRename 
        {
            /// <summary>
            /// The entry whose string form gives the source path, relative to SourceDir; only
            /// FileInfo values are copied.
            /// </summary>
            private FileSystemInfo fileInfo;
            /// <summary>
            /// Файл с его текущим именем.
            /// </summary>
            public System.IO.FileSystemInfo FileInfo
            {
                get { return fileInfo; }
                set { fileInfo = value; }
            }
            private string newName;
            
            /// <summary>
            /// Target name relative to TargetDir, appended after a backslash when the file is
            /// copied.
            /// </summary>
            public string NewName
            {
                get { return newName; }
                set { newName = value; }
            }
        }
    }
}
