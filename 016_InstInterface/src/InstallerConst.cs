namespace InstInterface
{
    /// <summary>
    /// Registry names shared by the product registration and its readers
    /// (SupportLib.Utils.CheckProductRegistration).
    /// </summary>
    public static class InstallerConst
    {
        /// <summary>
        /// Parent of the products' keys under HKEY_CURRENT_USER: AppRegPath\Manufacturer\Locale\Name\Version.
        /// </summary>
        public const string AppRegPath = @"Software\SOFTWARE\";

        public const string RegPathN = @"\";

        /// <summary>
        /// Subkey of a product's key that holds its file list.
        /// </summary>
        public const string RegPathForUninstall = "OfficialKey";

        /// <summary>
        /// Marks a folder in the file list.
        /// </summary>
        public const string FilePaternDef = "file";

        public static class Key
        {
            public const string InstallDir = "InstallDir";
        }
    }
}
