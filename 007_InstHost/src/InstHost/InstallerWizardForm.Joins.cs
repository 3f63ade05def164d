// The wizard's members that its built partial files (007's WizardEvents, Designer and PageUpdates,
// one obfuscated build, and 005's Helpers, the closures of 005's .4) call and that no built file
// declares:
// - the fields, named as Designer creates them; the private names of WizardEvents and 005's Helpers
//   joined to them;
// - WizardEvents' and Designer's call-hiding helpers joined to the readable helpers of PageUpdates,
//   013's .7, 005's .7 and 005's Helpers, matched by their arguments and by the designer's order of
//   properties;
// - the members of the other copies of the wizard (007's .cs, .2 and .4, 013's .4, 005's .4),
//   brought in and re-targeted to these fields (README, "Left out of the build").
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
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

namespace InstHost
{
    public partial class InstallerWizardForm
    {
        #region Fields (007's .cs, named as Designer creates them)

        private IContainer components;
        private MyWizardControl wizardControl;
        private WelcomeWizardPage welcomePage;
        private PanelControl welcomePanel;
        private TableLayoutPanel welcomeLayout;
        private LabelControl welcomeTitleLabel;
        private LabelControl welcomeTextLabel;
        private WizardPage productsPage;
        private ProductListControl productListControl;
        private WizardPage termsPage;
        private TermsOfServicesControl termsOfServicesControl;
        private WizardPage uninstallPage;
        private UninstalDetailsControl uninstallDetailsControl;
        private WizardPage requirementsPage;
        private RequirementsControl requirementsControl;
        private WizardPage pathPage;
        private ChoosePathControl choosePathControl;
        private WizardPage supportPage;
        private MainSupportControl supportControl;
        private WizardPage filesPage;
        private FilesOperationsControl filesOperationsControl;
        private WizardPage installPage;
        private WizardPage shortcutsPage;
        private ShortcutsControl shortcutsControl;
        private WizardPage skinPage;
        private SelectSkinControl selectSkinControl;
        private WizardPage runAfterPage;
        private RunAfterControl runAfterControl;
        private WizardPage testPage;
        private TestInstalledSoftwareControl testInstalledSoftwareControl;
        private CompletionWizardPage completionPage;
        private FinalReportControl finalReportControl;
        private DefaultLookAndFeel defaultLookAndFeel;

        public string InstallPath { get; set; }
        public string ChosenPath { get; set; }

        /// <summary>The product the installer program carries.</summary>
        private IProductInstallInstruction _productInstruction;

        /// <summary>The product being installed or removed.</summary>
        private IProductInstallInstruction _currentInstruction;

        private readonly List<IProductInstallInstruction> _productsSelected;
        private readonly List<IProductInstallInstruction> _productsInstalled;
        private readonly List<IProductInstallInstruction> _productsUpdated;
        private readonly List<IProductInstallInstruction> _productsRemoved;
        private readonly List<ProductDescription> _productsOthers;

        /// <summary>Set when the program could not load its product; the form then closes without asking.</summary>
        private bool _isFailed;

        /// <summary>Set once the user has left the wizard for its last page; page rules no longer apply.</summary>
        private bool _exitRequested;

        /// <summary>Set while the product's actions run; leaving then only asks them to stop.</summary>
        private bool _isInstalling;

        /// <summary>Forces the requirements to be checked again although the selection is unchanged.</summary>
        private bool _requirementsOutdated;


        /// <summary>
        /// True - если инсталляция еще не началась и пользователь прервал работу
        /// </summary>
        public bool IsAbortedByUser { get; set; }

        /// <summary>
        /// True - если инсталляция еще не началась и пользователь нажал Отмена
        /// </summary>
        public bool AbortPending { get; set; }

        /// <summary>The selected products that need a licence: the Full ones.</summary>
        public List<IProductInstallInstruction> NeedLicenseProducts
        {
            get { return productListControl.ProductsSelected.FindAll(PredicateLambdas.Instance.IsFullProduct); }
        }

        #endregion

        #region Private names of WizardEvents and of 005's Helpers, joined to the fields

