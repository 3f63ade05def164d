/*
 * Decides which wizard page comes next in the installer form and prepares each page before it is
 * shown. WizardControlSelectedPageChanging runs one of two rule sets, chosen by
 * JMZxxqSGAy7LL0GUubR(L0vVfCS21Tc9RwmTq9n()). The false set covers selection, requirements,
 * install path, support and later pages. The true set covers the m5tEwFT4tB selection page and the
 * page from PrepareUninstallDetailsPage. Most forward paths end in PrepareInstallStart, which
 * stores the first selected product in gOZ2YgkDck, and SelectInstallPage then starts the actions
 * directly or goes through PrepareSupportPage. pFH2DRLwmt caches the last selection, and long work
 * runs on new threads while the returned page is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraWizard;

using InstInterface;
using InstInterface.Requirements;

using SupportLib.Services;

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region UI wizard events handling

        /// <summary>
        /// Eventhandler for changing the selected page of the wizard.
        /// Defines which wizard page is the next one to show.
        /// </summary>
        /// <param name="sender">Object that calls the event</param>
        /// <param name="e">Page changing arguments</param>
        void WizardControlSelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // Every page change is logged before any rule runs, including when VAL28M0tRN stops
            // further routing.
            WIrQdtBJihp5Sv34eGy(string.Concat(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(11474), W4BKEJS4FeQZetx5Ejd(e.Page)));
            if (e.Page == T8m2mta1H6)
            {
                WIrQdtBJihp5Sv34eGy(nCtTagBWJ0JnOtGy3EY(11520));
                ePkv7USnmTcP2M7gXhJ(wcaE5XxHKO);
            }
            // When VAL28M0tRN is set, only the logging and the T8m2mta1H6 handling above happen;
            // e.Page stays as the wizard chose it.
            if (VAL28M0tRN)
                return;

            // The two rule sets are exclusive: this block runs when the check is false, and the
            // check at the end of the method returns in that same case.
            if (!JMZxxqSGAy7LL0GUubR(L0vVfCS21Tc9RwmTq9n()))
            {
                // The rules run in order and later ones read e.Page as earlier ones left it. Going
                // forward from dYSEC19W6g with requirements present sets e.Page to e1y2AFd8lR, so
                // the rule further down for that page fires in the same call and rebuilds the
                // list.
                if (e.Page == m5tEwFT4tB)
                {
                    NPCEk8wHu6.ProductSelectChanged = FMY2Qg4MDW;
                    NPCEk8wHu6.RefreshList();
                }

                if (e.Page == dYSEC19W6g)
                {
                    // Only the first selected product is examined, so this page assumes
                    // ProductsSelected holds at least one entry. The question defaults to No, and
                    // only a Yes swaps in OldInstallerProduct as the UpdatedProduct.
                    if ((NPCEk8wHu6.ProductsSelected[0].Status == InstInterface.ProductInstructionStatusEnum.Install &&
                        rh6OfMSAESvskbpLKhj(NPCEk8wHu6.ProductsSelected[0]) == null && vBoEnQSEkZSvujLobaX(NPCEk8wHu6)) ||
                        DAr9KCSkjZimn5RkpLu(NPCEk8wHu6.ProductsSelected[0]))
                    {
                        if (DevExpress.XtraEditors.XtraMessageBox.Show(string.Format((string)nCtTagBWJ0JnOtGy3EY(11588), NPCEk8wHu6.OldInstallerStyleUpdateVersion), (string)nCtTagBWJ0JnOtGy3EY(11688), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                            NPCEk8wHu6.ProductsSelected[0].UpdatedProduct = NPCEk8wHu6.OldInstallerProduct;
                    }
                    wUUJXNBnKNTObVWVMKU(e.Page, zdQYf8SXuv6oLS3jlai(lEVEoPVAdI));
                    // In test systems the service call here is made with
                    // InstallerServiceCommand.None.
                    if (Program.TestSystem)
                        omSPQiBqHY2Ks8gujaR(NewA4IBOI2w7OLBoHJR(), InstallerServiceCommand.None);
                }

                if (e.PrevPage == dYSEC19W6g && e.Direction == Direction.Forward)
                {
                    // When none of the selected products has requirements and none needs the path
                    // page, the requirements and path pages are skipped, and the cache is refilled
                    // before the install starts.
                    if (HasProductRequirements())
                        e.Page = e1y2AFd8lR;
                    else if (ShouldShowPathPage())
                        e.Page = eDQE2XKMeo;
                    else
                    {
                        pFH2DRLwmt.Clear();
                        pFH2DRLwmt.AddRange(NPCEk8wHu6.ProductsSelected);
                        e.Page = PrepareInstallStart();
                    }
                }

                if (e.Page == e1y2AFd8lR && e.PrevPage == dYSEC19W6g)
                {
                    // The requirements page is rebuilt only when zdq2Un1x6K is set or the
                    // selection differs from the cached copy, so moving back and forward with the
                    // same selection keeps earlier results.
                    if (zdq2Un1x6K || !InstInterface.Utils.Compare<IProductInstallInstruction>(pFH2DRLwmt, NPCEk8wHu6.ProductsSelected))
                    {
                        pFH2DRLwmt.Clear();
                        pFH2DRLwmt.AddRange(NPCEk8wHu6.ProductsSelected);
                        // The same pair of calls with false is applied to the support page in
                        // PrepareSupportPage before its background work starts.
                        DgQr2DB4tEJeWlI8kf6(e1y2AFd8lR, false);
                        wUUJXNBnKNTObVWVMKU(e1y2AFd8lR, false);
                        yZ7E3iwkEB.Soft = pFH2DRLwmt;
                        WIrQdtBJihp5Sv34eGy(nCtTagBWJ0JnOtGy3EY(11730));
                        yZ7E3iwkEB.Defined = oPw2ld7rDF;
                        tJuqT2SlIVEiwnDLcNB(yZ7E3iwkEB);
                    }
                }

                // Leaving the requirements page backward always returns to dYSEC19W6g, whatever
                // page the wizard proposed.
                if (e.PrevPage == e1y2AFd8lR)
                {
                    if (e.Direction == Direction.Forward)
                        e.Page = ShouldShowPathPage() ? eDQE2XKMeo : PrepareInstallStart();
                    else
                        e.Page = dYSEC19W6g;
                }

                // Runs when the rule above jumped straight to the path page, keeping the cache in
                // step with the current selection.
                if (e.Page == eDQE2XKMeo && e.PrevPage == dYSEC19W6g)
                {
                    pFH2DRLwmt.Clear();
                    pFH2DRLwmt.AddRange(NPCEk8wHu6.ProductsSelected);
                }

                // Going back from the path page returns to dYSEC19W6g and skips the requirements
                // page.
                if (e.PrevPage == eDQE2XKMeo && e.Direction == Direction.Backward)
                    e.Page = dYSEC19W6g;

                if (e.PrevPage == eDQE2XKMeo && e.Direction == Direction.Forward)
                {
                    string installPath = (string)qYs7rPSF4dSkWMn5nTO(MF5EPM8oUL);
                    Exception pathError = null;
                    Regex invalidPath = new Regex((string)nCtTagBWJ0JnOtGy3EY(11798));
                    bool isLoaded;

                    // If it's a DOS absolute path, it should have a ':' in the second position. On a
                    // system without drive letters (Mono on Linux) an absolute path starts at the root.
                    if ((installPath.Length >= 3 && installPath[1] == ':' || Path.VolumeSeparatorChar == '/' && Path.IsPathRooted(installPath)) && !invalidPath.IsMatch(installPath))
                    {
                        try
                        {
                            // The drive is the first non-empty segment of the path. Free space is
                            // compared in whole MiB after integer division: 5,368,709,120 bytes
                            // gives 5120. If that is not above the value from the first selected
                            // product, navigation is cancelled.
                            string drive = installPath.Split(new string[] { xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(11910) }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (new DriveInfo(drive).AvailableFreeSpace / (1024 * 1024) <= pZ3c9vScf5sAeQ0MdmS(bVXC9vSY1MJZlElTjwG(NPCEk8wHu6.ProductsSelected[0])))
                            {
                                DevExpress.XtraEditors.XtraMessageBox.Show(string.Format((string)nCtTagBWJ0JnOtGy3EY(11916), Nf9rs5SvC7N9dJsjiXn(drive)), (string)nCtTagBWJ0JnOtGy3EY(12060), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                                e.Cancel = true;
                                return;
                            }
                        }
                        catch (Exception ex) { pathError = ex; }

                        try
                        {
                            // Write access is probed either by creating the folder or by writing
                            // and deleting a file with a random suffix from 0 to 999998. Any
                            // exception marks the path as unusable.
                            if (!Directory.Exists(installPath))
                                Directory.CreateDirectory(installPath);
                            else
                            {
                                string file = installPath + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(12122) + new Random().Next(0, 999999);
                                using (StreamWriter sw = new StreamWriter(file))
                                    sw.WriteLine(nCtTagBWJ0JnOtGy3EY(9620));
                                Thread.Sleep(100); File.Delete(file);
                            }
                            isLoaded = true;
                        }
                        catch (Exception ex)
                        {
                            pathError = ex;
                            isLoaded = false;
                        }
                    }
                    else
                        isLoaded = false;

                    // When the path fails the format test, pathError is still null and the message
                    // is filled with an empty string.
                    if (!isLoaded)
                    {
                        e.Cancel = true;
                        DevExpress.XtraEditors.XtraMessageBox.Show(string.Format((string)nCtTagBWJ0JnOtGy3EY(12144), pathError != null ? pathError.Message : ""), xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(12060), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    else
                    {
                        InstInterface.Logger.Write(string.Concat(nCtTagBWJ0JnOtGy3EY(12214), MF5EPM8oUL.UserSelectedInstallPath));
                        e.Page = PrepareInstallStart();
                    }
                }

                // Leaving the support page forward adds its license to gOZ2YgkDck. This relies on
                // PrepareSupportPage having already set gOZ2YgkDck.
                if (e.PrevPage == V4ZEdj3BWN && e.Direction == Direction.Forward)
                {
                    gOZ2YgkDck.Licenses.Add(YFREbSyeNf.ProductLicense);
                    e.Page = StartInstallActions();
                }

                if (e.PrevPage == qUNEHM37um && e.Direction == Direction.Forward)
                {
                    WIrQdtBJihp5Sv34eGy(nCtTagBWJ0JnOtGy3EY(12264));
                    THTTwtSz78YqnVegF4m(wAMEXgcSK9);
                    // The next page depends on whether a gOZ2YgkDck property equals a fixed
                    // string, and the service's ExecutedCommand is then reset to None.
                    e.Page = (string)zUn0AH28OG49U147F3A(gOZ2YgkDck, nCtTagBWJ0JnOtGy3EY(12324)) == (string)nCtTagBWJ0JnOtGy3EY(12348) ? t742eJHAtB() : Y8L2O6qEMX();
                    ((InstallerService)NewA4IBOI2w7OLBoHJR()).ExecutedCommand = InstallerServiceCommand.None;
                }
            }

            if (!JMZxxqSGAy7LL0GUubR(L0vVfCS21Tc9RwmTq9n()))
                return;

            if (e.Page == m5tEwFT4tB)
            {
                // This rule set hooks a different ProductSelectChanged handler, A0U2I8t3eu, than
                // the other set's FMY2Qg4MDW. It refreshes the cached selection on every entry to
                // the page.
                NPCEk8wHu6.ProductSelectChanged = A0U2I8t3eu;
                qJMOHs2rrcHYGgWpM3q(NPCEk8wHu6);
                pFH2DRLwmt.Clear();
                pFH2DRLwmt.AddRange(NPCEk8wHu6.ProductsSelected);
            }

            if (e.PrevPage == m5tEwFT4tB && e.Direction == Direction.Forward)
                e.Page = PrepareUninstallDetailsPage();

            if (e.PrevPage == iPFEtMGkpa)
                e.Page = e.Direction == Direction.Forward ? PrepareInstallStart() : m5tEwFT4tB;
        }

        #endregion

        #region Page helpers

        /// <summary>
        /// Checks if any of the selected products has requirements.
        /// </summary>
        bool HasProductRequirements()
        {
            // Requirements from all selected products are gathered. An empty selection gives
            // false, and a single product with any requirement gives true.
            List<ProductRequirement> requirements = new List<ProductRequirement>();
            foreach (IProductInstallInstruction c in NPCEk8wHu6.ProductsSelected)
                requirements.AddRange(c.GetRequirements());
            return requirements.Count > 0;
        }

        bool ShouldShowPathPage()
        {
            // True when at least one selected product matches the FindAll predicate.
            return NPCEk8wHu6.ProductsSelected.FindAll(ag.ge.gj).Count > 0;
        }

        WizardPage PrepareUninstallDetailsPage()
        {
            // Both flags are reset each time the page is prepared, so choices from an earlier
            // visit do not carry over.
            viwEvKiaCr.ProgramFiles = false;
            viwEvKiaCr.AppData = false;
            return iPFEtMGkpa;
        }

        WizardPage PrepareInstallStart()
        {
            // Requires at least one selected product. Only the first becomes gOZ2YgkDck, which
            // receives two values read from viwEvKiaCr before the install page is chosen.
            gOZ2YgkDck = NPCEk8wHu6.ProductsSelected[0];
            gk0YMX2Ps5O7H8Pnj7e(gOZ2YgkDck, TqrnEP2Ld4pys6d5OI3(viwEvKiaCr));
            uxG4912sQXZSBEVSTGS(gOZ2YgkDck, q6MyPZ2ajF8ettCZblS(viwEvKiaCr));
            return SelectInstallPage();
        }

        WizardPage SelectInstallPage()
        {
            // AbortPending is cleared before every start. In the JMZxxqSGAy7LL0GUubR case, or for
            // any product type other than Full, the actions begin at once. Only Full products pass
            // through the support page.
            AbortPending = false;
            if (JMZxxqSGAy7LL0GUubR(L0vVfCS21Tc9RwmTq9n()))
            {
                WIrQdtBJihp5Sv34eGy(string.Format((string)nCtTagBWJ0JnOtGy3EY(12426), z78IP1SbgoFvYBMCvNM(bVXC9vSY1MJZlElTjwG(gOZ2YgkDck))));
                return StartInstallActions();
            }
            InstInterface.Logger.Write(string.Format((string)nCtTagBWJ0JnOtGy3EY(12360), ((ProductDescription)bVXC9vSY1MJZlElTjwG(gOZ2YgkDck)).Name));
            if (GlL8Uq2hUoquRwcvlre(bVXC9vSY1MJZlElTjwG(gOZ2YgkDck)) != ProductTypeEnum.Full)
                return StartInstallActions();
            return PrepareSupportPage();
        }

        WizardPage PrepareSupportPage()
        {
            InstInterface.Logger.Write((string)nCtTagBWJ0JnOtGy3EY(12490));
            if ((string)zUn0AH28OG49U147F3A(gOZ2YgkDck, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(12556)) == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(12348))
                WIrQdtBJihp5Sv34eGy(nCtTagBWJ0JnOtGy3EY(12594));
            // The boolean argument repeats the property comparison from the log check above.
            // OtherInstalledProducts is set after that call.
            DdZ4QE2UZZID1rheU8o(YFREbSyeNf, gOZ2YgkDck, (string)zUn0AH28OG49U147F3A(gOZ2YgkDck, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(12556)) == (string)nCtTagBWJ0JnOtGy3EY(12348));
            YFREbSyeNf.OtherInstalledProducts = PCk2NmlJ0h;
            DgQr2DB4tEJeWlI8kf6(V4ZEdj3BWN, false);
            wUUJXNBnKNTObVWVMKU(V4ZEdj3BWN, false);
            EHewQ42YEqiphAP6ZNv(YFREbSyeNf, string.Format((string)nCtTagBWJ0JnOtGy3EY(12644), bVXC9vSY1MJZlElTjwG(gOZ2YgkDck)));
            FX1sxZ2boBf8NGomBrM(YFREbSyeNf, new DotNet4Replacement.Action(VVZ21lOLWj));
            // The support page is returned at once while UHk2fsup3n runs on its own thread.
            // VVZ21lOLWj is the action handed to YFREbSyeNf just before.
            new Thread(new ThreadStart(UHk2fsup3n)).Start();
            return V4ZEdj3BWN;
        }

        WizardPage StartInstallActions()
        {
            // Resets the progress control to 0, sets its caption from one of two strings chosen by
            // the same mode check, and copies the user's path into InstallPath. All of this
            // happens before DoActions starts on a new thread, so the actions see the final path.
            mHI2pbqFtg = true;
            bVT1692SZjQnDn0cVLp(qQXEgcJoZc, 0);
            HQBfdq2GHtCRwqoRbQg(qQXEgcJoZc, string.Format((string)nCtTagBWJ0JnOtGy3EY(12700), JMZxxqSGAy7LL0GUubR(L0vVfCS21Tc9RwmTq9n()) ? nCtTagBWJ0JnOtGy3EY(12752) : nCtTagBWJ0JnOtGy3EY(12718), bVXC9vSY1MJZlElTjwG(gOZ2YgkDck)));
            ueYtQW2VWr6rmsG4SaR(qQXEgcJoZc, "");
            InstallPath = MF5EPM8oUL.UserSelectedInstallPath;
            new Thread(new ThreadStart(gOZ2YgkDck.DoActions)).Start();
            return s5DEEsrVJG;
        }

        #endregion
    }
}
