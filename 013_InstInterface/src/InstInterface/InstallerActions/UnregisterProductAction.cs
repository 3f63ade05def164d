/*
 * Removes a product's registration keys from two locations under HKEY_CURRENT_USER and can put
 * them back. Do picks the product description and builds the key names from it. It dumps each
 * existing key through RegistryUtilities into m_keyCopy before deleting it, and it logs any
 * failure as a warning while still returning true. Undo replays the saved dumps with
 * RegistryUtilities.RestoreKey, so it can restore only what the most recent Do captured.
 */
using System;
using AdvancedInstaller.InstInstructions;
using System.Collections.Generic;
using System.Windows.Forms;
using AdvancedInstaller.Common.Plugins;
using InstHost.Common;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
    public class UnregisterProductAction : InstallerAction
    {
        #region Constructor

        public UnregisterProductAction()
        {
        }

        #endregion

        #region InstallerAction Members

        // Action name
        public override string Name
        {
            get { return "uha_name"; }
        }

        public override bool Do()
        {
            const string keyLocationArp = "0VuLIhJRQRRq1KLlxXgT";

            // Updated, when set, takes precedence over the product's own description.
            ProductDescription description = Updated ?? Product.ProductDescription;

            // Old-style installs use the bare name. Otherwise, for Name App, Locale en and Version
            // 1.0, keyName is App\en\1.0 and subKeyName is .en.App.1.0.
            string keyName = description.OldInstallStyle
                                 ? description.Name
                                 : string.Format(@"{0}\{1}\{2}", description.Name, description.Locale, description.Version);

            string subKeyName = description.OldInstallStyle
                                    ? description.Name
                                    : string.Format(".{0}.{1}.{2}", description.Locale, description.Name, description.Version);

            // Clearing the list keeps Undo from replaying dumps left over from an earlier Do call.
            m_keyCopy.Clear();

            // Both removals share one try block. If the first throws, for example because the
            // parent opened as null or the subkey is absent, the second location is neither dumped
            // nor deleted.
            try
            {
                string key = keyLocationArp + description.Manufacturer;

                using (RegistryKey srcAspot = Registry.CurrentUser.OpenSubKey(key, true))
                {
                    RegistryKey srcKey = srcAspot.OpenSubKey(subKeyName);
                    try
                    {
                        if (srcKey != null)
                        {
                            // The dump is taken before the deletion so that Undo has the key's
                            // contents to rebuild it.
                            m_keyCopy.Add(RegistryUtilities.DumpKey(srcKey));
                        }
                    }
                    finally
                    {
                        if (srcKey != null) srcKey.Dispose();
                    }

                    // Delete subkey
                    srcAspot.DeleteSubKeyTree(subKeyName);
                }

                using (
                    RegistryKey srcEspot = Registry.CurrentUser.OpenSubKey(@"VuLIhJRQRRq1KLlxXgT", true))
                {
                    RegistryKey srcKey = srcEspot.OpenSubKey(keyName);
                    try
                    {
                        if (srcKey != null)
                        {
                            m_keyCopy.Add(RegistryUtilities.DumpKey(srcKey));
                        }
                    }
                    finally
                    {
                        if (srcKey != null) srcKey.Dispose();
                    }

                    // Unlike the tree delete above, DeleteSubKey removes only a key that has no
                    // child keys.
                    srcEspot.DeleteSubKey(keyName);
                }
            }
            catch (Exception e)
            {
                Logger.Write("exceptionMsgLabel" + Name + "exceptionMsgLabel2" + e,
                             Logger.MessageStatus.Warning);
            }

            // Progress is reported at StartPercent, whether or not the removal succeeded.
            Processor.ReportProgress("uha_name", StartPercent, true);

            return true;
        }

        public override void Undo()
        {
            try
            {
                // One try wraps the whole loop, so a failed restore skips every dump after it.
                foreach (RegistryUtilities.RegKeyDump k in m_keyCopy)
                {
                    RegistryUtilities.RestoreKey(k);
                }
            }
            catch (Exception e)
            {
                Logger.Write("exceptionMsgLabel" + Name + "exceptionMsgLabel2" + e, Logger.MessageStatus.Warning);
            }
        }

        #endregion

        #region Public Members

        public ProductDescription Updated { get; set; }

        #endregion

        #region Private Members

        /// <summary>
        /// Do fills this list in dump order and Undo reads it. It holds only the keys that existed
        /// when Do ran.
        /// </summary>
        private List<RegistryUtilities.RegKeyDump> m_keyCopy = new List<RegistryUtilities.RegKeyDump>();

        #endregion

    }
}
