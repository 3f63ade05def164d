/*
 * Installs licenses by queuing three steps per license into one CompositeAction: write the license
 * content to a DLL path, extract and register its files into that folder, then delete the DLL from
 * a background thread. The composite takes this action's Product, Processor and percent range, and
 * Do returns its result.
 */
namespace InstInterface.InstallerActions
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;

	public class SetLicensesAction : InstallerAction
	{
		public override string Name
		{
			get
			{
				return "установка лицензий";
			}
		}

		public List<ILicense> Licenses { get; set; }

		public string CustomInstallDir { get; set; }

		public ProductDescription CustomProduct { get; set; }

		public string CustomSaveDir { get; set; }

		public string LocalExtractDirectory { get; set; }

		public override bool Do()
		{
			List<string> files = new List<string>();

			CompositeAction action = new CompositeAction();
			action.EndPercent = this.EndPercent;
			foreach (ILicense license in Licenses)
			{
				var i = license;
				string savePath;
				// Null entries are logged and skipped, so they add no steps.
				if (license == null)
				{
					Logger.WriteE("Не задан объект лицензии");
					continue;
				}
				// A non-empty CustomSaveDir is used as the whole file path, not as a folder.
				if (!String.IsNullOrEmpty(this.CustomSaveDir))
					savePath = this.CustomSaveDir;
				else
				{
					// Without a Processor or Product, the Custom properties are used instead; e.g.
					// path C:\App, LocalExtractDirectory lic and product ru/Tool/1.0 give
					// C:\App\lic\ru-Tool-1.0-lic.dll.
					var path = Processor == null ? CustomInstallDir : Processor.InstallPath;
					var prod = Product == null ? CustomProduct : Product.ProductDescription;
					savePath =
						String.Format(
							@"{0}\{4}\{1}-{2}-{3}-lic.dll",
							path,
							prod.Locale,
							prod.Name,
							prod.Version,
							LocalExtractDirectory);
				}
				action.Actions.Add(new SaveFileAction { SavePath = savePath, FileContent = i.Content });
				action.Actions.Add(new ExtractFilesAction { TargetDir = Path.GetDirectoryName(savePath), ArchivePath = savePath, NeedRegister = true, FilesOnly = true });
				action.Actions.Add
				(
				new CustomAction
				{
					CustomName = "deleteSetup",
					DoFunc = delegate ()
					{
						Thread.Sleep(1000);
						try
						{
							// Delete errors are swallowed, so this step returns true whether or
							// not the file is removed.
							ThreadStart ts = new ThreadStart(() =>
							{
								try
								{
									File.Delete(savePath);
								}
								catch { }
							});
							(new Thread(ts)).Start();
							
						}
						catch { }
						
						return true;
					}
				});
				files.Add(savePath);
			}
			// Product, Processor and StartPercent are copied onto the composite before it runs,
			// since its steps are already queued.
			action.Product = this.Product;
			action.Processor = this.Processor;
			action.StartPercent = this.StartPercent;

			return action.Do();
		}

		public override void Undo()
		{
			
		}
	}
}
