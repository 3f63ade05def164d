/*
 * Creates Windows shortcuts through the WSH COM shell for each requested product shortcut, either
 * on the desktop or in a manufacturer and product folder under the Programs menu, and records each
 * shortcut file and newly made folder in FileList. Do builds the items in order, and on the first
 * exception it logs the error and returns false. Undo walks FileList to delete what Do recorded,
 * first the shortcut files and then the folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using IWshRuntimeLibrary;

namespace InstInterface.InstallerActions
{
	public class CreateShortcutsAction : InstallerAction
	{
		public override string Name
		{
			get
			{
				return GetString( 12722 );
			}
		}
		
		/// <summary>
		/// Shared between Do and Undo, and Undo deletes only the entries listed here.
		/// </summary>
		private readonly List< FileSystemInfo > _FileList;
		public List< FileSystemInfo > FileList
		{
			get { return _FileList; }
		}

		List< ProductShortcut > _ShortcutsForCreate;
		public List< ProductShortcut > ShortcutsForCreate
		{
			get { return _ShortcutsForCreate; }
			set { _ShortcutsForCreate = value; }
		}
		
		public override bool Do()
		{
			WshShell WhS;
			string FilePath, Directory, fileName;
			try
			{
				// Having no shortcuts to create counts as success.
				if ( ShortcutsForCreate == null ) return true;

				foreach ( var item in ShortcutsForCreate )
				{
					if ( item.Destination == ShortcutDestinationEnum.Desktop )
					{
						string desktop = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Desktop );
						WhS = new WshShellClass();
						FilePath = string.Concat( desktop, GetString( 4972 ), item.Name, GetString( 12794 ) );

						IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut) WhS.CreateShortcut( FilePath );
						shortcut.TargetPath = item.TargetPath;
						shortcut.WindowStyle = 1;
						shortcut.IconLocation = item.IconLocation;
						shortcut.WorkingDirectory = System.IO.Path.GetDirectoryName( item.TargetPath );
						shortcut.Save();

						FileList.Add( new System.IO.FileInfo( FilePath ) );
					}

					// Desktop items end here. Only ProgramsMenu items go on, and items with any
					// other destination are skipped.
					if ( item.Destination != ShortcutDestinationEnum.ProgramsMenu ) continue;

					Directory = string.Concat( new string[]
					{
						System.Environment.GetFolderPath( System.Environment.SpecialFolder.Programs ),
						GetString( 4972 ),
						( (IProductInstallInstruction) Product ).ProductDescription.Manufacturer,
						GetString( 4972 ),
						( (IProductInstallInstruction) Product ).ProductDescription.Name,
						GetString( 4972 )
					} );

					// The folder is added to FileList only when it is created here, so Undo does
					// not remove a folder that already existed.
					if ( !System.IO.Directory.Exists( Directory ) )
					{
						System.IO.Directory.CreateDirectory( Directory );
						FileList.Add( new System.IO.DirectoryInfo( Directory ) );
					}

					WhS = new WshShellClass();
					fileName = string.Concat( Directory, GetString( 4972 ), item.Name, GetString( 12794 ) );

					IWshRuntimeLibrary.IWshShortcut ShellShortcut = (IWshRuntimeLibrary.IWshShortcut) WhS.CreateShortcut( fileName );
					ShellShortcut.TargetPath = item.TargetPath;
					ShellShortcut.WindowStyle = 1;
					ShellShortcut.IconLocation = item.IconLocation;
					ShellShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName( item.TargetPath );
					ShellShortcut.Save();

					FileList.Add( new System.IO.FileInfo( fileName ) );
				}
			}
			catch ( Exception f )
			{
				Logger.Write( string.Concat( new object[] { "[", Name, "]: ", f.ToString() } )
					, Logger.MessageStatus.Error );
				// Shortcuts made before the failure stay on disk and stay listed in FileList, so
				// Undo can still remove them.
				return false;
			}
			return true;
		}

		public override void Undo()
		{
			// Files are deleted before folders so that each folder is empty when the non-recursive
			// Directory.Delete runs. Each failure is logged and the loop moves on.
			foreach ( System.IO.FileInfo file in FileList.OfType< System.IO.FileInfo >() )
			{
				try
				{
					System.IO.File.Delete( file.FullName );
				}
				catch ( Exception e )
				{
					Logger.Write( string.Concat( new object[] { "[", Name, "]: ", e } ), Logger.MessageStatus.Error );
				}
			}

			foreach ( System.IO.DirectoryInfo directory in FileList.OfType< System.IO.DirectoryInfo >() )
			{
				try
				{
					System.IO.Directory.Delete( directory.FullName );
				}
				catch ( Exception e )
				{
					Logger.Write( string.Concat( new object[] { "[", Name, "]: ", e } ), Logger.MessageStatus.Error );
				}
			}
		}

		/// <summary>
		/// Returns the text for the given id by casting the helper's result to string.
		/// </summary>
		private static string GetString( int id )
		{
			return (string) n5mcGTHY9r5jmMJ9uR.fRTWplgPLAZpHXIsP0.UHAfXuIXGw( id );
		}
	}
}
