using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using System.Threading;
using System.IO;
using InstGlobal;
using InstGlobal.UserAuth;
using InstInterface;
using InstResources;
using SupportLib.Properties;


namespace SupportLib
{
    public class MainSupportControl : XtraUserControl
    {
        public IProductInstallInstruction CurrentProduct { get; private set; }
        public ProductDescription CurrentProductDescription { get { return CurrentProduct.ProductDescription; } }
        public static string ControlName { get; set; }

        private string ExtractHardwareTool()
        {
            byte[] resource = (byte[])ResourcesProvider.GetResource("SolteNo");

            string tempDir = string.Format(@"{0}", Path.GetTempPath());
            string filePath = string.Format("ZenvalorDemo.dll", tempDir);

            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);
            File.WriteAllBytes(filePath, resource);

            return filePath;
        }
        /// <summary>
        /// False until the background setup started by Init has created Operations.
        /// </summary>
        public bool Initialized { get { return Operations != null && Operations.Initialized; } }
        public bool AccessibilitySelectedDone { get; set; }

        public string HeaderText { get { return lblHeader.Text; } set { lblHeader.Text = value; } }
        public string OperationText
        {
            get { return lblOperation.Text; }
            set
            {
                lblOperation.Text = value;
                // The label is hidden for null or empty text, so the demo sign-in view shows no
                // operation line.
                lblOperation.Visible = !String.IsNullOrEmpty(value);
            }
        }

        public ILicense ProductLicense { get; private set; }
        public DotNet4Replacement.Action LicenseReceived { get; set; }
        public List<ProductDescription> OtherInstalledProducts { get; set; }

        #region Constructor
        private readonly AuthorizationControl _authControl;
        private readonly DemoAuthorizationControl _demoAuthControl;
        private readonly LoadingControl _loadingControl;
        private readonly LoggedInControl _loggedInControl;
        private readonly SelectSaleControl _selectSaleControl;

        private bool _demo;

        private SaleDescription _saleId;
        private UserOperations Operations;
        public MainSupportControl()
        {
            _authControl = new AuthorizationControl();
            _demoAuthControl = new DemoAuthorizationControl();
            _loadingControl = new LoadingControl();
            _loggedInControl = new LoggedInControl();
            _selectSaleControl = new SelectSaleControl();

            InitializeComponent();

            ControlName = "SolteNo-CN-v3.6.0.0";
            pictureBox1.Visible = true;
            tableLayoutPanel1.Visible = false;

            this.Load += MainSupportControl_Load;
        }

        #endregion

        #region EventHandlers

        private void MainSupportControl_Load(object sender, EventArgs e)
        {
            if (DesignMode)
                return;
        }

        private void MainSupportControl_OperationsCreated()
        {
            _authControl.ClickAuthorize = AuthorizationStart;
            _demoAuthControl.ClickAuthorize = DemoAuthorizationStart;
            Operations.GetUserDone = GetUserDone;
            Operations.AddDemoSaleDone = AddDemoSaleDone;
            _loggedInControl.ClickGetLicense = GetLicense;
            Operations.CreateHardwareFileDone = CreateHardwareFilesCreated;
            Operations.GetAvailableSalesDone = GetAvailableSalesDone;
            _selectSaleControl.AccessibilitySelected = SelectedAvailableSales;
            Operations.GetLicensesDone = GetLicensesDone;
            Operations.GetProxifierLicenseKeyDone = GetProxifierLicenseKeyDone;
        }

        /// <summary>
        /// Records the chosen sale id under a per-user key built from locale, product name and
        /// version. Write failures are logged and do not interrupt license retrieval.
        /// </summary>
        private void SavePsdIntoRegistry(SaleDescription sale)
        {
            try
            {
                string regKey = string.Format(@"Software\Mitazo\{0}\{1}\{2}", CurrentProductDescription.Locale,
                                              CurrentProductDescription.Name, CurrentProductDescription.Version);

                // Opens the key for writing, or creates it when it is missing.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regKey, true)
                                         ?? Registry.CurrentUser.CreateSubKey(regKey))
                {
                    if (key != null)
                        key.SetValue("info", sale.Id);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteE("Error: " + ex);
            }
        }

