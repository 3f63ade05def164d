/*
 * Runs a multi-page installer wizard and routes product install instructions to its page controls.
 * The constructor wires the wizard events and page flags, and hands the form's product lists to
 * the product list and final report controls. On load, instructions come from every
 * "*.WInstaller.dll" next to the executable in multi-product mode, or otherwise from the host
 * assembly. The selected instruction is then passed to the controls again. Commands from the
 * installer service arrive through an event and are posted to the UI thread with BeginInvoke,
 * either to advance one page or to close the installer.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraWizard;
using InstHost.Properties;
using InstInterface;
using SupportLib;
using SupportLib.Services;

#endregion

namespace InstHost
{
    /// <summary>
    /// Install Wizard Form
    /// </summary>
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        /// <summary>
        /// Instruction selected by user.
        /// </summary>
        private IProductInstallInstruction _selectedInstr;

        /// <summary>
        /// Products selected, installed, updated and removed.
        /// </summary>
        private readonly List<IProductInstallInstruction> _ProductsSelected = new List<IProductInstallInstruction>();
        /// <summary>
        /// These lists are readonly and are the same instances assigned to finalReportControl in
        /// the constructor, so that assignment never needs repeating.
        /// </summary>
        private readonly List<IProductInstallInstruction> _ProductsInstalled = new List<IProductInstallInstruction>();
        private readonly List<IProductInstallInstruction> _ProductsUpdated = new List<IProductInstallInstruction>();
        private readonly List<IProductInstallInstruction> _ProductsRemoved = new List<IProductInstallInstruction>();

        /// <summary>
        /// Assigned to productListControl.OtherProducts in the constructor; the field is readonly,
        /// so that link to this instance holds for the form's lifetime.
        /// </summary>
        private readonly List<ProductDescription> _OtherProducts = new List<ProductDescription>();


        /// <summary>
        /// Boolean flag: false - OS is 32-bit.
        /// </summary>
        private bool IsHost64Mode = true;

        private bool ProductMustBe64Target;

        /// <summary>
        /// Set to true in Load just before Close when no product instruction was found.
        /// </summary>
        private bool IsAvailWizardPages = false;

        private IProductInstallInstruction _LoadedProduct;

        private Thread AbortThread;

        /// <summary>
        /// Destination installation path.
        /// </summary>
        private string _InstallPath;

        private string _ChosenPath;

        private string _AppName;

        private bool _CanClose;

        private bool _AbortedByUser;

        private bool _AbortPending;

        private TestingStateEnum TestingState;

        private IContainer components;
        private MyWizardControl wizardControl;
        private CompletionWizardPage completionWizardPage;
        private WizardPage wizardPage1;
        private WelcomeWizardPage welcomeWizardPage;
        private PanelControl panelControl;
        private WizardPage wizardPage2;
        private WizardPage wizardPage3;
        private WizardPage wizardPage4;
        private WizardPage wizardPage5;
        private WizardPage wizardPage6;
        private WizardPage wizardPage7;
        private ProductListControl productListControl;
        private RequirementsControl requirementsControl;
        private FilesOperationsControl filesOperationsControl;
        private FinalReportControl finalReportControl;
        private TableLayoutPanel tableLayoutPanel;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private ShortcutsControl shortcutsControl;
        private MainSupportControl mainSupportControl;
        private ChoosePathControl choosePathControl;
        private DefaultLookAndFeel defaultLookAndFeel;
        private WizardPage wizardPageRunAfter;
        private RunAfterControl runAfterControl;
        private WizardPage wizardPageSelectSkin;
        private SelectSkinControl selectSkinControl;
        private WizardPage wizardPageTestSoftware;
        private TestInstalledSoftwareControl testInstalledSoftwareControl;
        private WizardPage wizardPageUninstallDetails;
        private UninstalDetailsControl uninstalDetailsControl;
        private WizardPage wizardPageTermsOfServices;
        private TermsOfServicesControl termsOfServicesControl;

        public string InstallPath
        {
            get { return _InstallPath; }
            set { _InstallPath = value; }
        }

        public string ChosenPath
        {
            get { return _ChosenPath; }
            set { _ChosenPath = value; }
        }

        private string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }

        /// <summary>
        /// Computed on every read from productListControl.ProductsSelected, keeping products whose
        /// LicenseIcon is neither null nor empty; FindAll builds a new list, so adding or removing
        /// items in the result does not change the control's selection.
        /// </summary>
        public List<IProductInstallInstruction> NeedLicenseProducts
        {
            get { return productListControl.ProductsSelected.FindAll(p => !String.IsNullOrEmpty(p.LicenseIcon)); }
        }

        public bool IsAbortedByUser
        {
            get { return _AbortedByUser; }
            set { _AbortedByUser = value; }
        }

        public bool AbortPending
        {
            get { return _AbortPending; }
            set { _AbortPending = value; }
        }

        public InstallerWizardForm()
        {
            InitializeComponent();

            // InstallerService.OnCommand is subscribed through the type name rather than an
            // instance; OnNeedStateChange posts its UI work with BeginInvoke instead of touching
            // the wizard directly.
            Closing += InstallerWizardForm_Closing;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.CancelClick += wizardControl_CancelClick;
            wizardControl.FinishClick += wizardControl_FinishClick;
            InstallerService.OnCommand += OnNeedStateChange;

            // The three pages set here cannot be left with Back; wizardPage5 and the test page
            // also start hidden.
            wizardPage5.AllowBack = false;
            wizardPage5.Visible = false;
            wizardPage6.AllowBack = false;
            wizardPageTestSoftware.AllowBack = false;
            wizardPageTestSoftware.Visible = false;

            testInstalledSoftwareControl.TestStarted += testInstalledSoftwareControl_TestStarted;
            testInstalledSoftwareControl.TestFinished += testInstalledSoftwareControl_TestFinished;
            termsOfServicesControl.AcceptChanged += termsOfServicesControl_AcceptChanged;

            // The completion page has neither Back nor Cancel.
            completionWizardPage.AllowBack = false;
            completionWizardPage.AllowCancel = false;

            // _selectedInstr is still null at this point, so SelectedInstruction gets null and
            // ProductsLoaded gets a one-item list holding null; Load assigns both again after
            // instructions are loaded.
            productListControl.OtherProducts = _OtherProducts;
            productListControl.SelectedInstruction = _selectedInstr;
            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { _selectedInstr };
            finalReportControl.ProductsSelected = _ProductsSelected;
            finalReportControl.ProductsInstalled = _ProductsInstalled;
            finalReportControl.ProductsUpdated = _ProductsUpdated;
            finalReportControl.ProductsRemoved = _ProductsRemoved;

            InstInterface.Logger.Write("Installer wizard form created.");
        }

        /// <summary>
        /// Installer service event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNeedStateChange(object sender, ServiceCommandArgs e)
        {
            // The target index is found here and only the page switch runs on the UI thread. With
            // 8 pages and index 7 selected, 7 + 1 is not below 8, so nothing is posted; if
            // SelectedPage is not in Pages, IndexOf gives -1 and nothing is posted either.
            if (e.Command == InstallerServiceCommand.NextPage)
            {
                try
                {
                    var pages = wizardControl.Pages;
                    var index = pages.IndexOf(wizardControl.SelectedPage);
                    if ((index >= 0) && (pages.Count > index + 1))
                    {
                        BeginInvoke(new MethodInvoker(
                            delegate
                            {
                                wizardControl.SelectedPage = wizardControl.Pages[index + 1];
                            }));
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers reading the pages and posting the delegate, not the page
                    // switch itself, which runs later on the UI thread.
                    InstInterface.Logger.WriteE(string.Format("Can not switch installer wizard form page by institaller service command: {0}", ex));
                }
            }

            // The service's ExecutedCommand is reset to None before closing is posted; a failing
            // cast of ThreadConnector.ServiceConnector or a failing call is caught and logged
            // here.
            if (e.Command == InstallerServiceCommand.Finish)
            {
                try
                {
                    ((InstallerService) ThreadConnector.ServiceConnector).ExecutedCommand = InstallerServiceCommand.None;
                    // Blocks the thread that raised the event for half a second before
                    // CloseInstaller is queued.
                    Thread.Sleep(500);
                    BeginInvoke(new MethodInvoker(CloseInstaller));
                }
                catch (Exception)
                {
                    InstInterface.Logger.WriteE("InstallerWizardForm closing error");
                }
            }
        }

        /// <summary>
        /// Event handler of form loading.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void InstallerWizardForm_Load(object sender, EventArgs e)
        {
            // Skips instruction loading and message boxes when the form is hosted in the designer.
            if (DesignMode)
                return;

            LoadSoftInstructions();
            HostHelper.Settings.NeedTraceRequests = Program.NeedTraceRequests;

            // With no instruction selected, the splash is closed first so the error box is not
            // left behind it, and IsAvailWizardPages is set before Close is called.
            if (_selectedInstr == null)
            {
                SplashScreenManager.CloseForm();
                Logger.WriteDebug("There is no selected product.");
                MessageBox.Show("There is no selected product.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                IsAvailWizardPages = true;
                Close();
            }

            // The selected instruction is handed to productListControl and finalReportControl
            // again here, replacing the null values given to them in the constructor.
            SelectCase();
            productListControl.SelectedInstruction = _selectedInstr;
            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction> { _selectedInstr };
            SplashScreenManager.CloseForm();
        }

        public void LoadSoftInstructions()
        {
            // Both names are passed unchanged to CheckInstructionLoad in both loading modes.
            const string descriptionProperty = "Description";
            const string descriptionEName = "Instructions";

            // In multi-product mode, installer assemblies are searched for in the executable's
            // directory.
            if (HostHelper.IsMultiProductMode)
            {
                // Load product descriptions from installer assemblies in the application directory.
                var appDir = Path.GetDirectoryName(Application.ExecutablePath);
                Logger.WriteDebug(String.Format("Application directory: {0}", appDir));
                const string descriptionECase = "*.WInstaller.dll";
                // GetFiles searches only the top directory for names matching the pattern, in the
                // order the file system returns them.
                var files = Directory.GetFiles(appDir, descriptionECase);

                for (var index = 0; index < files.Length; index++)
                {
                    var s0 = files[index];
                    try
                    {
                        Assembly assembly;
                        // An assembly that Assembly.LoadFile cannot load is skipped with continue,
                        // and nothing is logged for it.
                        try
                        {
                            assembly = Assembly.LoadFile(s0);
                        }
                        catch
                        {
                            continue;
                        }
                        CheckInstructionLoad(assembly,descriptionProperty,descriptionEName);
                    }
                    catch (Exception ex)
                    {
                        InstInterface.Logger.Write("Can't load files: " + ex, InstInterface.Logger.MessageStatus.Error);
                        MessageBox.Show("Can't load file: " + s0, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // Returning here keeps multi-product mode from also checking the host assembly.
                return;
            }

            // In single-product mode, only the assembly that contains Program is checked.
            var mainAssembly = Assembly.GetAssembly(typeof(Program));
            try
            {
                CheckInstructionLoad(mainAssembly,descriptionProperty,descriptionEName);
                // A null selection after the check is thrown as an exception so it goes through
                // the same log and message path as a load error. The catch below handles it, so
                // the method does not throw for this case, and Load then sees the null and shows
                // its own error.
                if (_selectedInstr == null)
                    throw new Exception("Loading main assembly failed");
            }
            catch (Exception ex)
            {
                InstInterface.Logger.Write("Can't load files: " + ex, InstInterface.Logger.MessageStatus.Error);
                MessageBox.Show("Can't load main assembly: ", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
