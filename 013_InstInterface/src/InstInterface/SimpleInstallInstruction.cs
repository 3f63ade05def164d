/*
 * Gives derived install instructions a fixed recipe driven by a few protected fields they fill in.
 * Installing registers the product, extracts the archive into a folder named after the product
 * under the install path, and creates an uninstaller from SelfDllName. Uninstalling lists files,
 * removes them and unregisters the product, while updating does nothing. The same fields decide
 * which shortcuts are made and where their icon and target files lie in that product folder, so
 * they must hold their values before these methods are called.
 */
using System;
using System.Collections.Generic;
using InstInterface.InstallerActions;

namespace InstInterface
{
    public abstract class SimpleInstallInstruction : ProductInstallInstructionBase
    {
        /// <summary>
        /// Chooses which shortcuts GetShortcuts builds: Both builds the Desctop and the
        /// ProgramsMenu entries, None builds none.
        /// </summary>
        public enum NeededShortcutsEnum
        {
            None,
            Desctop,
            ProgramsMenu,
            Both
        }

        /// <summary>
        /// Set by a derived instruction and read every time the action and shortcut lists are
        /// built.
        /// </summary>
        protected string SourceArchiveName;
        protected string SelfDllName;
        protected NeededShortcutsEnum NeededShortcuts;
        protected string ShortcutName;
        protected string ShortcutIconFile;
        protected string ShortcutTargetFile;

        protected override List<InstallerAction> InstallActions()
        {
            var lst = new List<InstallerAction>();

           // StartPercent values follow the list order, 0, 10 and 90.
           var r = new RegisterProductAction {StartPercent = (0)};
           // The target folder is InstallPath\Name\; with InstallPath C:\Apps and product Foo that
           // gives C:\Apps\Foo\, the same folder the shortcut paths point into.
           var e = new ExtractFilesAction
                       {
                           StartPercent = 10, NeedRegister = true, ArchivePath = SourceArchiveName,
                           TargetDir = InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\"
                       };
           var c = new CreateUninstallerAction { StartPercent = (90), UninstallDllName = SelfDllName};

            lst.Add(r);
            lst.Add(e);
            lst.Add(c);

            return lst;
        }

        protected override List<InstallerAction> UninstallActions()
        {
            var lst = new List<InstallerAction>();

            var g = new GetFileListAction {StartPercent = 0};
            // rf is handed g's PathList while the list is being built, before g has run; keeping
            // the order g, rf, u puts listing before removal and unregistering last.
            var rf = new RemoveFilesAction {StartPercent = 10, PathList = g.PathList};
            var u = new UnregisterProductAction {StartPercent = 90};

            lst.Add(g);
            lst.Add(rf);
            lst.Add(u);

            return lst;
        }

        protected override List<ProductShortcut> GetShortcuts()
        {
            var result = new List<ProductShortcut>();

            // Two separate ifs, so Both passes each and yields two entries, while None yields an
            // empty list.
            if (NeededShortcuts == NeededShortcutsEnum.Both || NeededShortcuts == NeededShortcutsEnum.Desctop)
                {
                    // A null or empty ShortcutName falls back to the product name; icon and target
                    // files are joined onto the product folder, so C:\Apps, Foo and app.exe give
                    // C:\Apps\Foo\app.exe.
                    var ps = new ProductShortcut
                                 {
                                     Destination = ShortcutDestinationEnum.Desctop,
                                     Name = String.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                                     IconLocation =
                                         InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" +
                                         ShortcutIconFile,
                                     TargetPath =
                                         InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" +
                                         ShortcutTargetFile
                                 };
                    result.Add(ps);
                }

                if (NeededShortcuts == NeededShortcutsEnum.Both ||
                    NeededShortcuts == NeededShortcutsEnum.ProgramsMenu)
                {
                    // Built from the same fields as the desktop entry; only Destination differs.
                    var ps = new ProductShortcut
                                 {
                                     Destination = ShortcutDestinationEnum.ProgramsMenu,
                                     Name = String.IsNullOrEmpty(ShortcutName) ? ProductDescription.Name : ShortcutName,
                                     IconLocation =
                                         InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" +
                                         ShortcutIconFile,
                                     TargetPath =
                                         InstructionProcessor.InstallPath + @"\" + ProductDescription.Name + @"\" +
                                         ShortcutTargetFile
                                 };
                    result.Add(ps);
                }
                return result;
            }

        protected override List<InstallerAction> UpdateActions()
        {
            // Updating through this class runs no actions.
            return new List<InstallerAction>();
        }

    }
}