        /// <summary>
        /// Runs on the thread started by Init. Operations is created and any saved login is
        /// resolved off the UI thread; only the wiring of controls is marshaled back with Invoke.
        /// </summary>
        private void MainSupportControl_DemoOperationsCreated()
        {
            User user;
            Operations = new UserOperations();
            Operations.Init();
            // Initialization failure is only reported. The flow continues, and Initialized stays
            // false.
            if (!Operations.Initialized)
                InfoMessage.Show(ErrCode.UnknownError, "DEMO", MessageBoxIcon.Error);

            // A missing registry entry falls back to an empty User, which leaves login mode off in
            // demo.
            user = (User)(UserAuthInfo.GetAuthInfoFromRegistry(CurrentProductDescription.Manufacturer,
                                                               CurrentProductDescription.Locale,
                                                               CurrentProductDescription.Name) ?? new User());
            if (!string.IsNullOrEmpty(user.Login))
                Operations.ResolveUserLogin(user);

            Invoke(
                new MethodInvoker(delegate
                {
                    // Handlers must be wired before Reset shows a sign-in control; otherwise the
                    // first click would have no target.
                    MainSupportControl_OperationsCreated();
                    if (_demo)
                    {
                        _demoAuthControl.User = user;
                        _demoAuthControl.IsLoginMode = !string.IsNullOrEmpty(user.Login);
                        _demoAuthControl.Locale = CurrentProductDescription.Locale;
                    }
                    else
                    {
                        _authControl.User = user;
                        _authControl.Locale = CurrentProductDescription.Locale;
                    }
                    Reset();
                }));
        }
        #endregion

        #region InitializationOperations

        /// <summary>
        /// Returns at once. The sign-in view appears only once the background setup finishes and
        /// calls Reset. isDemoWithLicense decides which sign-in control is used for the whole
        /// session.
        /// </summary>
        public void Init(IProductInstallInstruction product, bool isDemoWithLicense)
        {
            CurrentProduct = product;
            _demo = isDemoWithLicense;

            new Thread(MainSupportControl_DemoOperationsCreated).Start();
        }

        /// <summary>
        /// Returns to the sign-in screen and drops any license and logged-in user. Every failure
        /// path that needs a new sign-in comes through here.
        /// </summary>
        public void Reset()
        {
            pictureBox1.Visible = false;
            tableLayoutPanel1.Visible = true;
            ProductLicense = null;
            _loggedInControl.LoggedUser = null;
            if (_demo)
                ShowControl(_demoAuthControl, "");
            else
                ShowControl(_authControl, "AUTHORIZATION");
        }

