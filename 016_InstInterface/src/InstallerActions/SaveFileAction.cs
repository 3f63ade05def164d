/*
 * Writes a byte array to a file as one installer step and deletes that file again on undo.
 */
using System;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class SaveFileAction : InstallerAction
    {
        private string sp;
        private byte[] fc;

        public override string Name
        {
            get { return "Save file action"; }
        }

        public string SavePath
        {
            get { return sp; }
            set { sp = value; }
        }
        public byte[] FileContent
        {
            get { return fc; }
            set { fc = value; }
        }

        public override bool Do()
        {
            try
            {
                // Creates or overwrites the file; a null path or content throws and falls into the
                // catch below.
                System.IO.File.WriteAllBytes(SavePath, FileContent);
                return true;
            }
            catch (Exception e)
            {              
                Logger.Write(String.Format("{0}: {1}", Name, e), Logger.MessageStatus.Error);
                // The error is always logged, but it is reported to Processor only when one is
                // set.
                if (Processor != null)
                {
                    Processor.InstallProcessError(String.Format("{0}: {1}", Name, e.Message));
                }
                return false;
            }
        }

        public override void Undo()
        {
            try
            {
                // Deleting does not restore a file that Do overwrote, and any delete error is
                // ignored.
                System.IO.File.Delete(SavePath);
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }

}
