using System;
using System.IO;

/// <summary>
/// Действие установщика - копирование файла.
/// </summary>
namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Installer step that copies one file from FilePath to CopyFilePath. Undo removes the copy.
    /// </summary>
    public class CopyFileAction : InstallerAction
    {
        /// <summary>
        /// Имя действия.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Копирование файла";
            }
        }

        private string _filePath; // Путь к копируемому файлу
        /// <summary>
        /// Путь к копируемому файлу.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        private string _copyFilePath; // Путь к месту копирования файла.
        /// <summary>
        /// Путь к месту копирования файла.
        /// </summary>
        public string CopyFilePath
        {
            get
            {
                return _copyFilePath;
            }
            set
            {
                _copyFilePath = value;
            }
        }


        private bool _copyAttempted; // Do started copying to CopyFilePath
        private string _backupPath; // Copy of the file that was at CopyFilePath before Do

        /// <summary>
        /// Выполняет установку компонента продукта.
        /// </summary>
        public override bool Do()
        {
            try
            {
                this.Processor.ReportProgress("Копирование файла...", StartPercent, true);

                // An existing file at CopyFilePath is saved to a temporary copy first, so Undo
                // can put it back.
                _copyAttempted = false;
                _backupPath = null;
                if (File.Exists(CopyFilePath))
                {
                    string backup = Path.GetTempFileName();
                    File.Copy(CopyFilePath, backup, true);
                    _backupPath = backup;
                }
                _copyAttempted = true;
                File.Copy(FilePath, CopyFilePath, true);

                this.Processor.ReportProgress("Копирование файла завершено.", EndPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                // The log gets the full exception with its stack trace. The user only sees the
                // message text.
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
                // A file that existed before Do is restored; otherwise the target is deleted only
                // if Do tried to copy. Errors are ignored so the rest of the rollback can go on.
                if (_backupPath != null)
                {
                    File.Copy(_backupPath, this.CopyFilePath, true);
                    File.Delete(_backupPath);
                    _backupPath = null;
                }
                else if (_copyAttempted)
                    File.Delete(this.CopyFilePath);
                _copyAttempted = false;
            }
            catch (Exception)
            { }
            this.Processor.ReportProgress("Файл удален.", StartPercent, true);
        }
        public CopyFileAction() { }
    }
}
