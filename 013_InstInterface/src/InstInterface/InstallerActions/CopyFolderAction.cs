/*
 * Copies the files of a source directory into a target directory, optionally walking its
 * subdirectories, filters them by file-name white and black lists, and records every file it
 * writes so the copy can be rolled back. Do creates fresh tracking collections, copies the
 * top-level files, then processes subdirectories breadth-first from a queue, rebuilding the same
 * tree under the target. In overwrite mode each write goes through CopyTracked, which first saves
 * any existing target to a temporary file. Undo reads what Do recorded: it deletes each written
 * file, moves its saved original back, and removes the target folder if it is then empty.
 */
using System;
using System.IO;
using System.Collections.Generic;


/// <summary>
/// Действие установщика - копирование каталога
/// </summary>
namespace InstInterface.InstallerActions
{
    public class CopyFolderAction : InstallerAction
    {
        /// <summary>
        /// Target paths written by Do, in write order; Undo deletes each of them, so files that Do
        /// skipped or left untouched are never removed.
        /// </summary>
        List<String> _copyFilesPath;

        /// <summary>Temporary copies of target files that existed before Do, by target path</summary>
        Dictionary<string, string> _backups;
        // Копируемый каталог
        private string _folderPath;

        /// <summary>
        /// Копируемый каталог
        /// </summary>
        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }

        // Путь к месту копирования каталога

        private string _copyFolderPath;

        /// <summary>
        /// Путь к месту копирования каталога
        /// </summary>
        public string CopyFolderPath
        {
            get { return _copyFolderPath; }
            set { _copyFolderPath = value; }
        }
        /// <summary>
        /// Compared against the full file name including extension, case-sensitively, through
        /// List.Contains; when null or empty, every file passes.
        /// </summary>
        private List<string> _whiteList;

        /// <summary>
        /// Белый список расширений
        /// </summary>
        public List<string> WhiteList
        {
            get { return _whiteList; }
            set { _whiteList = value; }
        }
        /// <summary>
        /// A file whose full name is listed here is skipped; since either list can exclude a file,
        /// a name present in both lists is not copied.
        /// </summary>
        private List<string> _blackList;

        /// <summary>
        /// Черный список расширений
        /// </summary>
        public List<string> BlackList
        {
            get { return _blackList; }
            set { _blackList = value; }
        }
        /// <summary>
        /// When true, existing target files are backed up and replaced; when false they are left as
        /// they are and not recorded.
        /// </summary>
        private bool _Overwrite;

        /// <summary>
        /// Перезаписывает существующий файл
        /// </summary>
        public bool Overwrite
        {
            get
            {
                return _Overwrite;
            }
            set
            {
                _Overwrite = value;
            }
        }

        /// <summary>
        /// When true, only files directly inside FolderPath are copied and subdirectories are
        /// ignored.
        /// </summary>
        private bool _notCopySubDirectories;
        /// <summary>
        /// Не копировать подкаталоги
        /// </summary>
        public bool NotCopySubDirectories
        {
            get
            {
                return _notCopySubDirectories;
            }
            set
            {
                _notCopySubDirectories = value;
            }
        }
        
        

