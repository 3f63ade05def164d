/*
 * Supplies a fixed install plan for a product that ships as a single archive. Install registers
 * the product, extracts the archive into the product's own folder under the install path, then
 * creates an uninstaller. Uninstall collects the file list, removes those files and unregisters
 * the product, and update does nothing. Derived classes only set the protected fields, which pick
 * the archive, the uninstaller DLL and which shortcuts are built.
 */
using System;
using System.Collections.Generic;
using InstInterface.InstallerActions;

namespace InstInterface
{
    public abstract class SimpleInstallInstruction : ProductInstallInstructionBase
    {
        /// <summary>
        /// Выполняем действия установки. 
        /// </summary>
        /// <returns>Набор действий, которые необходимо выполнить для установки продукта.</returns>
        protected override List<InstallerAction> InstallActions()
        {
            List<InstallerAction> lstActions = new List<InstallerAction>();

            // StartPercent values 0, 10 and 90 give the point on the progress scale where each
            // step begins, so they must stay ascending in list order.
            RegisterProductAction actionRegisterProduct = new RegisterProductAction { StartPercent = 0 };
            // The target is InstallPath, then the product name, then a trailing backslash, e.g.
            // "C:\Programs" and "App" give "C:\Programs\App\".
            ExtractFilesAction actionExtractFiles = new ExtractFilesAction { StartPercent = 10, NeedRegister = true, ArchivePath = SourceArchiveName, TargetDir = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" };
            CreateUninstallerAction actionCreateUninstaller = new CreateUninstallerAction { StartPercent = 90, UninstallDllName = SelfDllName };

            lstActions.Add(actionRegisterProduct);
            lstActions.Add(actionExtractFiles);
            lstActions.Add(actionCreateUninstaller);

            return lstActions;
        }

        /// <summary>
        /// Left unassigned in this class; whatever a derived class stores here becomes ArchivePath.
        /// </summary>
        protected string SourceArchiveName;

        /// <summary>
        /// Passed to the uninstaller step as UninstallDllName.
        /// </summary>
        protected string SelfDllName;

        /// <summary>
        /// Выполняем действия удаления. 
        /// </summary>
        /// <returns>Набор действий, которые необходимо выполнить для удаления продукта.</returns>
        protected override List<InstallerAction> UninstallActions()
        {
            List<InstallerAction> lstActions = new List<InstallerAction>();

            GetFileListAction actionGetFileList = new GetFileListAction { StartPercent = 0 };
            // RemoveFilesAction is given GetFileList's PathList at construction, and the list
            // keeps GetFileList ahead of it.
            RemoveFilesAction actionRemoveFiles = new RemoveFilesAction { StartPercent = 10, PathList = actionGetFileList.PathList };
            UnregisterProductAction actionUnregisterProduct = new UnregisterProductAction { StartPercent = 90 };

            lstActions.Add(actionGetFileList);
            lstActions.Add(actionRemoveFiles);
            lstActions.Add(actionUnregisterProduct);

            return lstActions;
        }

        /// <summary>
        /// Ярлыки, необходимые для запуска продукта
        /// </summary>
        /// <returns>Набор описаний шорткатов, которые будут созданы после установки продукта.</returns>
        protected override List<ProductShortcut> GetShortcuts()
        {
            List<ProductShortcut> lstShortcuts = new List<ProductShortcut>();

            // Both passes this check and the one below, giving two shortcuts; None passes neither
            // and returns an empty list.
            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.Desctop)
            {
                ProductShortcut shortcutDesc = new ProductShortcut();
                shortcutDesc.Destination = ShortcutDestinationEnum.Desctop;
                // A null or empty ShortcutName falls back to the product name.
                shortcutDesc.Name = String.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName;
                shortcutDesc.IconLocation = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutIconFile;
                // Built like the extract target, e.g. "C:\Programs", "App" and "app.exe" give
                // "C:\Programs\App\app.exe".
                shortcutDesc.TargetPath = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutTargetFile;

                lstShortcuts.Add(shortcutDesc);
            }

            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.ProgramsMenu)
            {
                ProductShortcut shortcutMenu = new ProductShortcut();
                shortcutMenu.Destination = ShortcutDestinationEnum.ProgramsMenu;
                shortcutMenu.Name = String.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName;
                shortcutMenu.IconLocation = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutIconFile;
                shortcutMenu.TargetPath = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutTargetFile;

                lstShortcuts.Add(shortcutMenu);
            }

            return lstShortcuts;
        }

        /// <summary>
        /// Устанавливаемые продукты не обновляются
        /// </summary>
        protected override List<InstallerAction> UpdateActions() { return new List<InstallerAction>(); }


        public enum NeededShortcutsEnum { None, Desctop, ProgramsMenu, Both }

        /// <summary>
        /// Read only by GetShortcuts; its default value is None, so no shortcuts are made unless a
        /// derived class sets it.
        /// </summary>
        protected NeededShortcutsEnum NeededShortcuts;

        protected string ShortcutName;
        protected string ShortcutIconFile;
        protected string ShortcutTargetFile;
    }
}
