/*
 * Puts a borderless label over a DevExpress spin editor to show an indeterminate state. The label
 * is visible while Indeterminate is true. Assigning Text, or clicking the label while the editor
 * is editable, clears the flag. Mask, Properties and ControlFont pass straight through to the
 * editor, so callers can configure it without reaching the inner controls.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace ProxyChecker2.Design.Controls.IndControls
{
    public class IndSpinEdit : XtraUserControl
    {
        private bool _indeterminate = true;
        public bool Indeterminate
        {
            get => this._indeterminate;

            set
            {
                this._indeterminate = value;
                this.labelControl1.Visible = value;
            }
        }

        /// <summary>
        /// Any assignment, even of the current value, counts as a chosen value and hides the label.
        /// </summary>
        public override string Text
        {
            get => this.spinEdit1.Text;

            set
            {
                this.spinEdit1.Text = value;
                this.Indeterminate = false;
            }
        }

        public string Mask
        {
            get => spinEdit1.Properties.EditMask;

            set => spinEdit1.Properties.EditMask = value;
        }

        public string LabelText
        {
            get => this.labelControl1.Text;

            set => this.labelControl1.Text = value;
        }

        public Font ControlFont
        {
            get => this.spinEdit1.Font;

            // The chained assignment gives the label and the editor the same font, so the overlay
            // text lines up with the editor's.
            set => this.spinEdit1.Font = this.labelControl1.Font = value;
        }

        public RepositoryItemSpinEdit Properties
        {
            get => this.spinEdit1.Properties;
        }
        public IndSpinEdit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// While the editor is read-only the label stays up, so a read-only field keeps showing its
        /// indeterminate text.
        /// </summary>
        private void LabelControl1_Click(object sender, EventArgs e)
        {
            if (!this.spinEdit1.Properties.ReadOnly)
            {
                this.Indeterminate = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private SpinEdit spinEdit1;
        private LabelControl labelControl1;

        private void InitializeComponent()
        {
            this.spinEdit1 = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.spinEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // spinEdit1
            // 
            this.spinEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spinEdit1.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEdit1.Location = new System.Drawing.Point(0, 0);
            this.spinEdit1.Name = "spinEdit1";
            this.spinEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEdit1.Size = new System.Drawing.Size(174, 20);
            this.spinEdit1.TabIndex = 0;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.labelControl1.Location = new System.Drawing.Point(1, 1);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(172, 19);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "<...>";
            this.labelControl1.Visible = false;
            this.labelControl1.Click += new System.EventHandler(this.LabelControl1_Click);
            // 
            // IndSpinEdit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.spinEdit1);
            this.Name = "IndSpinEdit";
            this.Size = new System.Drawing.Size(174, 21);
            ((System.ComponentModel.ISupportInitialize)(this.spinEdit1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
