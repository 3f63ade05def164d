/*
 * Drives a multi-page installer wizard whose product instruction is found by reflection when the
 * form loads, either from the executable's own assembly or, under a debugger, from every matching
 * file in the startup directory. The constructor wires the wizard, terms and testing events, hides
 * the optional pages, and hands the product lists to the list and report controls. Load then loads
 * the instruction, starts InstallerService, and chooses the case to run. Commands raised by
 * InstallerService can move the wizard forward one page or finish it, and both are run on the
 * form's UI thread through Invoke.
 */
#region U

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using DevExpress.LookAndFeel;
using SupportLib.Services;

#endregion

namespace InstHost
{
    public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
    {
        #region Properties

        public string InstallPath { get; set; }
        public string ChosenPath { get; set; }
        private string TempFolder { get; set; }

        private IProductInstallInstruction _productInstruction;

        /// <summary>
        /// These four instruction lists and the list of other product descriptions are created once
        /// in the constructor and passed to productListControl and finalReportControl there, so the
        /// same list objects are what those controls receive.
        /// </summary>
        private readonly List<InstInterface.IProductInstallInstruction> _productsSelected;
        private readonly List<InstInterface.IProductInstallInstruction> _productsInstalled;
        private readonly List<InstInterface.IProductInstallInstruction> _productsUpdated;
        private readonly List<InstInterface.IProductInstallInstruction> _productsRemoved;
        private readonly List<ProductDescription> _productsOthers;

        public List<IProductInstallInstruction> NeedLicenseProducts
        {
            // Rebuilt on every read: FindAll returns a new list of the control's selected products
            // that are allowed and whose ProductControl reports IsNeedLicense, so changes in the
            // control's selection show up on the next read.
            get { return productListControl.ProductsSelected.FindAll(x => x.IsAllowed && x.ProductControl.IsNeedLicense); }
        }

        /// <summary>
        /// Set to true in the constructor; _isFailed is set in Load when no product instruction
        /// could be loaded.
        /// </summary>
        private bool _askExit;
        private bool _allowNext;
        private bool _isFailed;

        /// <summary>
        /// True - если инсталляция еще не началась и пользователь прервал работу
        /// </summary>
        public bool IsAbortedByUser { get; set; }

        /// <summary>
        /// True - если инсталляция еще не началась и пользователь нажал Отмена
        /// </summary>
        public bool AbortPending { get; set; }

        private IProductInstallInstruction _barInstruction;

        private Thread _testThread;
        private bool _isTesting;
        private TestingStateEnum _testingState;

        #endregion

        #region Controls

        private IContainer components;
        private MyWizardControl wizardControl;
        private CompletionWizardPage completionWizardPage1;
        private WizardPage wizardPage1;
        private WelcomeWizardPage welcomeWizardPage1;
        private PanelControl panelControl1;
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
        private TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private ShortcutsControl shortcutsControl;
        private SupportLib.MainSupportControl mainSupportControl;
        private ChoosePathControl choosePathControl;
        private DefaultLookAndFeel defaultLookAndFeel1;
        private WizardPage wizardPage8;
        private RunAfterControl runAfterControl;
        private WizardPage wizardPage9;
        private SelectSkinControl selectSkinControl;
        private WizardPage wizardPage10;
        private TestInstalledSoftwareControl testInstalledSoftwareControl;
        private WizardPage wizardPage11;
        private UninstalDetailsControl uninstalDetailsControl;
        private WizardPage wizardPage12;
        private TermsOfServicesControl termsOfServicesControl;

        #endregion

        #region C-tor

        public InstallerWizardForm()
        {
            _productsSelected = new List<IProductInstallInstruction>();
            _productsInstalled = new List<IProductInstallInstruction>();
            _productsUpdated = new List<IProductInstallInstruction>();
            _productsRemoved = new List<IProductInstallInstruction>();
            _productsOthers = new List<ProductDescription>();

            _askExit = true;

            // Program.MainForm is assigned before InitializeComponent, so it already points at
            // this form while the designer-built controls are being created.
            Program.MainForm = this;
            InitializeComponent();

            Closing += InstallerWizardForm_Closing;
            wizardControl.SelectedPageChanging += wizardControl_SelectedPageChanging;
            wizardControl.FinishClick += wizardControl_FinishClick;
            wizardControl.CancelClick += wizardControl_CancelClick;
            InstallerService.OnCommand += InstallerService_OnCommand;

            // Pages 5, 6 and 10 start hidden, and pages 5 and 10 also block Next, so the wizard
            // cannot step into them until other code changes these flags.
            wizardPage5.Visible = false;
            wizardPage5.AllowNext = false;
            wizardPage6.Visible = false;

            wizardPage10.Visible = false;
            wizardPage10.AllowNext = false;

            testInstalledSoftwareControl.OnStartTesting += (testInstalledSoftwareControl_OnStartTesting);
            testInstalledSoftwareControl.OnAbortTesting += (testInstalledSoftwareControl_OnAbortTesting);
            termsOfServicesControl.IsAgreeChanged += termsOfServicesControl_IsAgreeChanged;

            // The completion page starts hidden and cannot go back.
            completionWizardPage1.Visible = false;
            completionWizardPage1.AllowBack = false;

            productListControl.OtherProducts = _productsOthers;
            // Load assigns MainProduct and ProductsLoaded again after the instructions are loaded,
            // so the values given here are replaced at load time.
            productListControl.MainProduct = _productInstruction;

            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction>() { _productInstruction };
            finalReportControl.ProductsSelected = _productsSelected;
            finalReportControl.ProductsInstalled = _productsInstalled;
            finalReportControl.ProductsUpdated = _productsUpdated;
            finalReportControl.ProductsRemoved = _productsRemoved;

            Logger.AddMessage(GetString(9868));
        }

        #endregion

        #region Events

        private void InstallerService_OnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.Next)
            {
                try
                {
                    // Finds the current page's position and moves to the next one only if such a
                    // page exists; with 5 pages and the selection at index 3 it moves to index 4,
                    // at index 4 the test 5 > 5 fails and nothing happens, and a page not in the
                    // collection gives -1 and is ignored.
                    WizardPageCollection pages = wizardControl.Pages;
                    BaseWizardPage page = wizardControl.SelectedPage;
                    int index = pages.IndexOf(page);
                    if (index >= 0 && pages.Count > index + 1)
                    {
                        // The page change goes through Invoke so it runs on the form's UI thread,
                        // which WinForms controls require when this handler is raised from another
                        // thread.
                        Invoke(new MethodInvoker(() => wizardControl.SelectedPage = wizardControl.Pages[index + 1]));
                    }
                }
                catch (Exception ex)
                {
                    Logger.AddError(string.Format(GetString(9898), ex));
                }
            }

