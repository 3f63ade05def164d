using System;
using System.IO;

using InstInterface;

using ProductInstallInterface;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Copy file from the Installation Source folder to the Installation Folder
    /// </summary>
    public class CopyFileAction : InstallerAction
    {
        /// <summary>
        /// Name
        /// </summary>
        public override string Name
        {
            get { return "Copying file"; }
        }

        /// <summary>
        /// Source File path
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Copy File path
        /// </summary>
        public string CopyFilePath { get; set; }

        private bool copyAttempted; // Do started copying to CopyFilePath
        private string backupPath; // Copy of the file that was at CopyFilePath before Do

        /// <summary>
        /// Copy file
        /// </summary>
        public override bool Do()
        {
            try
            {
                // Processor is used here without a null check, unlike the catch block below, so a
                // step run without a processor fails into the error path before copying.
                Processor.ReportProgress(Constants.CopyingFile, this.StartPercent, true);

                // An existing destination is saved to a temporary copy first, so Undo can put it
                // back.
                copyAttempted = false;
                backupPath = null;
                if (File.Exists(this.CopyFilePath))
                {
                    string backup = Path.GetTempFileName();
                    File.Copy(this.CopyFilePath, backup, true);
                    backupPath = backup;
                }
                copyAttempted = true;
                File.Copy(this.FilePath, this.CopyFilePath, true);

                Processor.ReportProgress(Constants.CopyingFileDone, this.EndPercent, true);
                return true;
            }
            catch (Exception e)
            {
                // The log line gets the full exception text, while the processor error only gets
                // the message.
                Logger.Write(string.Format(Constants.CopyingFileError, this.Name, e), Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError(string.Format(Constants.CopyingFileError, this.Name, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Undo file copy
        /// </summary>
        public override void Undo()
        {
            try
            {
                // A file that existed before Do is restored; otherwise the destination is deleted
                // only if Do tried to copy.
                if (backupPath != null)
                {
                    File.Copy(backupPath, this.CopyFilePath, true);
                    File.Delete(backupPath);
                    backupPath = null;
                }
                else if (copyAttempted)
                    File.Delete(this.CopyFilePath);
                copyAttempted = false;
            }
            catch (Exception)
            {
            }
            // Progress goes back to the start percent because the step is undone.
            Processor.ReportProgress(Constants.CopyingFileUndoDone, this.StartPercent, true);
        }
    }
}
