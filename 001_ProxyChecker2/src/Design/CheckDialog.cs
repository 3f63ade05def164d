/*
 * A modal DevExpress dialog for check settings: a thread-count spin editor plus an optional limit
 * that only applies while its checkbox is ticked. The caller sets the properties, shows the form
 * and reads them back after OK; the buttons' DialogResult values close it.
 */
using ProxyChecker2.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ProxyChecker2.Design
{
    namespace Dialogs.SimpleSettingsDialogs
    {
        public class CheckDialog : XtraForm
        {
            private System.ComponentModel.IContainer components;
            private SimpleButton simpleButton1;
            private TableLayoutPanel tableLayoutPanel1;
            private LabelControl labelControl1;
            private SpinEdit teCheckLimit;
            private SimpleButton simpleButton2;
            private LabelControl labelControl2;
            private SpinEdit teProxyLimit;
            private LabelControl lSoftVersion;
            private CheckEdit ceAllowPause;
            private TableLayoutPanel tableLayoutPanel2;
            private TableLayoutPanel tableLayoutPanel3;

            /// <summary>
            /// Backed by teCheckLimit, whose range is 1 to 100000 and default 1000 as set in
            /// InitializeComponent.
            /// </summary>
            public int CheckCount
            {
                get => (int)this.teCheckLimit.Value;
                set => this.teCheckLimit.Value = value;
            }

            /// <summary>
            /// Lets the caller replace the 100000 upper bound that InitializeComponent gives
            /// teCheckLimit.
            /// </summary>
            public int CheckCountMaxValue
            {
                get => (int)this.teCheckLimit.Properties.MaxValue;
                set => this.teCheckLimit.Properties.MaxValue = value;
            }

            /// <summary>
            /// Zero means the limit is off: the getter returns 0 whenever the checkbox is unticked,
            /// whatever the spin editor holds.
            /// </summary>
            public int ProxyLimit
            {
                get => !this.ceAllowPause.Checked ? 0 : (int)this.teProxyLimit.Value;
                set
                {
                    // Negative values are ignored, leaving the checkbox and editor as they were.
                    if (value < 0)
                        return;
                    // Zero unticks the box and disables the editor; for example, 500 ticks it,
                    // enables it and stores 500.
                    this.teProxyLimit.Enabled = this.ceAllowPause.Checked = value > 0;
                    // Zero is never written into the editor, because its minimum is 1, so it keeps
                    // its previous value (100 by default).
                    if (value <= 0)
                        return;
                    this.teProxyLimit.Value = value;
                }
            }

            public CheckDialog()
            {
                this.InitializeComponent();
                // Keeps the editor's enabled state matched to the checkbox when the user toggles
                // it.
                this.ceAllowPause.CheckedChanged += new EventHandler(this.CeAllowPause_CheckedChanged);
                // Replaces the "(Standard)" text that InitializeComponent sets.
                lSoftVersion.Text = "(ProxyChecker)";
                this.lSoftVersion.ToolTip = ProxyChecker2StringResources.максимум_100000_потоков;
            }
            public void SelVariant()
            {
                this.lSoftVersion.Text = "(ProxyChecker)";
                this.lSoftVersion.ToolTip = ProxyChecker2StringResources.максимум_100000_потоков;
            }
            private void CeAllowPause_CheckedChanged(object sender, EventArgs e) => this.teProxyLimit.Enabled = this.ceAllowPause.Checked;

            protected override void Dispose(bool disposing)
            {
                if (disposing && (this.components != null))
                    this.components.Dispose();
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckDialog));
                this.simpleButton1 = new SimpleButton();
                this.tableLayoutPanel1 = new TableLayoutPanel();
                this.tableLayoutPanel3 = new TableLayoutPanel();
                this.teProxyLimit = new SpinEdit();
                this.labelControl2 = new LabelControl();
                this.ceAllowPause = new CheckEdit();
                this.tableLayoutPanel2 = new TableLayoutPanel();
                this.lSoftVersion = new LabelControl();
                this.teCheckLimit = new SpinEdit();
                this.labelControl1 = new LabelControl();
                this.simpleButton2 = new SimpleButton();
                this.tableLayoutPanel1.SuspendLayout();
                this.tableLayoutPanel3.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teProxyLimit.Properties)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.ceAllowPause.Properties)).BeginInit();
                this.tableLayoutPanel2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teCheckLimit.Properties)).BeginInit();
                this.SuspendLayout();
                // 
                // simpleButton1
                // 
                this.simpleButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.simpleButton1.DialogResult = DialogResult.OK;
                this.simpleButton1.Location = new Point(166, 108);
                this.simpleButton1.Name = "simpleButton1";
                this.simpleButton1.Size = new Size(75, 23);
                this.simpleButton1.TabIndex = 0;
                this.simpleButton1.Text = "OK";
                // 
                // tableLayoutPanel1
                // 
                this.tableLayoutPanel1.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
                this.tableLayoutPanel1.ColumnCount = 1;
                this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
                this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
                this.tableLayoutPanel1.Controls.Add(this.ceAllowPause, 0, 1);
                this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
                this.tableLayoutPanel1.Location = new Point(12, 12);
                this.tableLayoutPanel1.Name = "tableLayoutPanel1";
                this.tableLayoutPanel1.RowCount = 4;
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel1.Size = new Size(310, 90);
                this.tableLayoutPanel1.TabIndex = 1;
                // 
                // tableLayoutPanel3
                // 
                this.tableLayoutPanel3.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                this.tableLayoutPanel3.ColumnCount = 2;
                this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel3.Controls.Add(this.teProxyLimit, 1, 0);
                this.tableLayoutPanel3.Controls.Add(this.labelControl2, 0, 0);
                this.tableLayoutPanel3.Location = new Point(0, 60);
                this.tableLayoutPanel3.Margin = new Padding(0);
                this.tableLayoutPanel3.Name = "tableLayoutPanel3";
                this.tableLayoutPanel3.RowCount = 1;
                this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel3.Size = new Size(310, 30);
                this.tableLayoutPanel3.TabIndex = 4;
                // 
                // teProxyLimit
                // 
                this.teProxyLimit.Anchor = AnchorStyles.Left;
                this.teProxyLimit.EditValue = new decimal(new int[]
                    {
                        100,
                        0,
                        0,
                        0
                    });
                this.teProxyLimit.Location = new Point(192, 5);
                this.teProxyLimit.Margin = new Padding(3, 4, 3, 3);
                this.teProxyLimit.Name = "teProxyLimit";
                this.teProxyLimit.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.teProxyLimit.Properties.Appearance.Options.UseFont = true;
                this.teProxyLimit.Properties.Buttons.AddRange(new[]
                    {
                        new DevExpress.XtraEditors.Controls.EditorButton()
                    });
                this.teProxyLimit.Properties.IsFloatValue = false;
                this.teProxyLimit.Properties.Mask.EditMask = "N00";
                this.teProxyLimit.Properties.MaxValue = new decimal(new int[]
                    {
                        100000,
                        0,
                        0,
                        0
                    });
                this.teProxyLimit.Properties.MinValue = new decimal(new int[]
                    {
                        1,
                        0,
                        0,
                        0
                    });
                this.teProxyLimit.Size = new Size(70, 21);
                this.teProxyLimit.TabIndex = 3;
                // 
                // labelControl2
                // 
                this.labelControl2.Anchor = AnchorStyles.Left;
                this.labelControl2.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.labelControl2.Location = new Point(24, 8);
                this.labelControl2.Margin = new Padding(24, 3, 3, 3);
                this.labelControl2.Name = "labelControl2";
                this.labelControl2.Size = new Size(162, 14);
                this.labelControl2.TabIndex = 2;
                this.labelControl2.Text = ProxyChecker2StringResources.если_живых_прокси_больше;
                // 
                // ceAllowPause
                // 
                this.ceAllowPause.Anchor = AnchorStyles.Left;
                this.ceAllowPause.Location = new Point(3, 36);
                this.ceAllowPause.Margin = new Padding(3, 4, 3, 3);
                this.ceAllowPause.Name = "ceAllowPause";
                this.ceAllowPause.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.ceAllowPause.Properties.Appearance.Options.UseFont = true;
                this.ceAllowPause.Properties.AutoWidth = true;
                this.ceAllowPause.Properties.Caption = ProxyChecker2StringResources.останавливать_проверку_прокси;
                this.ceAllowPause.Size = new Size(208, 19);
                this.ceAllowPause.TabIndex = 15;
                // 
                // tableLayoutPanel2
                // 
                this.tableLayoutPanel2.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                this.tableLayoutPanel2.ColumnCount = 3;
                this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel2.Controls.Add(this.lSoftVersion, 2, 0);
                this.tableLayoutPanel2.Controls.Add(this.teCheckLimit, 1, 0);
                this.tableLayoutPanel2.Controls.Add(this.labelControl1, 0, 0);
                this.tableLayoutPanel2.Location = new Point(0, 0);
                this.tableLayoutPanel2.Margin = new Padding(0);
                this.tableLayoutPanel2.Name = "tableLayoutPanel2";
                this.tableLayoutPanel2.RowCount = 1;
                this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel2.Size = new Size(310, 30);
                this.tableLayoutPanel2.TabIndex = 3;
                // 
                // lSoftVersion
                // 
                this.lSoftVersion.Anchor = AnchorStyles.Left;
                this.lSoftVersion.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.lSoftVersion.Location = new Point(174, 8);
                this.lSoftVersion.Name = "lSoftVersion";
                this.lSoftVersion.Size = new Size(59, 14);
                this.lSoftVersion.TabIndex = 3;
                this.lSoftVersion.Text = "(Standard)";
                // 
                // teCheckLimit
                // 
                this.teCheckLimit.Anchor = AnchorStyles.Left;
                this.teCheckLimit.EditValue = new decimal(new int[]
                    {
                        1000,
                        0,
                        0,
                        0
                    });
                this.teCheckLimit.Location = new Point(98, 5);
                this.teCheckLimit.Margin = new Padding(3, 4, 3, 3);
                this.teCheckLimit.Name = "teCheckLimit";
                this.teCheckLimit.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.teCheckLimit.Properties.Appearance.Options.UseFont = true;
                this.teCheckLimit.Properties.Buttons.AddRange(new[]
                    {
                        new DevExpress.XtraEditors.Controls.EditorButton()
                    });
                this.teCheckLimit.Properties.IsFloatValue = false;
                this.teCheckLimit.Properties.Mask.EditMask = "N00";
                this.teCheckLimit.Properties.MaxValue = new decimal(new int[]
                    {
                        100000,
                        0,
                        0,
                        0
                    });
                this.teCheckLimit.Properties.MinValue = new decimal(new int[]
                    {
                        1,
                        0,
                        0,
                        0
                    });
                this.teCheckLimit.Size = new Size(70, 21);
                this.teCheckLimit.TabIndex = 1;
                // 
                // labelControl1
                // 
                this.labelControl1.Anchor = AnchorStyles.Left;
                this.labelControl1.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.labelControl1.Location = new Point(3, 8);
                this.labelControl1.Name = "labelControl1";
                this.labelControl1.Size = new Size(89, 14);
                this.labelControl1.TabIndex = 0;
                this.labelControl1.Text = ProxyChecker2StringResources.число_потоков;
                // 
                // simpleButton2
                // 
                this.simpleButton2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.simpleButton2.DialogResult = DialogResult.Cancel;
                this.simpleButton2.Location = new Point(247, 108);
                this.simpleButton2.Name = "simpleButton2";
                this.simpleButton2.Size = new Size(75, 23);
                this.simpleButton2.TabIndex = 2;
                this.simpleButton2.Text = ProxyChecker2StringResources.отмена;
                // 
                // CheckDialog
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new Size(334, 143);
                this.Controls.Add(this.simpleButton2);
                this.Controls.Add(this.tableLayoutPanel1);
                this.Controls.Add(this.simpleButton1);
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.Icon = (Icon)resources.GetObject("$this.Icon");
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "CheckDialog";
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = ProxyChecker2StringResources.проверка_прокси;
                this.tableLayoutPanel1.ResumeLayout(false);
                this.tableLayoutPanel3.ResumeLayout(false);
                this.tableLayoutPanel3.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teProxyLimit.Properties)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.ceAllowPause.Properties)).EndInit();
                this.tableLayoutPanel2.ResumeLayout(false);
                this.tableLayoutPanel2.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teCheckLimit.Properties)).EndInit();
                this.ResumeLayout(false);
            }
        }
    }
}