        private WizardControl LCr2cQFn6P { get { return wizardControl; } }
        private WelcomeWizardPage dWH2zvdE3I { get { return welcomePage; } }
        private WizardPage m5tEwFT4tB { get { return productsPage; } }
        private WizardPage dYSEC19W6g { get { return termsPage; } }
        private WizardPage iPFEtMGkpa { get { return uninstallPage; } }
        private WizardPage e1y2AFd8lR { get { return requirementsPage; } }
        private WizardPage eDQE2XKMeo { get { return pathPage; } }
        private WizardPage V4ZEdj3BWN { get { return supportPage; } }
        private WizardPage s5DEEsrVJG { get { return filesPage; } }
        private WizardPage qUNEHM37um { get { return shortcutsPage; } }
        private CompletionWizardPage T8m2mta1H6 { get { return completionPage; } }
        private ProductListControl NPCEk8wHu6 { get { return productListControl; } }
        private TermsOfServicesControl lEVEoPVAdI { get { return termsOfServicesControl; } }
        private UninstalDetailsControl viwEvKiaCr { get { return uninstallDetailsControl; } }
        private RequirementsControl yZ7E3iwkEB { get { return requirementsControl; } }
        private ChoosePathControl MF5EPM8oUL { get { return choosePathControl; } }
        private MainSupportControl YFREbSyeNf { get { return supportControl; } }
        private FilesOperationsControl qQXEgcJoZc { get { return filesOperationsControl; } }
        private ShortcutsControl wAMEXgcSK9 { get { return shortcutsControl; } }
        private FinalReportControl wcaE5XxHKO { get { return finalReportControl; } }
        private List<IProductInstallInstruction> pFH2DRLwmt { get { return _productsSelected; } }
        private List<ProductDescription> PCk2NmlJ0h { get { return _productsOthers; } }
        private IProductInstallInstruction gOZ2YgkDck { get { return _currentInstruction; } set { _currentInstruction = value; } }
        private bool VAL28M0tRN { get { return _exitRequested; } }
        private bool zdq2Un1x6K { get { return _requirementsOutdated; } }
        private bool mHI2pbqFtg { set { _isInstalling = value; } }

        // 005's Helpers
        private WizardControl Rx1jHoI4Ig { get { return wizardControl; } }
        private CompletionWizardPage xwsjnOx5C9 { get { return completionPage; } }
        private FilesOperationsControl Kd4gLEJfhc { get { return filesOperationsControl; } }
        private TestInstalledSoftwareControl lhkgm8bgeC { get { return testInstalledSoftwareControl; } }
        private IProductInstallInstruction Vgwjfuiq1t { get { return _currentInstruction; } }
        private List<IProductInstallInstruction> HmZjBnXYbn { get { return _productsInstalled; } }
        private List<IProductInstallInstruction> MsVjWrl7jj { get { return _productsRemoved; } }
        private bool KuPjProS3l { set { _isInstalling = value; } }

        #endregion

        #region Call-hiding helpers of WizardEvents and Designer, joined to the readable ones

