using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;

namespace InstHost
{	
	public partial class InstallerWizardForm : XtraForm, IProductInstallInstructionProcessor
	{
		/// <summary>
		/// Pages.AddRange order sets the wizard's page sequence; the Controls.Add order differs and
		/// does not affect navigation. SuspendLayout before edits, ResumeLayout after, avoids
		/// repeated relayout.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
 		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(InstallerWizardForm));
			wizardControl = new MyWizardControl();
			completionPage = new CompletionWizardPage();
			finalReportControl = new FinalReportControl();
			requirementsPage = new WizardPage();
			requirementsControl = new RequirementsControl();
			welcomePage = new WelcomeWizardPage();
			welcomePanel = new PanelControl();
			welcomeLayout = new TableLayoutPanel();
			welcomeTitleLabel = new LabelControl();
			welcomeTextLabel = new LabelControl();
			supportPage = new WizardPage();
			supportControl = new MainSupportControl();
			productsPage = new WizardPage();
			productListControl = new ProductListControl();
			pathPage = new WizardPage();
			choosePathControl = new ChoosePathControl();
			filesPage = new WizardPage();
			filesOperationsControl = new FilesOperationsControl();
			shortcutsPage = new WizardPage();
			shortcutsControl = new ShortcutsControl();
			installPage = new WizardPage();
			runAfterPage = new WizardPage();
			runAfterControl = new RunAfterControl();
			skinPage = new WizardPage();
			selectSkinControl = new SelectSkinControl();
			testPage = new WizardPage();
			testInstalledSoftwareControl = new TestInstalledSoftwareControl();
			uninstallPage = new WizardPage();
			uninstallDetailsControl = new UninstalDetailsControl();
			termsPage = new WizardPage();
			termsOfServicesControl = new TermsOfServicesControl();
			defaultLookAndFeel = new DefaultLookAndFeel(components);
			((ISupportInitialize)wizardControl).BeginInit();
			wizardControl.SuspendLayout();
			completionPage.SuspendLayout();
			requirementsPage.SuspendLayout();
			welcomePage.SuspendLayout();
			((ISupportInitialize)welcomePanel).BeginInit();
			welcomePanel.SuspendLayout();
			welcomeLayout.SuspendLayout();
			supportPage.SuspendLayout();
			productsPage.SuspendLayout();
			pathPage.SuspendLayout();
			filesPage.SuspendLayout();
			shortcutsPage.SuspendLayout();
			runAfterPage.SuspendLayout();
			skinPage.SuspendLayout();
			testPage.SuspendLayout();
			uninstallPage.SuspendLayout();
			termsPage.SuspendLayout();
			this.SuspendLayout();
			// wizardControl
			CuEKn92cgDgaxXBHRZ2(wizardControl, 500);
			wizardControl.CancelText = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16050);
			wizardControl.Controls.Add(completionPage);
			wizardControl.Controls.Add(requirementsPage);
			wizardControl.Controls.Add(welcomePage);
			wizardControl.Controls.Add(supportPage);
			wizardControl.Controls.Add(productsPage);
			wizardControl.Controls.Add(pathPage);
			wizardControl.Controls.Add(filesPage);
			wizardControl.Controls.Add(shortcutsPage);
			wizardControl.Controls.Add(installPage);
			wizardControl.Controls.Add(runAfterPage);
			wizardControl.Controls.Add(skinPage);
			wizardControl.Controls.Add(testPage);
			wizardControl.Controls.Add(uninstallPage);
			wizardControl.Controls.Add(termsPage);
			wizardControl.Dock = DockStyle.Fill;
			wizardControl.FinishText = (string)nCtTagBWJ0JnOtGy3EY(16066);
			wizardControl.Location = new Point(0, 0);
			wizardControl.Name = (string)nCtTagBWJ0JnOtGy3EY(16080);
			wizardControl.NextText = (string)nCtTagBWJ0JnOtGy3EY(16096);
			wizardControl.Pages.AddRange(new BaseWizardPage[] { welcomePage, productsPage, termsPage, uninstallPage, requirementsPage, pathPage, supportPage, filesPage, installPage, shortcutsPage, skinPage, runAfterPage, testPage, completionPage });
			wizardControl.PreviousText = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16116);
			wizardControl.Size = new Size(594, 402);
			wizardControl.Text = "";
			wizardControl.WizardStyle = WizardStyle.WizardAero;
			// completionPage
			completionPage.Controls.Add(finalReportControl);
			completionPage.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16136);
			completionPage.Padding = new Padding(10, 0, 10, 0);
			completionPage.Size = new Size(534, 240);
			completionPage.Text = (string)nCtTagBWJ0JnOtGy3EY(11288);
			// finalReportControl
			finalReportControl.Dock = DockStyle.Fill;
			finalReportControl.Location = new Point(10, 0);
			finalReportControl.Name = (string)nCtTagBWJ0JnOtGy3EY(16158);
			finalReportControl.ProductsInstalled = null;
			finalReportControl.ProductsLoaded = null;
			finalReportControl.ProductsRemoved = null;
			finalReportControl.ProductsSelected = null;
			finalReportControl.ProductsUpdated = null;
			finalReportControl.Size = new Size(514, 240);
			finalReportControl.TabIndex = 1;
			// requirementsPage
			requirementsPage.Controls.Add(requirementsControl);
			requirementsPage.Name = (string)nCtTagBWJ0JnOtGy3EY(16186);
			requirementsPage.Padding = new Padding(10, 0, 10, 0);
			requirementsPage.Size = new Size(534, 240);
			requirementsPage.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16222);
			// requirementsControl
			requirementsControl.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			requirementsControl.Appearance.Options.UseForeColor = true;
			requirementsControl.Dock = DockStyle.Fill;
			requirementsControl.Location = new Point(10, 0);
			requirementsControl.Name = (string)nCtTagBWJ0JnOtGy3EY(16294);
			zi2vhWGYiI6Bbxuxymo(requirementsControl, false);
			requirementsControl.Size = new Size(514, 240);
			requirementsControl.Soft = null;
			requirementsControl.TabIndex = 0;
			// welcomePage
			DgQr2DB4tEJeWlI8kf6(welcomePage, false);
			welcomePage.Controls.Add(welcomePanel);
			welcomePage.IntroductionText = "";
			welcomePage.Name = (string)nCtTagBWJ0JnOtGy3EY(16336);
			welcomePage.Size = new Size(534, 240);
			welcomePage.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16362);
			// welcomePanel
			welcomePanel.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			welcomePanel.Appearance.BackColor2 = bl2Si1GBt59Yg43Tjyr();
			welcomePanel.Appearance.ForeColor = HTcZvxGG5pgdi1oIE9M();
			welcomePanel.Appearance.Options.UseBackColor = true;
			welcomePanel.Appearance.Options.UseForeColor = true;
			welcomePanel.BorderStyle = BorderStyles.NoBorder;
			welcomePanel.ContentImage = (Image)sS5t4MGNKcr3pCUjyhI();
			welcomePanel.ContentImageAlignment = ContentAlignment.BottomRight;
			welcomePanel.Controls.Add(welcomeLayout);
			welcomePanel.Dock = DockStyle.Left;
			welcomePanel.Location = new Point(0, 0);
			welcomePanel.Name = (string)nCtTagBWJ0JnOtGy3EY(16466);
			welcomePanel.Padding = new Padding(10, 60, 250, 10);
			welcomePanel.Size = new Size(521, 240);
			welcomePanel.TabIndex = 2;
			// welcomeLayout
			welcomeLayout.BackColor = bl2Si1GBt59Yg43Tjyr();
			welcomeLayout.ColumnCount = 1;
			welcomeLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			welcomeLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			welcomeLayout.Controls.Add(welcomeTitleLabel, 0, 0);
			welcomeLayout.Controls.Add(welcomeTextLabel, 0, 1);
			welcomeLayout.Location = new Point(10, 65);
			welcomeLayout.Margin = new Padding(0);
			welcomeLayout.Name = (string)nCtTagBWJ0JnOtGy3EY(16496);
			welcomeLayout.RowCount = 2;
			welcomeLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 67f));
			welcomeLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 33f));
			welcomeLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			welcomeLayout.Size = new Size(250, 147);
			welcomeLayout.TabIndex = 2;
			// welcomeTitleLabel
			welcomeTitleLabel.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			welcomeTitleLabel.Appearance.Font = new Font((string)nCtTagBWJ0JnOtGy3EY(888), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
			welcomeTitleLabel.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			welcomeTitleLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
			welcomeTitleLabel.Dock = DockStyle.Fill;
			welcomeTitleLabel.Location = new Point(3, 3);
			welcomeTitleLabel.Name = (string)nCtTagBWJ0JnOtGy3EY(16534);
			welcomeTitleLabel.Size = new Size(244, 48);
			welcomeTitleLabel.TabIndex = 0;
			welcomeTitleLabel.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16564);
			// welcomeTextLabel
			welcomeTextLabel.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			welcomeTextLabel.Appearance.Font = new Font(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(888), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 204);
			welcomeTextLabel.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			welcomeTextLabel.AutoSizeMode = LabelAutoSizeMode.Vertical;
			welcomeTextLabel.Location = new Point(3, 70);
			welcomeTextLabel.Name = (string)nCtTagBWJ0JnOtGy3EY(16740);
			welcomeTextLabel.Size = new Size(221, 32);
			welcomeTextLabel.TabIndex = 1;
			welcomeTextLabel.Text = (string)nCtTagBWJ0JnOtGy3EY(16770);
			// supportPage
			supportPage.Controls.Add(supportControl);
			supportPage.Name = (string)nCtTagBWJ0JnOtGy3EY(16904);
			supportPage.Padding = new Padding(10, 0, 10, 0);
			supportPage.Size = new Size(534, 240);
			supportPage.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16946);
			// supportControl
			supportControl.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			supportControl.Appearance.Options.UseBackColor = true;
			supportControl.Dock = DockStyle.Fill;
			EHewQ42YEqiphAP6ZNv(supportControl, nCtTagBWJ0JnOtGy3EY(5866));
			FX1sxZ2boBf8NGomBrM(supportControl, null);
			supportControl.Location = new Point(10, 0);
			supportControl.LookAndFeel.Style = LookAndFeelStyle.Flat;
			supportControl.LookAndFeel.UseDefaultLookAndFeel = false;
			supportControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17008);
			p2CZY2GgUcKG1rh40eI(supportControl, nCtTagBWJ0JnOtGy3EY(3644));
			supportControl.Size = new Size(514, 240);
			supportControl.TabIndex = 0;
			// productsPage
			productsPage.Controls.Add(productListControl);
			productsPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17054);
			productsPage.Padding = new Padding(10, 0, 10, 0);
			productsPage.Size = new Size(534, 240);
			productsPage.Text = (string)nCtTagBWJ0JnOtGy3EY(11194);
			// productListControl
			productListControl.Dock = DockStyle.Fill;
			productListControl.Location = new Point(10, 0);
			productListControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17092);
			productListControl.OtherProducts = null;
			productListControl.ProductLoaded = null;
			productListControl.Size = new Size(514, 240);
			productListControl.TabIndex = 0;
			// pathPage
			pathPage.Controls.Add(choosePathControl);
			pathPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17126);
			pathPage.Size = new Size(534, 240);
			pathPage.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(17158);
			// choosePathControl
			choosePathControl.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			choosePathControl.Appearance.Options.UseBackColor = true;
			choosePathControl.Dock = DockStyle.Fill;
			choosePathControl.Location = new Point(0, 0);
			choosePathControl.LookAndFeel.Style = LookAndFeelStyle.Flat;
			choosePathControl.LookAndFeel.UseDefaultLookAndFeel = false;
			choosePathControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17204);
			choosePathControl.Size = new Size(534, 240);
			choosePathControl.TabIndex = 0;
			// filesPage
			filesPage.Controls.Add(filesOperationsControl);
			filesPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17242);
			filesPage.Padding = new Padding(10, 0, 10, 0);
			filesPage.Size = new Size(534, 240);
			filesPage.Text = (string)nCtTagBWJ0JnOtGy3EY(11250);
			// filesOperationsControl
			filesOperationsControl.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			filesOperationsControl.Appearance.Options.UseBackColor = true;
			filesOperationsControl.Dock = DockStyle.Fill;
			HQBfdq2GHtCRwqoRbQg(filesOperationsControl, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(5966));
			filesOperationsControl.Location = new Point(10, 0);
			filesOperationsControl.LookAndFeel.Style = LookAndFeelStyle.Flat;
			filesOperationsControl.LookAndFeel.UseDefaultLookAndFeel = false;
			filesOperationsControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17284);
			ueYtQW2VWr6rmsG4SaR(filesOperationsControl, nCtTagBWJ0JnOtGy3EY(6122));
			bVT1692SZjQnDn0cVLp(filesOperationsControl, 0);
			filesOperationsControl.Size = new Size(514, 240);
			filesOperationsControl.TabIndex = 0;
			// shortcutsPage
			shortcutsPage.Controls.Add(shortcutsControl);
			shortcutsPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17332);
			shortcutsPage.Padding = new Padding(10, 0, 10, 0);
			shortcutsPage.Size = new Size(534, 240);
			shortcutsPage.Text = (string)nCtTagBWJ0JnOtGy3EY(17362);
			// shortcutsControl
			shortcutsControl.Dock = DockStyle.Fill;
			MHZJ0d2tEvRL8kMlRTF(shortcutsControl, nCtTagBWJ0JnOtGy3EY(5866));
			dNdB6hG4ysQAoh2w1ek(shortcutsControl, null);
			shortcutsControl.Location = new Point(10, 0);
			shortcutsControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17398);
			shortcutsControl.Size = new Size(514, 240);
			shortcutsControl.TabIndex = 0;
			// installPage
			installPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17434);
			installPage.Padding = new Padding(10, 0, 10, 0);
			installPage.Size = new Size(534, 240);
			installPage.Text = (string)nCtTagBWJ0JnOtGy3EY(17466);
			// runAfterPage
			runAfterPage.Controls.Add(runAfterControl);
			runAfterPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17490);
			runAfterPage.Size = new Size(534, 240);
			runAfterPage.Text = (string)nCtTagBWJ0JnOtGy3EY(17518);
			// runAfterControl
			runAfterControl.Dock = DockStyle.Fill;
			runAfterControl.InstalledProduct = null;
			runAfterControl.Location = new Point(0, 0);
			runAfterControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17556);
			runAfterControl.Size = new Size(534, 240);
			runAfterControl.TabIndex = 0;
			// skinPage
			skinPage.Controls.Add(selectSkinControl);
			skinPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17590);
			skinPage.Size = new Size(534, 240);
			skinPage.Text = (string)nCtTagBWJ0JnOtGy3EY(17622);
			wIedImGnTL8gBHxNNR2(skinPage, false);
			// selectSkinControl
			selectSkinControl.Dock = DockStyle.Fill;
			selectSkinControl.Location = new Point(0, 0);
			selectSkinControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17726);
			selectSkinControl.Padding = new Padding(10);
			selectSkinControl.Size = new Size(534, 240);
			selectSkinControl.TabIndex = 0;
			// testPage
			testPage.Controls.Add(testInstalledSoftwareControl);
			testPage.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(17766);
			testPage.Size = new Size(534, 240);
			testPage.Text = (string)nCtTagBWJ0JnOtGy3EY(17820);
			// testInstalledSoftwareControl
			testInstalledSoftwareControl.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			testInstalledSoftwareControl.Appearance.Options.UseBackColor = true;
			testInstalledSoftwareControl.Dock = DockStyle.Fill;
			sH4CGOGAA3tWJiTYfUL(testInstalledSoftwareControl, nCtTagBWJ0JnOtGy3EY(8836));
			lY9wuX2wqU7p4RbmFrH(testInstalledSoftwareControl, true);
			testInstalledSoftwareControl.Location = new Point(0, 0);
			testInstalledSoftwareControl.Name = (string)nCtTagBWJ0JnOtGy3EY(17860);
			chnTuA24j1ulwn845CQ(testInstalledSoftwareControl, nCtTagBWJ0JnOtGy3EY(6122));
			testInstalledSoftwareControl.Progress = 50;
			testInstalledSoftwareControl.Size = new Size(534, 240);
			testInstalledSoftwareControl.TabIndex = 0;
			// uninstallPage
			uninstallPage.Controls.Add(uninstallDetailsControl);
			uninstallPage.Name = (string)nCtTagBWJ0JnOtGy3EY(17922);
			uninstallPage.Padding = new Padding(10, 0, 10, 0);
			uninstallPage.Size = new Size(534, 240);
			uninstallPage.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(17966);
			// uninstallDetailsControl
			qRwqMAGEPtoOW0niRu3(uninstallDetailsControl, false);
			uninstallDetailsControl.Dock = DockStyle.Fill;
			uninstallDetailsControl.Location = new Point(10, 0);
			uninstallDetailsControl.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18006);
			IfTowCGkm5XshuHwZ6G(uninstallDetailsControl, false);
			uninstallDetailsControl.Size = new Size(514, 240);
			uninstallDetailsControl.TabIndex = 19;
			// termsPage
			termsPage.Controls.Add(termsOfServicesControl);
			termsPage.Name = (string)nCtTagBWJ0JnOtGy3EY(18056);
			termsPage.Padding = new Padding(10, 0, 10, 0);
			termsPage.Size = new Size(534, 240);
			termsPage.Text = (string)nCtTagBWJ0JnOtGy3EY(2844);
			// termsOfServicesControl
			termsOfServicesControl.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			termsOfServicesControl.Appearance.Options.UseBackColor = true;
			termsOfServicesControl.Dock = DockStyle.Fill;
			termsOfServicesControl.Location = new Point(10, 0);
			termsOfServicesControl.Name = (string)nCtTagBWJ0JnOtGy3EY(18098);
			termsOfServicesControl.Size = new Size(514, 240);
			termsOfServicesControl.TabIndex = 0;
			// defaultLookAndFeel
			defaultLookAndFeel.LookAndFeel.SkinName = (string)nCtTagBWJ0JnOtGy3EY(18146);
			// InstallerWizardForm
			this.Appearance.BackColor = bl2Si1GBt59Yg43Tjyr();
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(594, 402);
			this.Controls.Add(wizardControl);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = (Icon)resources.GetObject((string)nCtTagBWJ0JnOtGy3EY(18186));
			this.MaximizeBox = false;
			this.Name = (string)nCtTagBWJ0JnOtGy3EY(18210);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = (string)nCtTagBWJ0JnOtGy3EY(18252);
			this.Load += new EventHandler(InstallerWizardForm_Load);
			((ISupportInitialize)wizardControl).EndInit();
			wizardControl.ResumeLayout(false);
			completionPage.ResumeLayout(false);
			requirementsPage.ResumeLayout(false);
			welcomePage.ResumeLayout(false);
			((ISupportInitialize)welcomePanel).EndInit();
			welcomePanel.ResumeLayout(false);
			welcomeLayout.ResumeLayout(false);
			supportPage.ResumeLayout(false);
			productsPage.ResumeLayout(false);
			pathPage.ResumeLayout(false);
			filesPage.ResumeLayout(false);
			shortcutsPage.ResumeLayout(false);
			runAfterPage.ResumeLayout(false);
			skinPage.ResumeLayout(false);
			testPage.ResumeLayout(false);
			uninstallPage.ResumeLayout(false);
			termsPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
