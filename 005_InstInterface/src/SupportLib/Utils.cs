/*
 * Converts server error texts to ErrCode values and ErrCode values to display messages, hashes
 * strings with MD5, and reads and writes product installation records under the current user's
 * registry. TestHashString runs HashString and, when a FIPS policy refuses the MD5 provider,
 * clears the LSA FIPSAlgorithmPolicy value and retries once. CheckProductRegistration builds a
 * ProductDescription from the product's registry key and checks that tracked files inside its
 * install directory still exist, using the nested InstallDirectoryPresenceCheker as the filter; if
 * that key is missing, it collects older-version registrations instead. Other methods store a
 * last-start timestamp as a ToBinary long and list the product subkeys under a manufacturer. The
 * registry methods catch and log exceptions, returning false or a fallback value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using InstInterface;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors;

namespace SupportLib
{
	public static class Utils
	{
		// creates an ErrCode object from the HTML code text response
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ErrCode ToErrCode(string errorText)
		{
			// Trimming and lowercasing lets the response match the case labels whatever its
			// surrounding whitespace or letter case; a null errorText throws here.
			string text = errorText.Trim().ToLower();
			if (text != "")
			{
				// Every non-empty response is reported before mapping, known codes included.
				UserAreaFunctions.Instance.ReportBug(text);
			}
			switch (text)
			{
				case "":
					return ErrCode.None;
				// Both the username and the password error map to NoSuchUser.
				case "html_error_username":
					return ErrCode.NoSuchUser;
				case "html_error_password":
					return ErrCode.NoSuchUser;
				case "html_error_no_such_product":
					return ErrCode.NoSuchProduct;
				case "html_error_virtual_pc":
					return ErrCode.ThisHardwareIsVirtualPc;
				case "html_error_delete_hardware":
					return ErrCode.CanNotDeleteHardware;
				case "html_error_expired_demo":
					return ErrCode.DemoExpired;
				case "html_error_already_exists":
					return ErrCode.UserAlreadyExists;
				case "html_error_no_such_hardware":
					return ErrCode.NoSuchHardwareForThisSale;
				case "html_error_parse":
					return ErrCode.InvalidHardwareFile;
				case "html_error_invalid_login":
					return ErrCode.UntrustedIp;
				case "html_error_license_change":
					return ErrCode.CannotActivateThisHardware;
			}
			// Any unrecognised text is logged in its untrimmed form, e.g. " HTML_ERROR_FOO " is
			// logged as is and yields UnknownError.
			Logger.WriteE(string.Format(StringResource.Value("T0162", null, null), errorText));
			return ErrCode.UnknownError;
		}

		// creates a message from an ErrCode information
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToMessage(ErrCode errCode)
		{
			// Reads the DescriptionAttribute from the enum field whose name matches the value;
			// without that attribute, the enum name itself becomes the message.
			DescriptionAttribute descriptionAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(
				errCode.GetType().GetField(errCode.ToString()), typeof(DescriptionAttribute));
			string msg = null != descriptionAttribute ? descriptionAttribute.Description : errCode.ToString();
			UserAreaFunctions.Instance.ReportBug(msg);
			return msg;
		}

		// returns the MD5 hash of a string
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string HashString(string value)
		{
			string hash = string.Empty;
			// ASCII encoding turns each non-ASCII character into '?', so strings differing only in
			// such characters hash alike.
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			bytes = new MD5CryptoServiceProvider().ComputeHash(bytes);
			// Each byte becomes two lowercase hex digits, e.g. 10 becomes "0a", so the result is
			// always 32 characters long.
			for (int i = 0; i < bytes.Length; i++) hash += bytes[i].ToString("x2").ToLower();
			return hash;
		}

		// tests the HashString. In case of fail try to fix an applied registry policy and retesting
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TestHashString()
		{
			try
			{
				// The hash is discarded; the call only shows whether the MD5 provider can be
				// created and used.
				HashString("Test FIPS");
				return true;
			}
			catch (InvalidOperationException ioE)
			{
				// Only this FIPS refusal triggers the registry change; any other
				// InvalidOperationException returns false at the end.
				if (ioE.Message.Contains("This implementation is not part of the Windows Platform FIPS validated"))
				{
					try
					{
					// The Lsa key is opened for writing under LocalMachine; a SecurityException
					// while doing so is caught below and yields false.
					using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Lsa", true))
					{
						if (null != regKey)
						{
							// The value is read as a DWORD; a missing value or another type is
							// treated as 0, so the method returns false.
							if (0 != ((regKey.GetValue("FIPSAlgorithmPolicy") as int?) ?? 0))
							{
								// Setting the policy to 0 is a machine-wide change; the retry
								// below shows whether it took effect in this process, and a second
								// refusal is shown to the user.
								regKey.SetValue("FIPSAlgorithmPolicy", 0);
								try
								{
									HashString("Test FIPS");
									return true;
								}
								catch (InvalidOperationException ioE2)
								{
									if (ioE2.Message.Contains("This implementation is not part of the Windows Platform FIPS validated"))
									{
										XtraMessageBox.Show(StringResource.Value("code_fips_message"),
											StringResource.Value("fips_errorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
									}
									return false;
								}
							}
							return false;
						}
					}
					}
					catch (System.Security.SecurityException)
					{
						return false;
					}
				}
				return false;
			}
		}

		// Check the product installed
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckProductRegistration(string manufacturer, string locale, string name, string version,
			out ProductDescription desc, out List<ProductDescription> otherDescriptions)
		{
			// v1 and v hold the parsed versions of older registrations, compared against projVer.
			Version v1, v;
			bool res = false;
			desc = new ProductDescription();
			otherDescriptions = new List<ProductDescription>();
			try
			{
				string regStr = string.Format(StringResource.Value("registryPath"), manufacturer, locale, name, version);
				// A malformed version string throws here, and the outer catch turns that into
				// false.
				Version projVer = new Version(version);
				Logger.Write(StringResource.Value("LOCP0004") + regStr + StringResource.Value("WSMRPSP0025"));
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regStr);
				try
				{
					// flag starts true and is ANDed with the existence of each tracked item, so it
					// stays true when nothing is tracked.
					bool flag = true;
					if (null != regKey) // was registered by new installer
					{
						InstallDirectoryPresenceCheker cnk = new InstallDirectoryPresenceCheker();
						desc.Name = name;
						desc.TypeID = (string)regKey.GetValue("typeID");
						// buildDate is stored as the text of a ToBinary long; a missing value
						// makes long.Parse throw, and the method returns false.
						desc.BuildDate = DateTime.FromBinary(long.Parse((string)regKey.GetValue("buildDate")));
						desc.Version = (string)regKey.GetValue("version");
						desc.Locale = (string)regKey.GetValue("locale");
						desc.Manufacturer = StringResource.Value("BusinessName");
						desc.RegistryPath = regStr;
						desc.InstallDir = (string)regKey.GetValue("installDir");
						List<FileSystemInfo> structure = new List<FileSystemInfo>();
						cnk.installDir = regKey.GetValue("installDir") as string;
						// In instExtraData, a non-empty default value names a log file of tracked
						// paths; otherwise the value names are the paths and their data gives each
						// entry's type.
						RegistryKey extRegKey = regKey.OpenSubKey("instExtraData", false);
						if (null != extRegKey)
						{
							string extDataLogPath = extRegKey.GetValue(null) as string;
							if (!string.IsNullOrEmpty(extDataLogPath))
							{
								if (File.Exists(extDataLogPath))
								{
									// The log is read in pairs: a path line, then a type line; a
									// path is kept only if it contains TypeFileProp, and becomes a
									// DirectoryInfo when its type line equals TypeCataloghProp,
									// otherwise a FileInfo.
									string[] log = File.ReadAllLines(extDataLogPath);
									for (int i = 0; i < log.Length; i += 2)
									{
										if (log[i].Contains(StringResource.Value("TypeFileProp")))
											structure.Add(log[i + 1] != StringResource.Value("TypeCataloghProp") ?
												new FileInfo(log[i]) : new DirectoryInfo(log[i]) as FileSystemInfo);
									}
								}
							}
							else
							{
								foreach (string item in new List<string>(extRegKey.GetValueNames()).FindAll(
									delegate(string item){ return item.Contains(StringResource.Value("TypeFileProp")); }))

									structure.Add(extRegKey.GetValue(item) as string !=
										StringResource.Value("TypeCataloghProp") ? new FileInfo(item) : new DirectoryInfo(item) as FileSystemInfo);
							}
						}
						// Only items under the install directory count: with three tracked items,
						// two inside and one of those missing, the result is false.
						foreach (FileSystemInfo item in structure.FindAll(cnk.IsInsideInstallDir)) flag &= item.Exists;
					}
					else // try to find registration by old installer
					{
						// The old-installer branch always ends with false; it only fills
						// otherDescriptions.
						flag = false;
						string oldStr = string.Format(StringResource.Value("regPathOld"), manufacturer, locale, name);
						string modStr = string.Format(StringResource.Value("regPathMod"), manufacturer, name);
						using (RegistryKey all = Registry.CurrentUser.OpenSubKey(oldStr))
						{
							if (null != all)
							{
								// Each subkey is one installed version; pd.Name is set from name,
								// so only the version and locale tests filter entries, e.g.
								// projVer 2.1 keeps a 2.0.5 entry in the same locale but drops a
								// 2.1 entry.
								foreach (string verStr in all.GetSubKeyNames())
								{
									using (RegistryKey inst = all.OpenSubKey(verStr))
									{
										if (null != inst)
										{
											ProductDescription pd = new ProductDescription();
											pd.Name = name;
											pd.TypeID = (string)inst.GetValue("typeID");
											pd.BuildDate = DateTime.FromBinary(long.Parse((string)inst.GetValue("buildDate")));
											pd.Version = (string)inst.GetValue("version");
											pd.Locale = (string)inst.GetValue("locale");
											pd.Manufacturer = StringResource.Value("BusinessName");
											pd.RegistryPath = string.Format(StringResource.Value("urpf"), oldStr, verStr);
											pd.InstallDir = (string)inst.GetValue("installDir");
											ProductDescription old = pd;
											v1 = new Version(old.Version);
											if (projVer > v1)
											{
												if (locale.ToLower() == old.Locale.ToLower())
												{
													if (name.ToLower() == old.Name.ToLower())
													{
														otherDescriptions.Add(old);
													}
												}
											}
										}
									}
								}
							}
						}
						using (RegistryKey mod = Registry.CurrentUser.OpenSubKey(modStr))
						{
							if (null != mod)
							{
								ProductDescription pd = new ProductDescription();
								pd.Name = name;
								pd.TypeID = (string)mod.GetValue("typeID");
								pd.BuildDate = DateTime.FromBinary(long.Parse((string)mod.GetValue("buildDate")));
								pd.Version = (string)mod.GetValue("version");
								pd.Locale = (string)mod.GetValue("locale");
								pd.Manufacturer = StringResource.Value("BusinessName");
								pd.RegistryPath = modStr;
								pd.InstallDir = string.Format(StringResource.Value("urpf"), mod.GetValue("installDir"), name);
								// Marks this description as coming from the modified old-style
								// registration.
								pd.OldInstallStyle = true;
								ProductDescription new_ = pd;
								v = new Version(new_.Version);
								if (projVer > v)
								{
									if (locale.ToLower() == new_.Locale.ToLower())
									{
										if (name.ToLower() == new_.Name.ToLower())
										{
											otherDescriptions.Add(new_);
										}
									}
								}
							}
						}
					}
					res = flag;
				}
				finally
				{
					// The product key is disposed in finally whether or not reading its values
					// throws.
					if (null != regKey) regKey.Dispose();
				}
			}
			catch (Exception e)
			{
				// On failure, desc may be partly filled and otherDescriptions may already hold
				// entries.
				Logger.Write(StringResource.Value("E0129") + e, Logger.MessageStatus.Warning);
				res = false;
			}
			return res;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime GetLastLicenseHelperStart(string manufacturer, string locale, string product, string version)
		{
			DateTime result;
			try
			{
				string regStr = string.Format(StringResource.Value("registryPath"), manufacturer, locale, product, version);
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regStr))
				{
					// A missing product key leaves regKey null, and the exception is caught to
					// return DateTime.Now; a missing LastStart value returns default(DateTime)
					// instead.
					object value = regKey.GetValue("LastStart");
					if (null == value)
					{
						return new DateTime();
					}
					// SetLastLicenseHelperStart stores the value as a ToBinary long, so parsing
					// its text and calling FromBinary restores the date and its Kind.
					result = DateTime.FromBinary(long.Parse(value.ToString()));
				}
			}
			catch (Exception e)
			{
				Logger.Write(StringResource.Value("E0130") + e, Logger.MessageStatus.Error);
				result = DateTime.Now;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLastLicenseHelperStart(string manufacturer, string locale, string product, string version, DateTime dateTime)
		{
			try
			{
				string regStr = string.Format(StringResource.Value("registryPath"), manufacturer, locale, product, version);
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(regStr, true))
				{
					// The long is stored as a QWORD; the product key must already exist, or the
					// exception is logged and nothing is written.
					regKey.SetValue("LastStart", dateTime.ToBinary());
				}
			}
			catch (Exception e)
			{
				Logger.Write(StringResource.Value("E0131") + e, Logger.MessageStatus.Error);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GetInstalledProducts(string manufacturer, out List<ProductDescription> products)
		{
			products = new List<ProductDescription>();
			try
			{
				Logger.Write(StringResource.Value("LOCP0005") + manufacturer + StringResource.Value("WSMRPSP0025"));
				// Each subkey under SOFTWARE\manufacturer is treated as a product, and its name
				// becomes the product Name.
				RegistryKey all = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + manufacturer);
				if (null == all) return false;
				foreach (string product in new List<string>(all.GetSubKeyNames()))
				{
					RegistryKey inst = all.OpenSubKey(product);
					// A subkey lacking buildDate makes the whole call return false, while products
					// keeps the entries added before it.
					ProductDescription desc = new ProductDescription
					{
						Name = product,
						TypeID = (string)inst.GetValue("typeID"),
						BuildDate = DateTime.FromBinary(long.Parse((string)inst.GetValue("buildDate"))),
						Version = (string)inst.GetValue("version"),
						Locale = (string)inst.GetValue("locale"),
						InstallDir = (string)inst.GetValue("installDir")
					};
					products.Add(desc);
				}
				all.Close();
				return true;
			}
			catch (Exception e)
			{
				Logger.Write(StringResource.Value("E0129") + e, Logger.MessageStatus.Warning);
				return false;
			}
		}

		private sealed class InstallDirectoryPresenceCheker
		{
			public string installDir;

			internal bool IsInsideInstallDir(FileSystemInfo item)
			{
				// Used as the FindAll predicate in CheckProductRegistration; an item passes when
				// its full path starts with installDir followed by the TypeFileProp resource
				// string.
				return item.FullName.StartsWith((installDir + StringResource.Value("TypeFileProp")).Replace(@"\", @"\"));
			}
		}
	}
}
