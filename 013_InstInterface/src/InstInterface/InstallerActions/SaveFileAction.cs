/*
 * Writes FileContent to SavePath as an installer step, replacing any existing file. A write
 * failure is logged, passed to the Processor when one is set, and makes Do return false. Undo
 * deletes the file at SavePath and ignores any error.
 */
using System;
using System.IO;


namespace InstInterface.InstallerActions
{
    public class SaveFileAction : InstallerAction
    {
        private string m_SavePath;
        private byte[] m_FileContent;

        public override string Name
        {
            get { return "SaveFile";}
        }

        public string SavePath
        {
            get { return m_SavePath;}
            set { m_SavePath = value;}
        }

        public byte[] FileContent
        {
            get { return m_FileContent;}
            set { m_FileContent = value;}
        }

        public override bool Do()
        {
            try {
                File.WriteAllBytes(SavePath, FileContent);
            } catch (Exception ex) {
                Logger.Write(String.Format("InstallerAction '{0}': {1}", this.Name, ex), Logger.MessageStatus.Error);
                // Without a Processor the error is still logged, so the action can run standalone.
                if(Processor != null)
                    Processor.InstallProcessError(String.Format("InstallerAction '{0}': {1}", this.Name, ex.Message));
                return false;
            }
            return true;
        }

        public override void Undo()
        {
            try {
                // Errors, such as the file never having been written, are swallowed so a failed
                // delete does not stop the undo.
                File.Delete(SavePath);
            } catch (Exception) { }
        }
    }
}
