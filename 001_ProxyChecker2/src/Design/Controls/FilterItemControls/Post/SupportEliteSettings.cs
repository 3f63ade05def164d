/*
 * Edits one boolean, SupportEliteFilterItem.IsSupport, through a single check box with a
 * descriptive label. It follows the same pattern as the cookie panel. Load copies the item's flag
 * into the box's EditValue, and SaveSettingsToItem unboxes EditValue back into the flag and
 * returns true every time, so no error is ever shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class SupportEliteSettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private LabelControl labelControl1;
        private CheckEdit checkEdit1;

        public SupportEliteSettings()
        {
            InitializeComponent();
            Load += SupportEliteSettings_Load;
        }

        void SupportEliteSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }
        /// <summary>
        /// Must be assigned before the control loads, because the Load handler reads IsSupport from
        /// it. The setter's cast rejects other FilterItem subtypes with InvalidCastException.
        /// </summary>
        SupportEliteFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (SupportEliteFilterItem)value; }
        }

        public void LoadSettingsFromItem()
        {
            checkEdit1.EditValue = _parentItem.IsSupport;
        }

        public bool SaveSettingsToItem()
        {
            _parentItem.IsSupport = (bool)checkEdit1.EditValue;
            return true;
        }

        public void ClearErrors()
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new LabelControl();
            this.checkEdit1 = new CheckEdit();
            ((ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.BackColor = Color.Transparent;
            this.labelControl1.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelControl1.Appearance.Options.UseBackColor = true;
            this.labelControl1.Appearance.Options.UseForeColor = true;
            this.labelControl1.Location = new Point(5, 27);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Padding = new Padding(3);
            this.labelControl1.Size = new Size(193, 71);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.должен_ли_прокси_быть_элитнымэлит;
            // 
            // checkEdit1
            // 
            this.checkEdit1.Location = new Point(3, 3);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = Properties.ProxyChecker2StringResources.элитность;
            this.checkEdit1.Size = new Size(93, 19);
            this.checkEdit1.TabIndex = 3;
            // 
            // SupportEliteSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.checkEdit1);
            this.Name = "SupportEliteSettings";
            this.Size = new Size(288, 151);
            ((ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