        private static object nCtTagBWJ0JnOtGy3EY(int id) { return GetString(id); }
        private static void WIrQdtBJihp5Sv34eGy(object message) { WriteLog(message); }
        private static object W4BKEJS4FeQZetx5Ejd(object control) { return GetControlText(control); }
        private static void ePkv7USnmTcP2M7gXhJ(object control) { RefreshFinalReport(control); }
        private static object L0vVfCS21Tc9RwmTq9n() { return GetAppSettings(); }
        private static bool JMZxxqSGAy7LL0GUubR(object settings) { return IsUninstall(settings); }
        private static object rh6OfMSAESvskbpLKhj(object instruction) { return GetUpdatedProduct(instruction); }
        private static bool vBoEnQSEkZSvujLobaX(object control) { return IsOnlyOldInstallerStyleUpdate(control); }
        private static bool DAr9KCSkjZimn5RkpLu(object instruction) { return IsImportOldSettings(instruction); }
        private static void wUUJXNBnKNTObVWVMKU(object page, bool value) { SetAllowNext(page, value); }
        private static void DgQr2DB4tEJeWlI8kf6(object page, bool value) { SetAllowBack(page, value); }
        private static bool zdQYf8SXuv6oLS3jlai(object control) { return IsTermsAgreed(control); }
        private static object NewA4IBOI2w7OLBoHJR() { return GetInstallerService(); }
        private static void omSPQiBqHY2Ks8gujaR(object service, InstallerServiceCommand command) { SetExecutedCommand(service, command); }
        private static void tJuqT2SlIVEiwnDLcNB(object control) { DefineRequirements(control); }
        private static object qYs7rPSF4dSkWMn5nTO(object control) { return GetUserSelectedInstallPath(control); }
        private static object bVXC9vSY1MJZlElTjwG(object instruction) { return GetProductDescription(instruction); }
        private static long pZ3c9vScf5sAeQ0MdmS(object description) { return GetProductSize(description); }
        private static object z78IP1SbgoFvYBMCvNM(object description) { return GetProductVersion(description); }
        private static object Nf9rs5SvC7N9dJsjiXn(object text) { return ToUpper(text); }
        private static ProductTypeEnum GlL8Uq2hUoquRwcvlre(object description) { return ((ProductDescription)description).ProductType; }
        private static object zUn0AH28OG49U147F3A(object instruction, object name) { return ((IProductInstallInstruction)instruction).GetCustomParam((string)name); }
        private static void qJMOHs2rrcHYGgWpM3q(object control) { ((ProductListControl)control).RefreshList(); }
        private static void THTTwtSz78YqnVegF4m(object control) { ((ShortcutsControl)control).CreateSelectedShortcuts(); }
        private static bool TqrnEP2Ld4pys6d5OI3(object control) { return ((UninstalDetailsControl)control).ProgramFiles; }
        private static bool q6MyPZ2ajF8ettCZblS(object control) { return ((UninstalDetailsControl)control).AppData; }
        private static void gk0YMX2Ps5O7H8Pnj7e(object instruction, bool value) { ((IProductInstallInstruction)instruction).UninstallIsDeleteFromProgramFiles = value; }
        private static void uxG4912sQXZSBEVSTGS(object instruction, bool value) { ((IProductInstallInstruction)instruction).UninstallIsDeleteFromAppData = value; }
        private static void DdZ4QE2UZZID1rheU8o(object control, object instruction, bool isDemoWithLicense) { ((MainSupportControl)control).Init((IProductInstallInstruction)instruction, isDemoWithLicense); }
        private static void EHewQ42YEqiphAP6ZNv(object control, object text) { ((MainSupportControl)control).HeaderText = (string)text; }
        private static void FX1sxZ2boBf8NGomBrM(object control, object handler) { ((MainSupportControl)control).LicenseReceived = (DotNet4Replacement.Action)handler; }
        private static void p2CZY2GgUcKG1rh40eI(object control, object text) { ((MainSupportControl)control).OperationText = (string)text; }
        private static void bVT1692SZjQnDn0cVLp(object control, int value) { ((FilesOperationsControl)control).Progress = value; }
        private static void HQBfdq2GHtCRwqoRbQg(object control, object text) { ((FilesOperationsControl)control).HeaderText = (string)text; }
        private static void ueYtQW2VWr6rmsG4SaR(object control, object text) { ((FilesOperationsControl)control).OperationText = (string)text; }
        private static int V151if2mDDsEmsFeceV(object list) { return ((List<IProductInstallInstruction>)list).Count; }
        private static bool gn8YZbGvTm03qXZXx5y(object control) { return ContainsMissingRequirements(control); }
        private static void HLBTq625QtPbRgRp8Bp(object wizard, object page) { ((WizardControl)wizard).SelectedPage = (BaseWizardPage)page; }
        private static object oYEdFSGZtp5C47I6E8j(object control) { return ((MainSupportControl)control).ProductLicense; }
        private static bool PPApXe278gFbbUQsuMm() { return Program.TestSystem; }
        private static void d2Iw22GQSbnMfBgXr7F(object service, bool value) { SetLicenseReceived(service, value); }
        private static bool GYZLN7GjyWoWdYO6dWy(object control) { return IsSupportControlInitialized(control); }
        private static int f7o2iT3GxW(string first, string second) { return CompareVersions(first, second); }

