/*
 * Registers a product for the current user in the registry and removes that registration again. Do
 * builds key names and a product path from the product description and install path. It clears any
 * earlier entry, then writes a record under a per-manufacturer key and a second entry under the
 * key fetched with id 16602, adding optional values only when the description supplies them. Undo
 * deletes both records and logs failures instead of throwing. Every key and value name comes from
 * GetString by numeric id, and Do and Undo share ids 14950, 16036 and 16602.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
    public class RegisterProductAction : InstallerAction
    {
        /// <summary>
        /// Any exception in the whole sequence is logged and sent to the processor with its
        /// message, and Do then returns false. Keys already written before the failure stay in
        /// place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Do()
        {
            try
            {
                ProductDescription description = Product.ProductDescription;
                string addRemoveSubKeyName = string.Format(GetString(16454), description.Name, description.Locale, description.Version);
                // Appends the separator from id 4972 only when the install path lacks it, so a
                // path that already ends with it is not doubled in the product path.
                string installPathValue = (Processor.InstallPath.EndsWith(GetString(4972)) ? Processor.InstallPath : (Processor.InstallPath + GetString(4972)));
                string productPath = string.Format(GetString(16480), installPathValue, description.Locale, description.Name, description.Version);
                string uninstallKeyName = string.Format(GetString(16036), description.Locale, description.Name, description.Version);
                ((IProductInstallInstructionProcessor)Processor).ReportProgress(GetString(16512), StartPercent, true);
                // Only the subkey names are needed, so the key is disposed right after reading
                // them. If OpenSubKey returns null, GetSubKeyNames throws and the outer catch
                // makes Do fail.
                RegistryKey installerTypes = Registry.CurrentUser.OpenSubKey(GetString(16582));
                string[] instKeys;
                try
                {
                    instKeys = installerTypes.GetSubKeyNames();
                }
                finally
                {
                    if (installerTypes != null) ((IDisposable)installerTypes).Dispose();
                }
                string registryPath = GetString(14950) + description.Manufacturer;
                // Opens the manufacturer key for writing when its name was listed, otherwise
                // creates it. The existence check uses the names read above rather than the path
                // built here.
                using (RegistryKey manufacturer = (new List<string>(instKeys).Contains(description.Manufacturer)
                                                   ? Registry.CurrentUser.OpenSubKey(registryPath, true)
                                                   : Registry.CurrentUser.CreateSubKey(registryPath)))
                {
                    // Removes any tree left by an earlier registration, ignoring errors such as a
                    // missing subkey so a first install still proceeds.
                    try
                    {
                        manufacturer.DeleteSubKeyTree(addRemoveSubKeyName);
                    }catch{}
                    try
                    {
                        // Also clears an old entry under the id 16602 key, ignoring failures, so
                        // the values written below start on a fresh subkey.
                        using (RegistryKey arpsubkey = Registry.CurrentUser.OpenSubKey(GetString(16602), true)) arpsubkey.DeleteSubKey(addRemoveSubKeyName);
                    }
                    catch { }
                    // CreateSubKey opens the key if it already exists, so these five values
                    // overwrite leftovers.
                    using (RegistryKey uninstall = manufacturer.CreateSubKey(uninstallKeyName))
                    {
                        uninstall.SetValue(GetString(16710), description.TypeID);
                        uninstall.SetValue(GetString(10396), description.Version);
                        uninstall.SetValue(GetString(16722), description.Locale);
                        // Stored as the 64-bit value from DateTime.ToBinary, which
                        // DateTime.FromBinary turns back into the same date.
                        uninstall.SetValue(GetString(16738), description.BuildDate.ToBinary());
                        uninstall.SetValue(GetString(14972), productPath);
                    }
                }
                RegistryKey settings = Registry.CurrentUser.OpenSubKey(GetString(16760));
                try
                {
                    instKeys = settings.GetSubKeyNames();
                    // The parent is opened for writing or created depending on whether the id
                    // 16846 name is among the id 16760 key's subkeys. The product's own subkey is
                    // then opened or created by the same kind of check on the parent's names.
                    using (RegistryKey arpSubkey =
                        (new List<string>(instKeys).Contains(GetString(16846))
                                ? Registry.CurrentUser.OpenSubKey(GetString(16602), true)
                                : Registry.CurrentUser.CreateSubKey(GetString(16602))))
                    using (RegistryKey thisArpSubKey = (new List<string>(arpSubkey.GetSubKeyNames()).Contains(addRemoveSubKeyName) ? arpSubkey.OpenSubKey(addRemoveSubKeyName, true) : arpSubkey.CreateSubKey(addRemoveSubKeyName)))
                    {
                        thisArpSubKey.SetValue(GetString(16868), addRemoveSubKeyName);
                        thisArpSubKey.SetValue(GetString(16894), productPath);
                        thisArpSubKey.SetValue(GetString(16928), productPath + GetString(12964));
                        if (!string.IsNullOrEmpty(addRemoveSubKeyName))
                        {
                            thisArpSubKey.SetValue(GetString(16962), description.Version);
                        }
                        if (!string.IsNullOrEmpty(description.Manufacturer))
                        {
                            thisArpSubKey.SetValue(GetString(16994), description.Manufacturer);
                        }
                        // Only null is tested here, so an empty icon name still writes the bare
                        // product path.
                        if (description.UninstallIconName != null)
                        {
                            thisArpSubKey.SetValue(GetString(17016), productPath + description.UninstallIconName);
                        }
                        if (!string.IsNullOrEmpty(description.HelpLink))
                        {
                            thisArpSubKey.SetValue(GetString(17042), description.HelpLink);
                        }
                        if (!string.IsNullOrEmpty(description.URLInfoAbout))
                        {
                            thisArpSubKey.SetValue(GetString(17062), description.URLInfoAbout);
                        }
                        if (!string.IsNullOrEmpty(description.URLUpdateInfo))
                        {
                            thisArpSubKey.SetValue(GetString(17090), description.URLUpdateInfo);
                        }
                    }
                }
                finally
                {
                    if (settings != null) ((IDisposable)settings).Dispose();
                }
            }
            catch (Exception e)
            {
                // The log gets the action name and the full exception, while the processor
                // receives only the message.
                Logger.Write(string.Concat(GetString(10134), Name, GetString(7102), e), Logger.MessageStatus.Error);
                ((IProductInstallInstructionProcessor)Processor).InstallProcessError(GetString(17120) + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Failures are logged but not reported as install errors, and progress is reported even
        /// after one. A throw in the first delete skips the second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            try
            {
                ProductDescription description = Product.ProductDescription;
                // Built with format id 17190 from name and version only, independently of the name
                // Do used.
                string addRemoveSubKeyName = string.Format(GetString(17190), description.Name, description.Version);
                string uninstallKeyName = string.Format(GetString(16036), description.Locale, description.Name, description.Version);
                string installerpath = GetString(14950) + description.Manufacturer;
                // DeleteSubKeyTree throws if the subkey is missing, and so does a null key; the
                // catch below handles both.
                using (RegistryKey instkey = Registry.CurrentUser.OpenSubKey(installerpath, true)) instkey.DeleteSubKeyTree(uninstallKeyName);

                RegistryKey settings = Registry.CurrentUser.OpenSubKey(GetString(16602), true);

                try
                {
                    settings
                    .DeleteSubKey(addRemoveSubKeyName);
                }
                finally
                {
                    if (settings != null) ((IDisposable)settings).Dispose();
                }
            }
            catch (Exception e)
            {
                Logger.Write(string.Concat(GetString(10134), Name, GetString(7102), e), Logger.MessageStatus.Error);
            }
            ((IProductInstallInstructionProcessor)Processor).ReportProgress(GetString(17208), StartPercent, true);
        }



        #region Constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegisterProductAction()
        {
            lLu9MFUNMTLh4QMNq9.TreqnROqOLYLQKKEGS.CIhTv4Qza4S3q();
        }
        #endregion
        /// <summary>
        /// This name appears in the error log lines written by Do and Undo.
        /// </summary>
        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetString(16412); }
        }


        /// <summary>
        /// Every registry name, format string and message in this class is resolved through this
        /// lookup by integer id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string GetString(int id) { return n5mcGTHY9r5jmMJ9uR.fRTWplgPLAZpHXIsP0.UHAfXuIXGw(id); }
    }
}
