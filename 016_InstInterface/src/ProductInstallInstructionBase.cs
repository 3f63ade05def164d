/*
 * Base for one product's install, update or uninstall job: a subclass supplies the product
 * description, the action and shortcut lists and the post steps, and this class chooses what to
 * run from Status and reports the outcome to the shared InstructionProcessor. DoActions is the
 * entry point; it calls InitActions, runs each InstallerAction in order with its progress range
 * set, and stops at the first action that fails or throws. actionNumber is shared between that run
 * and RollbackActions, which undoes from the action that stopped the run back to the first. After
 * a full run, uninstall cleanup runs inline, while install and update hand PostActions to a worker
 * thread with a time limit. InstructionProcessor must be set before DoActions, and UpdatedProduct
 * before an update.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using InstInterface.InstallerActions;
using InstInterface.Requirements;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
namespace InstInterface
{
    public abstract class ProductInstallInstructionBase : IProductInstallInstruction, IComparable
    {
        /// <summary>
        /// Index of the action being run; after a failed run it stays at the failing action, and
        /// RollbackActions starts its undo from there.
        /// </summary>
        protected int actionNumber = 0;
        protected int percens = 0;
        /// <summary>
        /// Rebuilt by InitActions on each DoActions call; the order is the order of execution.
        /// </summary>
        protected List<InstallerAction> actions;
        /// <summary>
        /// Only ever appended to, by InitActions for installs and updates; uninstall adds nothing.
        /// </summary>
        protected List<ProductShortcut> shortcuts;
        protected List<ILicense> licenses;
        /// <summary>
        /// Free-form name/value settings kept for the product; see AddCustomParam for the insert
        /// rules.
        /// </summary>
        protected Dictionary<string, string> customParams;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ProductInstallInstructionBase() 
        {
            // All collections start empty rather than null, so subclasses and InitActions can add
            // to them without checks.
            actions = new List<InstallerAction>();
            shortcuts = new List<ProductShortcut>();
            licenses = new List<ILicense>();
            customParams = new Dictionary<string, string>();
        }
        public abstract ProductDescription ProductDescription {get;}
        public abstract string ProductAppDataPath {get;}
        IProductInstallInstructionProcessor instructionProcessor;
        public IProductInstallInstructionProcessor InstructionProcessor
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get{ return instructionProcessor; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { instructionProcessor = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public abstract List<ProductRequirement> GetRequirements();
        public List<ILicense> Licenses
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get{ return licenses; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCustomParam(string name, string value)
        {
            // Null or empty names are ignored silently; a repeated name overwrites the earlier
            // value, so each name holds one value, and a null value is stored as given.
            if (string.IsNullOrEmpty(name)) return;
            if (customParams.ContainsKey(name)) { customParams[name] = value; return; }
            customParams.Add(name, value);
            return;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCustomParam(string name)
        {
            // Returns null for a null or empty name, an unknown name, or a name whose stored value
            // is null, so callers cannot tell these cases apart.
            if (string.IsNullOrEmpty(name)) return null;
            if (!customParams.ContainsKey(name)) return null;
            return customParams[name];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void DoCustomOperations()
        {
        }
        bool uninstallIsDeleteFromProgramFiles = false;
        public bool UninstallIsDeleteFromProgramFiles
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return uninstallIsDeleteFromProgramFiles; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { uninstallIsDeleteFromProgramFiles = value; }
        }
        bool uninstallIsDeleteFromAppData = false;
        public bool UninstallIsDeleteFromAppData
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return uninstallIsDeleteFromAppData; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { uninstallIsDeleteFromAppData = value; }
        }
        public string InstallProductPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                ProductDescription product = ProductDescription;
                // Layout is InstallPath\Locale\Name\Version\ with a trailing backslash; for
                // example InstallPath "C:\Apps", locale "en", name "Prod", version "1.0" gives
                // "C:\Apps\en\Prod\1.0\". Reading it throws if InstructionProcessor is not set.
                return string.Format("{0}\\{1}\\{2}\\{3}\\", InstructionProcessor.InstallPath, product.Locale, product.Name, product.Version);
            }
        }
        public List<ProductShortcut> ProductShortcuts
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return shortcuts;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract List<InstallerAction> InstallActions();
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract List<InstallerAction> UninstallActions();
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract List<InstallerAction> UpdateActions();
        /// <summary>
        /// The steps of a reinstall over the same version; none unless the product gives them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual List<InstallerAction> ReinstallActions()
        {
            return new List<InstallerAction>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected abstract List<ProductShortcut> GetShortcuts();
        public abstract RunAfterProcessDesc GetRunAfterProcess();
        public Image Base64ToImage(string base64String)
        {
            // Convert.FromBase64String throws FormatException for text that is not valid Base64,
            // and the exception reaches the caller.
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream is built from the byte array and then written over with the same bytes,
            // so its content does not change. Image.FromStream needs the stream kept open for as
            // long as the image exists, so it is left open here.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }
        public ProductDescription UpdatedProduct { get; set; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InitActions()
        {
            // Only actions is cleared; shortcuts keeps what earlier calls added, so a second call
            // appends GetShortcuts again.
            actions.Clear();
            if (Status == ProductInstructionStatusEnum.Install)
            {
                actions.AddRange(InstallActions());
                shortcuts.AddRange(GetShortcuts());
            } else if (Status == ProductInstructionStatusEnum.Update)
            {
                string[] product;
                // For new-style installs the last three path segments (locale, name, version) are
                // dropped to recover the base install path; "C:\Apps\en\Prod\1.0\" splits into C:,
                // Apps, en, Prod, 1.0 and joins back as "C:\Apps". InstallDir must have at least
                // three non-empty segments, or string.Join throws.
                if (!UpdatedProduct.OldInstallStyle)
                {
                    product = UpdatedProduct.InstallDir.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                    InstructionProcessor.InstallPath = string.Join("\\", product, 0, product.Length - 3);
                }
                else
                {
                    // Old-style folders contain no locale or version, so only "Name\" is removed.
                    // Only the last match is removed, so an earlier match in the path is kept.
                    string oldName = string.Format("{0}\\", UpdatedProduct.Name);
                    int nameIndex = UpdatedProduct.InstallDir.LastIndexOf(oldName, StringComparison.Ordinal);
                    InstructionProcessor.InstallPath = nameIndex < 0 ? UpdatedProduct.InstallDir : UpdatedProduct.InstallDir.Remove(nameIndex, oldName.Length);
                }
                actions.AddRange(UpdateActions());
                shortcuts.AddRange(GetShortcuts());
            } else if (Status == ProductInstructionStatusEnum.Uninstall)
            {
                // Any Status other than the three handled leaves actions empty, so DoActions goes
                // straight to its post steps.
                actions.AddRange(UninstallActions());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void DoActions()
        {
            InstructionProcessor.ReportProgress("Initializing actions", 0, true);
            InitActions();
            actionNumber = 0;
            while (actionNumber < actions.Count)
            {
                // Processor and Product are set just before each Do, so actions made by the
                // subclass need not carry them.
                actions[actionNumber].Processor = InstructionProcessor;
                actions[actionNumber].Product = this;
                // Each action's range ends where the next begins, and the last ends at 100; with
                // start percents 0, 40 and 70 the ranges are 0-40, 40-70 and 70-100.
                actions[actionNumber].EndPercent = actionNumber < actions.Count - 1 ? actions[actionNumber + 1].StartPercent : 100;
                try
                {
                    Logger.Write(string.Format("Running action:{0}", actions[actionNumber].Name));
                    bool result = actions[actionNumber].Do();
                    Logger.Write(string.Format("Done:{0} and return value was:{1}", actions[actionNumber].Name, result));
                    // A false result ends the run without InstallProcessDone; only the error is
                    // reported, and the message differs when the user aborted.
                    if (!result)
                    {
                        if (InstructionProcessor.IsAbortedByUser)
                        {
                            InstructionProcessor.InstallProcessError("Error to process action");
                            return;
                        }
                        InstructionProcessor.InstallProcessError(string.Concat("Increasing files to ", actions[actionNumber].Name));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    InstructionProcessor.InstallProcessError(string.Concat("Error:Can't process action Message is:", ex.Message));
                    return;
                }
                actionNumber++;
            }
            // Uninstall skips PostActions and the worker thread; its cleanup runs inline on this
            // thread.
            if (Status == ProductInstructionStatusEnum.Uninstall)
            {
                UninstallPostActions();
            }
            else
            {
                InstructionProcessor.ReportProgress("Preaparing to run...", 100, true);
                try
                {
                    // PostActions runs on its own thread so a step that hangs cannot block
                    // completion past the limit below.
                    Thread doThread = new Thread(PostActions);
                    doThread.Start();
                    int counter = 0;
                    // The wait ends as soon as the thread has finished; a thread that is
                    // sleeping or blocked is still waited for. The check runs about once per
                    // second, so after roughly 61 seconds the thread is aborted and the remaining
                    // post actions are given up.
                    while (doThread.IsAlive)
                    {
                        Thread.Sleep(1000);
                        counter++;
                        if (counter <= 60) continue;
                        doThread.Abort();
                        InstructionProcessor.ReportProgress("Post Actions don't start", 100, true);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    InstructionProcessor.ReportProgress("Error in post actions:" + ex.Message, 100, true);
                }
                InstructionProcessor.ReportProgress("Ready.", 100, true);
            }
            InstructionProcessor.ReportProgress("Clear", 100, true);
            // The one-second pause comes after the "Clear" report and before
            // InstallProcessDone(true).
            System.Threading.Thread.Sleep(1000);
            InstructionProcessor.InstallProcessDone(true);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void RollbackActions()
        {
            int j = actionNumber;
            // Undo runs in reverse order from actionNumber down to 0, so the action that stopped
            // the run is undone too; each failing Undo is logged as a warning and the loop goes
            // on.
            while (j >= 0)
            {
                try
                {
                    Logger.Write("Undo:" + actions[j].Name);
                    actions[j].Undo();
                }
                catch (Exception ex)
                {
                    Logger.Write("Undo error for:" + ex, Logger.MessageStatus.Warning);
                }
                --(j);
            }
            InstructionProcessor.ReportProgress("Rolling back", 0, true);
            System.Threading.Thread.Sleep(1000);
            // Rollback always ends by reporting the process done with false, whatever the Undo
            // calls returned.
            InstructionProcessor.InstallProcessDone(false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void PostActions()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UninstallPostActions()
        {
            Logger.Write("UninstallIsDeleteFromProgramFiles = " + UninstallIsDeleteFromProgramFiles.ToString());
            if (UninstallIsDeleteFromProgramFiles == true)
            {
                try
                {
                    // Same Locale\Name\Version layout as InstallProductPath, but rooted at
                    // ChosenPath; the folder and all its contents are deleted.
                    Directory.Delete(string.Format("{0}\\{1}\\{2}\\{3}\\", InstructionProcessor.ChosenPath, this.ProductDescription.Locale,
                        this.ProductDescription.Name, this.ProductDescription.Version), true);
                    Logger.Write("Directory deleted");
                }
                catch (Exception ex)
                {
                    Logger.Write("Error in deleting directory:" + ex, Logger.MessageStatus.Warning);
                }
            }
            Logger.Write("UninstallIsDeleteFromAppData = " + UninstallIsDeleteFromAppData.ToString());
            if (UninstallIsDeleteFromAppData == true)
            {
                try
                {
                    Logger.Write("Deletion AppData: " + ProductAppDataPath);
                    // An empty or null ProductAppDataPath skips the delete; the path is treated as
                    // relative to the user's roaming ApplicationData folder, though Path.Combine
                    // returns it unchanged if it is rooted.
                    if (!string.IsNullOrEmpty(ProductAppDataPath))
                    {
                        string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        Directory.Delete(Path.Combine(appDataFolderPath, ProductAppDataPath), true);
                        Logger.Write("Delete products appdata was successfull");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("Error in deleting AppData:" + ex, Logger.MessageStatus.Warning);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(object obj)
        {
            IProductInstallInstruction p = obj as IProductInstallInstruction;
            // A null or non-instruction argument returns -1, so this instance sorts ahead of it.
            if (p == null) return -1;
            // Instructions are ordered by the product TypeID alone, so two with the same TypeID
            // compare equal.
            return ProductDescription.TypeID.CompareTo(p.ProductDescription.TypeID);
        }
        ProductInstructionStatusEnum status;
        /// <summary>
        /// Chooses which action list InitActions builds and whether DoActions runs uninstall
        /// cleanup or PostActions.
        /// </summary>
        public ProductInstructionStatusEnum Status { get { return status; } set { status = value; } }
        bool importOldSettings = false;
        public bool ImportOldSettings { get { return importOldSettings; } set { importOldSettings = value; } }
        bool onlyUpdateOldVersion = false;
        public bool OnlyUpdateOldVersion { get { return onlyUpdateOldVersion; } set { onlyUpdateOldVersion = value; } }
    }
}
