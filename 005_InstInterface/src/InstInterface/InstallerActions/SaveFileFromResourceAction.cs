/*
 * Writes one embedded resource to a file path and can optionally register it; Undo deletes the
 * file and unregisters it. ResourceName and FilePath need to be set before Do runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InstInterface.RegistryWorking;

namespace InstInterface.InstallerActions
{
    public class SaveFileFromResourceAction : InstallerAction
    {
        private string _resourceName;
        private string _fileName;
        private bool _needRegister;
        #region Properties
        public override string Name { get{return "Saving file from the resources";} }
        public string ResourceName
        {
            get { return _resourceName; }
            set { _resourceName = value; }
        }
        public string FilePath
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        public bool NeedRegister
        {
            get
            {
                return _needRegister;
            }
            set
            {
                _needRegister = value;
            }
        }
        #endregion      
        public override bool Do()
        {
            bool ret;
            try
            {
                byte[] bytes = InstResources.ResourcesProvider.GetResource(ResourceName);
                File.WriteAllBytes(FilePath, bytes);

                if (NeedRegister)
                {
                    // Registration is given EndPercent as both its start and its end, so it does
                    // not advance progress. Its result becomes the result of Do.
                    ret = RegisterFiles(new List<FileSystemInfo> { new FileInfo(FilePath)},EndPercent,EndPercent);
                }
                else
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the full exception but reported to the processor with
                // only the message, and Do returns false.
                Logger.Write(string.Format("{0} error {1}", Name, ex), Logger.MessageStatus.Error);
                if (Processor != null)
                {
                    Processor.InstallProcessError(string.Format("{0} error {1}", Name, ex.Message));
                }
                return false;
            }
            return ret;
        }

        public override void Undo()
        {
            try
            {
                // If File.Delete throws, the catch returns before UnRegisterFiles runs, so
                // unregistration is skipped. Any exception is swallowed.
                File.Delete(FilePath);
                UnRegisterFiles(new List<FileSystemInfo> { new FileInfo(FilePath) });
            }
            catch (Exception)
            {
                return;
            }
        }
    }
}