        // Designer, in the designer's order of each control's properties
        private static void CuEKn92cgDgaxXBHRZ2(object wizard, int interval) { ((WizardControl)wizard).AnimationInterval = interval; }
        private static Color bl2Si1GBt59Yg43Tjyr() { return Color.White; }
        private static Color HTcZvxGG5pgdi1oIE9M() { return Color.Transparent; }
        private static object sS5t4MGNKcr3pCUjyhI() { return Properties.Resources.WelcomeImage; }
        private static void zi2vhWGYiI6Bbxuxymo(object control, bool value) { ((RequirementsControl)control).NeedReboot = value; }
        private static void MHZJ0d2tEvRL8kMlRTF(object control, object text) { ((ShortcutsControl)control).Header = (string)text; }
        private static void dNdB6hG4ysQAoh2w1ek(object control, object processor) { ((ShortcutsControl)control).InstructionProcessor = (IProductInstallInstructionProcessor)processor; }
        private static void wIedImGnTL8gBHxNNR2(object page, bool value) { ((BaseWizardPage)page).Visible = value; }
        private static void sH4CGOGAA3tWJiTYfUL(object control, object text) { ((TestInstalledSoftwareControl)control).HeaderText = (string)text; }
        private static void lY9wuX2wqU7p4RbmFrH(object control, bool value) { ((TestInstalledSoftwareControl)control).IsShowQuestion = value; }
        private static void chnTuA24j1ulwn845CQ(object control, object text) { ((TestInstalledSoftwareControl)control).OperationText = (string)text; }
        private static void qRwqMAGEPtoOW0niRu3(object control, bool value) { ((UninstalDetailsControl)control).AppData = value; }
        private static void IfTowCGkm5XshuHwZ6G(object control, bool value) { ((UninstalDetailsControl)control).ProgramFiles = value; }

        #endregion

        #region Private methods of WizardEvents, PageUpdates and 005's Helpers, joined to the methods that hold them

        private void FMY2Qg4MDW() { UpdateProductsPage(); }
        private void A0U2I8t3eu() { RefreshProductsNext(); }
        private void oPw2ld7rDF() { UpdateRequirementsPage(); }
        private void VVZ21lOLWj() { UpdateSupportPage(); }
        private void UHk2fsup3n() { WaitForSoftwareTest(); }
        private void YUR2sPDuLK(object sender, CancelEventArgs e) { OnFinishClick(sender, e); }
        private bool eGT22UAyvH() { return ShouldShowPathPage(); }
        private WizardPage Apo2HZUQvp() { return PrepareInstallStart(); }
        private BaseWizardPage t742eJHAtB() { return PrepareTestInstalledSoftwarePage(); }
        private BaseWizardPage Y8L2O6qEMX() { return GetNextProductPage(); }
        private BaseWizardPage FAfj63bsv3() { return GetNextProductPage(); }
        private BaseWizardPage FLfjL8Gi8s() { return ShowShortcutsPage(); }

        /// <summary>The predicate of ShouldShowPathPage: the products to install.</summary>
        private sealed class ag
        {
            internal static readonly ag ge = new ag();

            internal bool gj(IProductInstallInstruction p)
            {
                return PredicateLambdas.Instance.IsInstallStatus(p);
            }
        }

        #endregion

        #region Brought in from 007's .cs

        /// <summary>
        /// The product lists are created before InitializeComponent and handed to the child
        /// controls by reference, so items added to them later show up in the final report without
        /// any reassignment.
        /// </summary>
        public InstallerWizardForm()
        {
            _productsSelected = new List<IProductInstallInstruction>();
            _productsInstalled = new List<IProductInstallInstruction>();
            _productsUpdated = new List<IProductInstallInstruction>();
            _productsRemoved = new List<IProductInstallInstruction>();
            _productsOthers = new List<ProductDescription>();

            InitializeComponent();

            Closing += InstallerWizardForm_Closing;
            wizardControl.SelectedPageChanging += WizardControlSelectedPageChanging;
            wizardControl.FinishClick += YUR2sPDuLK;
            wizardControl.CancelClick += OnWizardCancelClick;
            // The installer service can move the wizard forward or finish it without user input.
            InstallerService.OnCommand += InstallerService_OnCommand;

            // These pages start hidden and locked; other code must make them visible and allow
            // Next when they become relevant.
            filesPage.Visible = false;
            filesPage.AllowNext = false;
            shortcutsPage.Visible = false;

            testPage.Visible = false;
            testPage.AllowNext = false;

            testInstalledSoftwareControl.SkipButtonClicked += OnTestInstalledSoftwareCancel;
            termsOfServicesControl.IsAgreeChanged += TermsOfServicesAgreeChanged;

            completionPage.Visible = false;
            completionPage.AllowBack = false;

            productListControl.OtherProducts = _productsOthers;
            // _productInstruction is still null here, because instructions are loaded only in the
            // Load handler. ProductLoaded and ProductsLoaded are set again there once it is known.
            productListControl.ProductLoaded = _productInstruction;

            finalReportControl.ProductsLoaded = new List<IProductInstallInstruction>() { _productInstruction };
            finalReportControl.ProductsSelected = _productsSelected;
            finalReportControl.ProductsInstalled = _productsInstalled;
            finalReportControl.ProductsUpdated = _productsUpdated;
            finalReportControl.ProductsRemoved = _productsRemoved;

            WriteLog(GetString(9868));
        }

