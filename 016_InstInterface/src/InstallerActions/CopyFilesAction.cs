/*
 * Copies a set of files from SourceDir into TargetDir, creating any missing folders first, and can
 * undo that copy. Do walks RelativePathList twice, folders then files, and then copies
 * WithRenameList entries under new names, reporting progress between StartPercent and EndPercent.
 * Each folder it creates and each file it copies is added to PathList, which Undo later uses as
 * its list of what to delete. Files are registered after a successful copy when NeedRegister is
 * set, and unregistered in Undo only if that copy finished.
 */
#region Using
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#endregion

namespace InstInterface.InstallerActions
{
	/// <summary>
			/// Summary description for CopyFilesAction.
			/// </summary>
			public class CopyFilesAction : InstallerAction
	{
		#region Nested type: FileWithRename

		/// <summary>
		/// Pairs a source entry with the file name it should get in TargetDir; Do copies a pair
		/// only when FileInfo holds a FileInfo.
		/// </summary>
		public class FileWithRename
		{
			#region Members

			private FileSystemInfo fileInfo;
			private string newName;

			#endregion

			#region Fields

			public FileSystemInfo FileInfo
			{
				get { return fileInfo; }
				set { fileInfo = value; }
			}

			public string NewName
			{
				get { return newName; }
				set { newName = value; }
			}

			#endregion
		}

		#endregion

		#region Members

		/// <summary>
		/// Last progress value reported, so Undo can count down from where Do stopped.
		/// </summary>
		private int currentPercent;
		/// <summary>
		/// Set only after every copy in Do succeeded; Undo unregisters files only when it is true.
		/// </summary>
		private bool filesCopied;
		/// <summary>
		/// Record of the folders created and files copied by Do; Undo deletes exactly these
		/// entries.
		/// </summary>
		private readonly List<FileSystemInfo> pathList;
		private string sourceDir;
		private List<FileSystemInfo> relativePathList;
		/// <summary>
		/// Entries whose absence from SourceDir is tolerated, matched against copied entries by
		/// Name only.
		/// </summary>
		private List<FileSystemInfo> relativeMissList;
		private List<FileWithRename> withRenameList;
		private string targetDir;
		private bool needRegister;

		#endregion

		#region Construction & Destruction

		#endregion

		#region Fields

		public override string Name
		{
			get { return ("CopyFiles"); }
		}

		public string SourceDir
		{
			get { return sourceDir; }
			set { sourceDir = value; }
		}

		public List<FileSystemInfo> RelativePathList
		{
			get { return relativePathList; }
			set { relativePathList = value; }
		}

		public List<FileSystemInfo> RelativeMissList
		{
			get { return relativeMissList; }
			set { relativeMissList = value; }
		}

		public List<FileWithRename> WithRenameList
		{
			get { return withRenameList; }
			set { withRenameList = value; }
		}

		public string TargetDir
		{
			get { return targetDir; }
			set { targetDir = value; }
		}

		public bool NeedRegister
		{
			get { return needRegister; }
			set { needRegister = value; }
		}

		public List<FileSystemInfo> PathList
		{
			get { return pathList; }
		}

		#endregion

		#region Instance Methods

