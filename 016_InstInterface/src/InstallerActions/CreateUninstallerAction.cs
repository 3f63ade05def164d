/*
 * Sets up an uninstaller by running a list of sub-actions through one composite action. Do passes
 * the product, processor and progress range on to the composite and rebuilds its list. It then
 * queues four steps: extract the uninstall archive into a per-product folder, write the uninstall
 * settings file, copy uninstall.dll to uninstall.exe, and register those two files. Undo hands
 * rollback to the composite, which holds the actions from the latest Do.
 */
using System;
using System.Collections.Generic;
using DotNet4Replacement;
using System.IO;
using InstHost;

namespace InstInterface.InstallerActions
{
	public class CreateUninstallerAction : InstallerAction
	{
		private readonly CompositeAction _compositeAction = new CompositeAction();
		public override string Name
		{
			get { return "CreateUninstaller"; }
		}

		private string _uninstallResourceName = null;
		public string UninstallResourceName
		{
			get { return _uninstallResourceName; }
			set { _uninstallResourceName = value; }
		}

		private string _uninstallDllName = null;
		public string UninstallDllName
		{
			get { return _uninstallDllName; }
			set { _uninstallDllName = value; }
		}

		public override bool Do()
		{
			_compositeAction.Product = this.Product;
			_compositeAction.Processor = this.Processor;
			_compositeAction.StartPercent = this.StartPercent;
			_compositeAction.EndPercent = this.EndPercent;

			// Emptying the list keeps a repeated Do from running the previous call's steps a
			// second time.
			_compositeAction.Actions.Clear();

			string installPath = this.Processor.InstallPath;
			// For example, install path C:\App, locale ru, name Tool and version 1.0 give
			// C:\App\ru Tool 1.0.
			string uninstallerDir = string.Format("{0}\\{1} {2} {3}", installPath, this.Product.ProductDescription.Locale, this.Product.ProductDescription.Name, this.Product.ProductDescription.Version);

			ExtractFilesAction ea = new ExtractFilesAction();
			ea.ArchiveResource = this.UninstallResourceName;
			ea.NeedRegister = true;
			ea.TargetDir = uninstallerDir + "\\";

			_compositeAction.Actions.Add(ea);

			string uninsSettingsPath = uninstallerDir + "\\uninstSettings.xml";
			CustomAction CreateUninstallCfg = new CustomAction
			{
				CustomName = "Create Uninstaller AppSettings file",
				StartPercent = 80,
				DoFunc = delegate
				{
					AppSettings settings = new AppSettings();
					settings.Uninstall = true;
					settings.DefaultSelected = this.Product.ProductDescription.Name;
					// A failed save throws instead of returning false.
					if (!settings.Save(uninsSettingsPath))
						throw new Exception(String.Format("Не могу создать uninst файл [{0}]", uninsSettingsPath));
					return true;
				},
				UndoFunc = delegate
				{
					// Any delete error is swallowed, so rollback carries on.
					try
					{
						File.Delete(uninsSettingsPath);
					}
					catch
					{
					}
				}
			};
			_compositeAction.Actions.Add(CreateUninstallCfg);

			string uninstallerPath = uninstallerDir + "\\uninstall.exe";

			// The source file lies in the folder the extraction step fills, so this step must come
			// after it.
			CopyFileAction cfa = new CopyFileAction
			{
				FilePath = uninstallerDir + "\\uninstall.dll",
				CopyFilePath = uninstallerPath
			};

			_compositeAction.Actions.Add(cfa);


			RegisterFilesAction rf = new RegisterFilesAction();
			rf.StartPercent = 90;
			rf.FileList = new List<FileSystemInfo> 
			{ 
				new FileInfo(uninsSettingsPath),
				new FileInfo(uninstallerPath)
			};
			_compositeAction.Actions.Add(rf);

			return _compositeAction.Do();
		}

		public override void Undo()
		{
			_compositeAction.Undo();
		}
	}
}
