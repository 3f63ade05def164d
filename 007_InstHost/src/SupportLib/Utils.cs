/*
 * Holds static helpers for an installer host. They map server error texts to ErrCode values and
 * back to display text, and hash strings to lowercase hex MD5. They also check that MD5 can run
 * under the machine's FIPS policy, and read product registrations from HKEY_CURRENT_USER under
 * Software\SOFTWARE\{manufacturer}. GetLastLicenseHelperStart and SetLastLicenseHelperStart share
 * one registry value, LastHelperStart, written with DateTime.ToBinary and read back with
 * FromBinary. The registry helpers log failures and return false, a fallback date or nothing
 * instead of throwing.
 */
namespace SupportLib
{
	using System;
	using System.Reflection;
	using System.Collections.Generic;
	using System.Management;
	using Microsoft.Win32;
	using System.Security.Cryptography;
	using System.Runtime.CompilerServices;
	using DevExpress.XtraEditors;
	using System.Windows.Forms;
	using System.Linq;
	using System.ComponentModel;
	using InstInterface;
	using System.IO;
	using System.Text;

	public static class Utils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ErrCode ToErrCode(string errorText)
		{
			// Trimming and lowercasing make the match ignore case and outer whitespace, so "
			// DemoExpired\n" becomes "demoexpired"; a null errorText throws here.
			string text = errorText.Trim().ToLower();

			// An empty text goes to ReportBug before it maps to ErrCode.None below.
			if (text == "")
			{
				UserAreaFunctions.Instance.ReportBug(text);
			}

