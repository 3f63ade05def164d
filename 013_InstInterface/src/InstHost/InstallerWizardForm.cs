/*
 * Runs the installer's main wizard window, built on DevExpress wizard pages. The constructor
 * creates the result lists, hooks the wizard, terms and test events, hides some pages and
 * subscribes to InstallerService commands. On load, LoadSoftInstructions fills _customer from
 * embedded resources or from side-by-side instruction assemblies. SelectCase then runs, and the
 * product and report controls are refreshed with the loaded instructions. Service commands from
 * InstallerService move the wizard to the next page or close the application, with both marshalled
 * onto the UI thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;
using SupportLib.Services;
using DevExpress.XtraEditors.Controls;

namespace InstHost
{
    // Wizard - Main form
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Stays null until loading succeeds; the Load handler treats a null value after
        /// LoadSoftInstructions as a fatal error and closes the form.
        /// </summary>
        private IProductInstallInstruction _customer;
        /// <summary>
        /// These lists are created once in the constructor and handed to finalReportControl there;
        /// readonly keeps the fields pointing at those same instances.
        /// </summary>
        private readonly List<IProductInstallInstruction> _productsSelected;
        private readonly List<IProductInstallInstruction> _productsInstalled;
        private readonly List<IProductInstallInstruction> _productsUpdated;
        private readonly List<IProductInstallInstruction> _productsRemoved;
        private readonly List<ProductDescription> _productsOur;

        /// <summary>
        /// The constructor sets this to true before any page is built.
        /// </summary>
        private bool _silentMode;
        private bool _softMode;
        private bool _unInstMode;
        private IProductInstallInstruction iprinstall;

        private Thread _workingThread;

        private string _installPath;
        private string _psiArgs;
        private string _targetPath;
        private bool _isWorking;
        private bool _isAbortedByUser;
        private bool _abortPending;
        private TestingStateEnum _testingState;

        private IContainer components;
        private MyWizardControl wizardControl1;
        private CompletionWizardPage completionWizardPage2;
        private WizardPage wizardPage1;
        private WelcomeWizardPage welcomeWizardPage1;
        private PanelControl panelControl1;
        private WizardPage wizardPage2;
        private WizardPage wizardPage3;
        private WizardPage wizardPage4;
        private WizardPage wizardPage5;
        private WizardPage choosePathPage;
        private WizardPage wizardPage6;
        private ProductListControl productListControl;
        private RequirementsControl requirementsControl;
        private FilesOperationsControl filesOperationsControl;
        private FinalReportControl finalReportControl;
        private TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private ShortcutsControl shortcutsControl;
        private MainSupportControl mainSupportControl;
        private ChoosePathControl choosePathControl;
        private DefaultLookAndFeel defaultLookAndFeel1;
        private WizardPage runAfterPage;
        private RunAfterControl runAfterControl;
        private WizardPage selectSkinPage;
        private SelectSkinControl selectSkinControl;
        private WizardPage testInstalledPage;
        private TestInstalledSoftwareControl testInstalled;
        private WizardPage uninstalPage;
        private UninstalDetailsControl uninstalDetailsControl;
        private WizardPage termsPage;
        private TermsOfServicesControl termsOfServicesControl;

        #region Properties

        public string InstallPath
        {
            get { return _installPath; }
            set { _installPath = value; }
        }

        /// <summary>
        /// Path selected by user
        /// </summary>
        public string ChosenPath
        {
            get { return _targetPath; }
            set { _targetPath = value; }
        }

        /// <summary>
        /// Program's parameters
        /// </summary>
        private string PSIArgs
        {
            get { return _psiArgs; }
            set { _psiArgs = value; }
        }

        /// <summary>
        /// Products that need a license
        /// </summary>
        public List<IProductInstallInstruction> NeedLicenseProducts
        {
            // Built fresh on every read from the current selection in productListControl, keeping
            // only products whose description has DeveloperLicenseAutoSave set; FindAll returns a
            // new list, empty when nothing matches.
            get { return productListControl.ProductsSelected.FindAll(pr => pr.ProductDescription.DeveloperLicenseAutoSave); }
        }

        public bool IsAbortedByUser { get { return _isAbortedByUser; } set { _isAbortedByUser = value; } }

        public bool AbortPending { get { return _abortPending; } set { _abortPending = value; } }
        #endregion

        public InstallerWizardForm()
        {
            // Skin registration comes before InitializeComponent, so the Office skins exist when
            // the designer-created controls and look-and-feel component are set up.
            DevExpress.UserSkins.OfficeSkins.Register();

            _productsSelected = new List<IProductInstallInstruction>();

             _productsInstalled = new List<IProductInstallInstruction>();
             _productsUpdated = new List<IProductInstallInstruction>();
             _productsRemoved = new List<IProductInstallInstruction>();

             _productsOur = new List<ProductDescription>();

            _silentMode = true;

            InitializeComponent();
            Closing += new CancelEventHandler(InstallerWizardForm_Closing);

            // Attached to the changing event, so the handler runs before the wizard switches
            // pages.
            wizardControl1.SelectedPageChanging += new WizardPageChangingEventHandler(wizardControl1_SelectedPageChanged);
            wizardControl1.FinishClick += new CancelEventHandler(wizardControl1_FinishClick);
            wizardControl1.CancelClick += new CancelEventHandler(wizardControl1_CancelClick);

            // InstallerService.OnCommand is static, so the form registers itself here; the handler
            // performs every UI change through Invoke.
            InstallerService.OnCommand += new EventHandler<ServiceCommandArgs>(OnInstallerServiceCommand);

            // wizardPage5 starts both hidden and disabled, and choosePathPage starts hidden; later
            // wizard logic decides whether they are shown.
            wizardPage5.Visible = false;
            wizardPage5.Enabled = false;

            choosePathPage.Visible = false;

            testInstalledPage.Visible = false;
            // The test page cannot be left with Next until the test or skip handlers wired below
            // change its state.
            testInstalledPage.AllowNext = false;
            testInstalled.TestButtonClicked += new EventHandler(buttonTestForAC_Click);
            testInstalled.SkipButtonClicked += new EventHandler(buttonSkip_Click);
            termsOfServicesControl.AcceptChanged += new EventHandler(termsOfServicesControl_AcceptChanged);

            // Once the completion page is reached the user can neither go back nor cancel.
            completionWizardPage2.AllowBack = false;
            completionWizardPage2.AllowCancel = false;

            productListControl.OtherProducts = _productsOur;
            // _customer is still null here, so this first call sees no instructions; the Load
            // handler repeats it after loading.
            OurSoftControlsEnable(productListControl, _customer);

            // At construction this list holds a single null entry; the Load handler replaces it
            // with one holding the loaded instructions.
            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { _customer };
            finalReportControl.ProductsSelected = _productsSelected;
            finalReportControl.ProductsInstalled = _productsInstalled;
            finalReportControl.ProductsUpdated = _productsUpdated;
            finalReportControl.ProductsRemoved = _productsRemoved;

            Trace.WriteLine("Installer wizard created");
        }

        private void OnInstallerServiceCommand(object s, ServiceCommandArgs args)
        {
            if (args.Command == InstallerServiceCommand.Next)
            {
                try
                {
                    var wizardPageCollection1 = wizardControl1.Pages;
                    // IndexOf returns -1 when the selected page is not in the collection, and the
                    // index check below then skips the move.
                    int index = wizardPageCollection1.IndexOf(wizardControl1.SelectedPage);
                    if (index >= 0)
                    {
                        // Moves only when a later page exists; for example, with 5 pages and index
                        // 4 selected, 5 > 5 is false and the wizard stays put.
                        if (wizardPageCollection1.Count > index + 1)
                        {
                            MethodInvoker action = delegate
                                {
                                    wizardControl1.SelectedPage = wizardControl1.Pages[index + 1];
                                };

                            // Invoke runs the page switch on the UI thread and waits, so an
                            // exception thrown there reaches the catch below.
                            Invoke(action);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Failed to activate the next page: {0}", ex));
                }
            }

            if (args.Command == InstallerServiceCommand.Finish)
            {
                try
                {
                    // The pending command is reset to None before closing, then the half-second
                    // pause runs on the calling thread ahead of CloseApplication on the UI thread.
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                    Thread.Sleep(500);
                    Invoke(new MethodInvoker(CloseApplication));
                }
                catch (Exception)
                {
                    MessageBox.Show("Failed to finish the installation.");
                }
            }
        }

        private void InstallerWizardForm_Load(object sender, EventArgs e)
        {
            // The Visual Studio designer also raises Load, and loading instructions there must not
            // run.
            if (DesignMode)
            {
                return;
            }

            LoadSoftInstructions();

            if (_customer == null)
            {
                Trace.WriteLine("Failed to load install instructions. Stopping.");
                MessageBox.Show("Failed to load install instructions. Stopping.", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                _unInstMode = true;
                // Close is requested, but execution still continues to the steps below.
                Close();
            }

            // These steps run after a successful load, so the product controls and the final
            // report now receive the real _customer instead of null.
            SelectCase();
            OurSoftControlsEnable(productListControl, _customer);
            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { _customer };
        }

        /// <summary>
        /// Load assemlies with Product Descriptions, so called Soft/Instructions
        /// </summary>
        public void LoadSoftInstructions()
        {
            string resourcesName = "Resources";
            string dataFileName = "InstallerData.xml";

            // Outside the debugger the instruction data is read from the running executable
            // itself, using the resource name "Resources" and the file "InstallerData.xml".
            if (!Debugger.IsAttached)
            {
                Assembly baseAssembly = Assembly.LoadFile(Application.ExecutablePath);
                try
                {
                    ProductLoading(baseAssembly, resourcesName, dataFileName);
                    if (null == _customer)
                    {
                        // A null _customer after ProductLoading is turned into an exception so it
                        // is logged and reported the same way as a loading failure.
                        throw new Exception("Program setup file is corrupted.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("Failed to load instructions from file " + ex, Logger.MessageStatus.Error);
                    XtraMessageBox.Show("Failed to load 'productdescription' files. See 'Log' for details.",
                                        "Error", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                }
                // The method returns whether or not loading worked; the caller detects failure by
                // checking _customer.
                return;
            }

            // Under a debugger the instructions come instead from every assembly in the
            // application base directory whose name ends in ".Instr.dll".
            string path = AppDomain.CurrentDomain.BaseDirectory;
            Trace.WriteLine("Loading install instructions from " + path);

            // When no file matches, the loop does not run and _customer keeps its previous value.
            string[] dlls = Directory.GetFiles(path, "*.Instr.dll");
            for (int i = 0; i < dlls.Length; ++i)
            {
                string findingDLL = dlls[i];
                try
                {
                    Assembly asm;
                    try
                    {
                        asm = Assembly.LoadFile(findingDLL);
                    }
                    catch
                    {
                        // An assembly that cannot be loaded is skipped with no log entry or
                        // message.
                        continue;
                    }
                    ProductLoading(asm, resourcesName, dataFileName);
                }
                catch (Exception ex)
                {
                    // A failure inside ProductLoading for one assembly is logged and shown with
                    // that file's path, and the loop goes on to the next file.
                    Logger.Write("Failed to load instructions from file " + ex, Logger.MessageStatus.Error);
                    MessageBox.Show(string.Format("{0}: failed to load install instructions. See 'Log' for details.", findingDLL),
                                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
