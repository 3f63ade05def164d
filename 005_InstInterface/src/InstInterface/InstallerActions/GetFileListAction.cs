/*
 * Collects the files and directories to remove by reading per-user registry data under
 * HKEY_CURRENT_USER. Do picks a key path, records its InstallDir value, then fills PathList from
 * an uninstall subkey. If the subkey's default value names a file, that file's lines give the
 * entries. Otherwise the subkey's own values give them. Each entry becomes a DirectoryInfo when
 * its marker equals InstallerConst.FilePaternDef, and a FileInfo otherwise.
 */
namespace InstInterface.InstallerActions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// Get file list service class
    /// </summary>
    public class GetFileListAction : InstallerAction
    {
        /// <summary>
        /// List of paths to remove
        /// </summary>
        private readonly List<FileSystemInfo> fPathList = new List<FileSystemInfo>();
        /// <summary>
        /// Set by Do from the key's InstallDir value; it is null if that value is absent or is not
        /// a string.
        /// </summary>
        private string installDir;
        /// <summary>
        /// When null or empty, Do builds the key path from the product description instead.
        /// </summary>
        private string fRegistryPath;

        /// <summary>
        /// Gets Name.
        /// </summary>
        public override string Name
        {
            get { return "File list removal"; }
        }

        /// <summary>
        /// Gets list of paths to remove
        /// </summary>
        public List<FileSystemInfo> PathList
        {
            get { return this.fPathList; }
        }

        public string InstallDir
        {
            get { return installDir; }
        }

        /// <summary>
        /// Gets or sets RegistryPath.
        /// </summary>
        public string RegistryPath
        {
            get { return this.fRegistryPath; }
            set { this.fRegistryPath = value; }
        }

        /// <summary>
        /// Execute the processing associated with this action
        /// </summary>
        /// <returns>successful completion(true/false)</returns>
        public override bool Do()
        {
            try
            {
                this.
                    Processor.ReportProgress("Read The path to remove", this.StartPercent, true);

                // Clearing first keeps repeated calls to Do from adding to entries left by an
                // earlier run.
                this.PathList.Clear();

                // The key is AppRegPath followed by Manufacturer, Locale, Name and Version, joined
                // with RegPathN.
                string strKeyPath = string.IsNullOrEmpty(this.RegistryPath) ?
                    string.Concat(
                            InstallerConst.AppRegPath,
                            this.Product.ProductDescription.Manufacturer,
                            InstallerConst.RegPathN,
                            this.Product.ProductDescription.Locale,
                            InstallerConst.RegPathN,
                            this.Product.ProductDescription.Name,
                            InstallerConst.RegPathN,
                            this.Product.ProductDescription.Version)
                    : this.RegistryPath;

                // Read InstallDir value
                using (RegistryKey hsuRegistryKey = Registry.CurrentUser.
                    OpenSubKey(strKeyPath, false))
                {
                    this.installDir = hsuRegistryKey.
                        GetValue(InstallerConst.Key.InstallDir) as string;
                }
                
                // Read Key file
                using (RegistryKey pathsKey = Registry.CurrentUser.
                    OpenSubKey(strKeyPath + InstallerConst.RegPathN + InstallerConst.RegPathForUninstall, false))
                {
                    // A null name reads the subkey's default value, which here is taken to be the
                    // path of a list file.
                    string path = pathsKey.GetValue(null) as string;

                    if (!string.IsNullOrEmpty(path))
                    {
                        if (File.Exists(path))
                        {
                            const string pattern = InstallerConst.FilePaternDef;

                            var paths = File.ReadAllLines(path);

                            // The file is read as line pairs: a path, then its marker. For
                            // example, the lines "A", FilePaternDef, "B", "x" give DirectoryInfo A
                            // and FileInfo B.
                            for (var ipath = 0; ipath < paths.Length; ipath += 2)
                            {
                                this.PathList.Add(
                                    paths[ipath + 1] == pattern ?
                                    (FileSystemInfo)new DirectoryInfo(paths[ipath])
                                    :
                                    (FileSystemInfo)new FileInfo(paths[ipath]));
                            }

                            // The list file's own directory and then the file itself are appended
                            // after the listed entries.
                            this.PathList.Add(new DirectoryInfo(Path.GetDirectoryName(path)));
                            this.PathList.Add(new FileInfo(path));
                        }
                    }
                    else
                    {
                        // With no list file named, each value name in the subkey is a path, and
                        // its string data is the directory marker.
                        var userValues = pathsKey.GetValueNames();

                        for (var i = 0; i < userValues.Length; i++)
                        {
                            var ss = userValues[i];
                            this.PathList.Add(
                                (pathsKey.GetValue(ss) as string == InstallerConst.FilePaternDef)
                                    ? (FileSystemInfo)new DirectoryInfo(ss)
                                    : (FileSystemInfo)new FileInfo(ss));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries added before the exception stay in PathList; the full exception is
                // logged, and only its message goes to the processor.
                Logger.Write("Error in " + this.Name + ", system error " + ex, Logger.MessageStatus.Error);
                this.Processor.InstallProcessError("Get File List: error upon reading path " + ex.Message);
                return false;
            }

            // This is also reached when the named list file does not exist, and then PathList
            // stays empty.
            return true;
        }

        /// <summary>
        /// Undo execution
        /// </summary>
        public override void Undo()
        {
        }
    }
}
