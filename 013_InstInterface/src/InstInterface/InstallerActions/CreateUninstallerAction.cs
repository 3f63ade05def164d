/*
 * Builds the product's uninstaller by loading four steps into one composite action and running
 * them in order. The steps unpack the uninstaller archive, write an uninstall-mode settings file,
 * copy Uninstall.exe up one folder, and register the settings file and that copy. Undo is handed
 * to the same composite.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using InstHost;

namespace InstInterface.InstallerActions
{
    public class CreateUninstallerAction : InstallerAction
    {
        /// <summary>
        /// Kept as a field so that Undo reaches the same composite, and the steps it was given,
        /// that the last Do ran.
        /// </summary>
        readonly CompositeAction com = new CompositeAction();

        public override string Name { get; } = "CreateUninstallerAction";

        string uninstallResourceName;
        public string UninstallResourceName
        {
            get { return uninstallResourceName; }
            set { uninstallResourceName = value; }
        }

        string uninstallDllName;
        public string UninstallDllName
        {
            get { return uninstallDllName; }
            set { uninstallDllName = value; }
        }

        public override bool Do()
        {
            // The folders go install path, product name, locale, version, ending in a backslash;
            // e.g. C:\Prog, App, ru, 1.0 gives C:\Prog\App\ru\1.0\.
            string path = string.Format(@"{0}\{2}\{1}\{3}\",
                Processor.InstallPath,
                Product.ProductDescription.Locale,
                Product.ProductDescription.Name,
                Product.ProductDescription.Version);

            //// Выгрузка файла деинсталлятора
            var er = new ExtractFilesAction();
            {
                er.ArchiveResource = UninstallResourceName;
                er.NeedRegister = true;
                // The archive is unpacked into this subfolder, where the copy step expects to find
                // Uninstall.exe.
                er.TargetDir = path + "unInstall";
            }

            //// Custom
            string uninsSettingsPath = path + "Settings.xml";
            var task = new CustomAction() { CustomName = "CreateUninstallSettings" };
            {
                task.StartPercent = 80;
                task.DoFunc = delegate
                {
                    AppSettings settings = new AppSettings();
                    {
                        settings.Uninstall = true;
                        settings.DefaultSelected = Product.ProductDescription.Name;
                    }
                    // A failed save throws instead of returning false, so the error names the file
                    // that could not be written.
                    if (!settings.Save(uninsSettingsPath))
                    {
                        throw new Exception(string.Format("Can not write settings file:{0}", uninsSettingsPath));
                    }

                    return true;
                };

                task.UndoFunc = delegate
                {
                    // Delete errors are swallowed so undo goes on even when the file was never
                    // written.
                    try
                    {
                        File.Delete(uninsSettingsPath);
                    }
                    catch
                    {
                    }
                };
            }

            //// copy uninstaller exe
            var cf = new CopyFileAction();
            {
                cf.FilePath = path + @"unInstall\Uninstall.exe";
                cf.CopyFilePath = path + "Uninstall.exe";
            }

            //// Регистрация ссылки на эскз деинсталлятора
            var rf = new RegisterFilesAction();
            {
                rf.StartPercent = 90;
                // Both files are produced by earlier steps, so this step is added last.
                rf.FileList = new List<FileSystemInfo>() { new FileInfo(uninsSettingsPath), new FileInfo(path + "Uninstall.exe") };
            }

            //// Общие события
            this.com.Product = Product;
            this.com.Processor = Processor;
            this.com.StartPercent = StartPercent;
            this.com.EndPercent = EndPercent;

            // Cleared first because the composite is a field; without this, a second Do would add
            // these steps again on top of the old ones.
            com.Actions.Clear();
            com.Actions.Add(er);
            com.Actions.Add(task);
            com.Actions.Add(cf);
            com.Actions.Add(rf);

            return com.Do();
        }

        public override void Undo()
        {
            com.Undo();
        }
    }
}
