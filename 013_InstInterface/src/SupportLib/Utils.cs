/*
 * Static helpers for an installer and licensing layer. They turn server error text into ErrCode
 * values and ErrCode values into display text, hash strings to lowercase MD5 hex (with a self-test
 * that can reset the machine's default crypto provider type), and read or write product
 * installation records under HKEY_CURRENT_USER. The registry helpers build their key paths from
 * Constants format strings filled with manufacturer, locale, product name and version. Timestamps
 * there are kept in DateTime.ToBinary form. Most helpers catch every exception, log it and return
 * false or a fallback value, so callers see a result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using InstInterface;
using Microsoft.Win32;

using System.ComponentModel;
using DevExpress.XtraEditors;

namespace SupportLib
{
    public static class Utils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ErrCode ToErrCode(string errorText)
        {
            // The text is trimmed and lowercased before matching, so " Demo Expired " and "demo
            // expired" compare the same. Each Constants string can only match if it is already
            // trimmed and lowercase. A null errorText throws here, before any reporting.
            string errText = errorText.Trim().ToLower();

            // Every non-empty error text is reported, whether it maps to a known code or not.
            if (errText != "")
                UserAreaFunctions.Instance.ReportBug(errText);

            if (errText == "")
                return ErrCode.None;
            // The checks run in order and the first match wins. A login error and a hardware error
            // both map to ErrCode.NoSuchUser.
            if (errText == Constants.ErrNoSuchLogin)
                return ErrCode.NoSuchUser;
            if (errText == Constants.ErrNoSuchHardware)
                return ErrCode.NoSuchUser;
            if (errText == Constants.ErrNoSuchProduct)
                return ErrCode.NoSuchProduct;
            if (errText == Constants.ErrThisHardwareIsVirtualPc)
                return ErrCode.ThisHardwareIsVirtualPc;
            if (errText == Constants.ErrCanNotDeleteHardware)
                return ErrCode.CanNotDeleteHardware;
            if (errText == Constants.ErrDemoExpired)
                return ErrCode.DemoExpired;
            if (errText == Constants.ErrAlreadyExists)
                return ErrCode.UserAlreadyExists;
            if (errText == Constants.ErrNoSuchHardwareForThisSale)
                return ErrCode.NoSuchHardwareForThisSale;
            if (errText == Constants.ErrInvalidActivationKeyFile)
                return ErrCode.InvalidHardwareFile;
            if (errText == Constants.ErrIpIsNotTrusted)
                return ErrCode.UntrustedIp;
            if (errText == Constants.ErrCannotActivateHardware)
                return ErrCode.CannotActivateThisHardware;

            // Log unhandled errors
            Logger.WriteE(string.Format(Constants.ErrUnknown, errorText));

            return ErrCode.UnknownError; // unknown error
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToMessage(ErrCode errCode)
        {
            // Reflection finds the enum field named by errCode and reads its DescriptionAttribute.
            // errCode must be a named member: for an undefined numeric value GetField returns null
            // and GetCustomAttribute throws.
            DescriptionAttribute att = (DescriptionAttribute)Attribute.GetCustomAttribute(errCode.GetType().GetField(errCode.ToString()), typeof(DescriptionAttribute));
            // Members without a description fall back to the enum member name. For example, a code
            // with no attribute yields "UnknownError".
            string msg = att != null ? att.Description : errCode.ToString();
            // The resolved message is reported each time it is produced, so each display of an
            // error reaches ReportBug.
            UserAreaFunctions.Instance.ReportBug(msg);
            return msg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HashString(string value)
        {
            string res = "";
            // ASCII encoding replaces any non-ASCII character with '?', so inputs that differ only
            // in such characters hash the same.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(value);
            // MD5CryptoServiceProvider depends on the Windows cryptographic service provider. Its
            // absence surfaces as the InvalidOperationException that TestHashString handles.
            MD5CryptoServiceProvider csp = new MD5CryptoServiceProvider();
            data = csp.ComputeHash(data);
            // The 16-byte digest becomes 32 lowercase hex characters, two per byte. For example,
            // byte 0xAB appends "ab" and byte 0x05 appends "05".
            for (int i = 0; i < data.Length; i++)
                res += data[i].ToString("X2").ToLower();
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TestHashString()
        {
            // Hashes a fixed sample to check that HashString works on this machine before it is
            // relied on. Only an InvalidOperationException is caught, so any other exception
            // propagates to the caller.
            try
            {
                HashString("Dummy");
                return true;
            }
            catch (System.InvalidOperationException e)
            {
                // Recovery is attempted only when the message names the missing provider. Any
                // other InvalidOperationException returns false at once.
                if (e.Message.Contains("Couldn't find a Cryptographic Service Provider"))
                {
                    // The key is opened writable under HKEY_LOCAL_MACHINE, which needs rights to
                    // write there. Without them, OpenSubKey throws a security exception that this
                    // method does not catch.
                    var k = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Cryptography\Defaults\Provider Types\Type 001", true);

                    if (k != null)
                    {
                        var val = k.GetValue("Type");
                        
                        // The value is unboxed as int, so it must be stored as a DWORD. Nothing is
                        // changed when it is missing or already 0, and the method returns false.
                        if (val != null && (int)val != 0)
                        {
                            // Resetting the provider type to 0 changes a machine-wide setting,
                            // then hashing is retried once.
                            k.SetValue("Type", 0);
                            
                            try
                            {
                                HashString("Dummy");
                                return true;
                            }
                            catch (System.InvalidOperationException ex)
                            {
                                // If the same error persists after the reset, the user sees a
                                // warning dialog and the method reports failure. A different
                                // message returns false silently.
                                if (ex.Message.Contains("Couldn't find a Cryptographic Service Provider"))
                                    DevExpress.XtraEditors.XtraMessageBox.Show("На вашем компьютере присутствует неразрешимая ошибка: попробуйте обновить ОС и устанвоить .net тулкит 3.5 с пакетом обновления 1", "Информация", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Returns true only when the exact manufacturer/locale/name/version install key exists and
        /// every tracked file or directory under the application subdirectory still exists. When
        /// that key is absent, it returns false and fills otherDescriptions with older-version
        /// installs found elsewhere. Both out parameters are assigned before the try, so callers
        /// always get non-null objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckProductRegistration(
            string manufacturer,
            string locale,
            string name,
            string version,
            out ProductDescription desc,
            out List<ProductDescription> otherDescriptions
        )
        {
            bool appSubPresent = true;
            Version instVersion = null;
            Version subVersion = null;

            desc = new ProductDescription();
            otherDescriptions = new List<ProductDescription>();

            try
            {
                var instKeyName = string.Format(Constants.InstReg, manufacturer, locale, name, version);
                // A malformed version string throws here and is caught below, giving false with
                // empty outputs.
                Version currVersion = new Version(version);
                Logger.Write(Constants.RegMarker + instKeyName + Constants.RegMarker);

                RegistryKey rk = Registry.CurrentUser.OpenSubKey(instKeyName);
                try
                {
                    if (rk != null)
                    {
                        desc.Name = name;
                        desc.TypeID = (string)rk.GetValue(Constants.TypeId);
                        // BuildDate is stored as the decimal string of DateTime.ToBinary. A
                        // missing value makes long.Parse throw, and the whole check returns false.
                        desc.BuildDate = DateTime.FromBinary(long.Parse((string)rk.GetValue(Constants.BuildDate)));
                        desc.Version = (string)rk.GetValue(Constants.Version);
                        desc.Locale = (string)rk.GetValue(Constants.Locale);
                        desc.Manufacturer = Constants.Manufacturer;
                        desc.RegistryPath = instKeyName;
                        desc.InstallDir = (string)rk.GetValue(Constants.InstallDir);

                        {
                            var installDir = rk.GetValue(Constants.InstallDir) as string;

                            var files = new List<FileSystemInfo>();

                            // File tracking comes in two forms. If the Files subkey's default
                            // value names a file, that text file holds alternating lines of path
                            // and type marker. Otherwise, each value name is a path and its data
                            // is the marker.
                            var filesRk = rk.OpenSubKey(Constants.Files, false);
                            if (filesRk != null)
                            {
                                var str = filesRk.GetValue(null) as string;
                                if (!string.IsNullOrEmpty(str))
                                {
                                    if (File.Exists(str))
                                    {
                                        var strs = File.ReadAllLines(str);

                                        // Lines are read in pairs. An odd line count makes strs[i
                                        // + 1] run past the end, and the exception turns the
                                        // result into false.
                                        for (int i = 0; i < strs.Length; i += 2)
                                        {
                                            // Only entries whose path mentions the application
                                            // subdirectory are kept. The Dir marker selects
                                            // DirectoryInfo, and any other marker selects
                                            // FileInfo.
                                            if (strs[i].Contains(Constants.AppSubDir))
                                                files.Add((strs[i + 1] != Constants.Dir) ? (FileSystemInfo)(new FileInfo(strs[i])) : (FileSystemInfo)(new DirectoryInfo(strs[i])));
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (var v in new List<string>(filesRk.GetValueNames()).FindAll(item => item.Contains(Constants.AppSubDir)))
                                        files.Add((filesRk.GetValue(v) as string) != Constants.Dir ? (FileSystemInfo)(new FileInfo(v)) : (FileSystemInfo)(new DirectoryInfo(v)));
                                }
                            }

                            // The filter keeps entries under installDir plus the subdirectory,
                            // with any '@' removed from that prefix. If no entry matches,
                            // appSubPresent stays true, so an install with no tracked files
                            // passes.
                            foreach (var item in files.FindAll(file => file.FullName.StartsWith((installDir + Constants.AppSubDir).Replace("@", ""))))
                            {
                                appSubPresent &= item.Exists;
                            }
                        }

                        // An existing install key ends the method here, so otherDescriptions is
                        // only filled when that exact version is absent.
                        return appSubPresent;
                    }
                    else
                    {
                        appSubPresent = false;
                    }

                    // When the exact key is missing, two other layouts are searched: per-version
                    // subkeys under a product key, and a single key in the older install style.
                    string insPath = string.Format(Constants.InstMSI, manufacturer, locale, name);
                    string subPath = string.Format(Constants.SubMSI, manufacturer, name);

                    using (RegistryKey hive = Registry.CurrentUser.OpenSubKey(insPath))
                    {
                        if (hive != null)
                        {
                            foreach (string keyName in hive.GetSubKeyNames())
                            {
                                using (RegistryKey rk2 = hive.OpenSubKey(keyName))
                                {
                                    if (rk2 != null)
                                    {
                                        ProductDescription d = new ProductDescription();
                                        d.Name = name;
                                        d.TypeID = (string)rk2.GetValue(Constants.TypeId);
                                        d.BuildDate = DateTime.FromBinary(long.Parse((string)rk2.GetValue(Constants.BuildDate)));
                                        d.Version = (string)rk2.GetValue(Constants.Version);
                                        d.Locale = (string)rk2.GetValue(Constants.Locale);
                                        d.Manufacturer = Constants.Manufacturer;
                                        d.RegistryPath = string.Format(Constants.PathFormat, insPath, keyName);
                                        d.InstallDir = (string)rk2.GetValue(Constants.InstallDir);

                                        instVersion = new Version(d.Version);
                                        // Only strictly older versions with the same locale
                                        // (compared case-insensitively) are collected. For
                                        // example, with version "2.1", an install of "2.0" is
                                        // added, while "2.1" or "3.0" is not.
                                        if (currVersion > instVersion && locale.ToLower() == d.Locale.ToLower() && name.ToLower() == d.Name.ToLower())
                                        {
                                            otherDescriptions.Add(d);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    using (RegistryKey rk2 = Registry.CurrentUser.OpenSubKey(subPath))
                    {
                        if (rk2 != null)
                        {
                            ProductDescription d = new ProductDescription();
                            d.Name = name;
                            d.TypeID = (string)rk2.GetValue(Constants.TypeId);
                            d.BuildDate = DateTime.FromBinary(long.Parse((string)rk2.GetValue(Constants.BuildDate)));
                            d.Version = (string)rk2.GetValue(Constants.Version);
                            d.Locale = (string)rk2.GetValue(Constants.Locale);
                            d.Manufacturer = Constants.Manufacturer;
                            d.RegistryPath = subPath;
                            // In the older style, the install directory is composed from the
                            // stored directory and the product name, and the entry is flagged with
                            // OldInstallStyle.
                            d.InstallDir = string.Format(Constants.PathFormat, rk2.GetValue(Constants.InstallDir), name);
                            d.OldInstallStyle = true;

                            subVersion = new Version(d.Version);
                            if (currVersion > subVersion && locale.ToLower() == d.Locale.ToLower() && name.ToLower() == d.Name.ToLower())
                            {
                                otherDescriptions.Add(d);
                            }
                        }
                    }

                    // Reaching this point means the exact install key was absent, so the value is
                    // false; the scan only adds to otherDescriptions.
                    return appSubPresent;
                }
                finally
                {
                    // rk is opened outside a using block, so it is disposed here on both the early
                    // return and the fall-through path.
                    if (rk != null) rk.Dispose();
                }
            }
            catch (Exception x)
            {
                Logger.Write(Constants.ExceptionInMethod + x, Logger.MessageStatus.Warning);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime GetLastLicenseHelperStart(string manufacturer, string locale, string product, string version)
        {
            try
            {
                string instKeyName = string.Format(Constants.InstReg, manufacturer, locale, product, version);
                DateTime t;
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(instKeyName))
                {
                    // A missing value yields default(DateTime), that is DateTime.MinValue, which
                    // callers can treat as "never started".
                    if (rk.GetValue(Constants.LastHelperStart) == null)
                    {
                        return t = default(DateTime);
                    }
                    // The value is cast to string and parsed as a ToBinary long. A missing install
                    // key makes rk null, and the resulting exception is handled by the catch
                    // below.
                    t = DateTime.FromBinary(long.Parse((string)rk.GetValue(Constants.LastHelperStart)));
                }
                return t;
            }
            catch (Exception x)
            {
                Logger.Write(Constants.ExceptionWhileObtainingLicensehelperState + x, Logger.MessageStatus.Error);
                // On any failure the current time is returned instead of MinValue.
                return DateTime.Now;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLastLicenseHelperStart(string manufacturer, string locale, string product, string version, DateTime dateTime)
        {
            try
            {
                string instKeyName = string.Format(Constants.InstReg, manufacturer, locale, product, version);
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(instKeyName, true))
                {
                    // SetValue with a long argument stores the ToBinary value as a registry QWORD.
                    // The key is opened writable, and a missing key throws; the catch logs that
                    // and swallows it.
                    rk.SetValue(Constants.LastHelperStart, dateTime.ToBinary()); 
                }
            }
            catch (Exception x)
            {
                Logger.Write(Constants.ExceptionWhileSettingLicenseHelperState + x, Logger.MessageStatus.Error);
            }
        }

        /// <summary>
        /// Lists every subkey of HKEY_CURRENT_USER\Software\&lt;manufacturer&gt; as a product,
        /// using the subkey name as the product name. Manufacturer and RegistryPath are left unset
        /// on these entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetInstalledProducts(string manufacturer, out List<ProductDescription> products)
        {
            products = new List<ProductDescription>();
            try
            {
                Logger.Write("Getting リストof installed products by manufacturer " + manufacturer + Constants.RegMarker);

                RegistryKey root = Registry.CurrentUser.OpenSubKey(@"Software\" + manufacturer);
                // An absent manufacturer key returns false with an empty list, without logging.
                if (root == null) return false;

                foreach (var product in new List<string>(root.GetSubKeyNames()))
                {
                    RegistryKey instKey = root.OpenSubKey(product);

                    ProductDescription prod = new ProductDescription();
                    prod.Name = product;
                    // A subkey lacking BuildDate or holding a non-string value throws. The catch
                    // then returns false, and products keeps the entries added before that subkey.
                    prod.TypeID = (string)instKey.GetValue(Constants.TypeId);
                    prod.BuildDate = DateTime.FromBinary(long.Parse((string)instKey.GetValue(Constants.BuildDate)));
                    prod.Version = (string)instKey.GetValue(Constants.Version);
                    prod.Locale = (string)instKey.GetValue(Constants.Locale);
                    prod.InstallDir = (string)instKey.GetValue(Constants.InstallDir);
                    products.Add(prod);
                }
                root.Close();
                return true;
            }
            catch (Exception x)
            {
                Logger.Write(Constants.ExceptionInMethod + x, Logger.MessageStatus.Warning);
                return false;
            }
        }
    }
}
