/*
 * Writes the bytes of the resource named by ResourceName to FilePath. When NeedRegister is set, it
 * passes that single file to RegisterFiles, whose result becomes Do's result. Undo deletes the
 * file and then unregisters it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using InstResources;
using Microsoft.Win32;
namespace InstInterface.InstallerActions
{
	public class SaveFileFromResourceAction : InstallerAction
	{
		private string resName;

		private string filePath;

		private bool needRegister;

		public override string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Strings.Get(9928);
			}
		}

		public string ResourceName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return resName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				resName = value;
			}
		}

		public string FilePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return filePath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				filePath = value;
			}
		}

		public bool NeedRegister
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return needRegister;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				needRegister = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Do()
		{
			try
			{
				// Any exception from reading, writing or registering is logged and, if a processor
				// is attached, reported to it before Do returns false.
				byte[] resource = (byte[])ResourcesProvider.GetResource(ResourceName);
				File.WriteAllBytes(FilePath, resource);
				if (NeedRegister)
				{
					return RegisterFiles(new List<FileSystemInfo>
					{
						new FileInfo(FilePath)
					}, EndPercent, EndPercent);
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.Write(string.Format(Strings.Get(9168), this.Name, ex), Logger.MessageStatus.Error);
				if (base.Processor != null)
				{
					base.Processor.InstallProcessError(string.Format(Strings.Get(9168), Name, ex.Message));
				}
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Undo()
		{
			try
			{
				// Deletion comes first, so if it throws, unregistration is skipped and the
				// exception is swallowed; a missing file alone does not make File.Delete throw.
				File.Delete(FilePath);
				UnRegisterFiles(new List<FileSystemInfo>
				{
					new FileInfo(FilePath)
				});
			}
			catch (Exception)
			{
			}
		}
	}
}
