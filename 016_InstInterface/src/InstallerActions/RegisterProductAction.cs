using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
	/// <summary>
	/// This is the action that does product registration in the Add\Remove Programs list of the Control Panel.
    /// This is done in order to provide information about the product and to keep the product's own registry values.
	/// </summary>
    public class RegisterProductAction : InstallerAction
    {
        /// <summary>
        /// Gets the name of this action.
        /// </summary>
        public override string Name { get { return "Register program"; } }

        /// <summary>
		/// This function does the registration of the product on the system. This is done by creating a key in the registry
		/// Software\Microsoft\Windows\CurrentVersion\Uninstall\<ProductCodeGuid> of HKEY_CURRENT_USER. 
		/// Several values are then created under that key and under the manufacturer's product key.
        /// </summary>
        /// <returns>true - success, false - failure</returns>
        public override bool Do()
        {
            // Any exception in the steps below is logged and reported through the processor, and
            // Do then returns false. Registry values written before the failure stay in place.
            try
			{
                // The entry's key under the Uninstall key, e.g. "Tool.en.1.2".
                string guidRegName = String.Format(@"{0}.{1}.{2}", 
                    Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);
                // The product's folder InstallPath\Locale\Name\Version\, ending in a backslash, so
                // later concatenations such as "Install.exe,0" point inside the folder. For
                // example, "C:\App" gives "C:\App\en\Tool\1.2\" and the icon
                // "C:\App\en\Tool\1.2\Install.exe,0".
                string installLocation = string.Format(@"{0}{1}\{2}\{3}\",
                    Processor.InstallPath.EndsWith(@"\") ? Processor.InstallPath : Processor.InstallPath + @"\",
                    Product.ProductDescription.Locale,
                    ((IProductInstallInstruction)Product).ProductDescription.Name,
                    Product.ProductDescription.Version);
                // The product's key under the manufacturer's: Locale\Name\Version.
                string productRegName = 
                    string.Format(@"{0}\{1}\{2}", ((IProductInstallInstruction)Product).ProductDescription.Locale,
                        Product.ProductDescription.Name, Product.ProductDescription.Version);

                Processor.ReportProgress("Register product", StartPercent, true);

                string[] subkeyNames;
                using (RegistryKey uninstall =
                    Registry.CurrentUser.CreateSubKey(InstallerConst.AppRegPath))
                {
                    subkeyNames = uninstall.GetSubKeyNames();
                }

                string key = InstallerConst.AppRegPath + Product.ProductDescription.Manufacturer;
                // If the list read above contains the manufacturer's name, the key is opened
                // writable. Otherwise it is created; CreateSubKey also opens a key that already
                // exists.
                using (RegistryKey software = new List<string>(subkeyNames).Contains(Product.ProductDescription.Manufacturer) ?
                    Registry.CurrentUser.OpenSubKey(key, true) :
                    Registry.CurrentUser.CreateSubKey(key))
                {
                    // who cares if this fails
                    try { software.DeleteSubKeyTree(guidRegName); }
                    catch { }

                    try
                    {
                        // Who cares if this fails
                        using (RegistryKey uninstall =
                            Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall",
                                                        true))
                        {
                            // DeleteSubKey throws when the key is missing or still has subkeys.
                            // The empty catch lets the install continue either way.
                            uninstall.DeleteSubKey(guidRegName);
                        }
                    }
                    catch
                    {
                    }

                    // CreateSubKey opens an existing key, so a reinstall overwrites these values
                    // instead of failing.
                    using (RegistryKey productKey = software.CreateSubKey(productRegName))
                    {
                        productKey.SetValue("TypeID", Product.ProductDescription.TypeID);
                        productKey.SetValue("Version", Product.ProductDescription.Version);
                        productKey.SetValue("Locale", ((IProductInstallInstruction)Product).ProductDescription.Locale);
                        // Stored as the text of the Int64 from DateTime.ToBinary, which keeps the
                        // DateTimeKind along with the ticks. Read it back with long.Parse and
                        // DateTime.FromBinary. The value comes from BuildDate.
                        productKey.SetValue("BuildDate", Product.ProductDescription.BuildDate.ToBinary().ToString());
                        productKey.SetValue(InstallerConst.Key.InstallDir, installLocation);
                    }
                }

                using (RegistryKey currentVersion =
                    Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion"))
                {
                    subkeyNames = currentVersion.GetSubKeyNames();
                    // Creates the Uninstall key when the current user's hive does not have it yet,
                    // so the lookup below can always run.
                    using (RegistryKey uninstall = new List<string>(subkeyNames).Contains("Uninstall") ?
                        Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true) :
                        Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall"))
                    {
                        // verify that application has been installed fresh or as an update
                        // if guid registry entry exists it is an update
                        // if it does not extists this is a fresh installation
                        using (RegistryKey guidReg = new List<string>(uninstall.GetSubKeyNames()).Contains(guidRegName) ?
                            uninstall.OpenSubKey(guidRegName, true) : uninstall.CreateSubKey(guidRegName))
                        {
                            // Windows reads these value names to show the entry in the list of
                            // removable programs.
                            guidReg.SetValue("DisplayName", guidRegName);
                            guidReg.SetValue("InstallLocation", installLocation);
                            // ",0" selects the first icon resource in the file.
                            guidReg.SetValue("DisplayIcon", string.Concat(installLocation, @"Install.exe,0"));

                            // Optional values are written only when present, so an update does not
                            // add empty strings. Values left by an earlier install are not
                            // cleared.
                            if (!string.IsNullOrEmpty(guidRegName))
                            {
                                guidReg.SetValue("DisplayVersion", Product.ProductDescription.Version);
                            }
                            if (!string.IsNullOrEmpty(Product.ProductDescription.Manufacturer))
                            {
                                guidReg.SetValue("Publisher", Product.ProductDescription.Manufacturer);
                            }
                            // Only null is skipped here, so an empty name still writes the install
                            // folder itself.
                            if (Product.ProductDescription.UninstallIconName != null)
                            {
                                guidReg.SetValue("Comments", string.Concat(installLocation, Product.ProductDescription.UninstallIconName));
                            }
                            if (!string.IsNullOrEmpty(Product.ProductDescription.HelpLink))
                            {
                                guidReg.SetValue("HelpLink", ((IProductInstallInstruction)Product).ProductDescription.HelpLink);
                            }
                            if (!string.IsNullOrEmpty(Product.ProductDescription.URLInfoAbout))
                            {
                                guidReg.SetValue("URLInfoAbout", Product.ProductDescription.URLInfoAbout);
                            }
                            if (!string.IsNullOrEmpty(Product.ProductDescription.URLUpdateInfo))
                            {
                                guidReg.SetValue("URLUpdateInfo", Product.ProductDescription.URLUpdateInfo);
                            }
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                // The full exception, including the stack trace, goes to the log. The user sees
                // only the message.
                Logger.Write("[" + Name + "] " + exc, Logger.MessageStatus.Error);
                Processor.InstallProcessError(@"Error: " + exc.Message);
                return false;
            }

            return true;
        }

		/// <summary>
		/// This is to Undo the Do actions. This means all changes recorded to the registry. In this case
        /// remove the product key and remove the product registry guid key.
		/// </summary>
        public override void Undo()
        {
            // Undo never throws. It stops at the first registry step that fails, logs the error
            // and still reports progress.
            try
            {
                string guidRegName = string.Format(@"{0}.{1}.{2}", 
                    Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);

                string productRegName = string.Format(@"{0}\{1}\{2}", Product.ProductDescription.Locale,
                    Product.ProductDescription.Name, Product.ProductDescription.Version);

                string key = InstallerConst.AppRegPath + Product.ProductDescription.Manufacturer;

                // OpenSubKey returns null when the manufacturer key is absent, and the next call
                // then throws into the catch.
                using (RegistryKey software = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    software.DeleteSubKeyTree(productRegName);
                }

                using (RegistryKey uninstall =
                    Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true))
                {
                    // DeleteSubKey throws if the key is missing or has subkeys.
                    uninstall.DeleteSubKey(guidRegName);
                }
            }
            catch (Exception exc)
            {
                Logger.Write("[" + Name + "] " + exc, Logger.MessageStatus.Error);
            }

            ((IProductInstallInstructionProcessor)Processor).ReportProgress("UnRegister product", StartPercent, true);
        }

    }
}
