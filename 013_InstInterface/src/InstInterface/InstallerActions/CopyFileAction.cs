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


        /// <summary>
        /// Выполняет установку компонента продукта.
        /// </summary>
        public override bool Do()
        {
            try
            {
                this.Processor.ReportProgress("Копирование файла...", StartPercent, true);

                // An existing file at CopyFilePath is replaced without a backup, so a file that
                // was there before the install is lost and Undo deletes it as well.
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
                // This deletes the target even if Do never ran or failed. Errors are ignored so
                // the rest of the rollback can go on.
                File.Delete(this.CopyFilePath);
            }
            catch (Exception)
            { }
            this.Processor.ReportProgress("Файл удален.", StartPercent, true);
        }
        public CopyFileAction() { }
    }
}
