/*
 * Deletes every file and then every directory named in PathList as one installer step, logging
 * failures as warnings instead of stopping. Progress advances across the file deletions only, and
 * the step always finishes by reporting EndPercent. Do always returns true, and Undo does nothing,
 * so deletions are not reversed.
 */
namespace InstInterface.InstallerActions
{
    using System.Collections.Generic;
    using System;
    using System.IO;
    
    public class RemoveFilesAction : InstallerAction
    {
        #region Private Fields
        private int currentPercent;
        private List<FileSystemInfo> pathList;
		#endregion
		
		public override string Name
		{
            get{return "Remove Files";}
		}

        public List<FileSystemInfo> PathList
        {
            get { return this.pathList; }
            set { this.pathList = value; }
        }

        #region Overrides/Protected Methods

        public override bool Do()
        {
            // Delete the files first.
            if (this.PathList != null && this.PathList.Count > 0)
            {
                this.currentPercent = this.StartPercent;

                List<FileInfo> files =
                    new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(this.PathList.FindAll(p => p is FileInfo)));

                for (int index = 0; index < files.Count; index++)
                {
                    try
                    {
                        File.Delete(
                            files[index].FullName);
                    }
                    catch (Exception exception)
                    {
                        Logger.Write(
                            "Exception thrown during " + this.Name + ": " + exception,
                            Logger.MessageStatus.Warning);
                    }

                    // Spreads progress linearly from StartPercent at the first file to EndPercent
                    // at the last; e.g. Start 10, End 50 and 5 files give 10, 20, 30, 40, 50. The
                    // Max guard keeps a single file from dividing by zero, leaving it at
                    // StartPercent.
                    this.currentPercent =
                        (int)(this.StartPercent
                        + (
                              (double)((this.EndPercent - this.StartPercent) * index)
                              / (double)Math.Max(files.Count - 1, 1)));

                    this.Processor.ReportProgress(
                        "Deleting " + Path.GetFileName(files[index].Name),
                        this.currentPercent,
                        true);
                }

                List<DirectoryInfo> paths =
                    new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(this.PathList.FindAll(p => p is DirectoryInfo)));

                // Orders directories by path depth, deepest first, counting backslash-separated
                // segments, so children are removed before their parents; Directory.Delete without
                // recursion fails on a non-empty directory.
                paths.Sort(
                    (p1, p2) => p2.FullName.Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length
                                - p1.FullName.Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length);

                for (int index = 0; index < paths.Count; index++)
                {
                    try
                    {
                        Directory.Delete(
                            paths[index].
                                FullName);
                    }
                    catch (Exception exception)
                    {
                        Logger.Write(
                            "Exception thrown during " + this.Name + ": " + exception, 
                            Logger.MessageStatus.Warning);
                    }
                }

                this.Processor.ReportProgress(this.Name, this.EndPercent, true);
            }

            return true;
        }

        public override void Undo()
        {
            // NOOP
        }

        #endregion Overrides/Protected Methods
    }
}
