/*
 * Edits one boolean, SupportCookieFilterItem.IsSupport, through a single check box with a
 * descriptive label. The Load handler copies the flag into the box's EditValue. SaveSettingsToItem
 * unboxes EditValue back into the flag and always reports success, so this panel never shows a
 * validation error.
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
    public class SupportCookieSettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private CheckEdit checkEdit1;
        private LabelControl labelControl1;

        public SupportCookieSettings()
        {
            InitializeComponent();
            Load += SupportCookieSettings_Load;
        }

        void SupportCookieSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }
        /// <summary>
        /// Must be assigned before the control loads, because the Load handler reads IsSupport from
        /// it. The setter's cast rejects other FilterItem subtypes with InvalidCastException.
        /// </summary>
        SupportCookieFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (SupportCookieFilterItem)value; }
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
            this.checkEdit1 = new CheckEdit();
            this.labelControl1 = new LabelControl();
            ((ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEdit1
            // 
            this.checkEdit1.Location = new Point(3, 3);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = Properties.ProxyChecker2StringResources.поддержка_cookie;
            this.checkEdit1.Size = new Size(125, 19);
            this.checkEdit1.TabIndex = 1;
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
            this.labelControl1.Size = new Size(178, 32);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.должен_ли_прокси_поддерживатьпере;
            // 
            // SupportCookieSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.checkEdit1);
            this.Name = "SupportCookieSettings";
            this.Size = new Size(277, 127);
            ((ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
