using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// One step of an install run. The instruction hands each step its processor and product and
    /// gives it the progress range from StartPercent to EndPercent.
    /// </summary>
    public abstract class InstallerAction
    {
        public abstract string Name { get; }

        public int StartPercent { get; set; }

        public int EndPercent { get; set; }

        public IProductInstallInstructionProcessor Processor { get; set; }

        public IProductInstallInstruction Product { get; set; }

        /// <summary>
        /// Runs the step; false stops the install.
        /// </summary>
        public abstract bool Do();

        /// <summary>
        /// Reverts what Do changed.
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// The product's registered file list: one value per path under the product key, whose
        /// data marks a folder with InstallerConst.FilePaternDef. GetFileListAction reads it back
        /// for the uninstall.
        /// </summary>
        protected string FileListRegistryPath
        {
            get
            {
                ProductDescription d = Product.ProductDescription;
                return string.Concat(InstallerConst.AppRegPath, d.Manufacturer, InstallerConst.RegPathN, d.Locale,
                    InstallerConst.RegPathN, d.Name, InstallerConst.RegPathN, d.Version,
                    InstallerConst.RegPathN, InstallerConst.RegPathForUninstall);
            }
        }

        /// <summary>
        /// Adds the paths to the product's registered file list.
        /// </summary>
        protected bool RegisterFiles(List<FileSystemInfo> paths, int startPercent, int endPercent)
        {
            try
            {
                if (Processor != null) Processor.ReportProgress("Registering files", startPercent, true);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FileListRegistryPath))
                {
                    foreach (FileSystemInfo path in paths)
                    {
                        key.SetValue(path.FullName, path is DirectoryInfo ? InstallerConst.FilePaternDef : string.Empty);
                    }
                }
                if (Processor != null) Processor.ReportProgress("Files registered", endPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write("[" + Name + "] file registration failed: " + ex, Logger.MessageStatus.Error);
                if (Processor != null) Processor.InstallProcessError("Error registering files: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes the paths from the product's registered file list.
        /// </summary>
        protected void UnRegisterFiles(List<FileSystemInfo> paths)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FileListRegistryPath, true))
                {
                    if (key == null) return;
                    foreach (FileSystemInfo path in paths)
                    {
                        key.DeleteValue(path.FullName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write("[" + Name + "] file unregistration failed: " + ex, Logger.MessageStatus.Warning);
            }
        }
    }
}
