/*
 * Creates Windows shell shortcut files for a product's configured shortcuts and records everything
 * it creates so the installer can roll it back. Do walks ShortcutsForCreate, writing each .lnk
 * either to the desktop or to a Programs menu folder built from the product's manufacturer and
 * name. It appends each created file to FileList, plus the menu folder when Do had to create it.
 * Undo reads that same list and deletes files before directories, so a folder is empty when its
 * removal is attempted.
 */
namespace InstInterface.InstallerActions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using IWshRuntimeLibrary;

    public class CreateShortcutsAction : InstallerAction
    {
        /// <summary>
        /// Shared record between Do and Undo: it holds FileInfo entries for written shortcuts and
        /// DirectoryInfo entries only for folders this action created itself.
        /// </summary>
        private readonly List<FileSystemInfo> _FileList = new List<FileSystemInfo>();
        private List<ProductShortcut> _ShortcutsForCreate;

        public override bool Do()
        {
            IWshShell shell = null;
            string linkFile = null;
            string shortcutPath = null;
            string linkPath = null;
            try
            {
                // With no shortcut list there is nothing to create, and that counts as success.
                if (ShortcutsForCreate == null)
                {
                    return true;
                }
                foreach (ProductShortcut shortcut in ShortcutsForCreate)
                {
                    // Destinations other than these two fall through the switch and are skipped
                    // without error.
                    switch (shortcut.Destination)
                    {
                        case ShortcutDestinationEnum.Desktop:
                        {
                            string FolderInDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            shell = (IWshShell) new WshShell();
                            linkFile = FolderInDesktopPath + @"\" + shortcut.Name + ".lnk";
                            IWshShortcut link = (IWshShortcut) shell.CreateShortcut(linkFile);
                            link.TargetPath = shortcut.TargetPath;
                            // In the shell shortcut model, 1 opens the target in a normal window.
                            link.WindowStyle = 1;
                            link.IconLocation = shortcut.IconLocation;
                            // The target's own folder becomes the working directory, so a target
                            // of C:\App\app.exe starts in C:\App.
                            link.WorkingDirectory = Path.GetDirectoryName(shortcut.TargetPath);
                            link.Save();
                            // The file is recorded only after Save returns, so Undo removes only
                            // shortcuts that were actually written.
                            this.FileList.Add(new FileInfo(linkFile));
                            break;
                        }
                        case ShortcutDestinationEnum.ProgramsMenu:
                            shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + @"\" + this.Product.ProductDescription.Manufacturer + @"\" + base.Product.ProductDescription.Name + @"\";
                            // A folder that already existed is not recorded, so Undo leaves it in
                            // place.
                            if (!Directory.Exists(shortcutPath))
                            {
                                Directory.CreateDirectory(shortcutPath);
                                this._FileList.Add(new DirectoryInfo(shortcutPath));
                            }
                            shell = (IWshShell) new WshShellClass();
                            linkPath = shortcutPath + @"\" + shortcut.Name + ".lnk";
                            IWshShortcut menu_link = (IWshShortcut) shell.CreateShortcut(linkPath);
                            menu_link.TargetPath = shortcut.TargetPath;
                            menu_link.WindowStyle = 1;
                            menu_link.IconLocation = shortcut.IconLocation;
                            menu_link.WorkingDirectory = Path.GetDirectoryName(shortcut.TargetPath);
                            menu_link.Save();
                            this.FileList.Add(new FileInfo(linkPath));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Entries added to FileList before the failure stay there, which lets a later Undo
                // clean up a partial run.
                Logger.Write("Error in action:" + base.Name + " Exception: " + e, Logger.MessageStatus.Error);
                return false;
            }
            return true;
        }

        public override void Undo()
        {
            foreach (System.IO.FileInfo fi in FileList.OfType<System.IO.FileInfo>())
            {
                try
                {
                    // Each deletion is caught on its own, so one failure does not stop the
                    // remaining files from being removed.
                    System.IO.File.Delete(fi.FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("Error in action:" + base.Name + " Exception: " + e, Logger.MessageStatus.Error);
                }
            }
            // Directory.Delete without recursion fails on a non-empty folder, which is why files
            // are removed first; such a failure is only logged.
            foreach (System.IO.DirectoryInfo di in FileList.OfType<System.IO.DirectoryInfo>())
            {
                try
                {
                    System.IO.Directory.Delete(di.FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("Error in action:" + base.Name + " Exception: " + e, Logger.MessageStatus.Error);
                }
            }
        }

        public override string Name
        {
            get
            {
                return "CreateShortcutsAction.Name";
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see, and can change, exactly what
        /// Undo will delete.
        /// </summary>
        public List<FileSystemInfo> FileList
        {
            get
            {
                return this._FileList;
            }
        }

        /// <summary>
        /// Must be set before Do runs; a null value makes Do return true without creating anything.
        /// </summary>
        public List<ProductShortcut> ShortcutsForCreate
        {
            get
            {
                return this._ShortcutsForCreate;
            }
            set
            {
                this._ShortcutsForCreate = value;
            }
        }
    }
}
