/*
 * Builds the installer wizard window: InitializeComponent creates each wizard page with the
 * control it hosts, docks those controls to fill their pages, and registers the pages with the
 * wizard control, which fills the fixed-size form. Layout is suspended on every container while
 * properties are set and resumed at the end, so sizing happens once.
 */
namespace InstHost
{
	using System;
	using DevExpress.XtraWizard;
	using System.Windows.Forms;
	using InstInterface;
	using DevExpress.LookAndFeel;
	using System.Drawing;
	using DevExpress.XtraEditors.Controls;
	using System.Management;

	/// <summary>
	/// Summary description for InstallerWizardForm.
	/// </summary>
	public partial class InstallerWizardForm : DevExpress.XtraEditors.XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Navigation follows the Pages.AddRange order, not the Controls.Add order, and ends with
		/// the completion page; data properties and InstructionProcessor start null here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerWizardForm));
			this.wizardControl = new InstHost.MyWizardControl();
			this.wizardControl1 = new DevExpress.XtraWizard.CompletionWizardPage();
			this.finalReportControl = new InstHost.FinalReportControl();
			this.page15 = new DevExpress.XtraWizard.WizardPage();
			this.requirementsControl = new InstHost.RequirementsControl();
			this.welcomeWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.requirementsPage = new DevExpress.XtraWizard.WizardPage();
			this.mainSupportControl = new SupportLib.MainSupportControl();
			this.productListPage = new DevExpress.XtraWizard.WizardPage();
			this.productListControl = new InstHost.ProductListControl();
			this.pathPage = new DevExpress.XtraWizard.WizardPage();
			this.choosePathControl = new InstHost.ChoosePathControl();
			this.OperationDetails = new DevExpress.XtraWizard.WizardPage();
			this.filesOperationsControl = new InstHost.FilesOperationsControl();
			this.shortcutWizardPage = new DevExpress.XtraWizard.WizardPage();
			this.shortcutsControl = new InstHost.ShortcutsControl();
			this.releaseNotesPage = new DevExpress.XtraWizard.WizardPage();
			this.runAfterWizardPage = new DevExpress.XtraWizard.WizardPage();
			this.runAfterControl = new InstHost.RunAfterControl();
			this.testPage = new DevExpress.XtraWizard.WizardPage();
			this.selectSkinControl = new InstHost.SelectSkinControl();
			this.operationRequirementsPage = new DevExpress.XtraWizard.WizardPage();
			this.testInstalledSoftwareControl = new InstHost.TestInstalledSoftwareControl();
			this.wizardPage1 = new DevExpress.XtraWizard.WizardPage();
			this.testLicenseControl1 = new InstHost.UninstalDetailsControl();
			this.TOSPage = new DevExpress.XtraWizard.WizardPage();
			this.termsOfServicesControl = new InstHost.TermsOfServicesControl();
			this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
			((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
			this.wizardControl.SuspendLayout();
			this.wizardControl1.SuspendLayout();
			this.page15.SuspendLayout();
			this.welcomeWizardPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.requirementsPage.SuspendLayout();
			this.productListPage.SuspendLayout();
			this.pathPage.SuspendLayout();
			this.OperationDetails.SuspendLayout();
			this.shortcutWizardPage.SuspendLayout();
			this.runAfterWizardPage.SuspendLayout();
			this.testPage.SuspendLayout();
			this.operationRequirementsPage.SuspendLayout();
			this.wizardPage1.SuspendLayout();
			this.TOSPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardControl
			// 
			this.wizardControl.AnimationInterval = 500;
			this.wizardControl.CancelText = "Cancel";
			this.wizardControl.Controls.Add(this.wizardControl1);
			this.wizardControl.Controls.Add(this.page15);
			this.wizardControl.Controls.Add(this.welcomeWizardPage);
			this.wizardControl.Controls.Add(this.requirementsPage);
			this.wizardControl.Controls.Add(this.productListPage);
			this.wizardControl.Controls.Add(this.pathPage);
			this.wizardControl.Controls.Add(this.OperationDetails);
			this.wizardControl.Controls.Add(this.shortcutWizardPage);
			this.wizardControl.Controls.Add(this.releaseNotesPage);
			this.wizardControl.Controls.Add(this.runAfterWizardPage);
			this.wizardControl.Controls.Add(this.testPage);
			this.wizardControl.Controls.Add(this.operationRequirementsPage);
			this.wizardControl.Controls.Add(this.wizardPage1);
			this.wizardControl.Controls.Add(this.TOSPage);
			this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.wizardControl.FinishText = "Finish";
			this.wizardControl.Location = new System.Drawing.Point(0, 0);
			this.wizardControl.Name = "wizardControl";
			this.wizardControl.NextText = "Next >";
			this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
				this.welcomeWizardPage,
				this.productListPage,
				this.TOSPage,
				this.wizardPage1,
				this.page15,
				this.pathPage,
				this.requirementsPage,
				this.OperationDetails,
				this.releaseNotesPage,
				this.shortcutWizardPage,
				this.testPage,
				this.runAfterWizardPage,
				this.operationRequirementsPage,
				this.wizardControl1});
			this.wizardControl.PreviousText = "< Back";
			this.wizardControl.Size = new System.Drawing.Size(594, 402);
			this.wizardControl.Text = "";
			this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
			// 
			// wizardControl1
			// 
			this.wizardControl1.Controls.Add(this.finalReportControl);
			this.wizardControl1.Name = "wizardControl1";
			this.wizardControl1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.wizardControl1.Size = new System.Drawing.Size(534, 240);
			this.wizardControl1.Text = "The last step of CyneRex setup";
			// 
			// finalReportControl
			// 
			this.finalReportControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.finalReportControl.Location = new System.Drawing.Point(10, 0);
			this.finalReportControl.Name = "finalReportControl";
			this.finalReportControl.ProductsInstalled = null;
			this.finalReportControl.ProductsLoaded = null;
			this.finalReportControl.ProductsRemoved = null;
			this.finalReportControl.ProductsSelected = null;
			this.finalReportControl.ProductsUpdated = null;
			this.finalReportControl.Size = new System.Drawing.Size(514, 240);
			this.finalReportControl.TabIndex = 1;
			// 
			// page15
			// 
			this.page15.Controls.Add(this.requirementsControl);
			this.page15.Name = "page15";
			this.page15.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.page15.Size = new System.Drawing.Size(534, 240);
			this.page15.Text = "Requirements";
			// 
			// requirementsControl
			// 
			this.requirementsControl.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
			this.requirementsControl.Appearance.Options.UseForeColor = true;
			this.requirementsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.requirementsControl.Location = new System.Drawing.Point(10, 0);
			this.requirementsControl.Name = "requirementsControl";
			this.requirementsControl.NeedReboot = false;
			this.requirementsControl.Size = new System.Drawing.Size(514, 240);
			this.requirementsControl.Soft = null;
			this.requirementsControl.TabIndex = 0;
			// 
			// welcomeWizardPage
			// 
			this.welcomeWizardPage.AllowBack = false;
			this.welcomeWizardPage.Controls.Add(this.panelControl1);
			this.welcomeWizardPage.IntroductionText = "";
			this.welcomeWizardPage.Name = "welcomeWizardPage";
			this.welcomeWizardPage.Size = new System.Drawing.Size(534, 240);
			this.welcomeWizardPage.Text = "339.User name: user password: <password>.";
			// 
			// panelControl1
			// 
			this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.panelControl1.Appearance.BackColor2 = System.Drawing.Color.Transparent;
			this.panelControl1.Appearance.ForeColor = System.Drawing.Color.Transparent;
			this.panelControl1.Appearance.Options.UseBackColor = true;
			this.panelControl1.Appearance.Options.UseForeColor = true;
			this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.ContentImage = global::InstHost.Properties.Resources.WelcomeImage;
			this.panelControl1.ContentImageAlignment = System.Drawing.ContentAlignment.BottomRight;
			this.panelControl1.Controls.Add(this.tableLayoutPanel1);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Padding = new System.Windows.Forms.Padding(10, 60, 250, 10);
			this.panelControl1.Size = new System.Drawing.Size(521, 240);
			this.panelControl1.TabIndex = 2;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.labelControl1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.labelControl2, 0, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 65);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 67F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(250, 147);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.labelControl1.Appearance.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelControl1.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
			this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelControl1.Location = new System.Drawing.Point(3, 3);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(244, 48);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "releaseNotes";
			// 
			// labelControl2
			// 
			this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.labelControl2.Appearance.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.labelControl2.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
			this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControl2.Location = new System.Drawing.Point(3, 70);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(221, 32);
			this.labelControl2.TabIndex = 1;
			this.labelControl2.Text = "labelControl2";
			// 
			// requirementsPage
			// 
			this.requirementsPage.Controls.Add(this.mainSupportControl);
			this.requirementsPage.Name = "requirementsPage";
			this.requirementsPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.requirementsPage.Size = new System.Drawing.Size(534, 240);
			this.requirementsPage.Text = "Requirements";
			// 
			// mainSupportControl
			// 
			this.mainSupportControl.Appearance.BackColor = System.Drawing.Color.White;
			this.mainSupportControl.Appearance.Options.UseBackColor = true;
			this.mainSupportControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSupportControl.Header = "";
			this.mainSupportControl.InstructionProcessor = null;
			this.mainSupportControl.Location = new System.Drawing.Point(10, 0);
			this.mainSupportControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.mainSupportControl.LookAndFeel.UseDefaultLookAndFeel = false;
			this.mainSupportControl.Name = "mainSupportControl";
			this.mainSupportControl.OperationText = "";
			this.mainSupportControl.Size = new System.Drawing.Size(514, 240);
			this.mainSupportControl.TabIndex = 0;
			// 
			// productListPage
			// 
			this.productListPage.Controls.Add(this.productListControl);
			this.productListPage.Name = "productListPage";
			this.productListPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.productListPage.Size = new System.Drawing.Size(534, 240);
			this.productListPage.Text = "Select zenvalor software from setup";
			// 
			// productListControl
			// 
			this.productListControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.productListControl.Location = new System.Drawing.Point(10, 0);
			this.productListControl.Name = "productListControl";
			this.productListControl.OtherProducts = null;
			this.productListControl.Products = null;
			this.productListControl.Size = new System.Drawing.Size(514, 240);
			this.productListControl.TabIndex = 0;
			// 
			// pathPage
			// 
			this.pathPage.Controls.Add(this.choosePathControl);
			this.pathPage.Name = "pathPage";
			this.pathPage.Size = new System.Drawing.Size(534, 240);
			this.pathPage.Text = "Destination Folder";
			// 
			// choosePathControl
			// 
			this.choosePathControl.Appearance.BackColor = System.Drawing.Color.White;
			this.choosePathControl.Appearance.Options.UseBackColor = true;
			this.choosePathControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.choosePathControl.Location = new System.Drawing.Point(0, 0);
			this.choosePathControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.choosePathControl.LookAndFeel.UseDefaultLookAndFeel = false;
			this.choosePathControl.Name = "choosePathControl";
			this.choosePathControl.Size = new System.Drawing.Size(534, 240);
			this.choosePathControl.TabIndex = 0;
			// 
			// OperationDetails
			// 
			this.OperationDetails.Controls.Add(this.filesOperationsControl);
			this.OperationDetails.Name = "OperationDetails";
			this.OperationDetails.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.OperationDetails.Size = new System.Drawing.Size(534, 240);
			this.OperationDetails.Text = "Operation Details";
			// 
			// filesOperationsControl
			// 
			this.filesOperationsControl.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.filesOperationsControl.Appearance.Options.UseBackColor = true;
			this.filesOperationsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.filesOperationsControl.Header = "";
			this.filesOperationsControl.Location = new System.Drawing.Point(10, 0);
			this.filesOperationsControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.filesOperationsControl.LookAndFeel.UseDefaultLookAndFeel = false;
			this.filesOperationsControl.Name = "filesOperationsControl";
			this.filesOperationsControl.OperationText = "";
			this.filesOperationsControl.Progress = 0;
			this.filesOperationsControl.Size = new System.Drawing.Size(514, 240);
			this.filesOperationsControl.TabIndex = 0;
			// 
			// shortcutWizardPage
			// 
			this.shortcutWizardPage.Controls.Add(this.shortcutsControl);
			this.shortcutWizardPage.Name = "shortcutWizardPage";
			this.shortcutWizardPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.shortcutWizardPage.Size = new System.Drawing.Size(534, 240);
			this.shortcutWizardPage.Text = "Shortcut Menu";
			// 
			// shortcutsControl
			// 
			this.shortcutsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.shortcutsControl.Header = "";
			this.shortcutsControl.InstructionProcessor = null;
			this.shortcutsControl.Location = new System.Drawing.Point(10, 0);
			this.shortcutsControl.Name = "shortcutsControl";
			this.shortcutsControl.Size = new System.Drawing.Size(514, 240);
			this.shortcutsControl.TabIndex = 0;
			// 
			// releaseNotesPage
			// 
			this.releaseNotesPage.Name = "releaseNotesPage";
			this.releaseNotesPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.releaseNotesPage.Size = new System.Drawing.Size(534, 240);
			this.releaseNotesPage.Text = "Release Notes";
			// 
			// runAfterWizardPage
			// 
			this.runAfterWizardPage.Controls.Add(this.runAfterControl);
			this.runAfterWizardPage.Name = "runAfterWizardPage";
			this.runAfterWizardPage.Size = new System.Drawing.Size(534, 240);
			this.runAfterWizardPage.Text = "Finish";
			// 
			// runAfterControl
			// 
			this.runAfterControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.runAfterControl.InstructionProcessor = null;
			this.runAfterControl.Location = new System.Drawing.Point(0, 0);
			this.runAfterControl.Name = "runAfterControl";
			this.runAfterControl.Size = new System.Drawing.Size(534, 240);
			this.runAfterControl.TabIndex = 0;
			// 
			// testPage
			// 
			this.testPage.Controls.Add(this.selectSkinControl);
			this.testPage.Name = "testPage";
			this.testPage.Size = new System.Drawing.Size(534, 240);
			this.testPage.Text = "CyneRex 3.0";
			this.testPage.Visible = false;
			// 
			// selectSkinControl
			// 
			this.selectSkinControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectSkinControl.Location = new System.Drawing.Point(0, 0);
			this.selectSkinControl.Name = "selectSkinControl";
			this.selectSkinControl.Padding = new System.Windows.Forms.Padding(10);
			this.selectSkinControl.Size = new System.Drawing.Size(534, 240);
			this.selectSkinControl.TabIndex = 0;
			// 
			// operationRequirementsPage
			// 
			this.operationRequirementsPage.Controls.Add(this.testInstalledSoftwareControl);
			this.operationRequirementsPage.Name = "operationRequirementsPage";
			this.operationRequirementsPage.Size = new System.Drawing.Size(534, 240);
			this.operationRequirementsPage.Text = "Operation Requirements";
			// 
			// testInstalledSoftwareControl
			// 
			this.testInstalledSoftwareControl.Appearance.BackColor = System.Drawing.Color.White;
			this.testInstalledSoftwareControl.Appearance.Options.UseBackColor = true;
			this.testInstalledSoftwareControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.testInstalledSoftwareControl.Header = "";
			this.testInstalledSoftwareControl.InProgress = true;
			this.testInstalledSoftwareControl.Location = new System.Drawing.Point(0, 0);
			this.testInstalledSoftwareControl.Name = "testInstalledSoftwareControl";
			this.testInstalledSoftwareControl.OperationText = "";
			this.testInstalledSoftwareControl.Progress = 50;
			this.testInstalledSoftwareControl.Size = new System.Drawing.Size(534, 240);
			this.testInstalledSoftwareControl.TabIndex = 0;
			// 
			// wizardPage1
			// 
			this.wizardPage1.Controls.Add(this.testLicenseControl1);
			this.wizardPage1.Name = "wizardPage1";
			this.wizardPage1.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.wizardPage1.Size = new System.Drawing.Size(534, 240);
			this.wizardPage1.Text = "Uninstall/Repaire";
			// 
			// testLicenseControl1
			// 
			this.testLicenseControl1.AllowUninstall = false;
			this.testLicenseControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.testLicenseControl1.Location = new System.Drawing.Point(10, 0);
			this.testLicenseControl1.Name = "testLicenseControl1";
			this.testLicenseControl1.Repair = false;
			this.testLicenseControl1.Size = new System.Drawing.Size(514, 240);
			this.testLicenseControl1.TabIndex = 19;
			// 
			// TOSPage
			// 
			this.TOSPage.Controls.Add(this.termsOfServicesControl);
			this.TOSPage.Name = "TOSPage";
			this.TOSPage.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			this.TOSPage.Size = new System.Drawing.Size(534, 240);
			this.TOSPage.Text = "Terms of Service";
			// 
			// termsOfServicesControl
			// 
			this.termsOfServicesControl.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.termsOfServicesControl.Appearance.Options.UseBackColor = true;
			this.termsOfServicesControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.termsOfServicesControl.Location = new System.Drawing.Point(10, 0);
			this.termsOfServicesControl.Name = "termsOfServicesControl";
			this.termsOfServicesControl.Size = new System.Drawing.Size(514, 240);
			this.termsOfServicesControl.TabIndex = 0;
			// 
			// defaultLookAndFeel1
			// 
			this.defaultLookAndFeel1.LookAndFeel.SkinName = "Blue";
			// 
			// InstallerWizardForm
			// 
			this.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(594, 402);
			this.Controls.Add(this.wizardControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "InstallerWizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Setup";
			this.Load += new System.EventHandler(this.InstallerWizardForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
			this.wizardControl.ResumeLayout(false);
			this.wizardControl1.ResumeLayout(false);
			this.page15.ResumeLayout(false);
			this.welcomeWizardPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.requirementsPage.ResumeLayout(false);
			this.productListPage.ResumeLayout(false);
			this.pathPage.ResumeLayout(false);
			this.OperationDetails.ResumeLayout(false);
			this.shortcutWizardPage.ResumeLayout(false);
			this.runAfterWizardPage.ResumeLayout(false);
			this.testPage.ResumeLayout(false);
			this.operationRequirementsPage.ResumeLayout(false);
			this.wizardPage1.ResumeLayout(false);
			this.TOSPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private MyWizardControl wizardControl;
		private DevExpress.XtraWizard.CompletionWizardPage wizardControl1;
		private FinalReportControl finalReportControl;
		private WizardPage OperationDetails;
		private FilesOperationsControl filesOperationsControl;
		private WizardPage requirementsPage;
		private DevExpress.XtraWizard.WizardPage releaseNotesPage;
		private DevExpress.XtraWizard.WelcomeWizardPage welcomeWizardPage;
		private WizardPage productListPage;
		private ProductListControl productListControl;
		private WizardPage TOSPage;
		private TermsOfServicesControl termsOfServicesControl;
		private WizardPage pathPage;
		private ChoosePathControl choosePathControl;
		private WizardPage shortcutWizardPage;
		private ShortcutsControl shortcutsControl;
		private WizardPage runAfterWizardPage;
		private RunAfterControl runAfterControl;
		/// <summary>
		/// Hidden via Visible false, yet still listed in the page sequence.
		/// </summary>
		private WizardPage testPage;
		private SelectSkinControl selectSkinControl;
		private WizardPage wizardPage1;
		/// <summary>
		/// Holds an UninstalDetailsControl, created with AllowUninstall and Repair both false.
		/// </summary>
		private UninstalDetailsControl testLicenseControl1;
		private WizardPage page15;
		private RequirementsControl requirementsControl;
		private WizardPage operationRequirementsPage;
		private TestInstalledSoftwareControl testInstalledSoftwareControl;
		private SupportLib.MainSupportControl mainSupportControl;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
		private DevExpress.XtraEditors.LabelControl labelControl2;

	}
}
