/*
 * Writes the FileContent bytes to SavePath as one installer step, and Undo deletes that path
 * again. On a write error Do logs the full exception and, when a Processor is set, passes it only
 * the exception message before returning false.
 */
using System;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class SaveFileAction : InstallerAction
    {
        private string _savePath;
        private byte[] _fileContent;

        public override string Name
        {
            get { return @"Saving file"; }
        }

        public string SavePath
        {
            get { return _savePath; }
            set { _savePath = value; }
        }

        public byte[] FileContent
        {
            get { return _fileContent; }
            set { _fileContent = value; }
        }

        public override bool Do()
        {
            try
            {
                // WriteAllBytes creates the file or overwrites an existing one.
                File.WriteAllBytes(SavePath, FileContent);
                return true;
            }
            catch (System.Exception exp)
            {
                Logger.Write(string.Format(@"[{0}]: Couldn't write file because of exception {1}", Name, exp), Logger.MessageStatus.Error);

                if (Processor != null) Processor.InstallProcessError(string.Format(@"[{0}]: Couldn't write file because of exception {1}", Name, exp.Message));

                return false;
            }
        }

        public override void Undo()
        {
            try
            {
                // Undo deletes whatever is at SavePath, including a file that existed before Do
                // overwrote it, and ignores any error.
                File.Delete(SavePath);
            }
            catch (System.Exception){}
        }
    }
}
