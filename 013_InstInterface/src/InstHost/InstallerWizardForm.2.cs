/*
 * Reads install-instruction types from a loaded assembly, creates the first matching one, checks
 * what is already registered for its product, and from that and the uninstall setting sets the
 * instruction to Install, Update, Uninstall or Disabled. The chosen instruction is kept in
 * Rb5a8wmSCX and the registered products found are appended to oClaccl0Js. CompareVersions orders
 * version strings that may carry a "/" suffix. SelectCase sets three captions for install or
 * removal mode, then selects page saSazNK75U.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;

namespace InstHost {
    public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm,
        IProductInstallInstructionProcessor {

        void ProcessInstructionAssembly(Assembly a, string interfaceNamespace, string interfaceName) {
            IProductInstallInstruction pii = null;
            bool isReg = false;
            ProductDescription regProd = default(ProductDescription);
            List<ProductDescription> regProds = null;

            foreach (Type t in a.GetTypes()) {
                // Types are matched by the interface's full name. Types declared in the
                // interface's own namespace are skipped.
                if (t.GetInterface(interfaceNamespace + "." + interfaceName) == null || t.Namespace == interfaceNamespace) {
                    continue;
                }
                pii = (IProductInstallInstruction)Activator.CreateInstance(t);
                // Once Rb5a8wmSCX is set at the end of the loop, each later matching type is still
                // instantiated here but is otherwise ignored.
                if (Rb5a8wmSCX != null) {
                    continue;
                }

                // Family preparation runs before this form is set as the instruction processor.
                if (IsFamilyPreparationRequired(GetFamilySettings())) {
                    PrepareFamily(pii.ProductDescription.Family);
                }
                pii.InstructionProcessor = this;
                Logger.Write(string.Format("Processing Module {0} v.{1} ({2}).", pii.ProductDescription.Name, pii.ProductDescription.Version, pii.ProductDescription.ReleaseDate.ToShortDateString()));

                // isReg and regProd come from this call. When isReg is false, the install branch
                // reads regProds.Count, so regProds must not be null.
                isReg = Utils.CheckProductRegistration(pii.ProductDescription.Manufacturer, pii.ProductDescription.Family, pii.ProductDescription.Name, pii.ProductDescription.Version, out regProd, out regProds);

                // In install mode, an already registered product is Disabled. If other versions
                // are registered, it is an Update. If none are, it is a fresh Install.
                if (!AppSettings.Default.Uninstall) {
                    if (isReg) {
                        Logger.Write(string.Format("Product version {0} v.{1} ({2}) is already registered.", regProd.Name, regProd.Version, regProd.ReleaseDate.ToShortDateString()));
                        pii.Status = ProductInstructionStatusEnum.Disabled;
                        Logger.Write("No updates available for " + pii.ProductDescription.Name);
                    }
                    else if (regProds.Count > 0) {
                        pii.Status = ProductInstructionStatusEnum.Update;
                        Logger.Write(string.Format("A new Product version of {0} is found. This product will be upgraded.", pii.ProductDescription.Name));
                    }
                    else {
                        pii.Status = ProductInstructionStatusEnum.Install;
                        Logger.Write(string.Format("New Product {0} would be installed.", pii.ProductDescription.Name));
                    }
                }
                else {
                    if (isReg) {
                        Logger.Write(string.Format("Product version {0} v.{1} ({2}) is already registered.", regProd.Name, regProd.Version, regProd.ReleaseDate.ToShortDateString()));
                        // In removal mode, only an exact match on the Version string and
                        // ReleaseDate is uninstalled. Any difference leaves the instruction
                        // Disabled.
                        if (string.Compare(pii.ProductDescription.Version, regProd.Version) != 0 || pii.ProductDescription.ReleaseDate != regProd.ReleaseDate) {
                            pii.Status = ProductInstructionStatusEnum.Disabled;
                            Logger.Write("No updates available for " + pii.ProductDescription.Name);
                        }
                        else {
                            // Cuts the locale off the registered version. For example, "2.1 EN"
                            // with Locale "EN" splits on " EN" into ["2.1"]. A version without
                            // that suffix is kept whole.
                            string[] verToShort = regProd.Version.Split(new string[] { " " + regProd.Locale }, StringSplitOptions.RemoveEmptyEntries);
                            SetRemovalVersion(GetRemovalTarget(pii), verToShort[0]);
                            pii.Status = ProductInstructionStatusEnum.Uninstall;
                            Logger.Write("Product will be UNINSTALLED: " + pii.ProductDescription.Name);
                        }
                    }
                    else {
                        pii.Status = ProductInstructionStatusEnum.Disabled;
                        Logger.Write("No updates available for " + pii.ProductDescription.Name);
                    }
                }

                // Runs for install and removal alike, after the status is set. Storing pii here
                // stops processing of the remaining types.
                oClaccl0Js.AddRange(regProds);
                Rb5a8wmSCX = pii;
            }
        }

        private static int CompareVersions(string first, string second) {

            string secondSuffix = null;
            string secondVer = null;
            string firstVer = null;
            Version v2 = null;
            string firstSuffix = null;
            Version v1 = null;
            // Equal strings return 0 before any parsing, including when both are null.
            if (first == second) {
                return 0;
            }

            firstVer = first;
            firstSuffix = "";
            secondVer = second;
            secondSuffix = "";
            // The text before the first "/" is the numeric version. The suffix keeps the "/"
            // itself, so "1.2/beta" gives "1.2" and "/beta".
            if (first.Contains("/")) {
                firstVer = first.Substring(0, first.IndexOf("/"));
                firstSuffix = first.Substring(first.IndexOf("/"), first.Length - first.IndexOf("/"));
            }
            if (second.Contains("/")) {
                secondVer = second.Substring(0, second.IndexOf("/"));
                secondSuffix = second.Substring(second.IndexOf("/"), second.Length - second.IndexOf("/"));
            }

            // The Version constructor throws if the numeric part is not two to four dot-separated
            // numbers, for example "5" or "1.x".
            v1 = new Version(firstVer);
            v2 = new Version(secondVer);
            if (v1 == v2) {
                // With equal numbers, a version without a suffix ranks higher. "1.2" against
                // "1.2/beta" returns 1. Two suffixes fall back to string comparison.
                if (firstSuffix == "" && secondSuffix != "") {
                    return 1;
                }
                if (firstSuffix != "" && secondSuffix == "") {
                    return -1;
                }
                return string.Compare(firstSuffix, secondSuffix);
            }
            // Numbers compare per component, so "1.10" is greater than "1.9".
            return v1.CompareTo(v2);
        }

        public void SelectCase() {
            // Only the caption texts depend on the mode. The same page is selected in both cases.
            if (!AppSettings.Default.Uninstall) {
                this.eF9xFfswbO.Text = "Processing Updates";
                this.tyGxxWYRSl.Text = "Software Updates";
                this.PCHaKfAFZ5.Text = "Software update completed";
            }
            else {
                this.eF9xFfswbO.Text = "Processing Software Removal";
                this.tyGxxWYRSl.Text = "Software Removal";
                this.PCHaKfAFZ5.Text = "Software removal is completed";
            }
            this.sEnaDdE5es.SelectedPage = this.saSazNK75U;
        }
    }
}