        /// <summary>
        /// Commands come from the installer service, so every change to the wizard is marshalled to
        /// the UI thread with Invoke.
        /// </summary>
        private void InstallerService_OnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.Next)
            {
                try
                {
                    WizardPageCollection pages = wizardControl.Pages;
                    BaseWizardPage page = wizardControl.SelectedPage;
                    int index = pages.IndexOf(page);
                    // Moves only when the current page is found and is not the last one; on the
                    // last page a Next command does nothing.
                    if (index >= 0 && pages.Count > index + 1)
                    {
                        Invoke(new MethodInvoker(() => wizardControl.SelectedPage = wizardControl.Pages[index + 1]));
                    }
                }
                catch (Exception ex)
                {
                    // A failed page change is logged and swallowed, so the service is never
                    // stopped by a wizard error.
                    WriteErrorLog(string.Format((string)GetString(9898), ex));
                }
            }

            // Every command other than Finish ends here, including a Next that has just been
            // handled.
            if (e.Command != InstallerServiceCommand.Finish)
            {
                return;
            }

            try
            {
                // The command is reset to None before finishing, so the same Finish is not acted
                // on twice.
                InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                Thread.Sleep(500);
                Invoke(new MethodInvoker(RevalidateProducts));
            }
            catch (Exception)
            {
                WriteErrorLog(GetString(10016));
            }
        }

        /// <summary>
        /// Событие загрузки окна
        /// </summary>
        private void InstallerWizardForm_Load(object sender, EventArgs e)
        {
            // Skips plugin loading and service start inside the designer.
            if (this.DesignMode)
            {
                return;
            }

            // Instructions are loaded before the service starts, so a service command cannot reach
            // a wizard that has no product yet.
            LoadSoftInstructions();
            SetNeedTraceRequests(GetUserAreaFunctions(), Program.NeedTraceRequests);
            // The splash is closed before anything is shown (the order of PageUpdates' helpers).
            InvokeProgramHandler();

            if (_productInstruction == null)
            {
                // Processes pending window messages before the modal error box is shown.
                Application.DoEvents();
                WriteLog(GetString(10124));
                ShowMessage(GetString(10124), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                _isFailed = true;
                Close();
            }

            SelectCase();
            // Replaces the null values set in the constructor now that the main instruction is
            // loaded.
            productListControl.ProductLoaded = _productInstruction;
            finalReportControl.ProductsLoaded = new List<InstInterface.IProductInstallInstruction>() { _productInstruction };
            Application.DoEvents();
        }

        /// <summary>
        /// Finds the install instruction. With an external instruction (the uninstaller, or the
        /// switch) it scans the matching libraries in the startup folder; otherwise it takes the
        /// Instructions library the program carries (survey-inst §2.2; the Loader's comment in 008).
        /// </summary>
        public void LoadSoftInstructions()
        {
            string className = (string)GetString(10192);
            string methodName = (string)GetString(10222);

            if (IsExtInstallInstruction())
            {
                string startupDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                WriteLog(GetString(10278) + startupDirectory);
                string[] _files = Directory.GetFiles(startupDirectory, (string)GetString(10318));
                foreach (string _dllFile in _files)
                {
                    try
                    {
                        Assembly nextAssembly;
                        try
                        {
                            // A file that cannot be loaded as an assembly is skipped without a
                            // message. Only errors raised while reading the instruction are
                            // reported.
                            nextAssembly = (Assembly)LoadAssemblyFile(_dllFile);
                        }
                        catch
                        {
                            continue;
                        }
                        LoadProducts(nextAssembly, className, methodName);
                    }
                    catch (Exception ex)
                    {
                        WriteLogWithStatus(ConcatObjects(GetString(10332), ex), Logger.MessageStatus.Error);
                        ShowMessage(string.Format((string)GetString(10400), _dllFile), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                // This path never checks that an instruction was found; the Load handler catches a
                // null instruction.
                return;
            }

            Assembly ownAssembly = (Assembly)GetAssemblyOfType(InitLoader());
            try
            {
                LoadProducts(ownAssembly, className, methodName);
                // In the normal path, an executable with no instruction counts as an error and
                // gets the same log entry and message box as a failed load.
                if (_productInstruction == null)
                {
                    throw new Exception((string)GetString(10504));
                }
            }
            catch (Exception ex)
            {
                WriteLogWithStatus(ConcatObjects(GetString(10332), ex), Logger.MessageStatus.Error);
                ShowMessage(GetString(10570), GetString(1214), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion

        #region Brought in from 007's .2

        /// <summary>
        /// Takes the first type of the assembly that implements the install instruction and lies
        /// outside the interface's namespace, and decides from the registered products whether it
        /// installs, updates, removes or is disabled. The interface is looked up by type: the
        /// copies look it up by a name made of the two strings, which 007 hides and 005 and 013 give
        /// as names of no type here.
        /// </summary>
        private void LoadProducts(Assembly a, string ProductInfoNamespace, string ProductInfoClass)
        {
            Type[] types = a.GetTypes();
            int counter = 0;
            while (counter < types.Length)
            {
                Type type_ = types[counter];

                if (typeof(IProductInstallInstruction).IsAssignableFrom(type_) && StringsDiffer(type_.Namespace, ProductInfoNamespace))
                {
                    IProductInstallInstruction product = (IProductInstallInstruction)CreateInstance(type_);

                    // Only the first matching type is processed; later matches are skipped.
                    if (_productInstruction == null)
                    {
                        // The licence client speaks the product's language unless one is set.
                        if (IsNullOrEmpty(GetLocalization()))
                        {
                            SetLocalization(GetLocale(product.ProductDescription));
                        }

                        // This is set before the status is decided, so the product can call back
                        // into this form.
                        product.InstructionProcessor = this;

                        WriteLog(string.Format("Found product {0} version {1} of {2}", product.ProductDescription.Name,
                                               product.ProductDescription.Version,
                                               product.ProductDescription.BuildDate.ToShortDateString()));

                        ProductDescription registeredProduct;
                        List<ProductDescription> matchedHotfixes;
                        bool registered = SupportLib.Utils.CheckProductRegistration(product.ProductDescription.Manufacturer, product.ProductDescription.Locale, product.ProductDescription.Name,
                                                                product.ProductDescription.Version, out registeredProduct,
                                                                out matchedHotfixes);

                        if (IsUninstall(GetAppSettings()))
                        {
                            if (registered)
                            {
                                WriteLog(string.Format("Registered product {0} version {1} of {2}", registeredProduct.Name,
                                                       registeredProduct.Version,
                                                       registeredProduct.BuildDate.ToShortDateString()));

                                // Uninstall is offered only when both the version and the build
                                // date match the registered product. Any other registered build is
                                // disabled.
                                if (CompareVersions(product.ProductDescription.Version, registeredProduct.Version) == 0
                                    && product.ProductDescription.BuildDate == registeredProduct.BuildDate)
                                {
                                    // The folder chosen at install time: the registered folder
                                    // without the product's own Locale\Name\Version part (007's copy
                                    // names that part FolderName, which ProductDescription lacks).
                                    string[] dirComponents = registeredProduct.InstallDir.Split(new string[] { string.Format(@"\{0}\{1}\{2}", registeredProduct.Locale, registeredProduct.Name, registeredProduct.Version) }, StringSplitOptions.RemoveEmptyEntries);
                                    SetChosenPath(GetInstructionProcessor(product), dirComponents[0]);
                                    product.Status = ProductInstructionStatusEnum.Uninstall;

                                    WriteLog("Product setting for [" + product.ProductDescription.Name + "] will be [uninstalled]");
                                }
                                else
                                {
                                    product.Status = ProductInstructionStatusEnum.Disabled;
                                    WriteLog("Product setting will be [disable] for " + product.ProductDescription.Name);
                                }
                            }
                            else
                            {
                                product.Status = ProductInstructionStatusEnum.Disabled;
                                WriteLog("Product setting will be [disable] for " + product.ProductDescription.Name);
                            }
                        }
                        else if (registered)
                        {
                            WriteLog(string.Format("Registered product {0} version {1} of {2}", registeredProduct.Name,
                                                   registeredProduct.Version,
                                                   registeredProduct.BuildDate.ToShortDateString()));

                            product.Status = ProductInstructionStatusEnum.Disabled;
                            WriteLog("Product setting will be [disable] for " + product.ProductDescription.Name);
                        }
                        else if (matchedHotfixes.Count > 0)
                        {
                            product.Status = ProductInstructionStatusEnum.Update;
                            WriteLog("Product setting will be [update] for " + product.ProductDescription.Name);
                        }
                        else
                        {
                            product.Status = ProductInstructionStatusEnum.Install;
                            WriteLog("Product setting will be [install] for " + product.ProductDescription.Name);
                        }

                        // Matched hotfixes are collected whatever status was chosen above.
                        PCk2NmlJ0h.AddRange(matchedHotfixes);
                        _productInstruction = product;
                    }
                }

                counter++;
            }
        }

        /// <summary>
        /// Titles the pages for the current mode (texts of 015's copy), then opens the wizard on
        /// its first page.
        /// </summary>
        public void SelectCase()
        {
            if (IsUninstall(GetAppSettings()))
            {
                SetControlText(m5tEwFT4tB, "Uninstall");
                SetControlText(s5DEEsrVJG, "Removing products");
                SetControlText(T8m2mta1H6, "Uninstallation completed");
            }
            else
            {
                SetControlText(m5tEwFT4tB, "Install");
                SetControlText(s5DEEsrVJG, "Installing products");
                SetControlText(T8m2mta1H6, "Installation completed");
            }

            // The page texts must be set before the wizard switches page, so the selected page
            // shows the current mode.
            LCr2cQFn6P.SelectedPage = dWH2zvdE3I;
        }

        /// <summary>The suffix that marks a build of a version (013's copy: "/").</summary>
        private const string NotAHotfixDelimiter = "/";

        /// <summary>
        /// Orders two version strings. Each is split at the first NotAHotfixDelimiter into a base
        /// and a suffix that keeps the delimiter. Bases are compared numerically through Version,
        /// so "1.10" ranks above "1.9". A malformed base makes the Version constructor throw.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            if (a.Equals(b))
            {
                return 0;
            }

            string x0 = a;
            string hotfix = "";
            string b1 = b;
            string secondHotfix = "";

            if (a.Contains(NotAHotfixDelimiter))
            {
                x0 = a.Substring(0, a.IndexOf(NotAHotfixDelimiter));
                hotfix = a.Substring(a.IndexOf(NotAHotfixDelimiter), a.Length - a.IndexOf(NotAHotfixDelimiter));
            }

            if (b.Contains(NotAHotfixDelimiter))
            {
                b1 = b.Substring(0, b.IndexOf(NotAHotfixDelimiter));
                secondHotfix = b.Substring(b.IndexOf(NotAHotfixDelimiter), b.Length - b.IndexOf(NotAHotfixDelimiter));
            }

            Version x_ver = new Version(x0);
            Version x1_ver = new Version(b1);

            if (x_ver != x1_ver)
            {
                return x_ver.CompareTo(x1_ver);
            }

            // With equal bases, a string that has no suffix ranks above one that has a suffix.
            if (hotfix.Equals(""))
            {
                return 1;
            }

            if (!secondHotfix.Equals(""))
            {
                // Both strings have suffixes, so they are compared as plain culture-sensitive
                // strings, not numerically.
                return hotfix.CompareTo(secondHotfix);
            }

            return -1;
        }

        #endregion

        #region Brought in from 005's .4 (the closures of 005's Helpers hold the bodies)

        /// <summary>
        /// Сообщает о событии в процессе работы
        /// </summary>
        public void ReportProgress(string operationName, int progressState, bool writeToLog = true)
        {
            var closure = new ProgressClosure { progressState = progressState, form = this, operationName = operationName, writeToLog = writeToLog };
            // Worker threads call this; UI controls may be touched only on the UI thread.
            if (InvokeRequired)
                Invoke(new MethodInvoker(closure.UpdateProgress));
            else
                closure.UpdateProgress();
        }

        /// <summary>
        /// Сообщает об ошибке при установке
        /// </summary>
        public void InstallProcessError(string errorMessage)
        {
            var closure = new ErrorClosure { form = this, errorMessage = errorMessage };
            // Only the first error is handled: once AbortPending is set, later reports are
            // ignored, so rollback starts at most once per run.
            if (AbortPending)
                return;
            AbortPending = true;
            if (InvokeRequired)
                Invoke(new MethodInvoker(closure.ShowError));
            else
                closure.ShowError();
        }

        /// <summary>
        /// Сообщает о завершении установки
        /// </summary>
        public void InstallProcessDone(bool isSuccess)
        {
            var closure = new CompletionClosure { form = this, isSuccess = isSuccess };
            if (InvokeRequired)
                Invoke(new MethodInvoker(closure.Complete));
            else
                closure.Complete();
        }

        /// <summary>
        /// Shows the shortcuts page for the current product; a product with no shortcuts skips it.
        /// </summary>
        private BaseWizardPage ShowShortcutsPage()
        {
            WriteLog("Product reports that it has some shortcuts");
            if (_currentInstruction.ProductShortcuts.Count <= 0)
            {
                return GetNextProductPage();
            }
            shortcutsControl.InstalledProduct = _currentInstruction;
            shortcutsControl.Header = "Please copy and save your shortcuts:\n" + _currentInstruction.ProductDescription;
            shortcutsControl.ShowShortcuts();
            return shortcutsPage;
        }

        private void OnFinishClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        #endregion

        #region Brought in from 013's .4

        private BaseWizardPage GetNextProductPage()
        {
            // The next product is the first one in the selection not yet in any of the three done
            // lists. When none is left, the result view is refreshed and the final page is shown.
            List<IProductInstallInstruction> remaining = DotNet4Replacement.Linq.ToList(
                DotNet4Replacement.Linq.Except(DotNet4Replacement.Linq.Except(DotNet4Replacement.Linq.Except(_productsSelected, _productsInstalled), _productsRemoved), _productsUpdated));
            if (remaining.Count > 0)
            {
                _currentInstruction = remaining[0];
                return SelectInstallPage();
            }
            finalReportControl.RefreshResult();
            return completionPage;
        }

        private void InstallerWizardForm_Closing(object sender, CancelEventArgs e)
        {
            // Closing goes through without a prompt only on the final page or when the product
            // could not be loaded. In every other case the close is cancelled and confirmation is
            // asked instead.
            if (wizardControl.SelectedPage == completionPage || _isFailed)
            {
                return;
            }
            e.Cancel = true;
            ConfirmExit();
        }

        protected override void Dispose(bool disposing)
        {
            WriteLog("Dispose");
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The self-test page, asking whether to test; Next is left to its buttons.
        /// </summary>
        private BaseWizardPage PrepareTestInstalledSoftwarePage()
        {
            WriteLog("TestInstalledSoftwarePage");
            testInstalledSoftwareControl.IsShowQuestion = true;
            return testPage;
        }

        private void OnTestInstalledSoftwareCancel(object sender, EventArgs e)
        {
            WriteLog("TestInstalledSoftwareCancel return to default");
            wizardControl.SelectedPage = GetNextProductPage();
        }

        #endregion

        #region Brought in from 007's .4 (texts of 005's .4)

        /// <summary>
        /// On the result page the cancel goes through; otherwise it is held back and the user is
        /// asked to confirm.
        /// </summary>
        private void OnWizardCancelClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == completionPage || _isFailed)
            {
                return;
            }
            e.Cancel = true;
            ConfirmExit();
        }

        /// <summary>
        /// Запрашивает подтверждение выхода из установки
        /// </summary>
        private void ConfirmExit()
        {
            if (MessageBox.Show("Application is running.\nDo you want to abort installation and rollback all actions?",
                                "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            WriteLog("WizardCancel");
            // While the actions run, exit only marks the install as aborted by the user and leaves
            // the page as it is.
            if (_isInstalling)
            {
                WriteLog("Aborting running installation");
                IsAbortedByUser = true;
                return;
            }
            _exitRequested = true;
            wizardControl.SelectedPage = completionPage;
        }

        #endregion
    }
}
