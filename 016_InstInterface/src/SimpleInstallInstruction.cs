/*
 * An abstract base class that turns the protected settings a subclass fills in into the fixed
 * plans its parent ProductInstallInstructionBase asks for. The install plan registers the product,
 * extracts SourceArchiveName into InstallPath\ProductName\ and then creates an uninstall entry
 * naming SelfDllName. The uninstall plan lists the installed files, removes them and unregisters
 * the product. Shortcut icon and target paths point into the same folder the archive is extracted
 * to, and the update plan is empty.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using InstInterface.InstallerActions;
using InstResources;

namespace InstInterface
{
    public abstract class SimpleInstallInstruction : ProductInstallInstructionBase
    {
        /// <summary>
        /// Arhive name with data. This archive must contain self dll
        /// </summary>
        protected string SourceArchiveName;

        /// <summary>
        /// Self dll name
        /// </summary>
        protected string SelfDllName;

        /// <summary>
        /// What shortcuts should be created
        /// </summary>
        protected NeededShortcutsEnum NeededShortcuts = NeededShortcutsEnum.Both;

        /// <summary>
        /// When null or empty, each shortcut is named after ProductDescription.Name instead.
        /// </summary>
        protected string ShortcutName;

        /// <summary>
        /// A file name relative to the install folder; it is appended to InstallPath\ProductName\
        /// to form IconLocation.
        /// </summary>
        protected string ShortcutIconFile;

        /// <summary>
        /// Also relative to the install folder; for example "app.exe" with InstallPath "C:\Apps"
        /// and product "Foo" gives "C:\Apps\Foo\app.exe".
        /// </summary>
        protected string ShortcutTargetFile;

        /// <summary>
        /// GetShortcuts builds a desktop shortcut for Desctop or Both, a programs-menu shortcut for
        /// ProgramsMenu or Both, and none for None.
        /// </summary>
        public enum NeededShortcutsEnum { None, Desctop, ProgramsMenu, Both }

        /// <summary>
        /// Installation actions generator
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<InstallerAction> InstallActions()
        {
            var actionsCollection = new List<InstallerAction>();
            // Task 1. Prepare
            var prepareAction = new RegisterProductAction
            {
                StartPercent = 0
            };
            // Task 2. Extract files
            var extractAction = new ExtractFilesAction
            {
                StartPercent = 10,
                NeedRegister = true,
                ArchivePath = SourceArchiveName,
                TargetDir = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\"
            };
            // Task 3. Create uninstallation register entry
            var createUninstallerAcntion = new CreateUninstallerAction
            {
                StartPercent = 90,
                UninstallDllName = SelfDllName
            };
            // The actions are added in this order, so their StartPercent values 0, 10 and 90 rise
            // with the list. Registration comes before extraction, and the uninstaller entry comes
            // last.
            actionsCollection.Add(prepareAction);
            actionsCollection.Add(extractAction);
            actionsCollection.Add(createUninstallerAcntion);

            return actionsCollection;
        }

        /// <summary>
        /// Uninstallation actions generator
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<InstallerAction> UninstallActions()
        {
            var actionsCollection = new List<InstallerAction>();
            // Task 1. Get file list
            var fileListAction = new GetFileListAction
            {
                StartPercent = 0
            };
            // Task 2. Remove files
            var removeFilesAction = new RemoveFilesAction
            {
                StartPercent = 10,
                PathList = fileListAction.PathList
            };
            // Task 3. Unregister product
            var prepareAction = new UnregisterProductAction
            {
                StartPercent = 90
            };
            // The remove action takes its PathList from this action when it is built, so the
            // file-list action is put first.
            actionsCollection.Add(fileListAction);
            actionsCollection.Add(removeFilesAction);
            actionsCollection.Add(prepareAction);

            return actionsCollection;
        }

        /// <summary>
        /// Shortcuts generator
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<ProductShortcut> GetShortcuts()
        {
            var result = new List<ProductShortcut>();

            // With the default Both, two shortcuts are made that differ only in Destination.
            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.Desctop)
            {
                // The name, icon and target are built exactly as for the programs-menu shortcut
                // below, using the same folder as the extraction TargetDir.
                var desktopShortcut = new ProductShortcut
                {
                    Destination = ShortcutDestinationEnum.Desctop,
                    Name = string.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                    IconLocation = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutIconFile,
                    TargetPath = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutTargetFile
                };
                result.Add(desktopShortcut);
            }
            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.ProgramsMenu)
            {
                var progMenuShortcut = new ProductShortcut()
                {
                    Destination = ShortcutDestinationEnum.ProgramsMenu,
                    Name = string.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                    IconLocation = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutIconFile,
                    TargetPath = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" + ShortcutTargetFile
                };
                result.Add(progMenuShortcut);
            }

            // Empty when NeededShortcuts is None.
            return result;
        }

        /// <summary>
        /// Update actions generator
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override List<InstallerAction> UpdateActions()
        {
            // No update steps are defined, so an update runs no actions.
            return new List<InstallerAction>();
        }
    }
}
