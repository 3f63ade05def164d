/*
 * Deletes a caller-supplied list of files and directories as one installer step, logging each
 * failure as a warning instead of stopping. The list is set through PathList before Do runs. Do
 * splits the list into files and directories and deletes every file while reporting progress
 * between StartPercent and EndPercent. It then deletes the directories, those whose paths split
 * into more segments first. Undo does nothing, so removed items are not restored.
 */
using System;
using AdvancedInstaller.InstInstructions;
using System.Collections.Generic;
using System.IO;
using DotNet4Replacement;

namespace InstInterface.InstallerActions
{
    public class RemoveFilesAction : InstallerAction
    {
        #region Constructor

        public RemoveFilesAction()
        {
        }

        #endregion

        #region InstallerAction Members

        public override string Name
        {
            get { return "rfa_name"; }
        }

        public override bool Do()
        {
            const string PROGRESS_MESSAGE = "rfa_progressMsg";

            // A null list and an empty list both succeed, but only the empty case first resets the
            // tracked percentage to StartPercent.
            if (m_pathList == null)
                return true;

            m_percentage = StartPercent;

            if (m_pathList.Count == 0)
                return true;

            // Entries that are neither FileInfo nor DirectoryInfo match neither filter and are
            // skipped.
            List<FileInfo> fileList = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(m_pathList
                .FindAll(new Predicate<FileSystemInfo>(p => p is FileInfo))));

            List<DirectoryInfo> dirList = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(m_pathList
                .FindAll(new Predicate<FileSystemInfo>(p => p is DirectoryInfo))));

            for (int i = 0; i < fileList.Count; ++i)
            {
                try
                {
                    File.Delete(fileList[i].FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("exceptionMsgLabel" + Name + "exceptionMsgLabel2" + e,
                                 Logger.MessageStatus.Warning);
                }

                // Progress rises linearly so the last file reaches EndPercent. With StartPercent
                // 10, EndPercent 50 and five files, i=0 gives 10 and i=4 gives 10+160/4=50. A
                // single file uses divisor 1 and stays at StartPercent.
                m_percentage = (int)(StartPercent + (double)((EndPercent - StartPercent) * i) /
                                     (fileList.Count > 1 ? fileList.Count - 1 : 1));

                Processor.ReportProgress(PROGRESS_MESSAGE + Path.GetFileName(fileList[i].Name), m_percentage, true);
            }

            // Sorts by descending count of non-empty segments left after splitting each full path
            // on the listed separators, so a path with more segments is deleted before one with
            // fewer.
            dirList.Sort(
                delegate(DirectoryInfo p1, DirectoryInfo p2) {
                    return p2.FullName.Split(new string[] { "0pFGnnFEEsCsH6kjz83k", "vEmEmasT9MJiWFNQdldc",
                        "Qx7mTnB2wLk9RfZcVa4E", "Hd3sPq8YuJ6nGe1KoX5r" },
                        StringSplitOptions.RemoveEmptyEntries).Length -
                           
                           p1.FullName.Split(new string[] { "0pFGnnFEEsCsH6kjz83k", "vEmEmasT9MJiWFNQdldc",
                        "Qx7mTnB2wLk9RfZcVa4E", "Hd3sPq8YuJ6nGe1KoX5r" },
                        StringSplitOptions.RemoveEmptyEntries).Length;
                });

            for (int i = 0; i < dirList.Count; ++i)
                try
                {
                    // This is a non-recursive delete, so a directory that still holds entries
                    // throws and is only logged.
                    Directory.Delete(dirList[i].FullName);
                }
                catch (Exception e)
                {
                    Logger.Write("exceptionMsgLabel" + Name + "exceptionMsgLabel2" + e,
                                 Logger.MessageStatus.Warning);
                }

            // Do reports EndPercent and returns true even when some deletions failed.
            Processor.ReportProgress("wauciv_afterRemovedFilesAndFolders", EndPercent, true);
            return true;
        }

        public override void Undo()
        {
        }

        #endregion

        #region Public Members

        public List<FileSystemInfo> PathList
        {
            get { return m_pathList; }
            set { m_pathList = value; }
        }

        #endregion

        #region Private Members

        private int m_percentage;
        private List<FileSystemInfo> m_pathList = null;

        #endregion

    }
}
