using System;
using System.Collections.Generic;
using System.IO;

namespace InstInterface.InstallerActions {
	/// <summary>
	/// Does file removal as a separate step in an installation.
	/// </summary>
	public class RemoveFilesAction : InstallerAction {
		private int progress = 0;
		private List<FileSystemInfo> list;
		/// <summary>
		/// This action's friendly name.
		/// </summary>
		public override string Name {
			get { return "Removing files and folders"; }
		}
		/// <summary>
		/// The absolute paths to remove.
		/// </summary>
		public List<FileSystemInfo> PathList {
			get { return list; }
			set { list = value; }
		}

		/// <summary>
		/// Removes the specified paths.
		/// </summary>
		/// <returns>Always true.</returns>
		public override bool Do() {
			if (PathList != null) {
				if (PathList.Count > 0) {
					progress = StartPercent;
					List<FileInfo> files = new List<FileInfo>(
						DotNet4Replacement.Linq.Cast<FileInfo>(PathList.FindAll(p => p is FileInfo)));
					List<DirectoryInfo> dirs = new List<DirectoryInfo>(
						DotNet4Replacement.Linq.Cast<DirectoryInfo>(PathList.FindAll(p => p is DirectoryInfo)));

					// Files are deleted before folders because the folder pass uses a
					// non-recursive delete, which only succeeds on folders that are already empty.
					for (int i = 0; i < files.Count; i++) {
						try {
							File.Delete(files[i].FullName);
						}
						catch (Exception e) {
							// A failed delete is logged and skipped so the remaining files are
							// still attempted.
							Logger.Write("Warning: Installer action " + Name + " could not delete file : " + e, Logger.MessageStatus.Warning);
						}
						// Progress spreads evenly so the last file lands on EndPercent. For
						// example, Start 10, End 50 and 5 files give 30 at i=2. Math.Max keeps a
						// single file from dividing by zero.
						progress = (int)(StartPercent + (double)((EndPercent - StartPercent) * i) / Math.Max(1, files.Count - 1));
						Processor.ReportProgress("Removing file: " + Path.GetFileName(files[i].Name), progress, true);
					}

					// clear each directory in order, deepest first
					dirs.Sort((p1, p2) => p2.FullName.Split(new string[] { "/", @"\", "//", @"\\" }, StringSplitOptions.RemoveEmptyEntries).Length - p1.FullName.Split(new string[] { "/", @"\", "//", @"\\" }, StringSplitOptions.RemoveEmptyEntries).Length);

					// Folders are sorted deepest first by path segment count, so children are
					// emptied and removed before their parents.
					for (int i = 0; i < dirs.Count; i++) {
						try {
							Directory.Delete(dirs[i].FullName);
						}
						catch (Exception e) {
							// Folders that are still non-empty or missing fail here, are logged,
							// and are left in place.
							Logger.Write("Warning: Installer action " + Name + " could not delete directory : " + e, Logger.MessageStatus.Warning);
						}
					}
					Processor.ReportProgress("Removed files and folders", EndPercent, true);
				}
			}
			return true;
		}
		/// <summary>
		/// This method is currently non-functional.
		/// </summary>
		public override void Undo() {
			return;
		}
	}
}
