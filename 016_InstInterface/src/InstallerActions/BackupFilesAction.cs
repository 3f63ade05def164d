/*
 * Before the installation overwrites or deletes resources, this action copies each listed file
 * into a mirror of its path under BackupDirectory and creates a matching folder for each listed
 * directory. Every successful copy or folder is recorded in a history list. Do fills that history
 * and BackupPathList. Undo runs after Do and walks the history in order: it recreates the
 * directories and moves the backed-up files back to their original paths.
 */
using System.Collections.Generic;
using System;
using System.IO;

namespace InstInterface.InstallerActions
{
	/// <summary>
	/// インストール前の古いファイルを、ステージングエリアにコピーして退避
	/// </summary>
	public class BackupFilesAction : InstallerAction
	{
		//  削除・上書きしたファイルの一覧
		private readonly List<FileCopyHistory> _copyPathList = new List<FileCopyHistory>();

		/// <summary>
		/// Backup-side path of each entry that Do recorded, in the same order as _copyPathList.
		/// </summary>
		private readonly List<FileSystemInfo> _backupPathList = new List<FileSystemInfo>();
		
		private string _backupDirectory;
		
		/// <summary>
		/// Must be set before Do. A null list throws inside the outer try, so Do reports the error
		/// and returns false.
		/// </summary>
		private List<FileSystemInfo> _sourcePathList;

		/// <summary>
		/// この操作の名前を表す文字列を取得します。
		/// </summary>
		public override string Name
		{
			get { return "古い資源の退避処理"; }
		}

		public string BackupDirectory
		{
			get { return _backupDirectory; }
			set { _backupDirectory = value; }
		}

		public List<FileSystemInfo> SourcePathList
		{
			get { return _sourcePathList; }
			set { _sourcePathList = value; }
		}

		public List<FileSystemInfo> BackupPathList
		{
			get { return _backupPathList; }
		}

		public override bool Do()
		{
			Processor.ReportProgress(Name, StartPercent, true);
			try
			{
				//  対象ファイル／ディレクトリの数だけループ
				for (int i = 0; i < SourcePathList.Count; i++)
				{
					// Directories are not copied. Only an empty mirror folder is created and
					// recorded, so that Undo can recreate the original folder.
					if (SourcePathList[i] is DirectoryInfo)
					{
						if (!Directory.Exists(SourcePathList[i].FullName))
						{
							Logger.WriteW(string.Format("{0}: {1} の退避処理時に、探索しようとしたディレクトリが見つかりませんでしたが、無視して続行します。", Name, SourcePathList[i].FullName));
							continue;
						}
						// Remove(0, 2) drops the first two characters, such as a drive's "C:".
						// With BackupDirectory "D:\Stage", "C:\App\data" maps to
						// "D:\Stage\App\data".
						string backupPath = BackupDirectory + SourcePathList[i].FullName.Remove(0, 2);
						if (!Directory.Exists(backupPath))
							Directory.CreateDirectory(backupPath);
						_copyPathList.Add(new FileCopyHistory()
						{
							SourcePath = new DirectoryInfo(SourcePathList[i].FullName),
							BackupPath = new DirectoryInfo(backupPath)
						});
						BackupPathList.Add(new DirectoryInfo(backupPath));
					}
					else
					{
						string sourcePath = SourcePathList[i].FullName;
						string backupPath = BackupDirectory + SourcePathList[i].FullName.Remove(0, 2);
						string backupDir = Path.GetDirectoryName(backupPath);
						if (!Directory.Exists(backupDir))
							Directory.CreateDirectory(backupDir);
						// A failed copy, including one whose source file does not exist, only
						// skips this entry. A failure outside this try, such as creating the
						// folder, ends the whole of Do with false.
						try
						{
							File.Copy(sourcePath, backupPath, true);
						}
						catch(Exception e)
						{
							Logger.WriteW(String.Format("{0}: ファイルの退避に失敗しましたが、無視して続行します。{1}", Name, e));
							continue;
						}
						_copyPathList.Add(new FileCopyHistory()
						{
							SourcePath = new FileInfo(sourcePath),
							BackupPath = new FileInfo(backupPath)
						});
						BackupPathList.Add(new FileInfo(backupPath));
						// Progress is reported for files only. With StartPercent 10, EndPercent 50
						// and five entries, i = 2 gives 10 + 40 * 2 / 4 = 30. Max(1, …) keeps a
						// single entry from dividing by zero.
						Processor.ReportProgress("退避中のファイル: " + Path.GetFileName(SourcePathList[i].Name),
							(int)(StartPercent + (EndPercent - StartPercent) * i / (double)Math.Max(1, SourcePathList.Count - 1)), false);
					}
				}
			}
			catch (System.Exception e)
			{
				// Entries recorded before the failure stay in _copyPathList, so a later Undo still
				// restores them.
				Logger.Write(string.Concat(new object[] { "ファイル退避処理の実行中にエラーが発生しました。", Name, ": ", e }), Logger.MessageStatus.Error);
				Processor.InstallProcessError("ファイル退避処理の実行中にエラーが発生しました: " + e.Message);
				return false;
			}
			Processor.ReportProgress("ファイル退避処理完了", EndPercent, true);
			return true;
		}

		public override void Undo()
		{
			Processor.ReportProgress("古い資源の退避処理: ロールバック中", EndPercent, true);
			try
			{
				foreach (FileCopyHistory p in _copyPathList)
				{
					// Directory entries only make the original folder exist again. Files inside it
					// come back only through their own file entries.
					if (p.BackupPath is DirectoryInfo)
					{
						if (!p.SourcePath.Exists)
							Directory.CreateDirectory(p.SourcePath.FullName);
						continue;
					}
					string dir = Path.GetDirectoryName(p.SourcePath.FullName);
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);
					// A file installed over the original is removed first so Move can put the
					// backup back; an exception aborts the remaining restores and is only logged.
					if (File.Exists(p.SourcePath.FullName))
						File.Delete(p.SourcePath.FullName);
					File.Move(p.BackupPath.FullName, p.SourcePath.FullName);
				}
			}
			catch (System.Exception e)
			{
				Logger.Write(string.Concat(new object[] { "インストールのロールバック処理中にエラーが発生しました。", Name, ": ", e }), Logger.MessageStatus.Error);
				return;
			}
			Processor.ReportProgress("インストールのロールバック処理完了", StartPercent, true);
		}

		/// <summary>
		/// コピー元とコピー先のパスを保存します。
		/// </summary>
		public class FileCopyHistory
		{
			private FileSystemInfo _sourcePath;
			private FileSystemInfo _backupPath;

			public FileSystemInfo SourcePath
			{
				get { return _sourcePath; }
				set { _sourcePath = value; }
			}

			public FileSystemInfo BackupPath
			{
				get { return _backupPath; }
				set { _backupPath = value; }
			}
		}
	}
}
