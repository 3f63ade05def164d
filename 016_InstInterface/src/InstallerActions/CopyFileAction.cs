using System;
using System.IO;


namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Copies one file to CopyFilePath, replacing any file already there; Undo deletes the copy.
    /// </summary>
    public class CopyFileAction : InstallerAction
    {
        private string _filePath;
        private string _copyFilePath;
        private bool _copyAttempted; // Do started copying to CopyFilePath
        private string _backupPath; // Copy of the file that was at CopyFilePath before Do
        public override string Name { get { return "Copying file"; } }
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
        public string CopyFilePath
        {
            get { return _copyFilePath; }
            set { _copyFilePath = value; }
        }

        public override bool Do() {
            try
            {
                Processor.ReportProgress("Copying files", this.StartPercent, true);
                // An existing target is saved to a temporary copy first, so Undo can put it back.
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
                this.Processor.ReportProgress("Copying was successfully completed", this.EndPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("ERROR in {0} progress. Cause: {1}", this.Name, ex), Logger.MessageStatus.Error);
                if (Processor != null) Processor.InstallProcessError(string.Format("ERROR in {0} progress. Cause: {1}", this.Name, ex.Message));
                return false;
            }
        }

        public override void Undo() {
            try {
                // A file that existed before Do is restored; otherwise the target is deleted only
                // if Do tried to copy.
                if (_backupPath != null) {
                    File.Copy(_backupPath, CopyFilePath, true);
                    File.Delete(_backupPath);
                    _backupPath = null;
                }
                else if (_copyAttempted)
                    File.Delete(CopyFilePath);
                _copyAttempted = false;
            }
            catch (Exception ex) { }
            this.Processor.ReportProgress("Delete copyed files", this.StartPercent, true);
        }
    }
}
