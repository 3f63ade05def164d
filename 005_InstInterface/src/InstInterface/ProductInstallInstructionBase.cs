using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace InstInterface
{
	/// <summary>
	/// Actions that installer must to perform for installation runtime environment product
	/// </summary>
	public abstract partial class ProductInstallInstructionBase : IProductInstallInstruction, IComparable
	{
		protected int actionNumber;
		protected int percens;

		protected List<InstallerAction> actions;
		protected List<ProductShortcut> shortcuts;
		protected List<ILicense> licenses;
		protected Dictionary<string, string> customParams;

		private IProductInstallInstructionProcessor _installProcessor;
						
		/// <summary>
		/// Holds state of the Uninstall action. True if user chooses to delete application files in Program Files, False - otherwise
		/// </summary>
		private bool _uninstallIsDeleteFromProgramFiles;

		/// <summary>
		/// Holds state of the Uninstall action. True if user chooses to delete application files in Application Temp, False - otherwise
		/// </summary>
		private bool _uninstallIsDeleteFromAppData;


		#region IProductInstallInstruction implementation


		/// <summary>
		/// Gets product description for installing product
		/// </summary>
		public abstract ProductDescription ProductDescription { get; }

		/// <summary>
		/// Location of product settings
		/// </summary>
		public abstract string ProductAppDataPath { get; }

		/// <summary>
		/// Instruction processor that uses this instruction
		/// </summary>
		public IProductInstallInstructionProcessor InstructionProcessor
		{
			get
			{
				return _installProcessor;
			}
			set
			{
				_installProcessor = value;
			}
		}

		/// <summary>
		/// Collection of foreign product requirements
		/// </summary>
		public abstract List<ProductRequirement> GetRequirements();


		/// <summary>
		/// List of license models of the wrapped product.
		/// </summary>
		public List<ILicense> Licenses
		{
			get { return licenses; }
		}

		/// <summary>
		/// State of the Uninstall action. True if user chooses to delete application files in Program Files, False - otherwise
		/// </summary>
		public bool UninstallIsDeleteFromProgramFiles
		{
			get
			{
				return _uninstallIsDeleteFromProgramFiles;
			}
			set
			{
				_uninstallIsDeleteFromProgramFiles = value;
			}
		}

		/// <summary>
		/// Holds state of the Uninstall action. True if user chooses to delete application files in Application Temp, False - otherwise
		/// </summary>
		public bool UninstallIsDeleteFromAppData
		{
			get
			{
				return _uninstallIsDeleteFromAppData;
			}
			set
			{
				_uninstallIsDeleteFromAppData = value;
			}
		}

		/// <summary>
		/// Work path of the product to install/update/uninstall
		/// </summary>
		public string InstallProductPath
		{
			get
			{
				// Forward slashes are used throughout; the update path logic in InitActions splits
				// on "/" and relies on this layout.
				return string.Format("{0}/Data/{1}_{2}_{3}", InstructionProcessor.InstallPath,
					ProductDescription.Locale, ProductDescription.Name , ProductDescription.Version);
			}
		}

		/// <summary>
		/// Contains list of locations where to make product shortcuts (if needed)
		/// </summary>
		public List<ProductShortcut> ProductShortcuts
		{
			get
			{
				return shortcuts;
			}
		}

		/// <summary>
		/// Gets or sets updated product information
		/// </summary>
		public ProductDescription UpdatedProduct
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets value indicating whether need to import old settings
		/// </summary>
		public bool ImportOldSettings { get; set; }

		/// <summary>
		/// Gets or sets value indicating whether need to update only old version of the product
		/// </summary>
		public bool OnlyUpdateOldVersion { get; set; }

		/// <summary>
		/// Gets or sets value indicating what to do with the product - install, update, uninstall or something else
		/// </summary>
		public ProductInstructionStatusEnum Status { get; set; }
		#endregion
		
		
		public void AddCustomParam ( string name, string value )
		{
			if ( string.IsNullOrEmpty(name) )
			{
				return;
			}

			// An existing name is overwritten, so the last value wins. Null or empty names are
			// ignored silently.
			if ( customParams.ContainsKey(name) )
			{
				customParams[name] = value;
				return;
			}

			customParams.Add(name, value);
		}


		/// <summary>
		/// Gets the value of the parameter defined by the key (name)
		/// </summary>
		/// <param name="name">The name of the parameter</param>
		/// <returns>Value of the parameter</returns>
		public string GetCustomParam ( string name )
		{
			if ( string.IsNullOrEmpty(name) )
			{
				// Null is returned both for a missing name and for a stored null value.
				return null;
			}

			if ( ! customParams.ContainsKey(name) )
			{
				return null;
			}

			return customParams[name];
		}

		/// <summary>
		/// Make custom operations before processing installer actions
		/// </summary>
		public virtual void DoCustomOperations ()
		{
		}


		/// <summary>
		/// Creates an image object from the encoded string in Base64
		/// </summary>
		/// <param name="base64String">The image description string</param>
		/// <returns>The image</returns>
		public Image Base64ToImage ( string base64String )
		{
			// Throws FormatException on invalid Base64 input. The stream is left open, because
			// the image reads from it for as long as the image is in use.
			byte[] defBinary = Convert.FromBase64String(base64String);
			MemoryStream ms = new MemoryStream(defBinary, 0, defBinary.Length);
			ms.Write(defBinary, 0, defBinary.Length);
			ms.Position = 0;
			return Image.FromStream(ms, true);
		}


		#region InstallerAction.

		/// <summary>
		/// Initialization of the product actions needed for installation.
		/// </summary>
		protected virtual void InitActions ()
		{
			// Only actions are cleared here. Shortcuts accumulate across repeated calls, so
			// calling this twice duplicates them.
			actions.Clear();

			if ( Status == ProductInstructionStatusEnum.Install )
			{
				// Initialize installer processs instruction actions list.
				actions.AddRange(InstallActions());

				// Initialize installed product shortcuts locations list to be generated for the product.
				shortcuts.AddRange(GetShortcuts());
				return;
			}

			if ( Status == ProductInstructionStatusEnum.Uninstall )
			{
				actions.AddRange(UninstallActions());
				return;
			}

			// Any status other than Install, Uninstall or Update leaves the action list empty, so
			// DoActions goes straight to post actions.
			if ( Status != ProductInstructionStatusEnum.Update )
			{
				return;
			}

			// Update derives InstallPath from the existing install before UpdateActions is built,
			// so those actions see the old location.
			if ( UpdatedProduct.OldInstallStyle )
			{
				// Old-style installs live directly under "/Data/{Name}", so removing that suffix
				// gives back the root install path.
				string oldName = string.Format("/Data/{0}", UpdatedProduct.Name);
				int nameIndex = UpdatedProduct.InstallDir.LastIndexOf(oldName, StringComparison.Ordinal);
				InstructionProcessor.InstallPath = nameIndex < 0 ? UpdatedProduct.InstallDir : UpdatedProduct.InstallDir.Remove(nameIndex, oldName.Length);
			}
			else
			{
				string[] pathParts = UpdatedProduct.InstallDir.Split(new string[] {"/"}, StringSplitOptions.RemoveEmptyEntries);
				// Keeps all but the last two segments of the installed folder, so
				// "C:/Apps/Data/en_Prod_1.0" (four parts) becomes "C:/Apps", the root that
				// InstallProductPath rebuilds from. Fewer than two parts gives a negative count
				// and throws.
				InstructionProcessor.InstallPath = string.Join("/", pathParts, 0, pathParts.Length - 2);
			}

			actions.AddRange(UpdateActions());

			// Initialize installed product shortcuts locations list to be generated for the product.
			shortcuts.AddRange(GetShortcuts());
		}

		/// <summary>
		/// Processing of the product actions needed for installation.
		/// </summary>
		public virtual void DoActions ()
		{
			InstructionProcessor.ReportProgress("Preparing ...", 0, true);
			InitActions();

			// actionNumber is a field because RollbackActions starts undoing from the index where
			// DoActions stopped.
			for ( actionNumber = 0; actionNumber < actions.Count; actionNumber++ )
			{
				InstallerAction action = actions[actionNumber];
				action.Processor = InstructionProcessor;
				action.Product = this;
				// Each action ends where the next one starts, so progress bars chain without gaps;
				// the last action always runs up to 100.
				action.EndPercent = actionNumber < actions.Count - 1 ? actions[actionNumber + 1].StartPercent : 100;

				try
				{
					Logger.Write(string.Format("Doing: {0}", action.Name));
					bool isDone = action.Do();
					Logger.Write(string.Format("Action {0} result: {1}", action.Name, isDone));

					if ( ! isDone )
					{
						if ( InstructionProcessor.IsAbortedByUser )
						{
							InstructionProcessor.InstallProcessError("Aborted by user");
						}
						else
						{
							InstructionProcessor.InstallProcessError(string.Format("Failed in {0}", action.Name));
						}
						// On failure the method returns without calling InstallProcessDone; the
						// processor's error handling is left to finish the run.
						return;
					}
				}
				catch ( Exception ex )
				{
					// Only the exception message goes to the processor, with the action name left
					// out, so the text reads "Failed in " followed by the message.
					InstructionProcessor.InstallProcessError("Failed in " + ex.Message);
					return;
				}
			}

			// Uninstall skips the threaded post actions and the time limit and runs its own
			// cleanup on the calling thread.
			if ( Status == ProductInstructionStatusEnum.Uninstall )
			{
				UninstallPostActions();
			}
			else
			{
				InstructionProcessor.ReportProgress("Running post actions ...", 100, true);

				try
				{
					Thread postActionsThread = new Thread(new ThreadStart(PostActions));
					postActionsThread.Start();

					int waitSeconds = 0;
					// The loop polls while the thread is alive, so it waits for PostActions to
					// finish even while it sleeps or waits.
					while ( postActionsThread.IsAlive )
					{
						Thread.Sleep(1000);
						waitSeconds++;

						// About 60 one-second polls make up the time limit. The next line aborts
						// the thread with Thread.Abort, so PostActions can be interrupted at any
						// point.
						if ( waitSeconds > 60 )
						{
							postActionsThread.Abort();
							InstructionProcessor.ReportProgress("Post actions timed out", 100, true);
							break;
						}
					}
				}
				catch ( Exception ex )
				{
					InstructionProcessor.ReportProgress("Post actions failed: " + ex.Message, 100, true);
				}

				// This message is reported even after a timeout or failure message, because both
				// paths fall through to it.
				InstructionProcessor.ReportProgress("Post actions finished", 100, true);
			}

			InstructionProcessor.ReportProgress("Done", 100, true);
			Thread.Sleep(1000);
			InstructionProcessor.InstallProcessDone(true);
		}

		///<summary>
		///Product actions for rollback.
		///</summary>
		public virtual void RollbackActions ()
		{
			// Walks back from the failed action down to index 0, undoing the failed action too,
			// because it may have left partial work. An Undo that throws is logged and the
			// remaining steps are still undone.
			int actionNumberLocal = actionNumber;
										
			while ( true )
			{
				if ( actionNumberLocal < 0 )
				{
					break;
				}

				try
				{
					Logger.Write("Undoing: " + actions[actionNumberLocal].Name);
					actions[actionNumberLocal].Undo();
				}
				catch ( Exception ex )
				{
					Logger.Write("Failed in " + ex, Logger.MessageStatus.Warning);
				}

				actionNumberLocal--;
			}

			InstructionProcessor.ReportProgress("Revering ...", 0, true);
			Thread.Sleep(1000);
			InstructionProcessor.InstallProcessDone(false);
		}

		/// <summary>
		/// Must be redefined and called after installation actions finish.
		/// </summary>
		public virtual void PostActions ()
		{
		}

		/// <summary>
		/// Executes the action of the product uninstallation after installer finishes his uninstall actions
		/// </summary>
		public void UninstallPostActions ()
		{
			Logger.Write("State of Uninstall action (IsDeleteFromProgramFiles): " + UninstallIsDeleteFromProgramFiles.ToString());

			if ( UninstallIsDeleteFromProgramFiles )
			{
				// Delete product application settings
				try
				{
					// Builds the same Data/{Locale}_{Name}_{Version} layout as InstallProductPath,
					// but under ChosenPath rather than InstallPath.
					Directory.Delete(string.Format(@"{0}/Data/{1}_{2}_{3}", 
						InstructionProcessor.ChosenPath, this.ProductDescription.Locale, this.ProductDescription.Name, this.ProductDescription.Version), true);

					Logger.Write("Product settings removed");
				}
				catch ( Exception ex )
				{
					Logger.Write("Product Data settings removing failed: " + ex, Logger.MessageStatus.Warning);
				}
			}

			Logger.Write("State of Uninstall action (IsDeleteFromAppData): " + UninstallIsDeleteFromAppData.ToString());

			if ( ! UninstallIsDeleteFromAppData )
			{
				// User did not choose to delete application settings.
				return;
			}

			// Remove installer data
			try
			{
				Logger.Write("Trying to delete:" + this.ProductAppDataPath);
				string pathToAppSettings = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				// An empty ProductAppDataPath is skipped, because Path.Combine would then return
				// the whole ApplicationData folder and the delete would remove all of it.
				if ( ! string.IsNullOrEmpty(this.ProductAppDataPath) )
				{
					// A rooted ProductAppDataPath would replace the ApplicationData prefix,
					// because that is how Path.Combine handles rooted second arguments.
					Directory.Delete(Path.Combine(pathToAppSettings, this.ProductAppDataPath), true);
					Logger.Write("Data deleted");
				}
			}
			catch ( Exception ex )
			{
				Logger.Write("Data deleting failed: " + ex, Logger.MessageStatus.Warning);
			}
		}
		#endregion


		protected ProductInstallInstructionBase ()
		{
			actions = new List<InstallerAction>();
			shortcuts = new List<ProductShortcut>();
			licenses = new List<ILicense>();
			customParams = new Dictionary<string, string>();
			// Init runs from the base constructor, before any derived constructor body, so derived
			// fields are not yet set up when it runs.
			Init();
		}

		
		#region IComparable members implementation


		/// <summary>
		/// Compares actual product instruction with another product instruction by the product type identifier
		/// </summary>
		/// <param name="obj">Another product instruction to compare</param>
		/// <returns>
		/// -1 - instruction is null 
		/// otherwise the result of comparing the product type identifiers
		/// </returns>
		public int CompareTo ( object obj )
		{
			IProductInstallInstruction productInstruction = obj as IProductInstallInstruction;
			if ( productInstruction == null )
			{
				// A non-instruction or null sorts this instance first.
				return -1;
			}
			return this.ProductDescription.TypeID.CompareTo(productInstruction.ProductDescription.TypeID);
		}
		#endregion

		#region IProductInstallInstruction implementation


		protected abstract List<InstallerAction> InstallActions ();


		protected abstract List<InstallerAction> UninstallActions ();


		protected abstract List<InstallerAction> UpdateActions ();


		protected abstract List<ProductShortcut> GetShortcuts ();


		public abstract RunAfterProcessDesc GetRunAfterProcess ();
		#endregion
	}
}
