/*
 * Scans an assembly for a product install instruction, creates it, and gives it a status based on
 * the uninstall setting and on which products are already registered. SetProductInstructionStatus
 * keeps the first accepted instruction in rVkjkgsDjP and adds the related installed products it
 * reports to eRPjJZZydD. CompareVersions orders version strings that may carry a dash suffix.
 * SelectCase sets three texts for install or uninstall mode and then moves to the page ktbjzLWQ3m.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        private void SetProductInstructionStatus(Assembly inAssembly, string inProductInstructionsInterfaceTypeNamespace, string inProductInstructionsInterfaceTypeName)
        {
            Type[] anTypes = inAssembly.GetTypes();
            for (int i = 0; i < anTypes.Length; i++)
            {
                Type type = anTypes[i];
                // The interface is looked up by its full name, built from the namespace and type
                // name arguments, so a type that does not implement it yields null and is passed
                // over.
                if (type.GetInterface(inProductInstructionsInterfaceTypeNamespace + "." + inProductInstructionsInterfaceTypeName) == null)
                    continue;
                // Types in the interface's own namespace are passed over, so only implementations
                // from other namespaces are used.
                if (type.Namespace == inProductInstructionsInterfaceTypeNamespace)
                    continue;

                var inst = (IProductInstallInstruction)Activator.CreateInstance(type);
                // Once an instruction has been stored in rVkjkgsDjP, every later matching type is
                // passed over, so at most one instruction is processed.
                if (rVkjkgsDjP != null)
                    continue;

                if (DebugSettings.Instance.LogProductDetails)
                    Logger.WriteDetails(inst.ProductDescription.ToString());

                // Sets this form as the instruction's processor.
                inst.Processor = this;
                Logger.Write(string.Format("SetProductInstruction: Instructions set for {0}/{1} ({2})", inst.ProductDescription.Name, inst.ProductDescription.BuildNumber, inst.ProductDescription.BuildDate.ToShortDateString()));

                ProductDescription installedDescription;
                List<ProductDescription> furtherInstalledProducts;
                // The returned flag, stored in iLocale, picks the branch below, and
                // installedDescription is read only when that flag is true;
                // furtherInstalledProducts is read in every case.
                bool iLocale = SupportLib.Utils.CheckProductRegistration(inst.ProductDescription.Manufacturer, inst.ProductDescription.Locale, inst.ProductDescription.Name, inst.ProductDescription.BuildNumber, out installedDescription, out furtherInstalledProducts);
                if (((AppSettings) AppSettings.Instance).Uninstall)
                {
                    if (iLocale)
                    {
                        Logger.Write(String.Format("SetProductInstruction: {0}/{1} ({2}) found in product registrations", installedDescription.Name, installedDescription.BuildNumber, installedDescription.BuildDate.ToShortDateString()));
                        // In uninstall mode, the instruction is set to UnInstall only when both
                        // the build number (ordinal string match) and the build date equal the
                        // registered ones; otherwise it is set to Unknown.
                        if (String.Compare(inst.ProductDescription.BuildNumber, installedDescription.BuildNumber) == 0
                            && inst.ProductDescription.BuildDate == installedDescription.BuildDate)
                        {
                            // Keeps the text before the ".-" plus locale marker, e.g. "Tool.-.en"
                            // with locale "en" gives "Tool"; a name without the marker is kept
                            // whole.
                            string[] parts = installedDescription.DisplayName.Split(new[] { ".-." + installedDescription.Locale }, StringSplitOptions.RemoveEmptyEntries);
                            inst.ProductDescription.DisplayName = parts[0];
                            inst.Status = ProductInstructionStatusEnum.UnInstall;
                            Logger.Write(String.Format("SetProductInstruction: {0} found in product registrations, set to Un-install", inst.ProductDescription.Name));
                        }
                        else
                        {
                            inst.Status = ProductInstructionStatusEnum.Unknown;
                            Logger.Write(String.Format("SetProductInstruction: {0} left unchanged", inst.ProductDescription.Name));
                        }
                    }
                    else
                    {
                        inst.Status = ProductInstructionStatusEnum.Unknown;
                        Logger.Write(String.Format("SetProductInstruction: {0} left unchanged", inst.ProductDescription.Name));
                    }
                }
                else
                {
                    // In install mode, a registered product stays Unknown, an unregistered one
                    // with further installed products becomes Skip, and otherwise it becomes
                    // Install.
                    if (iLocale)
                    {
                        Logger.Write(String.Format("SetProductInstruction: {0}/{1} ({2}) found in product registrations", installedDescription.Name, installedDescription.BuildNumber, installedDescription.BuildDate.ToShortDateString()));
                        inst.Status = ProductInstructionStatusEnum.Unknown;
                        Logger.Write(String.Format("SetProductInstruction: {0} left unchanged", inst.ProductDescription.Name));
                    }
                    else if (furtherInstalledProducts.Count > 0)
                    {
                        inst.Status = ProductInstructionStatusEnum.Skip;
                        Logger.Write(string.Format("SetProductInstruction: {0} is superseded by other products", inst.ProductDescription.Name));
                    }
                    else
                    {
                        inst.Status = ProductInstructionStatusEnum.Install;
                        Logger.Write(String.Format("SetProductInstruction: {0} not found in product registrations", inst.ProductDescription.Name));
                    }
                }

                // The further products are added before the instruction is stored.
                eRPjJZZydD.AddRange(furtherInstalledProducts);
                rVkjkgsDjP = inst;
            }
        }

        /// <summary>
        /// Splits each string at its first dash into a numeric part and a suffix that keeps the
        /// dash. The numeric parts are compared as System.Version values, and the suffixes only
        /// break ties. For example, "1.2" against "1.10" gives a negative result, because 2 is less
        /// than 10.
        /// </summary>
        private static int CompareVersions(string inVersionA, string inVersionB)
        {
            if (inVersionA == inVersionB)
                return 0;

            string numberA = inVersionA;
            string suffixA = "";
            string numberB = inVersionB;
            string suffixB = "";

            if (inVersionA.Contains("-"))
            {
                numberA = inVersionA.Substring(0, inVersionA.IndexOf("-"));
                suffixA = inVersionA.Substring(inVersionA.IndexOf("-"), inVersionA.Length - inVersionA.IndexOf("-"));
            }

            if (inVersionB.Contains("-"))
            {
                numberB = inVersionB.Substring(0, inVersionB.IndexOf("-"));
                suffixB = inVersionB.Substring(inVersionB.IndexOf("-"), inVersionB.Length - inVersionB.IndexOf("-"));
            }

            // System.Version needs two to four numeric components, so a numeric part like "1" or
            // "1.x" throws here.
            Version versionA = new Version(numberA);
            Version versionB = new Version(numberB);
            if (versionA != versionB)
                return versionA.CompareTo(versionB);

            // With equal numbers, a version without a suffix ranks above one with a suffix: "2.0"
            // against "2.0-beta" gives 1.
            if (suffixA == "" && suffixB != "")
                return 1;
            if (suffixA != "" && suffixB == "")
                return -1;
            // Two suffixes are compared as culture-sensitive strings, so "-alpha" against "-beta"
            // gives a negative result.
            return string.Compare(suffixA, suffixB);
        }

        public void SelectCase()
        {
            // The same uninstall setting that chooses statuses above chooses the texts here.
            if (((AppSettings) AppSettings.Instance).Uninstall)
            {
                ivhgMqSR49.Text = "Uninstall";
                DDAggFHTTa.Text = "Removing products";
                xwsjnOx5C9.Text = "Uninstallation completed";
            }
            else
            {
                ivhgMqSR49.Text = "Install";
                DDAggFHTTa.Text = "Installing products";
                xwsjnOx5C9.Text = "Installation completed";
            }
            Rx1jHoI4Ig.SelectedPage = ktbjzLWQ3m;
        }
    }
}
