/*
 * Records an installed product in the current user's registry and removes that record again on
 * rollback. Do writes two entries from the inherited Product description and the Processor install
 * path. One is a product key under Software\<manufacturer> named locale_name_version, holding
 * type, version, locale, build time and folder. The other is an uninstall entry under
 * Software\Microsoft\Windows\CurrentVersion\Uninstall named name_locale_version, holding display
 * and uninstall values. Undo rebuilds the same two names and deletes those keys. Do reports
 * failure to Processor and returns false, while Undo only logs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
    public class RegisterProductAction : InstallerAction
    {
        public override string Name
        {
            get
            {
                return "RegisterProductAction";
            }
        }


        /// <summary>
        /// Returns true only when every step inside the outer try finishes. Any exception escaping
        /// it, such as a failed open or write, is logged, reported to Processor, and turns into
        /// false.
        /// </summary>
        public override bool Do()
        {
            try
            {
                // For Name "App", Locale "en" and Version "1.0" this gives "App_en_1.0", the name
                // of the uninstall entry.
                string key = string.Format(@"{0}_{1}_{2}", Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);

                // The format puts name, locale and version into the folder name, and the trailing
                // backslash is added only when missing. For InstallPath "C:\Prog" this yields
                // "C:\Prog\App_en_1.0\".
                string productLinkPath = string.Format(@"{0}{2}_{1}_{3}\", Processor.InstallPath.EndsWith(@"\") ? Processor.InstallPath : Processor.InstallPath + @"\",
                                            Product.ProductDescription.Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);

                // Locale comes first here, e.g. "en_App_1.0", so the manufacturer's product key
                // differs from the uninstall entry name.
                string productDescriptionKeyName = string.Format(@"{0}_{1}_{2}", ((ProductDescription)Product.ProductDescription).Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);

                Processor.ReportProgress("Registering product...", StartPercent, true);

                string[] regKeysList;
                // These subkey names decide below whether the manufacturer key is opened for
                // writing or created.
                using (RegistryKey key1 = Registry.CurrentUser.OpenSubKey(@"Software\"))
                {
                    regKeysList = key1.GetSubKeyNames();
                }

                string manufacturerKeyName = string.Concat(@"Software\", Product.ProductDescription.Manufacturer);

                using (RegistryKey manufacturerKey = new List<string>(regKeysList).Contains(Product.ProductDescription.Manufacturer) ? Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true) :
                                                                       Registry.CurrentUser.CreateSubKey(manufacturerKeyName))
                {
                    try
                    {
                        // Removes any earlier subtree under the manufacturer that uses the
                        // name-first key. A missing subtree or any other error is ignored so
                        // registration continues.
                        manufacturerKey.DeleteSubKeyTree(key);
                    }
                    catch
                    { }

                    try
                    {
                        // Drops an existing uninstall entry of the same name before it is written
                        // again. Errors are swallowed, including a missing Uninstall key.
                        using (RegistryKey oldUninstallKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true))
                        {
                            oldUninstallKey.DeleteSubKey(key);
                        }
                    }
                    catch
                    { }

                    // CreateSubKey opens the key if it already exists, so a repeat install
                    // overwrites these values in place.
                    using (RegistryKey productKey = manufacturerKey.CreateSubKey(productDescriptionKeyName))
                    {
                        productKey.SetValue(@"TypeID", ((ProductDescription)Product.ProductDescription).TypeID);
                        productKey.SetValue(@"Version", Product.ProductDescription.Version);
                        productKey.SetValue(@"Locale", Product.ProductDescription.Locale);
                        // The value named InstalledDateTime holds the description's BuildDate,
                        // encoded with DateTime.ToBinary, which DateTime.FromBinary reverses.
                        productKey.SetValue("InstalledDateTime", ((ProductDescription)Product.ProductDescription).BuildDate.ToBinary());
                        productKey.SetValue(@"Application", productLinkPath);
                    }
                }

                using (RegistryKey productDescriptionKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\"))
                {
                    regKeysList = productDescriptionKey.GetSubKeyNames();

                    // Both keys are opened writable when present and created otherwise, so values
                    // can be set on a first or repeat install.
                    using (RegistryKey uninstallKey = new List<string>(regKeysList).Contains(@"Uninstall") ? Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true) :
                                                                                            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall"))
                    using (RegistryKey tKey = new List<string>(uninstallKey.GetSubKeyNames()).Contains(key) ? uninstallKey.OpenSubKey(key, true) :
                                                                                                                                uninstallKey.CreateSubKey(key))
                    {
                        // Local stores the entry's own name, e.g. "App_en_1.0".
                        tKey.SetValue(@"Local", key);
                        tKey.SetValue(@"DisplayName", Product.ProductDescription.Name);
                        tKey.SetValue(@"InstallLocation", productLinkPath);
                        // For the example path this is "C:\Prog\App_en_1.0\Uninstall.exe".
                        tKey.SetValue(@"UninstallString", productLinkPath + @"Uninstall.exe");
                        // key always contains two underscores, so this test always passes and
                        // DisplayVersion is written every time.
                        if (!string.IsNullOrEmpty(key))
                        {
                            tKey.SetValue(@"DisplayVersion", Product.ProductDescription.Version);
                        }
                        if (!string.IsNullOrEmpty(Product.ProductDescription.Manufacturer))
                        {
                            tKey.SetValue("Publisher", Product.ProductDescription.Manufacturer);
                        }
                        // Only null is excluded, so an empty icon name writes the bare product
                        // folder as DisplayIcon.
                        if (((ProductDescription)Product.ProductDescription).UninstallIconName != null)
                        {
                            tKey.SetValue(@"DisplayIcon", productLinkPath + Product.ProductDescription.UninstallIconName);
                        }
                        if (!string.IsNullOrEmpty(Product.ProductDescription.HelpLink))
                        {
                            tKey.SetValue(@"HelpLink", Product.ProductDescription.HelpLink);
                        }
                        if (!string.IsNullOrEmpty(((ProductDescription)Product.ProductDescription).URLInfoAbout))
                        {
                            tKey.SetValue(@"URLInfoAbout", ((ProductDescription)Product.ProductDescription).URLInfoAbout);
                        }
                        if (!string.IsNullOrEmpty(((ProductDescription)Product.ProductDescription).URLUpdateInfo))
                        {
                            tKey.SetValue(@"URLUpdateInfo", ((ProductDescription)Product.ProductDescription).URLUpdateInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The log receives the full exception text, while the message passed to Processor
                // carries only e.Message.
                Logger.Write(Name + " - " + e, Logger.MessageStatus.Error);
                Processor.InstallProcessError("Error while saving product registration data: \r\n" + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds both key names the same way Do builds them and deletes the two entries. Errors
        /// are only logged and nothing is returned to the caller.
        /// </summary>
        public override void Undo()
        {
            try
            {
                // Name, locale, version order, matching the uninstall entry Do creates.
                string key = string.Format(@"{0}_{1}_{2}", Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);
                string productDescriptionKeyName = string.Format(@"{0}_{1}_{2}", ((ProductDescription)Product.ProductDescription).Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);
                string manufacturerKeyName = string.Concat(@"Software\", Product.ProductDescription.Manufacturer);

                using (RegistryKey skey = Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true))
                {
                    // Deletes the locale-first product key and everything under it from the
                    // manufacturer key.
                    skey.DeleteSubKeyTree(productDescriptionKeyName);
                }

                string regKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
                using (RegistryKey productDescriptionKey = Registry.CurrentUser.OpenSubKey(regKey, true))
                {
                    // The uninstall entry is deleted after the product key, inside the same try. A
                    // failure above therefore leaves this entry in place.
                    productDescriptionKey.DeleteSubKey(key);
                }

            }
            catch (Exception e)
            {
                Logger.Write(Name + " - " + e, Logger.MessageStatus.Error);
            }


            // Progress is reported after the deletions have run, whether or not they succeeded.
            Processor.ReportProgress("Unregistering product...", StartPercent, true);
        }
    }
}
