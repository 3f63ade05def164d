/*
 * Part of the installer wizard form: it finds product install instructions in a given assembly by
 * reflection and decides, from the product registration and the app settings, whether the
 * instruction is to install, update, uninstall or stay disabled.
 * HandleInstallToInstructionHandlers creates the instruction and raises compatibility events
 * through Logic. It then queries SupportLib.Utils.CheckProductRegistration and stores the
 * instruction in rVkjkgsDjP and the returned descriptions in eRPjJZZydD. VersionCompare orders
 * version strings that may carry a suffix after a separator, and the silent-update decision relies
 * on it. SelectCase sets three control texts for install or uninstall mode and selects page
 * ktbjzLWQ3m on Rx1jHoI4Ig.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using InstInterface;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using SupportLib;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleInstallToInstructionHandlers(Assembly asm, string baseClassNamespace, string baseInterfaceName)
        {
            Type[] types = asm.GetTypes();
            for (int num = 0; num < types.Length; num++)
            {
                Type type = types[num];
                // A type qualifies only if it implements the interface found by the full name
                // baseClassNamespace.baseInterfaceName and is declared outside that namespace, so
                // types in the base namespace itself are never instantiated here.
                if (type.GetInterface(string.Concat(baseClassNamespace, ".", baseInterfaceName)) == null || type.Namespace == baseClassNamespace)
                {
                    continue;
                }
                // Activator.CreateInstance needs a public parameterless constructor, and the cast
                // throws InvalidCastException if the type does not implement
                // IProductInstallInstruction.
                IProductInstallInstruction installInstruction = (IProductInstallInstruction)Activator.CreateInstance(type);
                // Once rVkjkgsDjP holds an instruction, each later matching type is still
                // instantiated above but goes no further, so the first qualifying type in GetTypes
                // order is the one kept.
                if (rVkjkgsDjP != null)
                {
                    continue;
                }
                // The need-compat event fires only when CheckCompatibility is set, but
                // FireCompatibleUpdateEvent and the debug log run for every instruction that
                // reaches this point.
                if (((AppSettings)Logic.SystemSetting).CheckCompatibility)
                {
                    Logic.FireNeedCompatUpdateEvent(Logic.DecodeProductDescription(installInstruction.ProductDescription));
                }
                Logic.FireCompatibleUpdateEvent(installInstruction, this);
                Logger.WriteIfDebug(string.Format("Passed compatibility check: {0}:{1}:{2}", installInstruction.ProductDescription.Name, installInstruction.ProductDescription.Version, installInstruction.ProductDescription.BuildDate.ToShortDateString()));
                ProductDescription productDescription;
                List<ProductDescription> list;
                // flag is the return value, and productDescription and list are out results; the
                // branches below read productDescription only when flag is true.
                bool flag = SupportLib.Utils.CheckProductRegistration(installInstruction.ProductDescription.Manufacturer, installInstruction.ProductDescription.Locale, installInstruction.ProductDescription.Name, installInstruction.ProductDescription.Version, out productDescription, out list);
                // In silent mode only a registered product whose instruction has an equal version
                // by VersionCompare and a later build date is marked Uninstall; every other case
                // becomes Disabled.
                if (((AppSettings)Logic.SystemSetting).UpdateProductsSilently)
                {
                    if (!flag)
                    {
                        installInstruction.Status = ProductInstructionStatusEnum.Disabled;
                        Logger.WriteIfDebug(string.Concat("Skipped ", installInstruction.ProductDescription.Name));
                    }
                    else
                    {
                        Logger.WriteIfDebug(string.Format("Product: {0}:{1}:{2}", productDescription.Name, productDescription.Version, productDescription.BuildDate.ToShortDateString()));
                        if (VersionCompare(installInstruction.ProductDescription.Version, productDescription.Version) == 0
                            && installInstruction.ProductDescription.BuildDate > productDescription.BuildDate)
                        {
                            // The separator is "." followed by the whole locale, so the result is
                            // the part of the version before that suffix; if the version does not
                            // contain it, the whole version is kept.
                            string[] array = productDescription.Version.Split(new string[1]
                            {
                                "." + productDescription.Locale
                            }, StringSplitOptions.RemoveEmptyEntries);
                            // Index 0 throws when the split leaves no entries, which happens when
                            // the version is empty.
                            installInstruction.ProductDescription.Version = array[0];
                            // The stripped version is written back into the instruction's own
                            // ProductDescription, so later readers of it see the version without
                            // the locale suffix.
                            installInstruction.Status = ProductInstructionStatusEnum.Uninstall;
                            Logger.Write(string.Concat("productsInMother new", installInstruction.ProductDescription.Name));
                        }
                        else
                        {
                            installInstruction.Status = ProductInstructionStatusEnum.Disabled;
                            Logger.WriteIfDebug(string.Concat("Skipped ", installInstruction.ProductDescription.Name));
                        }
                    }
                }
                else if (flag)
                {
                    // Outside silent mode a true flag means Disabled; otherwise a non-empty list
                    // means Update and an empty list means Install.
                    Logger.WriteIfDebug(string.Format("Product: {0}:{1}:{2}", productDescription.Name, productDescription.Version, productDescription.BuildDate.ToShortDateString()));
                    installInstruction.Status = ProductInstructionStatusEnum.Disabled;
                    Logger.WriteIfDebug(string.Concat("Skipped ", installInstruction.ProductDescription.Name));
                }
                else if (list.Count > 0)
                {
                    installInstruction.Status = ProductInstructionStatusEnum.Update;
                    Logger.WriteIfDebug(string.Format("New file system: {0}", installInstruction.ProductDescription.Name));
                }
                else
                {
                    installInstruction.Status = ProductInstructionStatusEnum.Install;
                    Logger.WriteIfDebug(string.Format("New product: {0}", installInstruction.ProductDescription.Name));
                }
                // The list is appended whichever branch ran, so eRPjJZZydD grows rather than being
                // replaced.
                eRPjJZZydD.AddRange(list);
                rVkjkgsDjP = installInstruction;
            }
        }

        /// <summary>
        /// Returns 0 for identical strings. Otherwise it splits each string at the first occurrence
        /// of the resource separator, keeping the separator at the start of the suffix, and
        /// compares the prefixes as System.Version values. This throws if a prefix is not a valid
        /// version, such as "" or "1". For example, "1.2.3" against "1.10" compares minor 2 with 10
        /// and returns a negative value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int VersionCompare(string v1, string v2)
        {
            if (v1 == v2)
            {
                return 0;
            }
            string text3 = v1;
            string text4 = "";
            string text2 = v2;
            string text = "";
            if (v1.Contains(GetResourceString(-1437256067)))
            {
                text3 = v1.Substring(0, v1.IndexOf(GetResourceString(-1437256067)));
                text4 = v1.Substring(v1.IndexOf(GetResourceString(-1437256067)), v1.Length - v1.IndexOf(GetResourceString(-1437256067)));
            }
            if (v2.Contains(GetResourceString(-1437256067)))
            {
                text2 = v2.Substring(0, v2.IndexOf(GetResourceString(-1437256067)));
                text = v2.Substring(v2.IndexOf(GetResourceString(-1437256067)), v2.Length - v2.IndexOf(GetResourceString(-1437256067)));
            }
            Version version = new Version(text3);
            Version version2 = new Version(text2);
            if (version != version2)
            {
                return version.CompareTo(version2);
            }
            // When the numeric parts are equal, a version without a suffix ranks above one with a
            // suffix, and two suffixes fall back to culture-sensitive String.Compare.
            if (text4 == "" && text != "")
            {
                return 1;
            }
            if (text4 != "" && text == "")
            {
                return -1;
            }
            return String.Compare(text4, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectCase()
        {
            // The Uninstall setting picks one of two fixed sets of three resource ids for the same
            // three controls; the page selection that follows is the same in both cases.
            if (((AppSettings)Logic.SystemSetting).Uninstall)
            {
                ivhgMqSR49.Text = GetResourceString(10922);
                DDAggFHTTa.Text = GetResourceString(10976);
                xwsjnOx5C9.Text = GetResourceString(11012);
            }
            else
            {
                ivhgMqSR49.Text = GetResourceString(10774);
                DDAggFHTTa.Text = GetResourceString(10830);
                xwsjnOx5C9.Text = GetResourceString(10874);
            }
            Rx1jHoI4Ig.SelectedPage = ktbjzLWQ3m;
        }
    }
}
