/*
 * Extracts a zip archive, read from a file path or from an installer resource, into a target
 * directory, and can roll that extraction back. Do reads the archive twice: the first pass counts
 * file entries, and the second writes files while mapping each one to a progress percentage
 * between StartPercent and EndPercent. Every folder created and every extracted file is appended
 * to a shared list, and files actually written are also recorded separately. Undo uses both lists
 * to unregister files after a successful run, delete the written files and remove created folders
 * deepest first.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using ICSharpCode.SharpZipLib.Zip;
using System.IO;

using InstResources;
using Logger = Logger.Log;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Действие, извлекающее файлы из архива
    /// </summary>
    public class ExtractFilesAction : InstallerAction
    {
        /// <summary>
        /// Название действия
        /// </summary>
        public override string Name { get { return "ExtractFiles"; } }

        /// <summary>
        /// Last progress percentage Do reported. Undo uses it as the top of its own progress range,
        /// so rollback progress starts where extraction stopped.
        /// </summary>
        private int nextPercentage = 0;

        /// <summary>
        /// Set only after both passes finish without abort or error. Undo unregisters files only
        /// when it is true, because registration can only have run after that point.
        /// </summary>
        private bool success = false;

        /// <summary>
        /// Путь к архиву, если поток из ресурса, то null
        /// </summary>
        public string ArchivePath { get; set; }

        /// <summary>
        /// Если файлы для распаковки в ресурсах
        /// </summary>
        public string ArchiveResource { get; set; }

        /// <summary>
        /// Директория, в которую будет производиться распаковка файлов
        /// </summary>
        public string TargetDir { get; set; }

        /// <summary>
        /// Список созданных файлов и папок
        /// </summary>
        public List<FileSystemInfo> PathList { get { return paths; } }
        /// <summary>
        /// Holds everything Do created or wrote, in creation order: the new target folder,
        /// directories from entries, parent folders made for files, and every extracted file,
        /// including ones kept because Overwrite was false (they are registered with the product).
        /// Undo deletes this list but for those kept files.
        /// </summary>
        private readonly List<FileSystemInfo> paths = new List<FileSystemInfo>();

        /// <summary>
        /// Files this run wrote; Undo deletes only these.
        /// </summary>
        private readonly List<string> writtenFiles = new List<string>();

        /// <summary>
        /// True, если необходимо выполнить регистрацию распакованных файлов. DLL и EXE файлы
        /// </summary>
        public bool NeedRegister { get; set; }

        /// <summary>
        /// Только файлы без директорий
        /// </summary>
        public bool FilesOnly { get; set; }

        /// <summary>
        /// False when no Processor is attached, so an action run without a processor is never
        /// aborted.
        /// </summary>
        private bool AbortedByUser { get { return Processor != null && Processor.IsAbortedByUser; } }

        /// <summary>
        /// True, если нужно перезаписать файлы
        /// </summary>
        public bool Overwrite { get; set; }

        /// <summary>
        /// Если нужно извлечь файлы из стрима инсталлятора
        /// </summary>
        public bool FromStream { get; set; }

        /// <summary>
        /// Выполнить действие
        /// </summary>
        public override bool Do()
        {
            // Clearing both lists lets the same instance run again, so Undo only touches what the
            // latest run created.
            paths.Clear();
            writtenFiles.Clear();

            // The folder is recorded only when this run creates it, so a target directory that
            // already existed is never in the list for Undo.
            if (Directory.Exists(TargetDir) == false)
            {
                // Метод определения папок для распаковки требует существование выбранной папки
                Directory.CreateDirectory(TargetDir);
                // Необходимо зарегистрировать корневую папку, чтобы ее удалить при необходимости
                paths.Add(new DirectoryInfo(TargetDir));
            }

            // SharpZipLib's default code page is a static setting, so switching it to 437 here
            // also affects every later zip read in the process.
            if (Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage == 1)
            {
                ZipConstants.DefaultCodePage = 437;
            }

            // GetArchiveStream has already logged and reported the error when it returns null.
            Stream s = GetArchiveStream();
            if (s == null)
            {
                return false;
            }

            // ZipInputStream reads forward only, so counting needs a full pass and the extraction
            // pass needs a fresh stream.
            ZipInputStream zipStream = new ZipInputStream(s);

            int filesCount = 0;

            // Сначала расчитаем, сколько мы распакуем файлов
            try
            {
                List<ZipEntry> entries = new List<ZipEntry>();
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    entries.Add(entry);

                    if (entry.IsFile)
                    {
                        // Only file entries are counted, because directory entries never advance
                        // progress.
                        filesCount++;
                    }

                    if (AbortedByUser)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the counting pass, such as a truncated or malformed archive, is
                // logged and reported as a corrupted archive.
                Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                if (Processor != null)
                {
                    Processor.InstallProcessError("Corrupted archive");
                }
                return false;
            }
            finally
            {
                // The finally block also runs on the early abort return, so both streams are
                // closed on every path out of the try.
                zipStream.Close();
                s.Close(); s.Dispose();
            }

            if (AbortedByUser)
            {
                return false;
            }

            if (Processor != null)
            {
                Processor.ReportProgress("Extracting files...", StartPercent, true);
            }

            // The archive is reopened from the start because the first pass consumed and closed
            // the previous stream.
            s = GetArchiveStream();
            if (s == null)
            {
                return false;
            }
            zipStream = new ZipInputStream(s);
            try
            {
                ZipEntry entry;
                int filesCounter = 0;
                while ((entry = zipStream.GetNextEntry()) != null)
                {

                    string entryFile;
                    // Here entry paths stay relative to TargetDir, e.g. TargetDir "C:\App" and
                    // entry "bin/x86/" give "C:\App\bin/x86/".
                    if (FilesOnly == false)
                    {
                        entryFile = TargetDir + @"\" + entry.Name;
                        // The check runs before any folder is created, so an entry such as "../x"
                        // never creates anything outside the target.
                        if (!IsInsideTargetDir(entryFile))
                        {
                            throw new InvalidDataException("Entry is outside the target directory: " + entry.Name);
                        }
                        if (entry.IsDirectory && Directory.Exists(entryFile) == false)
                        {
                            Directory.CreateDirectory(entryFile);
                            paths.Add(new DirectoryInfo(entryFile));
                        }
                    }
                    else
                    {
                        // Paths are flattened, e.g. "bin/x86/a.dll" becomes TargetDir\a.dll. A
                        // directory entry yields an empty name and is skipped by the IsFile test.
                        // Same-named files from different folders land on one path, subject to
                        // Overwrite.
                        entryFile = TargetDir + @"\" + Path.GetFileName(entry.Name);
                    }

                    if (entry.IsFile)
                    {
                        // Separators become backslashes and a space before a separator is removed,
                        // e.g. "docs /readme.txt" gives "docs\readme.txt".
                        entryFile = entryFile.Replace(@"/", @"\")
                                             .Replace(@" \", @"\");
                        // Checked again because the normalised string can resolve differently from
                        // the raw one.
                        if (!IsInsideTargetDir(entryFile))
                        {
                            throw new InvalidDataException("Entry is outside the target directory: " + entry.Name);
                        }

                        // The percentage is computed before writing, e.g. StartPercent 10,
                        // EndPercent 60, 5 files: file index 2 gives 10 + 2/5*50 = 30, and the
                        // last file gives 50. EndPercent itself is reported after the loop.
                        nextPercentage = (int)(StartPercent + (double)filesCounter / (double)filesCount * (EndPercent - StartPercent));
                        if (Processor != null)
                        {
                            Processor.ReportProgress("Extracting " + Path.GetFileName(entryFile), nextPercentage, false);
                        }

                        FileInfo fi = new FileInfo(entryFile);
                        string directoryName = Path.GetDirectoryName(entryFile);

                        // The parent folder is needed in flattened mode and when the archive has
                        // no explicit directory entries.
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                            paths.Add(new DirectoryInfo(directoryName));
                        }

                        // When the file exists and Overwrite is false, its content is left
                        // untouched and the entry's data is not read. The next GetNextEntry skips
                        // past it.
                        if (Overwrite || fi.Exists == false)
                        {
                            // Create truncates an existing file before writing.
                            using (FileStream fs = fi.Create())
                            {
                                byte[] buffer = new byte[4096];
                                int count;
                                // Read returns 0 at the end of the current entry, not at the end
                                // of the archive.
                                while ((count = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    fs.Write(buffer, 0, count);
                                }

                                fs.Close();
                            }

                            // Only a file actually written here is deleted by Undo, so an
                            // existing file kept because Overwrite was false stays.
                            writtenFiles.Add(fi.FullName);
                        }

                        // The file is added whether written or kept, so registration sees every
                        // extracted file.
                        paths.Add(fi);
                        filesCounter++;

                        // On abort, files written so far stay recorded, so Undo can delete them.
                        if (AbortedByUser)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers the outside-target InvalidDataException and I/O failures. Items created
                // before the failure stay in the lists for Undo.
                Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                if (Processor != null)
                {
                    Processor.InstallProcessError("Corrupted archive 3");
                }
                return false;
            }
            finally
            {
                zipStream.Close(); 
                s.Close(); s.Dispose();
            }

            if (AbortedByUser)
            {
                return false;
            }

            success = true;

            if (Processor != null)
            {
                Processor.ReportProgress("Files extracted", EndPercent, true);
            }

            // Without registration Do succeeds here. Otherwise the result of RegisterFiles decides
            // the return value, with progress pinned at EndPercent.
            if (NeedRegister == false || Product == null)
            {
                return true;
            }

            return RegisterFiles(paths, EndPercent, EndPercent);
        }

        /// <summary>
        /// Both paths are made absolute, so ".." segments collapse, e.g. "C:\App\..\Other\x"
        /// becomes "C:\Other\x" and fails. The trailing backslash keeps a sibling such as "C:\App2"
        /// from matching base "C:\App". The comparison ignores case.
        /// </summary>
        private bool IsInsideTargetDir(string path)
        {
            string baseDir = Path.GetFullPath(TargetDir).TrimEnd('\\', '/') + @"\";
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ArchivePath takes precedence. Otherwise the resource is opened as a stream (FromStream)
        /// or loaded as a byte array and wrapped. On failure the error is logged, "Archive not
        /// found" is reported and null is returned. The caller owns and closes the stream.
        /// </summary>
        private Stream GetArchiveStream()
        {
            Stream s = null;
            if (string.IsNullOrEmpty(ArchivePath))
            {
                try
                {
                    if (FromStream)
                    {
                        s = ResourcesProvider.GetStream(ArchiveResource);
                    }
                    else
                    {
                        // A resource that is missing or not a byte array throws, and the catch
                        // below turns that into null.
                        s = new MemoryStream((byte[])ResourcesProvider.GetResource(ArchiveResource));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                    if (Processor != null)
                    {
                        Processor.InstallProcessError("Archive not found");
                    }
                    s = null;
                }
            }
            else
            {
                // The archive is only read. A missing or locked archive file makes Do return false.
                try
                {
                    // FileShare.Read lets other readers open the archive at the same time but
                    // blocks writers.
                    s = File.Open(ArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch (Exception ex)
                {
                    Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                    if (Processor != null)
                    {
                        Processor.InstallProcessError("Archive not found");
                    }
                    s = null;
                }
            }
            return s;
        }

        /// <summary>
        /// Отменить действие
        /// </summary>
        public override void Undo()
        {
            // Files are unregistered before they are deleted.
            if (success)
            {
                UnRegisterFiles(paths);
            }

            if (this.paths == null)
            {
                return;
            }

            if (paths.Count == 0)
            {
                return;
            }

            // EndPercent is overwritten with the last extraction percentage, so rollback progress
            // runs down from there to StartPercent.
            EndPercent = nextPercentage;

            // Splitting by runtime type keeps the creation order within each list.
            List<FileInfo> files = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(paths.FindAll(p => p is FileInfo)));

            List<DirectoryInfo> dirs = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(paths.FindAll(p => p is DirectoryInfo)));

            for (int i = 0; i < files.Count; i++)
            {
                try
                {
                    // Files kept because Overwrite was false are in paths but not in writtenFiles,
                    // so they survive. A failed delete is logged and the loop continues.
                    if (writtenFiles.Contains(files[i].FullName))
                        File.Delete(files[i].FullName);
                }
                catch (Exception ex)
                {
                    Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                }

                if (files.Count > 1)
                {
                    // Progress counts down, e.g. StartPercent 10, EndPercent 40, 4 files: i=0
                    // gives 10 + 30*3/3 = 40, and i=3 gives 10.
                    nextPercentage = (int)(StartPercent + (double)((EndPercent - StartPercent) * (files.Count - 1 - i)) / (double)(files.Count - 1));
                }
                else
                {
                    nextPercentage = (int)StartPercent;
                }

                if (Processor != null)
                {
                    Processor.ReportProgress("Deleting " + files[i].Name, nextPercentage, false);
                }
            }

            // Sorting by segment count, highest first, removes children before parents, e.g.
            // "C:\App\bin\x86" before "C:\App\bin" before "C:\App".
            dirs.Sort(delegate(DirectoryInfo p1, DirectoryInfo p2)
                                  {
                                      return p2.FullName.Split(new string[] { @"\", "/" }, StringSplitOptions.RemoveEmptyEntries).Length -
                                             p1.FullName.Split(new string[] { @"\", "/" }, StringSplitOptions.RemoveEmptyEntries).Length;
                                  });

            for (int i = 0; i < dirs.Count; i++)
            {
                try
                {
                    // The non-recursive Delete removes only empty folders. A folder still holding
                    // files not written by this run throws, the error is logged, and the folder
                    // stays.
                    Directory.Delete(dirs[i].FullName);
                }
                catch (Exception ex)
                {
                    Logger.Write(Name + " failed! " + ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
