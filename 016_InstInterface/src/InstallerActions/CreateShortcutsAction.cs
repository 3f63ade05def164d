/*
 * Creates Windows shortcut (.lnk) files through the WSH COM shell for each entry in
 * ShortcutsForCreate, either on the desktop or in a Manufacturer\ProductName folder under the
 * Start menu Programs folder. Every shortcut written and every folder this action creates is
 * recorded in FileList, which is what Undo later walks to remove them. Do stops at the first
 * exception, logs it and returns false, and FileList keeps whatever was created before the
 * failure. Undo therefore works from that partial list as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InstInterface.InstallerActions
{
    public class CreateShortcutsAction : InstallerAction
    {
        #region fields

        /// <summary>
        /// Shared by Do and Undo; it is never cleared, so entries accumulate if Do runs more than
        /// once.
        /// </summary>
        private readonly List<FileSystemInfo> _fileList = new List<FileSystemInfo>();
        private List<ProductShortcut> _shortcutsForCreate;

        #endregion

        /// <summary>
        /// Имя действия
        /// </summary>
        public override string Name
        {
            get { return "CreateShortcutsAction"; }
        }

        /// <summary>
        /// Списко файлов \ папок, созданных ярлыков.
        /// </summary>
        public List<FileSystemInfo> FileList
        {
            get { return _fileList; }
        }

        /// <summary>
        /// Список на создание ярлыков.
        /// </summary>
        public List<ProductShortcut> ShortcutsForCreate
        {
            get { return _shortcutsForCreate; }
            set { _shortcutsForCreate = value; }
        }

        /// <summary>
        /// Выполняет действие установки
        /// </summary>
        /// <returns>True при успешной установке иначе False.</returns>
        public override bool Do()
        {

            try
            {
                // A null list means there is nothing to create, which counts as success rather
                // than failure.
                if (ShortcutsForCreate == null) return true;
                foreach (ProductShortcut productShortcut in ShortcutsForCreate)
                {
                    if (productShortcut.Destination == ShortcutDestinationEnum.Desktop)
                    {
                        // For a shortcut named "App" this gives the desktop folder path followed
                        // by \App.lnk.
                        string desktopPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.Desktop) +
                            @"\" + productShortcut.Name + ".lnk";
                        IWshRuntimeLibrary.IWshShell shell = new IWshRuntimeLibrary.WshShellClass();
                        IWshRuntimeLibrary.IWshShortcut link =
                            (IWshRuntimeLibrary.IWshShortcut)
                            shell.CreateShortcut(desktopPath);
                        link.TargetPath = productShortcut.TargetPath;
                        link.WindowStyle = 1;
                        link.IconLocation = productShortcut.IconLocation;
                        // The working directory is the folder that contains the target, so the
                        // program starts next to its own files.
                        link.WorkingDirectory =
                            Path.GetDirectoryName(productShortcut.TargetPath);
                        link.Save();
                        // The file is recorded only after Save succeeds, so Undo never tries to
                        // delete a shortcut that was not written.
                        FileList.Add(new FileInfo(desktopPath));
                    }
                    else if (productShortcut.Destination ==
                             ShortcutDestinationEnum.ProgramsMenu)
                    {
                        string programsMenuPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                        // Product must implement IProductInstallInstruction; otherwise the cast
                        // yields null and the resulting exception is caught below, making Do
                        // return false.
                        programsMenuPath +=
                            @"\" + (Product as IProductInstallInstruction).ProductDescription.Manufacturer + @"\" +
                            (Product as IProductInstallInstruction).ProductDescription.Name + @"\";
                        // The folder is recorded only when this action creates it, so Undo never
                        // removes a folder that already existed. If the manufacturer folder is
                        // also new, CreateDirectory makes it too, but only the innermost product
                        // folder is recorded.
                        if (!Directory.Exists(programsMenuPath))
                        {
                            Directory.CreateDirectory(programsMenuPath);
                            FileList.Add(new DirectoryInfo(programsMenuPath));
                        }
                        IWshRuntimeLibrary.WshShell shell =
                            new IWshRuntimeLibrary.WshShellClass();
                        programsMenuPath +=
                            @"\" + productShortcut.Name + ".lnk";
                        IWshRuntimeLibrary.IWshShortcut link =
                            (IWshRuntimeLibrary.IWshShortcut)
                            shell.CreateShortcut(programsMenuPath);
                        link.TargetPath = productShortcut.TargetPath;
                        link.WindowStyle = 1;
                        link.IconLocation = productShortcut.IconLocation;
                        link.WorkingDirectory =
                            Path.GetDirectoryName(
                            productShortcut.TargetPath);
                        link.Save();
                        FileList.Add(new FileInfo(programsMenuPath));
                    }
                }
            }
            catch (Exception exp)
            {
                // The exception is logged instead of thrown, so the caller sees failure only
                // through the false result.
                Logger.Write("Ошибка в " + Name + ": " + exp,
                             Logger.MessageStatus.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Откатывает действие.
        /// </summary>
        public override void Undo()
        {
            // OfType splits FileList into files and directories, so each group can be deleted with
            // the matching API.
            foreach (FileInfo file in FileList.OfType<FileInfo>())
            {
                try
                {
                    // Each deletion has its own try block, so one failure is logged and the
                    // remaining items are still removed.
                    File.Delete(file.FullName);
                }
                catch (Exception exp)
                {
                    Logger.Write(@"Ошибка в " + Name + ": " + exp,
                                 Logger.MessageStatus.Error);
                }
            }
            // Directories are handled after the files because Directory.Delete without the
            // recursive flag throws on a folder that still contains shortcuts.
            foreach (DirectoryInfo directory in FileList.OfType<DirectoryInfo>())
            {
                try
                {
                    Directory.Delete(directory.FullName);
                }
                catch (Exception exp)
                {
                    Logger.Write(@"Ошибка в " + Name + ": " + exp,
                                 Logger.MessageStatus.Error);
                }
            }
        }
    }
}
