using System.Collections.Generic;
using System.IO;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Adds FileList to the product's registered file list as a step of its own.
    /// </summary>
    public class RegisterFilesAction : InstallerAction
    {
        public override string Name
        {
            get { return "Register files"; }
        }

        public List<FileSystemInfo> FileList { get; set; }

        public override bool Do()
        {
            return RegisterFiles(FileList, StartPercent, EndPercent);
        }

        public override void Undo()
        {
            UnRegisterFiles(FileList);
        }
    }
}
