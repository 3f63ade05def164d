/*
 * Shows a prompt with Test and Skip buttons, or, once IsShowQuestion is false, a header, an
 * operation line and a progress bar. Button clicks are forwarded to the TestButtonClicked and
 * SkipButtonClicked events. A SkipTest command from InstallerService's static OnCommand event is
 * marshalled onto the UI thread and raised as a Skip click. Host code drives the progress view
 * through HeaderText, OperationText and Progress.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using System;
using System.Web;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors.Repository;
using InstInterface;

namespace InstHost
{
    public class TestInstalledSoftwareControl : XtraUserControl {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        private DevExpress.XtraEditors.LabelControl LabelText;
        private DevExpress.XtraEditors.ProgressBarControl ProgressBar1;
        private DevExpress.XtraEditors.LabelControl LabelOperation;
        private System.Windows.Forms.TableLayoutPanel TableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl LabelTitle;
        private DevExpress.XtraEditors.SimpleButton ButtonSkip;
        private DevExpress.XtraEditors.SimpleButton ButtonTest;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TestInstalledSoftwareControl() {
            // InitializeComponent must run first, because the IsShowQuestion setter touches the
            // labels, panel and progress bar it creates. The control therefore starts in question
            // mode.
            InitializeComponent();
            IsShowQuestion = true;
            // The handler is attached to a static event and detached in Dispose, so the service
            // does not hold this control alive after Dispose.
            SupportLib.Services.InstallerService.OnCommand +=
                InstallerService_OnCommand;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InstallerService_OnCommand(object sender,
                SupportLib.Services.ServiceCommandArgs e) {
            // Every other command is ignored here, and ExecutedCommand is left as it was.
            if (e.Command != SupportLib.Services.InstallerServiceCommand.SkipTest)
                return;

            try {
                // Invoke runs SkipTest on the control's UI thread and waits for it.
                // ExecutedCommand is reset to None only after that succeeds; if anything throws,
                // the exception is logged instead of reaching the service.
                this.Invoke(new MethodInvoker(SkipTest));
                SupportLib.Services.InstallerService.Instance.ExecutedCommand =
                    SupportLib.Services.InstallerServiceCommand.None;
            } catch( Exception ex) {
                Logger.WriteE(string.Format("Failed to skip test: {0}", ex));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonTest_Click(object sender, EventArgs e) {
            // Handlers receive this control as sender and null as EventArgs.
            if (TestButtonClicked != null)
                TestButtonClicked(this, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ButtonSkip_Click(object sender, EventArgs e) {
            if (SkipButtonClicked != null)
                SkipButtonClicked(this, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing) {
                SupportLib.Services.InstallerService.OnCommand -=
                    InstallerService_OnCommand;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In TableLayoutPanel2 the title sits in row 0, the button panel in row 1, the header text
        /// in row 2, the operation label in row 3 and the progress bar in row 4. The sixth row
        /// takes the remaining height, so visible rows stay stacked at the top.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.LabelTitle = new DevExpress.XtraEditors.LabelControl();
            this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ButtonTest = new DevExpress.XtraEditors.SimpleButton();
            this.ButtonSkip = new DevExpress.XtraEditors.SimpleButton();
            this.LabelText = new DevExpress.XtraEditors.LabelControl();
            this.ProgressBar1 = new DevExpress.XtraEditors.ProgressBarControl();
            this.LabelOperation = new DevExpress.XtraEditors.LabelControl();
            this.TableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)
                        (this.ProgressBar1.Properties)).BeginInit();
            this.TableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.BackColor = Color.Transparent;
            this.TableLayoutPanel2.ColumnCount = 1;
            this.TableLayoutPanel2.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 100F));
            this.TableLayoutPanel2.Controls.Add(this.LabelTitle, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.LabelText, 0, 2);
            this.TableLayoutPanel2.Controls.Add(this.ProgressBar1, 0, 4);
            this.TableLayoutPanel2.Controls.Add(this.LabelOperation, 0, 3);
            this.TableLayoutPanel2.Controls.Add(this.TableLayoutPanel1, 0, 1);
            this.TableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.TableLayoutPanel2.Margin = new System.Windows.Forms.Padding(10);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 6;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel2.RowStyles.Add(
                new System.Windows.Forms.RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(534, 240);
            this.TableLayoutPanel2.TabIndex = 4;
            // 
            // LabelTitle
            // 
            this.LabelTitle.Anchor = (AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.LabelTitle.Appearance.Font =
                new System.Drawing.Font("Tahoma", 8.25F,
                    System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point,
                    ((byte)(204)));
            this.LabelTitle.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            this.LabelTitle.AutoSizeMode = LabelAutoSizeMode.None;
            this.LabelTitle.Location = new System.Drawing.Point(3, 20);
            this.LabelTitle.Margin = new System.Windows.Forms.Padding(3, 20, 3, 25);
            this.LabelTitle.Name = "LabelTitle";
            this.LabelTitle.Size = new System.Drawing.Size(528, 39);
            this.LabelTitle.TabIndex = 0;
            this.LabelTitle.Text = "";
            // 
            // TableLayoutPanel1
            // 
            this.TableLayoutPanel1.Anchor = (AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.TableLayoutPanel1.ColumnCount = 2;
            this.TableLayoutPanel1.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel1.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.TableLayoutPanel1.Controls.Add(this.ButtonTest, 0, 0);
            this.TableLayoutPanel1.Controls.Add(this.ButtonSkip, 1, 0);
            this.TableLayoutPanel1.Location = new System.Drawing.Point(0, 84);
            this.TableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.TableLayoutPanel1.Name = "TableLayoutPanel1";
            this.TableLayoutPanel1.RowCount = 1;
            this.TableLayoutPanel1.RowStyles.Add(
                new System.Windows.Forms.RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanel1.RowStyles.Add(
                new System.Windows.Forms.RowStyle(SizeType.Absolute, 20F));
            this.TableLayoutPanel1.Size = new System.Drawing.Size(534, 35);
            this.TableLayoutPanel1.TabIndex = 5;
            // 
            // ButtonTest
            // 
            this.ButtonTest.Anchor = AnchorStyles.Right;
            this.ButtonTest.Appearance.Font =
                new System.Drawing.Font("Tahoma", 8.25F,
                    System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point,
                    ((byte)(204)));
            this.ButtonTest.Appearance.ForeColor = Color.Green;
            this.ButtonTest.Appearance.Options.UseFont = true;
            this.ButtonTest.Appearance.Options.UseForeColor = true;
            this.ButtonTest.Location = new System.Drawing.Point(107, 5);
            this.ButtonTest.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.ButtonTest.Name = "ButtonTest";
            this.ButtonTest.Size = new System.Drawing.Size(150, 25);
            this.ButtonTest.TabIndex = 0;
            this.ButtonTest.Text = "Test";
            this.ButtonTest.Click += new System.EventHandler(this.ButtonTest_Click);
            // 
            // ButtonSkip
            // 
            this.ButtonSkip.Anchor = AnchorStyles.Left;
            this.ButtonSkip.Location = new System.Drawing.Point(277, 5);
            this.ButtonSkip.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
            this.ButtonSkip.Name = "ButtonSkip";
            this.ButtonSkip.Size = new System.Drawing.Size(150, 25);
            this.ButtonSkip.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            this.ButtonSkip.Appearance.Options.UseForeColor = true;
            this.ButtonSkip.Appearance.Font = 
                new System.Drawing.Font("Tahoma", 8.25F,
                    System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point,
                    ((byte)(204)));
            this.ButtonSkip.Appearance.Options.UseFont = true;
            this.ButtonSkip.TabIndex = 1;
            this.ButtonSkip.Text = "Skip";
            this.ButtonSkip.Click += 
                new System.EventHandler(this.ButtonSkip_Click);
            // 
            // LabelText
            // 
            this.LabelText.Anchor = (AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.LabelText.Appearance.Font =
                new System.Drawing.Font("Tahoma", 8.25F,
                    System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point,
                    ((byte)(204)));
            this.LabelText.Appearance.ForeColor = Color.Maroon;
            this.LabelText.Appearance.TextOptions.VAlignment = VertAlignment.Top;
            this.LabelText.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.LabelText.Location = new System.Drawing.Point(3, 122);
            this.LabelText.Name = "LabelText";
            this.LabelText.Size = new System.Drawing.Size(528, 45);
            this.LabelText.TabIndex = 1;
            this.LabelText.Text = "";
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ProgressBar1.Location = new System.Drawing.Point(0, 195);
            this.ProgressBar1.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Properties.Appearance.ForeColor =
                Color.FromArgb(32, 32, 32);
            this.ProgressBar1.Properties.EditFormat.FormatType =
                DevExpress.Utils.FormatType.Numeric;
            this.ProgressBar1.Properties.LookAndFeel.SkinName = "DevExpress Dark Style";
            this.ProgressBar1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.ProgressBar1.Properties.NullText = "";
            this.ProgressBar1.Properties.ShowTitle = true;
            this.ProgressBar1.Size = new System.Drawing.Size(534, 33);
            this.ProgressBar1.TabIndex = 3;
            // 
            // LabelOperation
            // 
            this.LabelOperation.Appearance.Font =
                new System.Drawing.Font("Tahoma", 8.25F,
                    System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point,
                    ((byte)(204)));
            this.LabelOperation.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            this.LabelOperation.AutoSizeMode = 
                LabelAutoSizeMode.Horizontal;
            this.LabelOperation.Dock = System.Windows.Forms.DockStyle.Top;
            this.LabelOperation.Location = new System.Drawing.Point(3, 173);
            this.LabelOperation.Name = "LabelOperation";
            this.LabelOperation.Size = new System.Drawing.Size(528, 14);
            this.LabelOperation.TabIndex = 2;
            this.LabelOperation.Text = "...";
            // 
            // TestInstalledSoftwareControl
            // 
            this.Appearance.BackColor = Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TableLayoutPanel2);
            this.Name = "TestInstalledSoftwareControl";
            this.Size = new System.Drawing.Size(534, 240);
            this.TableLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)
                        (this.ProgressBar1.Properties)).EndInit();
            this.TableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SkipTest() {
            // Going through the click handler makes a command-driven skip raise the same
            // SkipButtonClicked event as pressing the button.
            ButtonSkip_Click(null, null);
        }

        private bool showQuestion;
        public bool IsShowQuestion {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return showQuestion; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Question mode shows the title and buttons, and progress mode shows the header,
                // operation label and progress bar. The two sets are always toggled oppositely.
                showQuestion = value;
                LabelTitle.Visible = showQuestion;
                TableLayoutPanel1.Visible = showQuestion;
                LabelText.Visible = !showQuestion;
                LabelOperation.Visible = !showQuestion;
                ProgressBar1.Visible = !showQuestion;
            }
        }

        public string HeaderText {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.LabelText.Text; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.LabelText.Text = value; }
        }

        public string OperationText {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.LabelOperation.Text; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.LabelOperation.Text = value; }
        }

        public int Progress {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.ProgressBar1.Position; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Out-of-range values are ignored silently: setting 150 or -1 leaves the bar at
                // its previous position.
                if ((value < 0) || (value > 100))
                    return;

                this.ProgressBar1.Position = value;
            }
        }

        public event EventHandler TestButtonClicked;
        public event EventHandler SkipButtonClicked;
    }
}
