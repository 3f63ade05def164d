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
                // The overwrite flag is true, so an existing target is replaced and nothing of it
                // is kept for Undo.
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
                // Undo deletes CopyFilePath even when Do failed or the file existed before Do ran.
                File.Delete(CopyFilePath);
            }
            catch (Exception ex) { }
            this.Processor.ReportProgress("Delete copyed files", this.StartPercent, true);
        }
    }
}
