using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Представляет действие, распаковывающее архив.
    /// </summary>
    public class ExtractFilesAction : InstallerAction
    {
        /// <summary>
        /// Процент выполнения действия (%).
        /// </summary>
        private int curPercent = 0;

        /// <summary>
        /// Признак необходимости отката после неудачного выполнения действия.
        /// </summary>
        private bool needUndoActionOnFail = false;

        /// <summary>
        /// Список элементов файловой системы, которые поместило в систему  действие.
        /// </summary>
        private readonly List<System.IO.FileSystemInfo> pathList = new List<System.IO.FileSystemInfo>();

        /// <summary>
        /// Files this run wrote; Undo deletes only these, not files kept because Overwrite is off.
        /// </summary>
        private readonly List<string> writtenFiles = new List<string>();

        /// <summary>
        /// Возвращает имя действия.
        /// </summary>
        public override string Name
        {
            get { return "Распаковка файлов"; }
        }

        /// <summary>
        /// Путь к архиву.
        /// </summary>
        private string archivePath = null;
        
        /// <summary>
        /// Путь к архиву.
        /// </summary>
        public string ArchivePath
        {
            get { return archivePath; }
            set { archivePath = value; }
        }

        /// <summary>
        /// Имя ресурса, содержащего архив.
        /// </summary>
        private string archiveResource = null;

        /// <summary>
        /// Имя ресурса, содержащего архив.
        /// </summary>
        public string ArchiveResource
        {
            get { return archiveResource; }
            set { archiveResource = value; }
        }

        /// <summary>
        /// Полный путь назначения.
        /// </summary>
        private string targetDir = null;

        /// <summary>
        /// Полный путь назначения.
        /// </summary>
        public string TargetDir
        {
            get { return targetDir; }
            set { targetDir = value; }
        }

        /// <summary>
        /// Список каталогов, которые поместило в систему  действие.
        /// </summary>
        public List<System.IO.FileSystemInfo> PathList
        {
            get { return pathList; }
        }

        /// <summary>
        /// Признак необходимости регистрации выполненных действий в процессоре установки.
        /// </summary>
        private bool needRegister = false;

        /// <summary>
        /// Признак необходимости регистрации выполненных действий в процессоре установки.
        /// </summary>
        public bool NeedRegister
        {
            get
            {
                return needRegister;
            }
            set { needRegister = value; }
        }
        
        /// <summary>
        /// Признак необходимости распаковывать только файлы (без каталогов).
        /// </summary>
        private bool filesOnly = false;

        /// <summary>
        /// Признак необходимости распаковывать только файлы (без каталогов).
        /// </summary>
        public bool FilesOnly
        {
            get { return filesOnly; }
            set { filesOnly = value; }
        }

        /// <summary>
        /// Прервана ли установка пользователем.
        /// </summary>
        private bool IsAbortedByUser
        {
            get
            {
                // Without a processor there is no way to abort, so the action always runs to the
                // end.
                return Processor != null &&
                       (Processor as IProductInstallInstructionProcessor).IsAbortedByUser;
            }
        }
        
        /// <summary>
        /// Признак необходимости перезаписывать уже существующие файлы.
        /// </summary>
        private bool overwrite = false;

        /// <summary>
        /// Признак необходимости перезаписывать уже существующие файлы.
        /// </summary>
        public bool Overwrite
        {
            get { return overwrite; }
            set { overwrite = value; }
        }
        
        /// <summary>
        /// Признак необходимости получения содержимого архива входным потоком.
        /// </summary>
        private bool fromStream = false;

        /// <summary>
        /// Признак необходимости получения содержимого архива входным потоком.
        /// </summary>
        public bool FromStream
        {
            get { return fromStream; }
            set { fromStream = value; }
        }
        
        /// <summary>
        /// Выполняет действие.
        /// </summary>
        /// <returns>True, если действие выполнено успешно. False - в противном случае.</returns>
        public override bool Do()
        {
            const string delimiter = "\\";
            System.IO.Stream istream = null;
            ZipInputStream oZipInput = null;
            int allFilesCount = 0;  // количество файлов в архиве
            int processedFilesCount = 0;
            ZipEntry zipEntry;
            
            // The list is cleared so a repeated Do records only the items from this run.
            pathList.Clear();   
            writtenFiles.Clear();

            if (!System.IO.Directory.Exists(targetDir))
            {
                System.IO.Directory.CreateDirectory(targetDir);
                // The target folder is recorded only when this action created it, so Undo never
                // removes a folder that existed before.
                PathList.Add(new System.IO.DirectoryInfo(targetDir));
            }

            // установка кодировки архива
            if (System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage == 1)
            {
                // ZipConstants.DefaultCodePage is static, so this setting also affects every later
                // SharpZipLib use in the process.
                ZipConstants.DefaultCodePage = 437;
            }

            istream = GetArchiveStream();
            oZipInput = new ZipInputStream(istream);
            allFilesCount = 0;

            try
            {
                var fileList = new List<ZipEntry>();
                // The first pass only counts file entries, so the second pass has a denominator
                // for progress. ZipInputStream reads forward only, which is why the archive stream
                // is opened a second time below.
                while ((zipEntry = oZipInput.GetNextEntry()) != null)
                {
                    fileList.Add(zipEntry);
                    if (zipEntry.IsFile)
                    {
                        allFilesCount++;
                    }
                    // An abort during the scan returns false without reporting an error to the
                    // processor.
                    if (IsAbortedByUser) return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Name + " завершилось с ошибкой: " + ex, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("Ошибка при распаковке файлов");
                return false;
            }
            finally
            {
                // The finally block closes both streams on success, on an early abort return and
                // after an exception.
                oZipInput.Close();
                istream.Close();
                istream.Dispose();
            }

            // The abort is checked again here, so a scan that finished just as the user aborted
            // does not start writing files.
            if (IsAbortedByUser) return false;

            if (Processor != null)
            {
                (Processor as IProductInstallInstructionProcessor).ReportProgress("Чтение архива", StartPercent, true);
            }

            // A fresh stream is needed because the first pass has already consumed and closed the
            // previous one.
            istream = GetArchiveStream();
            oZipInput = new ZipInputStream(istream);
            processedFilesCount = 0;

            try
            {
                // основной процесс распаковки архива
                while ((zipEntry = oZipInput.GetNextEntry()) != null)
                {
                    string fileName;

                    if (!FilesOnly)
                    {
                        fileName = targetDir + delimiter + zipEntry.Name;

                        // The entry path is checked before any directory is created, so an entry
                        // containing ".." cannot create folders outside the target.
                        if (!IsInsideDirectory(targetDir, fileName))
                        {
                            throw new System.IO.IOException("Путь элемента архива выходит за пределы каталога назначения: " + zipEntry.Name);
                        }
                        
                        // создание каталога
                        if (zipEntry.IsDirectory)
                        {
                            if (!System.IO.Directory.Exists(fileName))
                            {
                                System.IO.Directory.CreateDirectory(fileName);
                                PathList.Add(new System.IO.DirectoryInfo(fileName));
                            }
                        }
                    } else
                    {
                        // In FilesOnly mode the archive's folder structure is dropped. Entries
                        // with the same file name in different folders map to one path, so
                        // Overwrite decides whether the first or the last one remains.
                        fileName = targetDir + "\\" + System.IO.Path.GetFileName(zipEntry.Name);
                    }
                    
                    // распаковка файла
                    if (zipEntry.IsFile)
                    {
                        fileName = fileName.Replace("/", "\\").Replace("\\", delimiter);

                        // The check is repeated after separators are normalised. It also covers
                        // the FilesOnly branch, which skips the first check.
                        if (!IsInsideDirectory(targetDir, fileName))
                        {
                            throw new System.IO.IOException("Путь элемента архива выходит за пределы каталога назначения: " + zipEntry.Name);
                        }

                        // Progress is spread linearly between StartPercent and EndPercent by the
                        // share of files already written. For example, with Start 10, End 50 and 3
                        // of 8 files done, the value is 10 + 0.375 * 40 = 25. The division runs
                        // only for file entries, so an archive with no files never reaches it.
                        curPercent = (int)(StartPercent + (((double)processedFilesCount) / allFilesCount) * (EndPercent - StartPercent));
                        
                        if (Processor != null)
                        {
                            (Processor as IProductInstallInstructionProcessor).ReportProgress("Распаковка файла " + System.IO.Path.GetFileName(fileName), curPercent, false);
                        }

                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
                        string strDirectoryName = System.IO.Path.GetDirectoryName(fileName);
                        if (!System.IO.Directory.Exists(strDirectoryName))
                        {
                            System.IO.Directory.CreateDirectory(strDirectoryName);
                            PathList.Add(new System.IO.DirectoryInfo(strDirectoryName));
                        }

                        // With Overwrite off, an existing file is left as it is and its archive
                        // data is skipped.
                        if (Overwrite || !fileInfo.Exists)
                        {
                            using (System.IO.FileStream streamWriter = fileInfo.Create())
                            {
                                // The entry is written as each read returns data; a fixed buffer
                                // also serves an entry whose size is stored after its data.
                                byte[] data = new byte[4096];
                                int size;
                                //читаем из потока в массив байт
                                while ((size = oZipInput.Read(data, 0, data.Length)) > 0)
                                {
                                    //записываем файл
                                    streamWriter.Write(data, 0, size);
                                }
                                streamWriter.Close();
                            }
                            writtenFiles.Add(fileInfo.FullName);
                        }

                        PathList.Add(fileInfo);

                        processedFilesCount++;

                        if (IsAbortedByUser) return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(Name + " завершилось с ошибкой: " + ex, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("Ошибка при распаковке файлов");
                return false;
            }
            finally
            {
                oZipInput.Close();
                istream.Close();
                istream.Dispose();
            }

            if (IsAbortedByUser) 
                return false;

            // This is set only after every entry has been extracted without error or abort. Undo
            // unregisters files only in that case, but it deletes recorded paths in every case.
            needUndoActionOnFail = true;

            if (Processor != null)
            {
                (Processor as IProductInstallInstructionProcessor).ReportProgress("Закрытие архива", EndPercent, true);
            }

            if (NeedRegister) // регистрация пути, в который были распакованы файлы, в процессоре установки
            {
                if (Product != null)
                {
                    // When registration runs, its result becomes the result of the whole action.
                    return RegisterFiles(PathList, EndPercent, EndPercent);
                }
            }
            return true;
        }

        /// <summary>
        /// Проверяет, что путь находится внутри указанного каталога.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            // The separator is appended so that a sibling whose name starts with the base name
            // does not pass. For example, "C:\App" becomes "C:\App\", which rejects
            // "C:\AppData\x". GetFullPath resolves ".." segments before the prefix test, and the
            // comparison ignores case, as Windows paths do. Backslashes are read as separators
            // first, as Windows reads them; Mono keeps them in a path it doesn't see as rooted
            // ("C:\App" there), so the two paths would differ in their separators.
            string fullBase = System.IO.Path.GetFullPath(baseDir.Replace('\\', System.IO.Path.DirectorySeparatorChar)).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path.Replace('\\', System.IO.Path.DirectorySeparatorChar));
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Получает поток для чтения из архива.
        /// </summary>
        /// <returns></returns>
        private System.IO.Stream GetArchiveStream()
        {
            System.IO.Stream istream;

            // различное поведение в зависимости от задания пути к архиву или ресурсам, 
            // в которых хранится архив (посредством свойства ArchiveResource)
            if (!String.IsNullOrEmpty(ArchivePath))
            {
                // если путь не пустой, распаковка будет осуществляться напрямую из файла
                return System.IO.File.Open(ArchivePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            else
            {
                // если путь пустой, распаковка будет осуществляться из ресурсов
                try
                {
                    // With fromStream the resource is read as a stream. Otherwise the whole
                    // resource is loaded into memory first.
                    if (fromStream)
                        istream = InstResources.ResourcesProvider.GetStream(ArchiveResource);
                    else
                        istream = new System.IO.MemoryStream(InstResources.ResourcesProvider.GetResource(ArchiveResource));
                }
                catch (Exception ex)
                {
                    Logger.Write(Name + " завершилось с ошибкой: " + ex, Logger.MessageStatus.Error);
                    if (Processor != null)
                        Processor.InstallProcessError("Ошибка при распаковке файлов");
                    // On failure the error is reported here and the caller receives null.
                    istream = null;
                }

                return istream;
            }
        }

        /// <summary>
        /// Производит откат действия.
        /// </summary>
        public override void Undo()
        {
            if (needUndoActionOnFail)
            {
                UnRegisterFiles(PathList);
            }

            // With nothing recorded there is nothing to delete, and progress is not reported.
            if (PathList == null) return;

            if (PathList.Count == 0) return;

            // EndPercent is lowered to the percentage Do actually reached, so rollback progress
            // counts down from that point rather than from the planned end.
            EndPercent = curPercent;

            List<System.IO.FileInfo> fileList = new List<System.IO.FileInfo>(
                DotNet4Replacement.Linq.Cast<System.IO.FileInfo>(PathList.FindAll(p => p is System.IO.FileInfo)));
            List<System.IO.DirectoryInfo> dirList = new List<System.IO.DirectoryInfo>(
                DotNet4Replacement.Linq.Cast<System.IO.DirectoryInfo>(PathList.FindAll(p => p is System.IO.DirectoryInfo)));

            for (int i = 0; i < fileList.Count; i++)
            {
                try 
                {
                    // A failed delete is only logged, so the remaining files are still processed.
                    if (writtenFiles.Contains(fileList[i].FullName))
                        System.IO.File.Delete(fileList[i].FullName);
                } 
                catch (Exception ex) 
                {
                    Logger.Write(Name + " завершилось с ошибкой: " + ex, Logger.MessageStatus.Error);
                }
                // Progress falls from EndPercent to StartPercent as files are deleted. For
                // example, with 5 files, Start 0 and End 40, the first file reports 40 and the
                // last reports 0. With a single file the divisor is 1, and the value is
                // StartPercent.
                curPercent = (int)(StartPercent + (((double)(EndPercent - StartPercent) * (fileList.Count - 1 - i)) / (fileList.Count > 1 ? fileList.Count - 1 : 1)));

                if (Processor != null)
                {
                    (Processor as IProductInstallInstructionProcessor).ReportProgress("Файл " + System.IO.Path.GetFileName(fileList[i].Name) + " удалён.", curPercent, false);
                }
            }

            // Directories are sorted by path depth, deepest first, so children are removed before
            // their parents.
            dirList.Sort(
                (p1, p2) => (p2.FullName.Split(new string[] { "\\", "/", "\\", "/" }, System.StringSplitOptions.RemoveEmptyEntries)).Length
                    - (p1.FullName.Split(new string[] { "\\", "/", "\\", "/" }, System.StringSplitOptions.RemoveEmptyEntries)).Length);

            for (int i = 0; i < dirList.Count; i++)
            {
                try 
                { 
                    // Directory.Delete without the recursive flag fails on a non-empty folder.
                    // Folders that still hold other content are therefore logged and kept.
                    System.IO.Directory.Delete(dirList[i].FullName); 
                }
                catch (Exception ex) 
                { 
                    Logger.Write(Name + " завершилось с ошибкой: " + ex, Logger.MessageStatus.Error); 
                }
            }
        }
    }
}