            // A Next command also reaches this check and returns here, so only Finish goes on to
            // the steps below.
            if (e.Command != InstallerServiceCommand.Finish)
            {
                return;
            }

            try
            {
                // The service's command is reset to None before finishing, so the Finish command
                // does not stay pending in the service.
                InstallerService.Instance.Command = InstallerServiceCommand.None;
                // The calling thread waits half a second before FinishByService is run on the UI
                // thread through Invoke.
                Thread.Sleep(500);
                Invoke(new MethodInvoker(FinishByService));
            }
            catch (Exception)
            {
                // Only a fixed message is logged here; the exception details are not recorded.
                Logger.AddError(GetString(10016));
            }
        }

        /// <summary>
        /// Событие загрузки окна
        /// </summary>
        private void InstallerWizardForm_Load(object sender, EventArgs e)
        {
            // In the designer no instructions are loaded and the service is not started.
            if (this.DesignMode)
            {
                return;
            }

            // Instructions are loaded before InstallerService.Start, so _productInstruction is
            // already set, or still null, when the check below runs.
            LoadSoftInstructions();
            InstallerService.Start(Environment.CurrentDirectory, Program.NeedTraceRequests);

            if (_productInstruction == null)
            {
                // Pending window messages are processed before the error box is shown.
                Application.DoEvents();
                Logger.AddMessage(GetString(10124));
                XtraMessageBox.Show(GetString(10124), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                _isFailed = true;
                Close();
            }

            // SelectCase runs after the instruction has been loaded, and MainProduct and
            // ProductsLoaded are then refreshed with the loaded instruction.
            SelectCase();
            productListControl.MainProduct = _productInstruction;
            finalReportControl.ProductsLoaded = new List<InstInterface.IProductInstallInstruction>() { _productInstruction };
            Application.DoEvents();
        }

        public void LoadSoftInstructions()
        {
            // The same class and method names from GetString are used for every assembly searched.
            string className = GetString(10192);
            string methodName = GetString(10222);

            // Under a debugger, every file in the executable's directory that matches the
            // GetString pattern is tried, and the method returns without checking whether any
            // instruction was found; Load performs that check.
            if (Debugger.IsAttached)
            {
                string startupDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                Logger.AddMessage(GetString(10278) + startupDirectory);
                string[] _files = Directory.GetFiles(startupDirectory, GetString(10318));
                foreach (string _dllFile in _files)
                {
                    try
                    {
                        Assembly nextAssembly;
                        try
                        {
                            nextAssembly = Assembly.LoadFrom(_dllFile);
                        }
                        catch
                        {
                            // A file that cannot be loaded as an assembly is skipped silently.
                            continue;
                        }
                        LoadInstruction(nextAssembly, className, methodName);
                    }
                    catch (Exception ex)
                    {
                        // A failure inside LoadInstruction is logged and shown for that file only,
                        // and the loop goes on with the next file.
                        Logger.AddMessage(GetString(10332) + ex, InstInterface.Logger.MessageStatus.Error);
                        XtraMessageBox.Show(string.Format(GetString(10400), _dllFile), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                return;
            }

            // Outside the debugger, the instruction must come from the executable's own assembly.
            Assembly ownAssembly = Assembly.LoadFrom(Application.ExecutablePath);
            try
            {
                LoadInstruction(ownAssembly, className, methodName);
                // A null instruction is turned into an exception so that it reaches the same
                // logging and message box as a failure inside LoadInstruction.
                if (_productInstruction == null)
                {
                    throw new Exception(GetString(10504));
                }
            }
            catch (Exception ex)
            {
                Logger.AddMessage(GetString(10332) + ex, InstInterface.Logger.MessageStatus.Error);
                // After this message the method returns normally with _productInstruction still
                // null, and Load then reports the error and closes the form.
                XtraMessageBox.Show(GetString(10570), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion
    }
}
