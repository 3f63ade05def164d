/*
 * Writes the bytes of a named embedded resource to FilePath. When NeedRegister is set, it then
 * registers that one file through the base class's RegisterFiles, with both percent bounds set to
 * EndPercent. Undo deletes the file and unregisters it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InstInterface;
using InstResources;

namespace InstInterface.InstallerActions
{
    public class SaveFileFromResourceAction : InstallerAction
    {
        public SaveFileFromResourceAction()
        {

        }

        public override string Name
        {
            get
            {
                return "Save file from resource";
            }
        }

        private string _resourceName;
        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        private bool _needRegister;
        public bool NeedRegister
        {
            get { return _needRegister; }
            set { _needRegister = value; }
        }

        /// <summary>
        /// Returns RegisterFiles' result when registration is requested and true otherwise. Any
        /// exception from reading, writing or registering makes it return false.
        /// </summary>
        public override bool Do()
        {
            bool res;
            try
            {
                byte[] fileBt = ResourcesProvider.GetResource(ResourceName);

                File.WriteAllBytes(FilePath, fileBt);

                if (NeedRegister)
                {
                    res = RegisterFiles(new List<FileSystemInfo>()
                    {
                        new FileInfo(FilePath)
                    },
                    EndPercent, EndPercent);
                }
                else
                {
                    res = true;
                }
            }
            catch (Exception ex)
            {
                // The log gets the full exception text, while Processor gets only the message.
                Logger.Write(string.Format("Error installing action \"{0}\" \r\n{1}", Name, ex), Logger.MessageStatus.Error);

                if (Processor != null)
                    Processor.InstallProcessError(string.Format("Error installing action \"{0}\" \r\n{1}", Name, ex.Message));

                res = false;
            }

            return res;
        }

        /// <summary>
        /// Unregisters whether or not NeedRegister was set. The file is deleted first, so if the
        /// delete throws, unregistering is skipped and the exception is ignored.
        /// </summary>
        public override void Undo()
        {
            try
            {
                File.Delete(FilePath);
                UnRegisterFiles(new List<FileSystemInfo>()
                        {
                            new FileInfo(FilePath)
                        });
            }
            catch (Exception)
            {
            }
        }
    }
}