		public override bool Do()
		{
			string targetFolder;
			// Reset first so a failed run leaves it false.
			filesCopied = false;
			try
			{
				Processor.ReportProgress("File Copy Operation - In Process", StartPercent, true);
				int num = 0;
				// TargetDir is recorded only when created here, so Undo never removes a folder
				// that already existed.
				if (!Directory.Exists(TargetDir))
				{
					Directory.CreateDirectory(TargetDir);
					PathList.Add(new DirectoryInfo(TargetDir));
				}
				// Folders are handled before files so each file's parent folder exists when it is
				// copied.
				foreach (FileSystemInfo relativeFolder in RelativePathList)
				{
					if (!(relativeFolder is DirectoryInfo))
					{
						continue;
					}
					targetFolder = TargetDir + @"\" + relativeFolder;
					// Existing folders are skipped and not recorded, which keeps Undo from
					// deleting them.
					if (Directory.Exists(targetFolder))
					{
						continue;
					}
					Directory.CreateDirectory(targetFolder);
					currentPercent = (int) (StartPercent + num/(double) RelativePathList.Count*(EndPercent - StartPercent));
					Processor.ReportProgress("File Copy Operation - In Process" + targetFolder.Replace(@"\", "").Replace(@"SourceDir\", ""), currentPercent, false);
					PathList.Add(new DirectoryInfo(targetFolder));
				}
				foreach (FileSystemInfo relativeFile in RelativePathList)
				{
					if (!(relativeFile is FileInfo))
					{
						continue;
					}
					string sourceFileName = SourceDir + @"\" + relativeFile;
					string targetFile = TargetDir + @"\" + relativeFile;
					FileSystemInfo info = relativeFile;
					// A file is skipped only when it is both missing and listed in
					// RelativeMissList; any other missing source makes File.Copy throw into the
					// catch below.
					if (!File.Exists(sourceFileName) && RelativeMissList.Find(item => item.Name == info.Name) != null)
					{
						continue;
					}
					// Overwrites an existing target file.
					File.Copy(sourceFileName, targetFile, true);
					currentPercent = (int) (StartPercent + num/(double) RelativePathList.Count*(EndPercent - StartPercent));
					Processor.ReportProgress("File Copy Operation - In Process" + relativeFile.Name.Replace(@"\", "").Replace(@"SourceDir\", ""), currentPercent, false);
					PathList.Add(new FileInfo(targetFile));
				}
				if (WithRenameList != null)
				{
					foreach (CopyFilesAction.FileWithRename renamed in
						from item in WithRenameList.Cast<FileWithRename>()
						where item.FileInfo is FileInfo
						select item)
					{
						string renamedSource = SourceDir + @"\" + renamed.FileInfo;
						string renamedTarget = TargetDir + @"\" + renamed.NewName;
						FileSystemInfo renameInfo = renamed.FileInfo;
						if (!File.Exists(renamedSource) && RelativeMissList.Find(item => item.Name == renameInfo.Name) != null)
						{
							continue;
						}
						File.Copy(renamedSource, renamedTarget, true);
						// Renamed copies always report EndPercent.
						currentPercent = EndPercent;
						Processor.ReportProgress("File Copy Operation - In Process" + renamed.FileInfo.Name.Replace(@"\", "").Replace(@"SourceDir\", ""), currentPercent, false);
						PathList.Add(new FileInfo(renamedTarget));
					}
				}
			}
			catch (Exception exception)
			{
				// Any failure logs the exception, reports an install error and returns false
				// without registering; PathList keeps what was done so far for Undo.
				Logger.Write("Error in Method: " + Name + ". " + exception, Logger.MessageStatus.Error);
				Processor.InstallProcessError("Error in copying files.");
				return false;
			}
			filesCopied = true;
			Processor.ReportProgress("File Copy Operation - Done", EndPercent, true);
			if (NeedRegister)
			{
				// Registers every recorded entry, folders included, with a zero-width progress
				// range at EndPercent.
				return RegisterFiles(PathList, EndPercent, EndPercent);
			}
			return true;
		}

		public override void Undo()
		{
			if (filesCopied)
			{
				UnRegisterFiles(PathList);
			}
			if (PathList == null || PathList.Count == 0)
			{
				return;
			}
			// Progress now runs downward from the last reported value.
			EndPercent = currentPercent;
			List<FileInfo> filesToDelete = new List<FileInfo>(
				PathList.FindAll(item => item is FileInfo).Cast<FileInfo>());
			List<DirectoryInfo> foldersToDelete =
				new List<DirectoryInfo>(
					PathList.FindAll(item => item is DirectoryInfo).Cast<DirectoryInfo>());
			for (int i = 0; i < filesToDelete.Count; i++)
			{
				try
				{
					File.Delete(filesToDelete[i].FullName);
				}
				catch (Exception exception)
				{
					Logger.Write("Error in Method: " + Name + ". " + exception, Logger.MessageStatus.Error);
				}
				// Counts down from EndPercent to StartPercent: with three files, StartPercent 10
				// and EndPercent 50, it reports 50, 30 and then 10.
				currentPercent = (int) (StartPercent + (double) (EndPercent - StartPercent)*(filesToDelete.Count - 1 - i)/Math.Max(filesToDelete.Count - 1, 1));
				Processor.ReportProgress("File Undo - Remove File " + Path.GetFileName(filesToDelete[i].Name) + " Done",
					currentPercent, false);
			}
			// Sorts deeper paths first (more parts when split on backslash and space) so child
			// folders are removed before their parents.
			foldersToDelete.Sort(delegate(DirectoryInfo p1, DirectoryInfo p2)
			{
				return p2.FullName.Split(@"\ ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length -
				       p1.FullName.Split(@"\ ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length;
			});
			for (int j = 0; j < foldersToDelete.Count; j++)
			{
				try
				{
					// This non-recursive delete throws on a folder that is not empty; the error is
					// logged and the loop moves on to the next folder.
					Directory.Delete(foldersToDelete[j].FullName);
				}
				catch (Exception exception2)
				{
					Logger.Write("Error in Method: " + Name + ". " + exception2, Logger.MessageStatus.Error);
				}
			}
			Processor.ReportProgress("File Undo - Done", StartPercent, true);
		}

		#endregion
	}
}