			switch (text)
			{
				case "":
					return ErrCode.None;

				// Both server messages give the same code and must match exactly after
				// lowercasing, punctuation included.
				case "fail: login not allowed. no such user.":
				case "fail: no such partner.":
					return ErrCode.NoSuchUser;

				case "nosuchproduct":
					return ErrCode.NoSuchProduct;

				case "thishardwareisvirtualpc":
					return ErrCode.ThisHardwareIsVirtualPc;

				case "cannotdeletehardware":
					return ErrCode.CanNotDeleteHardware;

				case "demoexpired":
					return ErrCode.DemoExpired;

				case "useralreadyexists":
					return ErrCode.UserAlreadyExists;

				case "nosuchhardwareforthissale":
					return ErrCode.NoSuchHardwareForThisSale;

				case "invalidhardwarefile":
					return ErrCode.InvalidHardwareFile;

				case "untrustedip":
					return ErrCode.UntrustedIp;

				case "cannotactivatethishardware":
					return ErrCode.CannotActivateThisHardware;

				// Any other text, even one that differs only by inner spaces, is logged in its
				// original form and becomes UnknownError.
				default:
				{
					Logger.WriteE(string.Format("invalid errorText in ToErrCode: {0}", errorText));
					return ErrCode.UnknownError;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToMessage(this ErrCode errCode)
		{
			// Finds the enum field named by the value's ToString and reads its
			// DescriptionAttribute.
			DescriptionAttribute attr = Attribute.GetCustomAttribute(errCode.GetType().GetField(errCode.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
			string str;

			// Without a Description the member name is the message, e.g. an undecorated
			// ErrCode.DemoExpired gives "DemoExpired".
			if (attr != null)
			{
				str = attr.Description;
			}
			else
			{
				str = errCode.ToString();
			}

			// Each message goes through ReportBug before it is returned.
			UserAreaFunctions.Instance.ReportBug(str);

			return str;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string HashString(string value)
		{
			// The result is 32 lowercase hex characters, two per byte of the 16-byte digest; "x2"
			// pads, so byte 0x0A gives "0a".
			string password = "";

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// ASCII encoding turns any non-ASCII character into '?' before hashing.
			Byte[] data = System.Text.Encoding.ASCII.GetBytes(value);
			data = md5.ComputeHash(data);

			for (int i = 0; i < data.Length; i++)
			{
				password += data[i].ToString("x2");
			}

			return password;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TestHashString()
		{
			try
			{
				HashString("1");
				return true;
			}
			catch (InvalidOperationException ex)
			{
				if (ex.Message.Contains("FIPSAlgorithmPolicy"))
				{
					// The key is opened writable under HKLM, so this branch only succeeds when the
					// process can write to the machine hive; otherwise the method returns false.
					RegistryKey registryKey;
					try { registryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy", true); }
					catch (System.Security.SecurityException) { return false; }
					if (registryKey != null)
					{
						// The value is read as a DWORD; a missing value or another type is
						// treated as 0.
						if (((registryKey.GetValue("Enabled") as int?) ?? 0) != 0)
						{
							// An int is written as a DWORD, and the change stays on the machine
							// even if the retry below fails.
							registryKey.SetValue("Enabled", 0);
							try
							{
								HashString("1");
								return true;
							}
							catch (InvalidOperationException ex1)
							{
								if (ex1.Message.Contains("FIPSAlgorithmPolicy"))
								{
									// Shown only when the retry fails with the same FIPS message.
									XtraMessageBox.Show("You need to turn off FipsAlgorithmPolicy in registry (/Software/CurrentControlSet/Control/Lsa/FipsAlgorithmPolicy"
										, "WARNING"
										, MessageBoxButtons.OK
										, MessageBoxIcon.Warning);
								}

								return false;
							}
						}
					}
				}

				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckProductRegistration(string manufacturer, string locale, string name, string version, out ProductDescription desc, out List<ProductDescription> otherDescriptions)
		{
			// In the fallback branch these hold only the version of the key being compared.
			Version maxVersion = new Version();
			Version maxLocaleVersion = new Version();

			desc = new ProductDescription();
			otherDescriptions = new List<ProductDescription>();

			try
			{
				string path = string.Format(@"Software\SOFTWARE\{0}\{1}\{2}\{3}", manufacturer, locale, name, version);
				// Parsing first means a malformed version such as "1.x" throws before any registry
				// read and ends in the outer catch as false.
				Version v = new Version(version);

				Logger.Write("@path" + path + "#SupportLib_Utils_CheckProductRegistration");

				RegistryKey key = Registry.CurrentUser.OpenSubKey(path);
				try
				{
					Boolean res = true;
					if (key != null)
					{
						// Captures InstallDir once for the filter lambda further down.
						var obj = new
							{
								installDir = key.GetValue("InstallDir") as String,
							};

						desc.Name = name;
						desc.TypeID = (String)key.GetValue("TypeID");
						// BuildDate is a string holding the long from DateTime.ToBinary; if it is
						// missing, long.Parse throws and the method returns false.
						desc.BuildDate = DateTime.FromBinary(long.Parse((String)key.GetValue("BuildDate")));
						desc.Version = (String)key.GetValue("Version");
						desc.Locale = (String)key.GetValue("Locale");
						desc.Manufacturer = manufacturer;
						desc.RegistryPath = path;
						desc.InstallDir = (String)key.GetValue("InstallDir");

						List<FileSystemInfo> fsInfo = new List<FileSystemInfo>();

						// A non-empty default value of OfficialKey names a list file; otherwise
						// the key's own value names are the paths.
						RegistryKey file_licenseKey = key.OpenSubKey("OfficialKey", false);
						if (file_licenseKey != null)
						{
							var fileKeyName = file_licenseKey.GetValue(null) as String;

							if (!string.IsNullOrEmpty(fileKeyName))
							{
								if (File.Exists(fileKeyName))
								{
									var list = File.ReadAllLines(fileKeyName);
									// The file is read as pairs: a path line, then a kind line.
									// Only lines with a backslash count as paths, and the kind
									// "file" makes a DirectoryInfo while any other kind makes a
									// FileInfo. An odd line count with a path on the last line
									// throws and gives false.
									for (int i = 0; i < list.Length; i += 2)
									{
										if (list[i].Contains(@"\"))
										{
											fsInfo.Add
												(
													list[i + 1] == "file" 
														? (FileSystemInfo)new DirectoryInfo(list[i]) 
														: (FileSystemInfo)new FileInfo(list[i])
												);
										}
									}
								}
							}
							else
							{
								// Each value name containing a backslash is a path, and its data
								// picks the type as in the file case.
								foreach (var valueName in new List<string>(file_licenseKey.GetValueNames())
									.FindAll((item) => item.Contains(@"\")))
								{
									fsInfo.Add
										(
											(file_licenseKey.GetValue(valueName) as String) == "file"
												? (FileSystemInfo)new DirectoryInfo(valueName)
												: (FileSystemInfo)new FileInfo(valueName)
												);
								}
							}
						}

						// Keeps only entries under InstallDir: trailing backslashes are trimmed
						// and one is added, so "C:\App\\" gives "C:\App\". StartsWith here is
						// case-sensitive. One missing entry turns res false, and entries outside
						// the directory are never checked.
						fsInfo.FindAll((item) =>
							{
								string str = (obj.installDir ?? "").TrimEnd('\\') + @"\";

								return item.FullName.StartsWith(str.Replace(@"\\\", @"\"));
							}).ForEach((item) 
								=> res &= item.Exists);
					}
					else
					{
						// A missing exact key always yields false, whatever is collected below.
						res = false;

						string productPath = string.Format(@"Software\Software\{0}\{1}\{2}", manufacturer, locale, name);

						string commonProductPath = string.Format(@"Software\Software\{0}\{1}", manufacturer, name);
						using (RegistryKey productKey = Registry.CurrentUser.OpenSubKey(productPath))
						{
							if (productKey != null)
							{
								// Each subkey is a version branch, kept when the requested version
								// is greater and the locale matches case-insensitively: asking for
								// 2.1 keeps a 2.0 branch and skips 3.0.
								foreach (string branchName in productKey.GetSubKeyNames())
								{
									using (RegistryKey branchKey = productKey.OpenSubKey(branchName))
									{
										if (branchKey != null)
										{
											ProductDescription pd = new ProductDescription() { Name = name };
											pd.TypeID = (String)branchKey.GetValue("TypeID");
											pd.BuildDate = DateTime.FromBinary(long.Parse((String)branchKey.GetValue("BuildDate")));
											pd.Version = (String)branchKey.GetValue("Version");
											pd.Locale = (String)branchKey.GetValue("Locale");
											pd.Manufacturer = manufacturer;
											pd.RegistryPath = string.Format(@"Software\{0}\{1}", productPath, branchName);
											pd.InstallDir = (String)branchKey.GetValue("InstallDir");

											ProductDescription d = pd;

											maxVersion = new Version(d.Version);

											if (v > maxVersion
												&& locale.ToLower() == d.Locale.ToLower())
											{
												// pd.Name was set from name, so this test always
												// passes.
												if (name.ToLower() == d.Name.ToLower())
												{
													otherDescriptions.Add(d);
												}
											}
										}
									}
								}
							}
						}

						// Older layout without a locale level, marked OldInstallStyle; its
						// InstallDir is built as Software\{InstallDir}\{name} and it passes the
						// same version and locale test.
						using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(commonProductPath))
						{
							if (baseKey != null)
							{
								ProductDescription pd = new ProductDescription();
								pd.Name = name;
								pd.TypeID = (String)baseKey.GetValue("TypeID");
								pd.BuildDate = DateTime.FromBinary(long.Parse((String)baseKey.GetValue("BuildDate")));
								pd.Version = (String)baseKey.GetValue("Version");
								pd.Locale = (String)baseKey.GetValue("Locale");
								pd.Manufacturer = manufacturer;
								pd.RegistryPath = commonProductPath;
								pd.InstallDir = string.Format(@"Software\{0}\{1}", baseKey.GetValue("InstallDir"), name);
								pd.OldInstallStyle = true;

								ProductDescription d = pd;

								maxLocaleVersion = new Version(d.Version);

								if (v > maxLocaleVersion
									&& locale.ToLower() == d.Locale.ToLower())
								{
									if (name.ToLower() == d.Name.ToLower())
									{
										otherDescriptions.Add(d);
									}
								}
							}
						}
					}

					return res;
				}
				finally
				{
					// Disposes the exact key on both branches, while the fallback's keys close
					// through their using blocks.
					if (key != null)
						key.Dispose();
				}
			}
			catch (Exception ex)
			{
				// GetInstalledProducts logs failures with this same tag.
				Logger.Write("{BAF7B714-519A-4B89-A770-B471DCA1645C}" + ex, Logger.MessageStatus.Warning);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime GetLastLicenseHelperStart(string manufacturer, string locale, string product, string version)
		{
			DateTime buildDate;
			try
			{
				string path = string.Format(@"Software\SOFTWARE\{0}\{1}\{2}\{3}", manufacturer, locale, product, version);

				buildDate = new DateTime();
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
				{
					if (key.GetValue("LastHelperStart") == null)
					{
						buildDate = new DateTime();
					}
					else
					{
						// Convert.ToInt64 accepts the QWORD written by SetLastLicenseHelperStart
						// and also numeric strings.
						buildDate = DateTime.FromBinary(Convert.ToInt64(key.GetValue("LastHelperStart")));
					}
				}

			}
			catch (Exception ex)
			{
				Logger.Write("{1DC1E408-C04C-4E9D-A926-B20AD83CBAF0}" + ex, Logger.MessageStatus.Error);
				buildDate = DateTime.Now;
			}
			return buildDate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLastLicenseHelperStart(string manufacturer, string locale, string product, string version, DateTime dateTime)
		{
			try
			{
				string path = string.Format(@"Software\SOFTWARE\{0}\{1}\{2}\{3}", manufacturer, locale, product, version);

				// Opens the key writable but never creates it: a missing key gives null, SetValue
				// throws, and the error is only logged.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
					key.SetValue("LastHelperStart", dateTime.ToBinary());
			}
			catch (Exception ex)
			{
				Logger.Write("{7B6132E1-ED9D-4A08-B8C5-BD954B6BBBF5}" + ex, Logger.MessageStatus.Error);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Boolean GetInstalledProducts(String manufacturer, out List<ProductDescription> products)
		{
			products = new List<ProductDescription>();

			try
			{
				Logger.Write("Enumerate installed products of" + manufacturer + "#SupportLib_Utils_CheckProductRegistration");

				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOFTWARE\" + manufacturer);
				if (key == null)
					return false;

				foreach (String product in new List<String>(key.GetSubKeyNames()))
				{
					RegistryKey productKey = key.OpenSubKey(product);
					var one = new ProductDescription 
						{
							Name = product,
							TypeID = (String)productKey.GetValue("TypeID"),
							BuildDate = DateTime.FromBinary(long.Parse((String)productKey.GetValue("BuildDate"))),
							Version = (String)productKey.GetValue("Version"),
							Locale = (String)productKey.GetValue("Locale"),
							InstallDir = (String)productKey.GetValue("InstallDir"),
						};

					products.Add(one);
				}
				key.Close();
				return true;
			}
			catch (Exception ex)
			{
				Logger.Write("{BAF7B714-519A-4B89-A770-B471DCA1645C}" + ex, Logger.MessageStatus.Warning);
				return false;
			}
		}
	}
}
