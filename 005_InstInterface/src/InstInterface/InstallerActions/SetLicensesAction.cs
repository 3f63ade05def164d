/*
 * Queues, for each license, a save of its content to a .lic file, an extraction of that file as an
 * archive into its folder with registration, and a delayed delete of the file, then runs all of
 * them as one composite action. A second action only reports an install error under its own name
 * and fails.
 */
#region using

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Threading;

#endregion

namespace InstInterface.InstallerActions
{
	public class SetLicensesAction : InstallerAction
	{
		public override string Name => "Set Licenses";

	    private List<ILicense> _licenses;
	    public List<ILicense> Licenses
	    {
	        get { return _licenses; }
	        set { _licenses = value; }
	    }

        private string _customInstallDir;
        public string CustomInstallDir
        {
            get { return _customInstallDir; }
            set { _customInstallDir = value; }
        }

        private ProductDescription _customProduct;
        public ProductDescription CustomProduct
        {
            get { return _customProduct; }
            set { _customProduct = value; }
        }

        private string _customSaveDir;
        public string CustomSaveDir
        {
            get { return _customSaveDir; }
            set { _customSaveDir = value; }
        }

        private string _localExtractDirectory;

        public string LocalExtractDirectory
        {
            get { return _localExtractDirectory; }
            set { _localExtractDirectory = value; }
        }

        /// <summary>
        /// Do adds three steps to this composite for each non-null license, then runs it.
        /// </summary>
        private CompositeAction _compAct = new CompositeAction();

		public override bool Do()
		{
            // The composite gets this action's processor and percent range before any step is
            // added.
            _compAct.Processor = Processor;
		    _compAct.StartPercent = StartPercent;
            _compAct.EndPercent = EndPercent;
            
            foreach(var license in Licenses)
            {
                // A null license is logged and skipped, so it adds no steps.
                if (license == null)
                {
                    Logger.WriteE("License is null.");
                    continue;
                }

                // Declared inside the loop so each delete step's lambda captures the path of its
                // own license.
                string savePath;
                if (string.IsNullOrEmpty(CustomSaveDir))
                {
                    // Without a processor the folder comes from CustomInstallDir, and without a
                    // Product the description comes from CustomProduct.
                    var licentPath = Processor == null ? CustomInstallDir : Processor.InstallPath;

                    var prod = Product == null ? CustomProduct : Product.ProductDescription;
                    // Gives InstallPath\Licenses\Version.Name.Locale.lic; for example, folder
                    // C:\App, name X, version 2.1 and locale en give C:\App\Licenses\2.1.X.en.lic.
                    savePath = string.Format(@"{0}\Licenses\{3}.{2}.{1}.lic", licentPath, prod.Locale, prod.Name,
                        prod.Version, LocalExtractDirectory);
                }
                else
                {
                    // CustomSaveDir is taken as the whole file path, so the extraction below
                    // targets its parent folder.
                    savePath = CustomSaveDir;
                }

                _compAct.Actions.Add(new SaveFileAction()
                        {
                            SavePath = savePath,
                            FileContent = license.Content
                        });
                    
                _compAct.Actions.Add(new ExtractFilesAction()
                {
                    ArchivePath = savePath,
                    NeedRegister = true,
                    TargetDir = Path.GetDirectoryName(savePath),
                    FilesOnly = true
                });

                _compAct.Actions.Add(new CustomAction()
                {
                    CustomName = "Delete License File",
                    DoFunc = new DotNet4Replacement.Func<bool>(() =>
                    {
                        // Waits one second, then deletes on a separate thread; errors from
                        // starting the thread or from deleting are swallowed, so this step always
                        // returns true.
                        Thread.Sleep(1000);
                        try
                        {
                            new Thread(() =>
                            {
                                try
                                {
                                    File.Delete(savePath);
                                }
                                catch
                                {
                                }
                            }).Start();
                        }
                        catch
                        {
                        }
                        return true;
                    })
                });
            }
			
			_compAct.Product = Product;
			// Returns the composite's result; if every license is null, no steps are added here
			// before it runs.
			return _compAct.Do();
		}

		public override void Undo()
		{
		}
	}

    public class DebugErrorAction : InstallerAction
    {
        public override string Name => "DebugError";

        public override bool Do()
        {
            // Reports its own name as an install error and fails, with nothing to undo.
            Processor.InstallProcessError(Name);
            return false;
        }

        public override void Undo()
        {
        }
    }
}