        /// <summary>
        /// Only one child is shown at a time, because the panel is cleared first. A null control
        /// leaves the panel empty but still updates the operation text.
        /// </summary>
        public void ShowControl(Control control, string operationText)
        {
            OperationText = operationText;
            panelContent.Controls.Clear();
            if (control != null)
            {
                panelContent.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
        }

        #endregion
        /// <summary>
        /// Runs only when the product's custom parameter is exactly "true". The deletion itself
        /// runs on a background thread, so sign-in does not wait on disk work.
        /// </summary>
        public void DeleteOldLicense()
        {
            if (CurrentProduct.GetCustomParam("CanDeleteLicense") != "true")
                return;

            Logger.Write("Old licenses deletion started");
            new Thread(Deleter).Start();
        }
        /// <summary>
        /// Errors are caught at three levels: per file, per product directory, and for the whole
        /// loop. One locked file or missing directory therefore does not stop the rest. A null
        /// OtherInstalledProducts is caught by the outer handler and logged.
        /// </summary>
        private void Deleter()
        {
            try
            {
                foreach (ProductDescription other in OtherInstalledProducts)
                {
                    string instdir = other.InstallDir.ToLower();
                    try
                    {
                        // Searches the whole tree under each other product's install directory for
                        // files with the .license extension.
                        var files = Directory.GetFiles(instdir, "*.license", SearchOption.AllDirectories);
                        foreach (string file in files)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteE(string.Format("Cannot delete file:\nFile:{1}\nError:{0}", ex, file));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteE(string.Format("Cannot delete files:\nProduct:{1}\nDirectory:{2}\nError:{0}", ex, other, instdir));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteE(string.Format("Error while deleting licenses: {0}", ex));
            }
            Logger.Write("Licenses deletion operation done");
        }

        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl lblHeader;
        private DevExpress.XtraEditors.PanelControl panelContent;
        private DevExpress.XtraEditors.LabelControl lblOperation;
        private DevExpress.XtraEditors.PictureEdit pictureBox1;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainSupportControl));
            this.imageCollection1 = new DevExpress.Utils.ImageCollection();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelContent = new DevExpress.XtraEditors.PanelControl();
            this.lblHeader = new DevExpress.XtraEditors.LabelControl();
            this.lblOperation = new DevExpress.XtraEditors.LabelControl();
            this.pictureBox1 = new DevExpress.XtraEditors.PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelContent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "bug.ico");
            this.imageCollection1.Images.SetKeyName(1, "raiting_2.ico");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(212, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "worth while to replace account information";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panelContent, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblHeader, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblOperation, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(405, 268);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.Visible = false;
            // 
            // panelContent
            // 
            this.panelContent.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(0, 38);
            this.panelContent.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.panelContent.LookAndFeel.UseDefaultLookAndFeel = false;
            this.panelContent.Margin = new System.Windows.Forms.Padding(0);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(405, 230);
            this.panelContent.TabIndex = 1;
            // 
            // lblHeader
            // 
            this.lblHeader.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblHeader.Appearance.ForeColor = System.Drawing.Color.Maroon;
            this.lblHeader.Location = new System.Drawing.Point(3, 3);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(57, 13);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "lblHeader";
            // 
            // lblOperation
            // 
            this.lblOperation.Appearance.ForeColor = System.Drawing.Color.DimGray;
            this.lblOperation.Location = new System.Drawing.Point(3, 22);
            this.lblOperation.Name = "lblOperation";
            this.lblOperation.Size = new System.Drawing.Size(63, 13);
            this.lblOperation.TabIndex = 2;
            this.lblOperation.Text = "Operation";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureBox1.EditValue = Resources.CqiZwkr8Ot;
            this.pictureBox1.Location = new System.Drawing.Point(99, 44);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Properties.AllowFocused = false;
            this.pictureBox1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureBox1.Properties.ShowMenu = false;
            this.pictureBox1.Size = new System.Drawing.Size(206, 100);
            this.pictureBox1.TabIndex = 5;
            // 
            // MainSupportControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "MainSupportControl";
            this.Size = new System.Drawing.Size(405, 268);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelContent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Methods

        private void AuthorizationStart()
        {
            _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
            ShowControl(_loadingControl, "AUTHORIZING");
            new Thread(AuthorizationWorker).Start();
        }

        /// <summary>
        /// Sign-in stops silently if the hash check fails. The loading view then stays on screen.
        /// </summary>
        private void AuthorizationWorker()
        {
            if (!Utils.TestHashString())
                return;
            User user = _authControl.User;
            Operations.GetUser(user);
        }

        /// <summary>
        /// In login mode the hash check runs before the loading view is shown. Registration skips
        /// that check.
        /// </summary>
        private void DemoAuthorizationStart()
        {
            if (_demoAuthControl.IsLoginMode)
            {
                if (!Utils.TestHashString())
                    return;
                _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
                ShowControl(_loadingControl, "AUTHORIZING");
                new Thread(DemoLoginWorker).Start();
                return;
            }

            _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
            ShowControl(_loadingControl, "REGISTERING");
            new Thread(DemoRegistrationWorker).Start();
        }

        private void DemoLoginWorker()
        {
            User user = _demoAuthControl.User;
            Operations.GetUser(user);
        }

        private void DemoRegistrationWorker()
        {
            Operations.RegisterDemoUser(_demoAuthControl.User, CurrentProductDescription.Locale);
        }

        /// <summary>
        /// Every Operations callback marshals to the UI thread through Invoke, because it is raised
        /// from a worker thread. The demo and full paths differ: demo sign-in adds a demo sale
        /// before showing the logged-in view, while full sign-in shows it directly.
        /// </summary>
        private void GetUserDone(User user, ErrCode errCode)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    if (_demo)
                    {
                        if (user != null && errCode == ErrCode.None)
                        {
                            // Credentials are saved and old licenses are cleared only after a
                            // successful sign-in, never on error.
                            UserAuthInfo.StoreAuthInfoToRegistry(
                                CurrentProductDescription.Manufacturer, CurrentProductDescription.Locale,
                                CurrentProductDescription.Name, user);
                            DeleteOldLicense();
                            Operations.AddDemoSaleForUser(user, CurrentProductDescription.Locale, CurrentProductDescription.TypeID);
                            return;
                        }
                        // UserAlreadyExists during demo registration switches the form to login
                        // mode. The user then signs in with the existing account instead of
                        // registering again.
                        if (errCode == ErrCode.UserAlreadyExists)
                        {
                            _demoAuthControl.IsLoginMode = true;
                            Reset();
                            InfoMessage.Show("Авторизация успешна", ControlName, MessageBoxIcon.Information);
                            return;
                        }
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        Reset();
                        return;
                    }

                    if (user == null || errCode != ErrCode.None)
                    {
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        Reset();
                        return;
                    }

                    UserAuthInfo.StoreAuthInfoToRegistry(
                        CurrentProductDescription.Manufacturer, CurrentProductDescription.Locale,
                        CurrentProductDescription.Name, user);
                    DeleteOldLicense();
                    _loggedInControl.LoggedUser = user;
                    ShowControl(_loggedInControl, "REGISTRATION");
                }));
        }

        private void AddDemoSaleDone(User user, bool addDemoResult, ErrCode errCode)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    if (!addDemoResult)
                    {
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        Reset();
                        return;
                    }
                    _loggedInControl.LoggedUser = user;
                    ShowControl(_loggedInControl, "REGISTRATION");
                }));
        }

        /// <summary>
        /// The hardware fingerprint is gathered only for a signed-in user. Otherwise the flow
        /// returns to sign-in.
        /// </summary>
        private void GetLicense()
        {
            if (_loggedInControl.LoggedUser == null)
            {
                InfoMessage.Show("User is not authorized", ControlName, MessageBoxIcon.Error);
                Reset();
                return;
            }
            _loadingControl.StatusIcon = LoadingControl.IconEnum.Gears;
            ShowControl(_loadingControl, "COLLECTING HARDWARE INFO");
            new Thread(CreateHardwareFileWorker).Start();
        }

        /// <summary>
        /// Runs on a worker thread started by GetLicense. Setting ClickGetLicenseDone only after
        /// the finally block means it is reached only when extraction and CreateHardwareFile both
        /// return without throwing.
        /// </summary>
        private void CreateHardwareFileWorker()
        {
            string toolPath = ExtractHardwareTool();
            // The finally block tries to remove the extracted tool's directory even when
            // CreateHardwareFile throws. A failed removal is only logged, so cleanup never hides
            // the hardware result.
            try
            {
                Operations.CreateHardwareFile(toolPath);
            }
            finally
            {
                try
                {
                    string toolDir = Path.GetDirectoryName(toolPath);
                    if (toolDir != null && Directory.Exists(toolDir))
                        Directory.Delete(toolDir, true);
                }
                catch (Exception ex)
                {
                    Logger.Write(string.Format("Cannot delete temporary directory: {0}", ex));
                }
            }
            _loggedInControl.ClickGetLicenseDone = true;
        }

        /// <summary>
        /// Receives the fingerprint text produced by Operations. _saleId is cleared before anything
        /// else so a sale from an earlier attempt cannot reach the proxy key request.
        /// </summary>
        private void CreateHardwareFilesCreated(string fileContent)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    _saleId = null;
                    // A null or empty fingerprint sends the user back to the logged-in view rather
                    // than to sign-in, so they can retry without authorizing again.
                    if (string.IsNullOrEmpty(fileContent))
                    {
                        InfoMessage.Show("Cannot collect hardware information", ControlName, MessageBoxIcon.Error);
                        ShowControl(_loggedInControl, "REGISTRATION");
                        return;
                    }
                    _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
                    ShowControl(_loadingControl, "CHECKING SALE");
                    new Thread(delegate()
                    {
                        Operations.GetAvailableSales(_loggedInControl.LoggedUser, CurrentProductDescription, fileContent);
                    }).Start();
                }));
        }

        /// <summary>
        /// Chooses between three outcomes. An error or an empty list returns to the logged-in view.
        /// Exactly one purchase is used at once with no prompt. Two or more are offered in the sale
        /// picker.
        /// </summary>
        private void GetAvailableSalesDone(List<SaleHardwareAccessibility> accessibilities, ErrCode errCode)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    if (errCode != ErrCode.None)
                    {
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        ShowControl(_loggedInControl, "REGISTRATION");
                        return;
                    }

                    if (accessibilities.Count == 0)
                    {
                        errCode = ErrCode.CannotActivateThisHardware;
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        ShowControl(_loggedInControl, "REGISTRATION");
                        return;
                    }

                    // With one match the sale is recorded and the license request starts straight
                    // away, skipping the picker.
                    if (accessibilities.Count == 1)
                    {
                        _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
                        ShowControl(_loadingControl, "CHECKING SALE");
                        _saleId = accessibilities[0].Sale;
                        // Stored before the license request starts, so the chosen sale id is in
                        // the registry even if that request later fails.
                        SavePsdIntoRegistry(_saleId);
                        new Thread(delegate()
                        {
                            Operations.GetLicenses(_loggedInControl.LoggedUser, CurrentProductDescription, accessibilities[0]);
                        }).Start();
                        return;
                    }

                    _selectSaleControl.Accessibilities = accessibilities;
                    ShowControl(_selectSaleControl, "CHOOSE SALE");
                }));
        }

        /// <summary>
        /// Called from the sale picker on the UI thread. This mirrors the single-match branch of
        /// GetAvailableSalesDone, and the two should stay in step.
        /// </summary>
        private void SelectedAvailableSales(SaleHardwareAccessibility accessibility)
        {
            _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
            ShowControl(_loadingControl, "CHECKING SALE");
            _saleId = accessibility.Sale;
            SavePsdIntoRegistry(_saleId);
            new Thread(delegate()
            {
                Operations.GetLicenses(_loggedInControl.LoggedUser, CurrentProductDescription, accessibility);
            }).Start();
        }

        /// <summary>
        /// A null license is the only failure test here. A non-null license is kept in
        /// ProductLicense whatever errCode holds.
        /// </summary>
        private void GetLicensesDone(InstInterface.License license, ErrCode errCode)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    if (license == null)
                    {
                        InfoMessage.Show(errCode, ControlName, MessageBoxIcon.Error);
                        ShowControl(_loggedInControl, "REGISTRATION");
                        return;
                    }

                    ProductLicense = license;
                    // ProductLicense is already set at this point, but LicenseReceived is raised
                    // only after the proxy key also arrives. A failed proxy key therefore leaves
                    // the license stored with no notification.
                    if (CurrentProduct.GetCustomParam("CanGetProxifierLicense") == "true")
                    {
                        _loadingControl.StatusIcon = LoadingControl.IconEnum.Planet;
                        ShowControl(_loadingControl, "GETTING PROXIFIER LICENSE");
                        new Thread(GetProxifierLicenseKeyWorker).Start();
                        return;
                    }

                    _loadingControl.StatusIcon = LoadingControl.IconEnum.Ok;
                    ShowControl(_loadingControl, "THE LICENSE KEY RECEIVED");
                    if (LicenseReceived != null)
                        LicenseReceived();
                }));
        }

        private void GetProxifierLicenseKeyWorker()
        {
            Operations.GetProxifierLicenseKey(_loggedInControl.LoggedUser, _saleId);
        }

        /// <summary>
        /// An empty or null key counts as failure. On success the key is passed to the product as
        /// the custom parameter "proxifier_key" before LicenseReceived fires.
        /// </summary>
        private void GetProxifierLicenseKeyDone(string proxifierKey)
        {
            Invoke(
                new MethodInvoker(delegate
                {
                    if (string.IsNullOrEmpty(proxifierKey))
                    {
                        InfoMessage.Show("Cannot get the Proxifier license key", ControlName, MessageBoxIcon.Error);
                        ShowControl(_loggedInControl, "REGISTRATION");
                        return;
                    }
                    CurrentProduct.AddCustomParam("proxifier_key", proxifierKey);
                    _loadingControl.StatusIcon = LoadingControl.IconEnum.Ok;
                    ShowControl(_loadingControl, "THE LICENSE KEY RECEIVED");
                    if (LicenseReceived != null)
                        LicenseReceived();
                }));
        }

        #endregion

    }
}
