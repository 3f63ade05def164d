/*
 * Wraps a sorted DevExpress list box with a label of the same size stacked above it. The label is
 * visible exactly while Indeterminate is true, and clicking it clears the flag, which hides the
 * label so the list underneath can be used. InnerListBox hands the list to callers so they can
 * fill it.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;


namespace ProxyChecker2.Design.Controls.IndControls
{
    public class IndListBox : XtraUserControl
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

        public ListBoxControl InnerListBox => this.listBoxFilters;

        public IndListBox()
        {
            this.InitializeComponent();
            this.labelControl1.Click += this.LabelControl1_Click;
        }

        /// <summary>
        /// Unlike the spin and text wrappers, this click clears the flag without checking for
        /// read-only.
        /// </summary>
        private void LabelControl1_Click(object sender, EventArgs e)
        {
            this.Indeterminate = false;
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
        private ListBoxControl listBoxFilters;
        private LabelControl labelControl1;

        private void InitializeComponent()
        {
            this.listBoxFilters = new DevExpress.XtraEditors.ListBoxControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxFilters)).BeginInit();
            this.SuspendLayout();
            // 
            // listBoxFilters
            // 
            this.listBoxFilters.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.listBoxFilters.Location = new System.Drawing.Point(0, 0);
            this.listBoxFilters.Name = "listBoxFilters";
            this.listBoxFilters.Size = new System.Drawing.Size(272, 189);
            this.listBoxFilters.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.listBoxFilters.TabIndex = 4;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.Appearance.Options.UseBackColor = true;
            this.labelControl1.Appearance.Options.UseTextOptions = true;
            this.labelControl1.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.labelControl1.Location = new System.Drawing.Point(0, 0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(272, 189);
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "<...>";
            this.labelControl1.Visible = false;
            // 
            // IndListBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.listBoxFilters);
            this.Name = "IndListBox";
            this.Size = new System.Drawing.Size(272, 189);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxFilters)).EndInit();
            this.ResumeLayout(false);

        }
        
        #endregion

    }
}
