/*
 * Removes a product's uninstall registration from the current user's registry, keeping a dump of
 * each key before deleting it so Undo can write them back. Do picks the product description,
 * builds two key names from it, deletes a key under the manufacturer's Uninstall subkey and then
 * one directly under Uninstall. Failures are logged as warnings, and Do always returns true.
 */
namespace InstInterface.InstallerActions
{
    using System.Collections.Generic;
    using System;
    using Microsoft.Win32;
    
    public class UnregisterProductAction : InstallerAction
    {
        #region Fields

        /// <summary>
        /// Dumps taken by the latest Do call; Undo replays them in the order they were added.
        /// </summary>
        private List<RegistryUtilities.RegKeyDump> registryBackup;
        private ProductDescription updated;

        #endregion Fields

        #region Public Properties

        public ProductDescription Updated
        {
            get { return this.updated; }
            set { this.updated = value; }
        }
		
		public override string Name
		{
            get{return "Unregister Product";}
		}
		
        public override bool Do()
        {
            // An Updated description, when set, takes precedence over the product being processed.
            ProductDescription product =
                this.Updated != null ? this.Updated : this.Product.ProductDescription;

            // For Name "App", Locale "en", Version "1.0" this gives "App.en.1.0"; the base name
            // below gives "en.App.1.0". Old-style installs use the plain Name for both.
            string uninstallerName =
                product.OldInstallStyle
                    ? product.Name
                    : string.Format(
                        "{0}.{1}.{2}",
                        product.Name,
                        product.Locale,
                        product.Version);

            string uninstallerBaseName =
                product.OldInstallStyle
                    ? product.Name
                    : string.Format(
                        "{0}.{1}.{2}",
                        product.Locale,
                        product.Name,
                        product.Version);

            // Cleared so that Undo restores only keys removed by this run.
            this.registryBackup.Clear();

            // One try covers both deletions, so any exception, such as a missing manufacturer key
            // or a subkey that does not exist to delete, is logged and skips every remaining step.
            try
            {
                string uninstallPath =
                    @"Software\Microsoft\Windows\CurrentVersion\Uninstall\"
                    + product.Manufacturer;
                using (RegistryKey uninstall =
                    Registry.CurrentUser.OpenSubKey(uninstallPath, true))
                {
                    RegistryKey key = uninstall.OpenSubKey(uninstallerBaseName);

                    try
                    {
                        if (key != null)
                        {
                            // Taken before the delete below so the whole subtree can be restored.
                            this.registryBackup.Add(RegistryUtilities.DumpKey(key));
                        }
                    }
                    finally
                    {
                        if (key != null)
                        {
                            ((IDisposable)key).Dispose();
                        }
                    }

                    uninstall.DeleteSubKeyTree(uninstallerBaseName);
                }

                using (RegistryKey uninstall =
                    Registry.CurrentUser.OpenSubKey(
                        @"Software\Microsoft\Windows\CurrentVersion\Uninstall",
                        true))
                {
                    using (RegistryKey key = uninstall.OpenSubKey(uninstallerName))
                    {
                        if (key != null)
                        {
                            this.registryBackup.Add(RegistryUtilities.DumpKey(key));
                        }
                    }

                    // DeleteSubKey removes a single key only, unlike the tree delete above.
                    uninstall.DeleteSubKey(uninstallerName);
                }
            }
            catch (Exception exception)
            {
                Logger.Write(
                    "Exception thrown during " + this.Name + ": " + exception,
                    Logger.MessageStatus.Warning);
            }

            // Progress is reported at StartPercent, whether or not the deletions succeeded.
            this.Processor.ReportProgress(this.Name, this.StartPercent, true);
            return true;
        }

        public override void Undo()
        {
            try
            {
                // An exception from one restore stops the remaining ones; it is only logged.
                foreach (RegistryUtilities.RegKeyDump dump in this.registryBackup)
                {
                    RegistryUtilities.RestoreKey(dump);
                }
            }
            catch (Exception exception)
            {
                Logger.Write(
                    "Exception thrown during " + this.Name + ": " + exception,
                    Logger.MessageStatus.Warning);
            }
        }

        #endregion Public Properties
    }
}
