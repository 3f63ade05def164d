using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface.InstallerActions {
	/// <summary>
	/// Unregisters a product install for the current user.
	/// </summary>
	public class UnregisterProductAction : InstallerAction {
		private List<RegistryUtilities.RegKeyDump> undoKeys = new List<RegistryUtilities.RegKeyDump>();
		/// <summary>
		/// The updated product description; when not set, the description of the current product is used.
		/// </summary>
		public ProductDescription Updated { get; set; }
		/// <summary>
		/// This action's friendly name.
		/// </summary>
		public override string Name {
			get { return "Unregistering product"; }
		}
		/// <summary>
		/// Unregisters a product install for the current user.
		/// </summary>
		/// <returns>Always true.</returns>
		public override bool Do() {
			string oldpath;
			string datapath;

			ProductDescription oldProduct = Updated;
			if (oldProduct == null) {
				oldProduct = ((IProductInstallInstruction)this.Product).ProductDescription;
			}
			if (oldProduct.OldInstallStyle) {
				oldpath = oldProduct.Name;
			}
			else {
				oldpath = string.Format("{0}.{1}.{2}",
					oldProduct.Name, oldProduct.Locale, oldProduct.Version);
			}
			if (oldProduct.OldInstallStyle) {
				datapath = oldProduct.Name;
			}
			else {
				datapath = string.Format(@"{0}\{1}\{2}",
					oldProduct.Locale, oldProduct.Name, oldProduct.Version);
			}
			// Clearing keeps Undo from restoring keys saved by an earlier run of Do.
			undoKeys.Clear();

			// Any exception ends the whole block, so a failure on the data key also skips removing
			// the uninstall entry. Do still returns true either way.
			try {
				string shortSubkey = InstallerConst.AppRegPath + oldProduct.Manufacturer;
				using (RegistryKey subKeyOwner = Registry.CurrentUser.OpenSubKey(shortSubkey, true)) {
					if (subKeyOwner != null) {
					bool dataExists = false;
					// The key is dumped before it is deleted so Undo can rebuild it. A missing key
					// adds no dump.
					using (RegistryKey oldKey = subKeyOwner.OpenSubKey(datapath)) {
						if (oldKey != null) {
							undoKeys.Add(RegistryUtilities.DumpKey(oldKey));
							dataExists = true;
						}
					}
					// DeleteSubKeyTree(string) throws when the key does not exist, so it is only
					// called for a key that was found.
					if (dataExists) {
						subKeyOwner.DeleteSubKeyTree(datapath);
					}
					}
				}

				using (RegistryKey subKeyProg = Registry.CurrentUser.OpenSubKey("Software" + @"\" + "Microsoft" + @"\" + "Windows" + @"\" + "CurrentVersion" + @"\" + "Uninstall", true)) {
					using (RegistryKey oldKey = subKeyProg.OpenSubKey(oldpath)) {
						if (oldKey != null) {
							undoKeys.Add(RegistryUtilities.DumpKey(oldKey));
						}
					}
					// DeleteSubKey throws if the entry is missing or still has subkeys.
					subKeyProg.DeleteSubKey(oldpath);
				}
			}
			catch (Exception e) {
				Logger.Write("Warning: Installer action " + Name + " could not unregister the product : " + e, Logger.MessageStatus.Warning);
			}
			// Progress is reported at StartPercent only, whether or not removal succeeded.
			Processor.ReportProgress("Unregistering product", StartPercent, true);
			return true;
		}
		/// <summary>
		/// Restores the registry keys removed by Do().
		/// </summary>
		public override void Undo() {
			try {
				// Keys are restored in the order they were dumped. The first failure stops the
				// remaining restores.
				foreach (RegistryUtilities.RegKeyDump key in undoKeys) {
					RegistryUtilities.RestoreKey(key);
				}
			}
			catch (Exception e) {
				Logger.Write("Warning: Installer action " + Name + " could not restore unregistered product information during undo: " + e, Logger.MessageStatus.Warning);
			}
		}
	}
}