        /// <summary>
        /// Имя действия.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Копирование каталога";
            }
        }

        /// <summary>
        /// Выполняет установку компонента продукта.
        /// </summary>
        public override bool Do()
        {
            // dirArray and i are reused for both file listings and subdirectory listings, so each
            // loop reloads dirArray before iterating.
            string[] dirArray;
            int i;
            string copyPath, nextPath, _sourcePath, copyFile, _file;
            string _copyDir;
            System.Collections.Generic.Queue<string> pendingCopy;
            string item;

            try
            {
                // A missing source folder is not treated as an error: the else branch only logs a
                // warning, and Do still reports EndPercent and returns true.
                if (Directory.Exists(FolderPath))
                {
                    this.Processor.ReportProgress(string.Format("Копирование каталога {0} -> {1} ",
                        this.FolderPath, this.CopyFolderPath), StartPercent, true);

                    // CreateDirectory also creates any missing parent folders of the target path.
                    if (!Directory.Exists(this.CopyFolderPath))
                    {
                        Directory.CreateDirectory(this.CopyFolderPath);
                    }


                    // Recreated on each Do, so a repeated Do tracks only its own writes and Undo
                    // rolls back only the latest run.
                    this._copyFilesPath = new List<string>();
                    this._backups = new Dictionary<string, string>();
                    //получаем все файлы в каталоге
                    dirArray = Directory.GetFiles(FolderPath);
                    //перебираем файлы и проводим их копирование

                    for (i = 0; i < dirArray.Length; i++)
                    {
                        _sourcePath = dirArray[i];
                        _file = Path.GetFileName(_sourcePath);
                        
                        
                        if (this.WhiteList != null)
                        {
                            if (this._whiteList.Count > 0 && !this.WhiteList.Contains(_file))
                            {
                                continue;
                            }
                        }
                        if (this.BlackList != null)
                            if (this._blackList.Count > 0 && this.BlackList.Contains(_file))
                            {
                                continue;
                            }



                        // Builds the target with a backslash separator, e.g. CopyFolderPath
                        // "D:\Dst" and file "a.dll" give "D:\Dst\a.dll".
                        copyFile = string.Format(@"{0}\{1}", this.CopyFolderPath, _file);

                        if (Overwrite)
                        {
                            if (File.Exists(_sourcePath))
                            {
                                CopyTracked(_sourcePath, copyFile);
                            }
                        }
                        else
                        {
                            // Without Overwrite a file is copied only if the target is missing, so
                            // no backup is needed and nothing pre-existing is touched.
                            if (!File.Exists(copyFile))
                            {
                                if (File.Exists(_sourcePath))
                                {
                                    File.Copy(_sourcePath, copyFile, true);
                                    this._copyFilesPath.Add(copyFile);
                                }
                            }
                        }

                    }


                    //в случае копирования с поддиректориями
                    if (!this.NotCopySubDirectories)
                    {
                        // A queue replaces recursion: each dequeued folder's children are enqueued
                        // before its files are copied, so parents are always created before their
                        // subfolders.
                        pendingCopy = new System.Collections.Generic.Queue<string>(Directory.GetDirectories(this.FolderPath));
                        //цикл рекурсии, перебераем все подкаталоги

                        while (pendingCopy.Count > 0)
                        {
                            //получаем имя каталога
                            item = pendingCopy.Dequeue();
                            dirArray = Directory.GetDirectories(item);
                            //добавляем подкаталоги текущего каталога в очередь
                            for (i = 0; i < dirArray.Length; i++)
                            {
                                nextPath = dirArray[i];
                                pendingCopy.Enqueue(nextPath);
                            }
                            // The relative path is obtained by removing the source root text from
                            // the folder path, e.g. FolderPath "C:\Src" and item "C:\Src\bin\x86"
                            // give "bin\x86", then "D:\Dst\bin\x86" after Combine.
                            copyPath = string.Empty;
                            //определяем как должен называться вновь создаваемый каталог для копирования (чтобы сохранить з.дерево)
                            if (this.FolderPath.EndsWith(@"\"))
                                copyPath = item.Replace(this.FolderPath, string.Empty);
                            else
                                copyPath = item.Replace(this.FolderPath + @"\", string.Empty);
                            //определяем полный путь копирования
                            nextPath = Path.Combine(this.CopyFolderPath, copyPath);
                            //если каталог не существует, создаем его
                            if (!Directory.Exists(nextPath))
                            {
                                Directory.CreateDirectory(nextPath);
                            }

                            dirArray = Directory.GetFiles(item);
                            //перебираем файлы
                            for (i = 0; i < dirArray.Length; i++)
                            {
                                _sourcePath = dirArray[i];
                                _file = Path.GetFileName(_sourcePath);

                                // Inside subdirectories the black list is checked before the white
                                // list and without a count check; an empty list contains nothing,
                                // so this gives the same result as the top-level filter.
                                if (this.BlackList != null)
                                    if (this._blackList.Contains(_file))
                                        continue;
                                if (this.WhiteList != null && this._whiteList.Count > 0)
                                    if (!this.WhiteList.Contains(_file))
                                        continue;



                                _copyDir = nextPath;



                                copyFile = string.Format(@"{0}\{1}", _copyDir, _file);
                                if (this.Overwrite)
                                {
                                    if (File.Exists(_sourcePath))
                                    {
                                        CopyTracked(_sourcePath, copyFile);
                                    }
                                }
                                else
                                {
                                    if (!File.Exists(copyFile))
                                    {
                                        if (File.Exists(_sourcePath))
                                        {
                                            File.Copy(_sourcePath, copyFile, true);
                                            this._copyFilesPath.Add(copyFile);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logger.Write(string.Format("Нарушена целостность дистрибутива: Ошибка при выполнении {0}: Указанный каталог {1} не определен", this.Name, this.FolderPath), Logger.MessageStatus.Warning);
                    // Если каталог не определен - пишем в лог, не прерываем установку.
                }
                // The format string has no placeholders, so the two path arguments do not appear
                // in the message.
                Processor.ReportProgress(string.Format("Копирование каталога завершено.", this.FolderPath, this.CopyFolderPath), EndPercent, true);
                return true;
            }

            catch (Exception ex)
            {
                // Files copied before the failure stay recorded in _copyFilesPath and _backups, so
                // a following Undo can still remove them and restore the originals.
                Logger.Write(string.Format("Ошибка при выполнении {0}: {1}", Name, ex), Logger.MessageStatus.Error);
                if (this.Processor != null)
                    this.Processor.InstallProcessError(string.Format("Ошибка при выполнении {0}: {1}", Name, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Производит отмену действия (отмена выполнения действия).
        /// </summary>
        public override void Undo()
        {
            try
            {
                // For each recorded target, the copy is deleted first, so the target path is free
                // when File.Move puts the saved original back; moving rather than copying also
                // removes the temporary file.
                foreach (string path in this._copyFilesPath)
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    string backup;
                    if (this._backups != null && this._backups.TryGetValue(path, out backup) && File.Exists(backup))
                        File.Move(backup, path);

                }
                if (Directory.Exists(this.CopyFolderPath))
                {
                    // Directory.Delete without recursion removes the target only when it has no
                    // files and no subfolders, so a folder holding files it contained before Do,
                    // or any created subfolder, stays in place.
                    if (Directory.GetFiles(this.CopyFolderPath).Length == 0 && Directory.GetDirectories(this.CopyFolderPath).Length == 0)
                    {
                        Directory.Delete(this.CopyFolderPath);
                    }
                }
            }
            catch (Exception)
            { }
            // Progress is reported at StartPercent even when the rollback threw, because the empty
            // catch above swallows every error.
            this.Processor.ReportProgress("Каталог удален.", StartPercent, true);
        }
        public CopyFolderAction() { }

        /// <summary>
        /// Used only in overwrite mode. GetTempFileName creates an empty temporary file, which is
        /// why the backup copy is made with overwrite enabled. The backup is stored under the
        /// target path so that Undo can find it. Only then is the target replaced and recorded.
        /// </summary>
        private void CopyTracked(string source, string copyFile)
        {
            if (File.Exists(copyFile))
            {
                string backup = Path.GetTempFileName();
                File.Copy(copyFile, backup, true);
                this._backups[copyFile] = backup;
            }
            File.Copy(source, copyFile, true);
            this._copyFilesPath.Add(copyFile);
        }
    }
}
