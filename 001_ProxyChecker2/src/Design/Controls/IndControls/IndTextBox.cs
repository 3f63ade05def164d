/*
 * Overlays a borderless label on a DevExpress text editor to mark a value as indeterminate.
 * Assigning Text, or clicking the label while the editor is editable, clears the flag and hides
 * the label. The constructor matches both fonts to the control's own font and sets the mask type
 * to regular expressions. The editor's properties-changed handler sets the label background to
 * transparent whenever the editor is read-only.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace ProxyChecker2.Design.Controls.IndControls
{
    public class IndTextBox : XtraUserControl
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
        /// Any assignment counts as a chosen value and hides the overlay.
        /// </summary>
        public override string Text
        {
            get => this.textEdit1.Text;

            set
            {
                this.textEdit1.Text = value;
                this.Indeterminate = false;
            }
        }

        /// <summary>
        /// Because the constructor sets MaskType to RegEx, a pattern assigned here is read as a
        /// regular expression unless MaskType is also changed.
        /// </summary>
        public string Mask
        {
            get => textEdit1.Properties.Mask.EditMask;

            set => textEdit1.Properties.Mask.EditMask = value;
        }
        public MaskType MaskType
        {
            get => textEdit1.Properties.Mask.MaskType;

            set => textEdit1.Properties.Mask.MaskType = value;
        }
        public string LabelText
        {
            get => this.labelControl1.Text;

            set => this.labelControl1.Text = value;
        }

        public RepositoryItemTextEdit Properties
        {
            get => this.textEdit1.Properties;
        }

        public Font ControlFont
        {
            get => this.textEdit1.Font;

            set => this.textEdit1.Font = this.labelControl1.Font = value;
        }

        public sealed override Font Font
        {
            get => base.Font;

            set => base.Font = value;
        }

        public IndTextBox()
        {
            this.InitializeComponent();
            // Starts the editor and the overlay label on the control's current font, so the label
            // text matches the editor's.
            this.textEdit1.Font = this.labelControl1.Font = this.Font;
            this.textEdit1.Properties.Mask.MaskType = MaskType.RegEx;
        }

        private void LabelControl1_Click(object sender, EventArgs e)
        {
            if (!this.textEdit1.Properties.ReadOnly)
            {
                this.Indeterminate = false;
            }
        }

        /// <summary>
        /// Only the read-only case is handled, so switching back to editable leaves the label with
        /// whatever background it already has.
        /// </summary>
        private void TextEdit1_PropertiesChanged(object sender, EventArgs e)
        {
            if (this.textEdit1.Properties.ReadOnly)
            {
                this.labelControl1.BackColor = Color.Transparent;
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
        private TextEdit textEdit1;
        private LabelControl labelControl1;

        private void InitializeComponent()
        {
            this.textEdit1 = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // textEdit1
            // 
            this.textEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textEdit1.Location = new System.Drawing.Point(0, 0);
            this.textEdit1.Name = "textEdit1";
            this.textEdit1.Size = new System.Drawing.Size(174, 20);
            this.textEdit1.TabIndex = 0;
            this.textEdit1.PropertiesChanged += new System.EventHandler(this.TextEdit1_PropertiesChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.labelControl1.Location = new System.Drawing.Point(1, 1);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(172, 19);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "<...>";
            this.labelControl1.Visible = false;
            this.labelControl1.Click += new System.EventHandler(this.LabelControl1_Click);
            // 
            // IndTextBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.textEdit1);
            this.Name = "IndTextBox";
            this.Size = new System.Drawing.Size(174, 21);
            ((System.ComponentModel.ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
