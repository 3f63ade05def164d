/*
 * Shows one check box and an explanatory label for an HTTPS-support post filter item. The item
 * arrives through ParentFilterItem, and its IsSupport flag is put into the box when Load fires.
 * SaveSettingsToItem copies the box state back.
 */
using System;
using System.ComponentModel;
using ProxyChecker2.Filters.Post;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Filters;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class SupportHttpsSettings : XtraUserControl, IFilterItemSettings
    {
        #region Fields

        private SupportHttpsFilterItem _parentItem;
        private IContainer components;
        private CheckEdit checkEdit1;
        private LabelControl labelControl1;

        #endregion

        #region Constructors

        public SupportHttpsSettings()
        {
            InitializeComponent();
            // The Load handler reads _parentItem, so ParentFilterItem must be set before the
            // control loads or a NullReferenceException follows.
            this.Load += new EventHandler(SupportHttpsSettings_Load);
        }

        #endregion

        #region Event Handling

        private void SupportHttpsSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }

        #endregion
        #region IFilterItemSettings Members

        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            // Any FilterItem other than SupportHttpsFilterItem makes this cast throw
            // InvalidCastException.
            set { _parentItem = (SupportHttpsFilterItem)value; }
        }

        public void LoadSettingsFromItem()
        {
            checkEdit1.EditValue = _parentItem.IsSupport;
        }

        public bool SaveSettingsToItem()
        {
            // EditValue is unboxed straight to bool, so it must still hold the bool that
            // LoadSettingsFromItem put there.
            _parentItem.IsSupport = (bool)checkEdit1.EditValue;
            return true;
        }

        /// <summary>
        /// There is no validation, so there are no errors to clear.
        /// </summary>
        public void ClearErrors()
        {
        }

        #endregion

        #region Component Designer generated code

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
            this.checkEdit1.Properties.Caption = ProxyChecker2StringResources.поддержка_https13d59ac3_f884_4e3a_9286_6859a4ef1fae;
            this.checkEdit1.Size = new Size(125, 19);
            this.checkEdit1.TabIndex = 2;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.BackColor = Color.Transparent;
            this.labelControl1.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelControl1.Appearance.Options.UseBackColor = true;
            this.labelControl1.Appearance.Options.UseForeColor = true;
            this.labelControl1.Location = new Point(3, 27);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Padding = new Padding(3);
            this.labelControl1.Size = new Size(178, 32);
            this.labelControl1.TabIndex = 3;
            this.labelControl1.Text = ProxyChecker2StringResources.должен_ли_прокси_поддерживатьсоед;
            // 
            // SupportHttpsSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.checkEdit1);
            this.Name = "SupportHttpsSettings";
            this.Size = new Size(282, 128);
            ((ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
