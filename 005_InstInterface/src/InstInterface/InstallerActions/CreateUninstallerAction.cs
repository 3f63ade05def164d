/*
 * Sets up an uninstaller under the product's install folder in four steps: extract the uninstall
 * archive resource into an Uninstall subfolder, write an uninstall settings file, copy a file, and
 * register files. Every Do call rebuilds these steps into one composite action that takes this
 * action's product, processor and percent range, and Undo hands off to that same composite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DotNet4Replacement;
using InstInterface;
using InstInterface.InstallerActions;
using System.Windows.Forms;
using InstHost;

namespace InstInterface.InstallerActions
{
    public class CreateUninstallerAction : InstallerAction
    {
        /// <summary>
        /// Kept in a field so that Undo can reach the steps built by the last Do.
        /// </summary>
        private readonly CompositeAction mainAction = new CompositeAction();

        public override string Name
        {
            get
            {
                return ("Creating uninstaller");
            }
        }

        public string UninstallResourceName
        {
            get { return this.uninstallResourceName; }
            set { this.uninstallResourceName = value; }
        }
        private string uninstallResourceName;

        public string UninstallDllName
        {
            get { return this.uninstallDllName; }
            set { this.uninstallDllName = value; }
        }
        string uninstallDllName;

        public override bool Do()
        {
            // The path is InstallPath\Locale\Name\Version; for example, C:\Apps with locale en,
            // name Foo and version 2.1 gives C:\Apps\en\Foo\2.1.
            string installPath = string.Format("{0}\\{1}\\{2}\\{3}", Processor.InstallPath, Product.ProductDescription.Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);

            ExtractFilesAction extrUninsAction = new ExtractFilesAction();
            extrUninsAction.ArchiveResource = this.UninstallResourceName;
            extrUninsAction.NeedRegister = true;
            extrUninsAction.TargetDir = installPath + "\\" + "Uninstall";

            string uninsSettingsPath = installPath + "\\" + "UninstallSettings.ini";

            CustomAction createAetAction = new CustomAction() {
                CustomName = "Creating temp settings",
                StartPercent = 80,
                DoFunc = delegate() {
                    InstHost.AppSettings appSettings = new AppSettings() { Uninstall = true, DefaultSelected = Product.ProductDescription.Name };
                    // A failed save throws instead of returning false, so the failure carries the
                    // file path in its message.
                    if (!appSettings.Save(uninsSettingsPath))
                        throw new Exception(string.Format("Unable to create temp settings file {0}", uninsSettingsPath));
                    return true;
                },
                UndoFunc = delegate {
                    // Deletion errors are swallowed so that undoing this step does not throw, for
                    // example when the file was never written.
                    try {
                        File.Delete(uninsSettingsPath);
                    }
                    catch { }
                }
            };

            CopyFileAction copyFileAction = new CopyFileAction();
            copyFileAction.FilePath = installPath + "\\" + "Uninstall.dat";
            copyFileAction.CopyFilePath = installPath + "\\" + "AppExtract.ini";

            // Registers the settings file written above and the AppExtract.ini path used by the
            // copy step.
            RegisterFilesAction registerFilesAction = new RegisterFilesAction() { StartPercent = 90, FileList = new List<FileSystemInfo>(new FileInfo[] { 
                    new FileInfo(uninsSettingsPath), new FileInfo(installPath + "\\" + "AppExtract.ini")
                }) };

            this.mainAction.Product = (IProductInstallInstruction)Product;
            this.mainAction.Processor = this.Processor;
            this.mainAction.StartPercent = StartPercent;
            this.mainAction.EndPercent = EndPercent;
            // Clearing first keeps a repeated Do from adding a second set of steps after the ones
            // from an earlier call.
            this.mainAction.Actions.Clear();

            this.mainAction.Actions.Add(extrUninsAction);
            this.mainAction.Actions.Add(createAetAction);
            this.mainAction.Actions.Add(copyFileAction);
            this.mainAction.Actions.Add(registerFilesAction);
            return this.mainAction.Do();
        }

        public override void Undo()
        {
            mainAction.Undo();
        }
    }
}
