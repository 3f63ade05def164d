/*
 * A modal DevExpress dialog that edits a single whole-number minute count. A spin editor holds the
 * value, with a range of 1 to 99999 and a default of 15. The caller reads and writes it through
 * TimeLimitMinutes, and the OK and Cancel buttons close the form with their DialogResult.
 */
using ProxyChecker2.Properties;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ProxyChecker2.Design
{
    namespace Dialogs.SimpleSettingsDialogs
    {
        public class ClearProxiesDialog : DevExpress.XtraEditors.XtraForm
        {
            private System.ComponentModel.IContainer components;
            private SimpleButton simpleButton2;
            private SimpleButton simpleButton1;
            private TableLayoutPanel tableLayoutPanel1;
            private LabelControl labelControl1;
            private SpinEdit teTimeLimit;
            private LabelControl labelControl2;

            /// <summary>
            /// Truncates the editor's decimal value to int.
            /// </summary>
            public int TimeLimitMinutes
            {
                get => (int)this.teTimeLimit.Value;
                set => this.teTimeLimit.Value = value;
            }

            public ClearProxiesDialog() => this.InitializeComponent();

            protected override void Dispose(bool disposing)
            {
                if (disposing && (this.components != null))
                    this.components.Dispose();
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                var resources = new System.ComponentModel.ComponentResourceManager(typeof(ClearProxiesDialog));
                this.simpleButton2 = new SimpleButton();
                this.simpleButton1 = new SimpleButton();
                this.tableLayoutPanel1 = new TableLayoutPanel();
                this.labelControl1 = new LabelControl();
                this.teTimeLimit = new SpinEdit();
                this.labelControl2 = new LabelControl();
                this.tableLayoutPanel1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teTimeLimit.Properties)).BeginInit();
                this.SuspendLayout();
                // 
                // simpleButton2
                // 
                this.simpleButton2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.simpleButton2.DialogResult = DialogResult.Cancel;
                this.simpleButton2.Location = new Point(259, 49);
                this.simpleButton2.Name = "simpleButton2";
                this.simpleButton2.Size = new Size(75, 23);
                this.simpleButton2.TabIndex = 4;
                this.simpleButton2.Text = ProxyChecker2StringResources.отмена;
                // 
                // simpleButton1
                // 
                this.simpleButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.simpleButton1.DialogResult = DialogResult.OK;
                this.simpleButton1.Location = new Point(178, 49);
                this.simpleButton1.Name = "simpleButton1";
                this.simpleButton1.Size = new Size(75, 23);
                this.simpleButton1.TabIndex = 3;
                this.simpleButton1.Text = "OK";
                // 
                // tableLayoutPanel1
                // 
                this.tableLayoutPanel1.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
                this.tableLayoutPanel1.ColumnCount = 3;
                this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel1.Controls.Add(this.labelControl1, 0, 0);
                this.tableLayoutPanel1.Controls.Add(this.teTimeLimit, 1, 0);
                this.tableLayoutPanel1.Controls.Add(this.labelControl2, 2, 0);
                this.tableLayoutPanel1.Location = new Point(12, 12);
                this.tableLayoutPanel1.Name = "tableLayoutPanel1";
                this.tableLayoutPanel1.RowCount = 2;
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                this.tableLayoutPanel1.Size = new Size(322, 31);
                this.tableLayoutPanel1.TabIndex = 5;
                // 
                // labelControl1
                // 
                this.labelControl1.Anchor = AnchorStyles.Left;
                this.labelControl1.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.labelControl1.Location = new Point(3, 8);
                this.labelControl1.Name = "labelControl1";
                this.labelControl1.Size = new Size(124, 14);
                this.labelControl1.TabIndex = 0;
                this.labelControl1.Text = ProxyChecker2StringResources.время_жизни_прокси;
                // 
                // teTimeLimit
                // 
                this.teTimeLimit.Anchor = AnchorStyles.Left;
                this.teTimeLimit.EditValue = new decimal(new int[]
                    {
                        15,
                        0,
                        0,
                        0
                    });
                this.teTimeLimit.Location = new Point(133, 5);
                this.teTimeLimit.Margin = new Padding(3, 4, 3, 3);
                this.teTimeLimit.Name = "teTimeLimit";
                this.teTimeLimit.Properties.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.teTimeLimit.Properties.Appearance.Options.UseFont = true;
                this.teTimeLimit.Properties.Buttons.AddRange(new[]
                    {
                        new DevExpress.XtraEditors.Controls.EditorButton()
                    });
                this.teTimeLimit.Properties.IsFloatValue = false;
                this.teTimeLimit.Properties.Mask.EditMask = "N00";
                this.teTimeLimit.Properties.MaxValue = new decimal(new int[]
                    {
                        99999,
                        0,
                        0,
                        0
                    });
                this.teTimeLimit.Properties.MinValue = new decimal(new int[]
                    {
                        1,
                        0,
                        0,
                        0
                    });
                this.teTimeLimit.Size = new Size(60, 21);
                this.teTimeLimit.TabIndex = 1;
                // 
                // labelControl2
                // 
                this.labelControl2.Anchor = AnchorStyles.Left;
                this.labelControl2.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, 204);
                this.labelControl2.Location = new Point(199, 8);
                this.labelControl2.Name = "labelControl2";
                this.labelControl2.Size = new Size(66, 14);
                this.labelControl2.TabIndex = 2;
                this.labelControl2.Text = ProxyChecker2StringResources.в_минутах;
                // 
                // ClearProxiesDialog
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new Size(346, 84);
                this.Controls.Add(this.tableLayoutPanel1);
                this.Controls.Add(this.simpleButton2);
                this.Controls.Add(this.simpleButton1);
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                this.Icon = (Icon)resources.GetObject("$this.Icon");
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "ClearProxiesDialog";
                this.StartPosition = FormStartPosition.CenterParent;
                this.Text = ProxyChecker2StringResources.очистка_прокси;
                this.tableLayoutPanel1.ResumeLayout(false);
                this.tableLayoutPanel1.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.teTimeLimit.Properties)).EndInit();
                this.ResumeLayout(false);
            }
        }
    }
}
