/*
 * Extracts a zip archive, read from a file path or from an installer resource, into a target
 * directory, and can roll that extraction back. Do reads the archive twice through RetrieveStream.
 * The first pass only counts file entries, so the second, extracting pass can spread progress
 * between StartPercent and EndPercent. Every directory Do creates and every file entry it handles
 * goes into pathList, while writtenFiles keeps only files actually written, and completed records
 * a full run. Undo relies on these: after a full run it unregisters files, then deletes written
 * files and removes recorded directories deepest first.
 */
namespace InstInterface.InstallerActions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using ICSharpCode.SharpZipLib.Zip;

    using Logger;

    using InstResources;

    /// <summary>Действие извлекающее файлы из данных</summary>
    public class ExtractFilesAction : InstallerAction
    {
        /// <inheritdoc/>
        public override string Name { get { return "ExtractFilesAction"; } }

        /// <summary>
        /// Last percentage reported while extracting; Undo takes it as its upper bound, so removal
        /// progress counts down from where extraction stopped.
        /// </summary>
        private int progress;

        /// <summary>Путь к архиву для извлечения</summary>
        public string ArchivePath { get; set; }

        /// <summary> Ресурс архива </summary>
        public string ArchiveResource { get; set; }

        /// <summary>Путь к директории назначения</summary>
        public string TargetDir { get; set; }

        /// <summary>
        /// Set only when Do gets through both passes without error or abort; Undo unregisters files
        /// only in that case.
        /// </summary>
        private bool completed;

        /// <summary>Список созданных файлов и директорий</summary>
        public List<FileSystemInfo> PathList { get { return pathList; } }

        /// <summary>
        /// Holds created directories and every extracted file entry in the order Do met them,
        /// including existing files that were left untouched.
        /// </summary>
        private readonly List<FileSystemInfo> pathList = new List<FileSystemInfo>();

        /// <summary>Files this run wrote; Undo deletes only these</summary>
        private readonly List<string> writtenFiles = new List<string>();

        /// <summary>Нужно ли зарегистрировать dll после успешной распаковки</summary>
        public bool NeedRegister { get; set; }

        /// <summary>Только файлы (без полного пути)</summary>
        public bool FilesOnly { get; set; }

        /// <summary>Проверяет не была ли прервана инсталяция</summary>
        private bool IsAbortedByUser { get { return Processor != null && Processor.IsAbortedByUser; } }

        /// <summary> Перезаписывать существующие файлы </summary>
        public bool Overwrite { get; set; }

        /// <summary> Произвести чтение ресурса как из стрима, иначе как из массива </summary>
        public bool FromStream { get; set; }

        private static readonly string[] PathSeparators = { @"\", "/", "//", @"\\" };

        /// <inheritdoc/>
        public override bool Do()
        {
            // Cleared at the start so that a repeated Do records only its own run for Undo.
            pathList.Clear();
            writtenFiles.Clear();

            if (!Directory.Exists(TargetDir))
            {
                Directory.CreateDirectory(TargetDir);
                // Recorded only when Do created the target, so Undo does not remove a directory
                // that existed before.
                PathList.Add(new DirectoryInfo(TargetDir));
            }

            // When the current culture reports OEM code page 1, the SharpZipLib default code page
            // for entry names is set to 437 before any archive is opened.
            if (Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage == 1)
                ZipConstants.DefaultCodePage = 437;

            Stream archiveStream = RetrieveStream();
            if (archiveStream == null)
                return false;

            ZipInputStream zipStream = new ZipInputStream(archiveStream);

            // Подсчёт количества файлов
            int workRemain = 0;
            // A ZipInputStream reads forward only, so this first pass just counts file entries;
            // the stream is then closed and a fresh one is opened for extraction.
            try
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (entry.IsFile)
                        workRemain++;

                    // Returning here still runs the finally block, which closes both streams.
                    if (IsAbortedByUser)
                        return false;
                }
            }
            catch (Exception e)
            {
                Logger.Write("Action '" + Name + "' error: " + e, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("ExtractFiles");
                return false;
            }
            finally
            {
                zipStream.Close();
                archiveStream.Close();
                archiveStream.Dispose();
            }

            if (IsAbortedByUser)
                return false;

            if (Processor != null)
                Processor.ReportProgress("ScanningArchive", this.StartPercent, true);

            // Second stream over the same archive; RetrieveStream builds a new one from the path
            // or resource on each call.
            archiveStream = RetrieveStream();
            if (archiveStream == null)
                return false;

            zipStream = new ZipInputStream(archiveStream);

            int workCompleted = 0;
            try 
            {
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    string entryPath;
                    if (!FilesOnly)
                    {
                        entryPath = TargetDir + @"\" + entry.Name;
                        // Throws for an entry that resolves outside TargetDir, such as '..\x.dll'
                        // under C:\App resolving to C:\x.dll; the catch below logs it, reports the
                        // error, and Do returns false.
                        EnsureInsideTargetDir(entryPath, entry.Name);

                        if(entry.IsDirectory && !Directory.Exists(entryPath))
                        {
                            Directory.CreateDirectory(entryPath);
                            PathList.Add(new DirectoryInfo(entryPath));
                        }
                    }
                    else
                    {
                        // Flattening drops the entry's folders, so directory entries create
                        // nothing and entries with the same file name land on the same path.
                        entryPath = TargetDir + @"\" + Path.GetFileName(entry.Name);
                        EnsureInsideTargetDir(entryPath, entry.Name);
                    }

                    if (entry.IsFile)
                    {
                        // Forward slashes and doubled separators from the entry name become single
                        // backslashes before the path is used.
                        string fileName = entryPath.Replace("/", @"\").Replace(@"\\", @"\");

                        // Example: StartPercent 20, EndPercent 80 and three counted files give 20,
                        // 40 and 60 before each file; workRemain is not zero here because the
                        // first pass counted this entry.
                        this.progress = (int)(StartPercent + (double)workCompleted / (double)workRemain * (EndPercent - StartPercent));

                        if (Processor != null)
                            Processor.ReportProgress("Installing " + Path.GetFileName(fileName), this.progress, false);

                        FileInfo fileInfo = new FileInfo(fileName);

                        // Создание директории файла
                        string fileDir = Path.GetDirectoryName(fileName);
                        if(!Directory.Exists(fileDir))
                        {
                            Directory.CreateDirectory(fileDir);
                            PathList.Add(new DirectoryInfo(fileDir));
                        }

                        // Создание файла
                        if(Overwrite || !fileInfo.Exists)
                        {
                            // The entry's data is copied in 4096-byte chunks, because Read on the
                            // zip stream returns only the current entry's bytes until they run
                            // out.
                            using (FileStream fs = fileInfo.Create())
                            {
                                byte[] bytes = new byte[4096];
                                int count;
                                while ((count = zipStream.Read(bytes, 0, bytes.Length)) > 0)
                                    fs.Write(bytes, 0, count);
                                fs.Flush();
                            }
                            // Only files written here go into writtenFiles, so Undo leaves skipped
                            // pre-existing files in place.
                            writtenFiles.Add(fileInfo.FullName);
                        }

                        // The file is recorded even when it was skipped, so registration and
                        // unregistration still cover it.
                        pathList.Add(fileInfo);

                        workCompleted++;

                        if (IsAbortedByUser)
                            return false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write("Action '" + Name + "' error: " + e, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("ExtractFiles");
                return false;
            }
            finally
            {
                zipStream.Close();
                archiveStream.Close();
                archiveStream.Dispose();
            }

            if (IsAbortedByUser)
                return false;

            completed = true;

            if (Processor != null)
                Processor.ReportProgress("InstallationSucceeded", this.EndPercent, true);

            // Registration runs over PathList, directories included, with EndPercent as both
            // bounds, and its result becomes the result of Do.
            if (NeedRegister && Product != null)
                return RegisterFiles(PathList, EndPercent, EndPercent);

            return true;
        }

        /// <summary>Проверяет, что путь элемента архива находится внутри директории назначения</summary>
        private void EnsureInsideTargetDir(string entryPath, string entryName)
        {
            // Trailing separators are trimmed and one backslash is added, so that a sibling like
            // C:\AppOld does not pass as being inside C:\App.
            string baseDir = Path.GetFullPath(TargetDir).TrimEnd('\\', '/') + @"\";
            string fullPath = Path.GetFullPath(entryPath);
            // The second test accepts an entry that resolves to the target itself, such as a
            // directory entry that FilesOnly turns into TargetDir plus a backslash.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(fullPath.TrimEnd('\\', '/') + @"\", baseDir, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Archive entry '" + entryName + "' is outside of the target directory");
        }

        /// <summary>Получает поток потоковых данных для извлечения</summary>
        private Stream RetrieveStream()
        {
            if (string.IsNullOrEmpty(ArchivePath))
            {
                try
                {
                    // With no ArchivePath, the archive comes from a named resource, either as a
                    // stream or as a byte array wrapped in a MemoryStream; failures are logged,
                    // reported as ArchiveMissing, and returned as null.
                    return FromStream ? ResourcesProvider.GetStream(ArchiveResource) : new MemoryStream(ResourcesProvider.GetResource(ArchiveResource));
                }
                catch (Exception e)
                {
                    Logger.Write("Action '" + Name + "' error: " + e, Logger.MessageStatus.Error);
                    if (Processor != null)
                        Processor.InstallProcessError("ArchiveMissing");
                    return null;
                }
            }

            // A file path takes precedence over ArchiveResource; errors from opening it are not
            // caught here.
            return File.Open(ArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <inheritdoc/>
        public override void Undo()
        {
            // Unregistering happens before any deletion, and only when Do finished.
            if (completed)
                UnRegisterFiles(PathList);

            if (PathList == null || PathList.Count == 0)
                return;

            // From here, progress falls from the last extraction percentage back toward
            // StartPercent.
            EndPercent = progress;

            var files = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(pathList.FindAll(p => p is FileInfo)));
            var dirs = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(pathList.FindAll(p => p is DirectoryInfo)));

            for (var i = 0; i < files.Count; ++i)
            {
                // Delete failures are logged and the loop continues, so one locked file does not
                // stop the rollback.
                try
                {
                    if (writtenFiles.Contains(files[i].FullName))
                        File.Delete(files[i].FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("Action '" + Name + "' error: " + e, Logger.MessageStatus.Error);
                }

                // Example: StartPercent 10, EndPercent 50 and five files give 50, 40, 30, 20, 10;
                // a single file reports StartPercent, which avoids dividing by zero.
                progress = files.Count > 1
                    ? (int)(StartPercent + (double)((EndPercent - StartPercent) * (files.Count - 1 - i)) / (double)(files.Count - 1))
                    : StartPercent;

                if (Processor != null)
                    Processor.ReportProgress("Removing " + Path.GetFileName(files[i].Name) + "...", progress, false);
            }

            // Deepest directories come first, so children are removed before their parents.
            dirs.Sort(CompareByDepth);

            for (var i = 0; i < dirs.Count; ++i)
            {
                try
                {
                    // The delete is not recursive, so a directory still holding skipped or foreign
                    // content throws, and that error is only logged.
                    Directory.Delete(dirs[i].FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("Action '" + Name + "' error: " + e, Logger.MessageStatus.Error);
                }
            }
        }

        /// <summary>Сортирует директории от самых глубоких к верхним</summary>
        private static int CompareByDepth(DirectoryInfo first, DirectoryInfo second)
        {
            // The result is negative when first has more segments, so the sort puts first earlier;
            // C:\App\bin\x with four segments comes before C:\App with two.
            return second.FullName.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries).Length
                - first.FullName.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }
}
