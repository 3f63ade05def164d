/*
 * Routes the installer wizard between pages and prepares the page it lands on. The page-changing
 * handler runs one of two chains of checks, chosen by AppSettings.Instance.Uninstall. Each check
 * may reassign e.Page, and later checks test the new value, so their order matters. yAFjVaMFpW
 * keeps a copy of the selected products, which decides whether requirements are checked again.
 * PrepareSelectedProduct makes the first selected product current in Vgwjfuiq1t, and
 * ChooseProcessPage then picks the next page from it.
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
    /// <summary>
    /// Форма установщика
    /// </summary>
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Обработчик смены страницы мастера
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallerWizard_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            Logger.Write("Page changing: " + e.Page.Name);

            // This check runs before the JkPjZbgOIF early return, so the completion list is
            // refreshed even when that flag cuts the rest of the routing short.
            if (e.Page == xwsjnOx5C9)
            {
                Logger.Write("Completion page reached");
                FpkgNNudGp.RefreshList();
            }

            if (JkPjZbgOIF)
                return;

            if (!AppSettings.Instance.Uninstall)
            {
                if (e.Page == ivhgMqSR49)
                {
                    ed2g4Mr0ra.ProductSelectChanged = wCejoAMPq8;
                    ed2g4Mr0ra.RefreshList();
                }

                if (e.Page == dRGgyohSTs)
                {
                    // Expects at least one selected product; index 0 is the product that drives
                    // the import question, the disk-space check and the later process pages.
                    IProductInstallInstruction firstProduct = ed2g4Mr0ra.ProductsSelected[0];
                    bool askImport;
                    // The user is asked only when the first product is a fresh install (Install
                    // status, no PreviousVersion) and an old-style install was found; otherwise
                    // the product's own ImportOldSettings decides.
                    if (firstProduct.Status == ProductInstructionStatusEnum.Install &&
                        firstProduct.PreviousVersion == null && ed2g4Mr0ra.OldInstallerStyleUpdateFound)
                        askImport = true;
                    else
                        askImport = firstProduct.ImportOldSettings;

                    // The default button is No, so pressing Enter keeps PreviousVersion unchanged.
                    if (askImport &&
                        XtraMessageBox.Show("Импортировать настройки предыдущей версии? Версия: " + ed2g4Mr0ra.OldInstallerStyleUpdateVersion,
                            "Импорт настроек", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        firstProduct.PreviousVersion = ed2g4Mr0ra.OldInstallerStyleUpdateVersion;
                    }

                    e.Page.AllowNext = JvsgQEBJrA.Accepted;
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }

                if (e.PrevPage == dRGgyohSTs && e.Direction == Direction.Forward)
                {
                    // Requirements take priority over the path page; when neither applies, the
                    // selection is copied and the wizard goes straight to the process page.
                    if (HasRequirements())
                    {
                        e.Page = sHujRpuWtZ;
                    }
                    else if (AnyInstallRequired())
                    {
                        e.Page = T9OgjXB1lX;
                    }
                    else
                    {
                        yAFjVaMFpW.Clear();
                        yAFjVaMFpW.AddRange(ed2g4Mr0ra.ProductsSelected);
                        e.Page = PrepareSelectedProduct();
                    }
                }

                // Reached when the branch above set e.Page to sHujRpuWtZ. Requirements are checked
                // again only when DUajATZW7q is set or the selection differs from the stored copy;
                // otherwise the earlier result is reused. Back and Next are switched off here, and
                // this method never switches them back on.
                if (e.Page == sHujRpuWtZ && e.PrevPage == dRGgyohSTs &&
                    (DUajATZW7q || !InstInterface.Utils.Compare(yAFjVaMFpW, ed2g4Mr0ra.ProductsSelected)))
                {
                    yAFjVaMFpW.Clear();
                    yAFjVaMFpW.AddRange(ed2g4Mr0ra.ProductsSelected);
                    sHujRpuWtZ.AllowBack = false;
                    sHujRpuWtZ.AllowNext = false;
                    P80gac9Tbl.Soft = yAFjVaMFpW;
                    Logger.Write("Checking requirements");
                    P80gac9Tbl.Defined = PpEjh3WovE;
                    P80gac9Tbl.RefreshList();
                }

                if (e.PrevPage == sHujRpuWtZ)
                {
                    // Forward from requirements still passes through the path page when any
                    // product needs installing; Back always returns to dRGgyohSTs.
                    if (e.Direction == Direction.Forward)
                        e.Page = AnyInstallRequired() ? T9OgjXB1lX : PrepareSelectedProduct();
                    else
                        e.Page = dRGgyohSTs;
                }

                // Also reached after the branch at 77 set e.Page, so the copy matches what the
                // path page works on.
                if (e.Page == T9OgjXB1lX && e.PrevPage == dRGgyohSTs)
                {
                    yAFjVaMFpW.Clear();
                    yAFjVaMFpW.AddRange(ed2g4Mr0ra.ProductsSelected);
                }

                if (e.PrevPage == T9OgjXB1lX && e.Direction == Direction.Backward)
                {
                    e.Page = dRGgyohSTs;
                }

                if (e.PrevPage == T9OgjXB1lX && e.Direction == Direction.Forward)
                {
                    string checkPath = RfWgSF5wTj.UserSelectedInstallPath;
                    Exception error = null;
                    Regex invalidChars = new Regex("[<>\"|?*]");
                    bool pathIsValid;

                    // Only drive-letter paths pass. For example, "D:\Apps" passes, "D:" is too
                    // short and "\\srv\share" fails because its second character is not ':'.
                    if (checkPath.Length < 3 || checkPath[1] != ':' || invalidChars.IsMatch(checkPath))
                    {
                        pathIsValid = false;
                    }
                    else
                    {
                        try
                        {
                            // "D:\Apps" splits into "D" and "\Apps", so the drive root is "D".
                            string root = checkPath.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            // Free bytes are turned into whole MiB by integer division. For
                            // example, 524288000 bytes gives 500, and a RequiredSpace of 500 is
                            // enough to refuse, because the test uses <=.
                            if (new DriveInfo(root).AvailableFreeSpace / 1048576L <=
                                ed2g4Mr0ra.ProductsSelected[0].ProductDescription.RequiredSpace)
                            {
                                XtraMessageBox.Show("Недостаточно свободного места для успешной установки на диске " + root.ToUpper(),
                                    "Установщик", MessageBoxButtons.OK, MessageBoxIcon.Warning,
                                    MessageBoxDefaultButton.Button1);
                                e.Cancel = true;
                                return;
                            }
                        }
                        catch (Exception diskError)
                        {
                            // A failed disk query does not stop the check. If the write test below
                            // succeeds, this error is dropped and the path is accepted.
                            error = diskError;
                        }

                        try
                        {
                            // A missing folder is proved writable by creating it. An existing one
                            // is tested by writing and deleting a file named temp plus a number
                            // from 0 to 998999.
                            if (!Directory.Exists(checkPath))
                            {
                                Directory.CreateDirectory(checkPath);
                            }
                            else
                            {
                                string tmpPath = checkPath + "\\temp" + new Random().Next(0, 999999);
                                using (var stream = new StreamWriter(tmpPath))
                                {
                                    stream.WriteLine("They hates us for our freedom...");
                                }
                                Thread.Sleep(100);

                                File.Delete(tmpPath);
                            }
                            pathIsValid = true;
                        }
                        catch (Exception writeError)
                        {
                            error = writeError;
                            pathIsValid = false;
                        }
                    }

                    if (pathIsValid)
                    {
                        Logger.Write("Install path: " + RfWgSF5wTj.UserSelectedInstallPath);
                        e.Page = PrepareSelectedProduct();
                    }
                    else
                    {
                        e.Cancel = true;
                        // When the path fails only the format test, error is null and the message
                        // has no detail after the line break.
                        XtraMessageBox.Show("Невозможно сгенерировать папку для хранения установщика. \n" + (error != null ? error.Message : ""),
                            "Установщик", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                if (e.PrevPage == F95gXM2OIX && e.Direction == Direction.Forward)
                {
                    // The license from KgpgwJ8J0u is stored on the current product before the next
                    // page is chosen.
                    Vgwjfuiq1t.Licenses.Add(KgpgwJ8J0u.License);
                    e.Page = tjLjakNoOZ();
                }

                if (e.PrevPage == drqgrZ4QTG && e.Direction == Direction.Forward)
                {
                    Logger.Write("Shortcuts page passed");
                    mZ7gUYnX9g.RefreshList();
                    // The parameter must be exactly "true"; any other value, "True" included,
                    // leads to FAfj63bsv3().
                    e.Page = Vgwjfuiq1t.GetParameter("ShowFinalReport") == "true" ? p3fjuY6ifp() : FAfj63bsv3();
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }

                return;
            }

            // Uninstall mode uses a different ProductSelectChanged handler and copies the
            // selection each time this page is entered.
            if (e.Page == ivhgMqSR49)
            {
                ed2g4Mr0ra.ProductSelectChanged = GssjvXjlrB;
                ed2g4Mr0ra.RefreshList();
                yAFjVaMFpW.Clear();
                yAFjVaMFpW.AddRange(ed2g4Mr0ra.ProductsSelected);
            }

            if (e.PrevPage == ivhgMqSR49 && e.Direction == Direction.Forward)
            {
                e.Page = PrepareUninstallDetailsPage();
            }

            if (e.PrevPage == BDkgeHfvqf)
            {
                // Back from the uninstall details page returns to product selection; Forward
                // prepares the selected product.
                e.Page = e.Direction == Direction.Forward ? PrepareSelectedProduct() : ivhgMqSR49;
            }
        }

        private bool HasRequirements()
        {
            // Returns true if any selected product has at least one requirement; an empty
            // selection gives false.
            List<ProductRequirement> requirements = new List<ProductRequirement>();
            foreach (IProductInstallInstruction product in ed2g4Mr0ra.ProductsSelected)
            {
                requirements.AddRange(product.GetRequirements());
            }
            return requirements.Count > 0;
        }

        private WizardPage PrepareUninstallDetailsPage()
        {
            // ProgramFiles is set to false before RefreshPath(false), so the page refreshes with
            // that setting.
            PHngTTHqX2.ProgramFiles = false;
            PHngTTHqX2.RefreshPath(false);
            return BDkgeHfvqf;
        }

        private bool AnyInstallRequired() => ed2g4Mr0ra.ProductsSelected.FindAll(product => product.InstallIsRequire).Count > 0;

        private WizardPage PrepareSelectedProduct()
        {
            // Both uninstall flags are copied from PHngTTHqX2 in either mode, whatever that
            // control currently holds; the temp-files flag takes its value from
            // UninstallIsDeleteFromAppData.
            Vgwjfuiq1t = ed2g4Mr0ra.ProductsSelected[0];
            Vgwjfuiq1t.UninstallIsDeleteFromProgramFiles = PHngTTHqX2.UninstallIsDeleteFromProgramFiles;
            Vgwjfuiq1t.UninstallIsDeleteSPLTempFiles = PHngTTHqX2.UninstallIsDeleteFromAppData;
            return ChooseProcessPage();
        }

        private WizardPage ChooseProcessPage()
        {
            // AbortPending is cleared each time a process page is chosen. Only Full products get
            // the install page; every other type, and any uninstall, goes to tjLjakNoOZ().
            AbortPending = false;
            if (!AppSettings.Instance.Uninstall)
            {
                Logger.Write("Package under installation: " + Vgwjfuiq1t.ProductDescription.Name);
                if (Vgwjfuiq1t.ProductDescription.ProductType == ProductTypeEnum.Full)
                {
                    return PrepareInstallPage();
                }

                return tjLjakNoOZ();
            }

            Logger.Write("Package under uninstallation: " + Vgwjfuiq1t.ProductDescription.Name);
            return tjLjakNoOZ();
        }

        private WizardPage PrepareInstallPage()
        {
            Logger.Write("Show Install/Uninstall page");

            if (Vgwjfuiq1t.GetParameter("UseNetworkLicense") == "true")
            {
                Logger.Write("Network license is used");
            }

            // The network-license flag is the exact string compare "true", the same test as the
            // log line above.
            KgpgwJ8J0u.SetLicense(Vgwjfuiq1t, Vgwjfuiq1t.GetParameter("UseNetworkLicense") == "true");
            KgpgwJ8J0u.OtherInstalledProducts = eRPjJZZydD;

            // Back and Next start disabled on F95gXM2OIX.
            F95gXM2OIX.AllowBack = false;
            F95gXM2OIX.AllowNext = false;

            // The title uses the text that ProductDescription turns itself into, not its Name
            // property.
            KgpgwJ8J0u.Title = string.Format("Установка '{0}'", Vgwjfuiq1t.ProductDescription);
            KgpgwJ8J0u.LicenseReceived = gB4jlBl1hO;

            // Hq8jxfTsmt runs on a new thread that is not joined, so the page is returned and
            // shown while that work continues.
            Thread thread1 = new Thread(Hq8jxfTsmt);
            thread1.Start();

            return F95gXM2OIX;
        }
    }
}
