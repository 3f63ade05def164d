/*
 * A user control that shows either a question with test and skip buttons plus a status label, or a
 * progress view with a header, an operation line and a progress bar; IsShowQuestion switches
 * between these two groups. Clicks on either button are raised again as TestButtonClicked or
 * SkipButtonClicked. A SkipTest command from the installer service is raised the same way as a
 * skip click. The service subscription is made in the constructor and removed in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using InstInterface;
using SupportLib.Services;

namespace InstHost
{
	public class TestInstalledSoftwareControl : XtraUserControl
	{
		private bool isShowQuestion;

		private IContainer components;
		private TableLayoutPanel questionsLayout;
		private LabelControl headerLabel;
		private ProgressBarControl testingProgressBar;
		private LabelControl operationLabel;
		private TableLayoutPanel buttonsLayout;
		private LabelControl statusBarLabel;
		private SimpleButton skipTestButton;
		private SimpleButton testButton;

		public bool IsShowQuestion
		{
			get
			{
				return isShowQuestion;
			}
			// True shows the buttons and status label and hides the header, operation label and
			// progress bar; false does the reverse.
			set
			{
				isShowQuestion = value;

				buttonsLayout.Visible = value;
				statusBarLabel.Visible = value;
				headerLabel.Visible = !value;
				operationLabel.Visible = !value;
				testingProgressBar.Visible = !value;
			}
		}
		public string HeaderText
		{
			get
			{
				return (string)headerLabel.Text;
			}
			set
			{
				headerLabel.Text = value;
			}
		}
		public string OperationText
		{
			get
			{
				return (string)operationLabel.Text;
			}
			set
			{
				operationLabel.Text = value;
			}
		}
		public int Progress
		{
			get
			{
				return testingProgressBar.Position;
			}
			// Values outside 0..100 are ignored, so setting 150 leaves a bar at 40 still at 40.
			set
			{
				if (value < 0 || value > 100)
				{
					return;
				}
				testingProgressBar.Position = value;
			}
		}

		public event EventHandler TestButtonClicked;
		public event EventHandler SkipButtonClicked;

		public TestInstalledSoftwareControl()
		{
			InitializeComponent();

			// The control starts in question mode.
			IsShowQuestion = true;

			// Dispose unsubscribes the handler.
			InstallerService.OnCommand += HandleInstallerCommand;
		}

		private void HandleInstallerCommand(object sender, ServiceCommandArgs e)
		{
			if (e.Command == InstallerServiceCommand.SkipTest)
			{
				// Invoke runs the raise on the control's UI thread and waits for it.
				// ExecutedCommand is reset to None only if that succeeds; otherwise the exception
				// is logged and not rethrown.
				try
				{
					Invoke(new MethodInvoker(RaiseSkipButtonClicked));
					InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
				}
				catch (System.Exception ex)
				{
					InstInterface.Logger.WriteE(string.Format("Что-то пошло не так во время выполнения команды пропуска теста - '{0}'.", ex));
				}
			}
		}

		/// <summary>
		/// Subscribers get this control as the sender, with null args.
		/// </summary>
		private void OnTestButtonClicked(object sender, EventArgs e)
		{
			if (TestButtonClicked != null)
			{
				TestButtonClicked(this, null);
			}
		}
		private void OnSkipButtonClicked(object sender, EventArgs e)
		{
			if (SkipButtonClicked != null)
			{
				SkipButtonClicked(this, null);
			}
		}
		private void RaiseSkipButtonClicked()
		{
			OnSkipButtonClicked(null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// OnCommand is a static event, so without this step the service would keep calling a
			// disposed control.
			if (disposing)
			{
				InstallerService.OnCommand -= HandleInstallerCommand;
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.questionsLayout = new System.Windows.Forms.TableLayoutPanel();
			this.statusBarLabel = new DevExpress.XtraEditors.LabelControl();
			this.headerLabel = new DevExpress.XtraEditors.LabelControl();
			this.testingProgressBar = new DevExpress.XtraEditors.ProgressBarControl();
			this.operationLabel = new DevExpress.XtraEditors.LabelControl();
			this.buttonsLayout = new System.Windows.Forms.TableLayoutPanel();
			this.skipTestButton = new DevExpress.XtraEditors.SimpleButton();
			this.testButton = new DevExpress.XtraEditors.SimpleButton();
			this.questionsLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.testingProgressBar.Properties)).BeginInit();
			this.buttonsLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// questionsLayout
			// 
			this.questionsLayout.BackColor = System.Drawing.Color.Transparent;
			this.questionsLayout.ColumnCount = 1;
			this.questionsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.questionsLayout.Controls.Add(this.statusBarLabel, 0, 0);
			this.questionsLayout.Controls.Add(this.headerLabel, 0, 2);
			this.questionsLayout.Controls.Add(this.testingProgressBar, 0, 4);
			this.questionsLayout.Controls.Add(this.operationLabel, 0, 3);
			this.questionsLayout.Controls.Add(this.buttonsLayout, 0, 1);
			this.questionsLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.questionsLayout.Location = new System.Drawing.Point(0, 0);
			this.questionsLayout.Margin = new System.Windows.Forms.Padding(10);
			this.questionsLayout.Name = "questionsLayout";
			this.questionsLayout.RowCount = 6;
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.questionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.questionsLayout.Size = new System.Drawing.Size(534, 240);
			this.questionsLayout.TabIndex = 4;
			// 
			// statusBarLabel
			// 
			this.statusBarLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.statusBarLabel.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
			this.statusBarLabel.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			this.statusBarLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.statusBarLabel.Location = new System.Drawing.Point(3, 20);
			this.statusBarLabel.Margin = new System.Windows.Forms.Padding(3, 20, 3, 25);
			this.statusBarLabel.Name = "statusBarLabel";
			this.statusBarLabel.Size = new System.Drawing.Size(528, 39);
			this.statusBarLabel.TabIndex = 0;
			this.statusBarLabel.Text = "";
			// 
			// headerLabel
			// 
			this.headerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.headerLabel.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
			this.headerLabel.Appearance.ForeColor = Color.Maroon;
			this.headerLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.headerLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.headerLabel.Location = new System.Drawing.Point(3, 122);
			this.headerLabel.Name = "headerLabel";
			this.headerLabel.Size = new System.Drawing.Size(528, 45);
			this.headerLabel.TabIndex = 1;
			this.headerLabel.Text = "";
			// 
			// testingProgressBar
			// 
			this.testingProgressBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.testingProgressBar.Location = new System.Drawing.Point(0, 195);
			this.testingProgressBar.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.testingProgressBar.Name = "testingProgressBar";
			this.testingProgressBar.Properties.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			this.testingProgressBar.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.testingProgressBar.Properties.LookAndFeel.SkinName = "";
			this.testingProgressBar.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.testingProgressBar.Properties.NullText = "";
			this.testingProgressBar.Properties.ShowTitle = true;
			this.testingProgressBar.Size = new System.Drawing.Size(534, 33);
			this.testingProgressBar.TabIndex = 3;
			// 
			// operationLabel
			// 
			this.operationLabel.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
			this.operationLabel.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			this.operationLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.operationLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.operationLabel.Location = new System.Drawing.Point(3, 173);
			this.operationLabel.Name = "operationLabel";
			this.operationLabel.Size = new System.Drawing.Size(528, 14);
			this.operationLabel.TabIndex = 2;
			this.operationLabel.Text = "";
			// 
			// buttonsLayout
			// 
			this.buttonsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.buttonsLayout.ColumnCount = 2;
			this.buttonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.buttonsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.buttonsLayout.Controls.Add(this.skipTestButton, 1, 0);
			this.buttonsLayout.Controls.Add(this.testButton, 0, 0);
			this.buttonsLayout.Location = new System.Drawing.Point(0, 84);
			this.buttonsLayout.Margin = new System.Windows.Forms.Padding(0);
			this.buttonsLayout.Name = "buttonsLayout";
			this.buttonsLayout.RowCount = 1;
			this.buttonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.buttonsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.buttonsLayout.Size = new System.Drawing.Size(534, 35);
			this.buttonsLayout.TabIndex = 5;
			// 
			// skipTestButton
			// 
			this.skipTestButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.skipTestButton.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
			this.skipTestButton.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
			this.skipTestButton.Appearance.Options.UseFont = true;
			this.skipTestButton.Appearance.Options.UseForeColor = true;
			this.skipTestButton.Location = new System.Drawing.Point(277, 5);
			this.skipTestButton.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.skipTestButton.Name = "skipTestButton";
			this.skipTestButton.Size = new System.Drawing.Size(150, 25);
			this.skipTestButton.TabIndex = 1;
			this.skipTestButton.Text = "兼容性问题，跳过测试";
			this.skipTestButton.Click += new System.EventHandler(this.OnSkipButtonClicked);
			// 
			// testButton
			// 
			this.testButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.testButton.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)(204));
			this.testButton.Appearance.ForeColor = Color.Green;
			this.testButton.Appearance.Options.UseFont = true;
			this.testButton.Appearance.Options.UseForeColor = true;
			this.testButton.Location = new System.Drawing.Point(107, 5);
			this.testButton.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
			this.testButton.Name = "testButton";
			this.testButton.Size = new System.Drawing.Size(150, 25);
			this.testButton.TabIndex = 0;
			this.testButton.Text = "运行兼容性测试";
			this.testButton.Click += new System.EventHandler(this.OnTestButtonClicked);
			// 
			// TestInstalledSoftwareControl
			// 
			this.Appearance.BackColor = Color.White;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.questionsLayout);
			this.Name = "TestInstalledSoftwareControl";
			this.Size = new System.Drawing.Size(534, 240);
			this.questionsLayout.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.testingProgressBar.Properties)).EndInit();
			this.buttonsLayout.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
