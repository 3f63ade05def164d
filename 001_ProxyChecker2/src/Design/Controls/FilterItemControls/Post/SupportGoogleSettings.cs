/*
 * Shows two check boxes for a Google-related post filter item and copies their states to and from
 * that item. The item is handed in through ParentFilterItem and read into the boxes when the
 * control's Load event fires. SaveSettingsToItem writes the boxes back. The second box is enabled
 * only while the first is checked, and its saved value is forced to false whenever the first is
 * unchecked.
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
    public class SupportGoogleSettings : XtraUserControl, IFilterItemSettings
    {
        #region Fields

        private SupportGoogleFilterItem _parentItem;
        private IContainer components;
        private CheckEdit checkEdit1;
        private CheckEdit checkEdit2;

        #endregion

        #region Constructors

        public SupportGoogleSettings()
        {
            InitializeComponent();
            // Loading waits for the Load event, so ParentFilterItem has to be assigned between
            // construction and the control first loading.
            this.Load += new EventHandler(SuspectSettings_Load);
        }

        #endregion

        #region Event Handling

        private void SuspectSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }

        #endregion
        #region IFilterItemSettings Members

        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            // The cast throws InvalidCastException for any FilterItem that is not a
            // SupportGoogleFilterItem.
            set { _parentItem = (SupportGoogleFilterItem)value; }
        }

        public void LoadSettingsFromItem()
        {
            checkEdit1.EditValue = _parentItem.IsGoogleSupport;
            checkEdit2.EditValue = _parentItem.IsGoogleSentCaptcha;
        }

        public bool SaveSettingsToItem()
        {
            _parentItem.IsGoogleSupport = (bool)checkEdit1.EditValue;
            // With the first box off and the second on, this stores false && … = false, so the
            // captcha flag can never be true without Google support.
            _parentItem.IsGoogleSentCaptcha  = (bool)checkEdit2.EditValue && (bool)checkEdit1.EditValue;
            // Nothing here can be invalid, so saving always reports success.
            return true;
        }

        public void ClearErrors()
        {
        }
        #endregion

        #region Private Methods

        private void CheckEdit1_CheckedChanged(object sender, EventArgs e)
        {
            // The designer also starts checkEdit2 disabled, so this handler is the only place that
            // turns it on.
            checkEdit2.Enabled = checkEdit1.Checked;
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
            this.checkEdit2 = new CheckEdit();
            ((ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            ((ISupportInitialize)(this.checkEdit2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEdit1
            // 
            this.checkEdit1.Location = new Point(3, 3);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Caption = ProxyChecker2StringResources.успешный_запрос_на_google_;
            this.checkEdit1.Size = new Size(226, 19);
            this.checkEdit1.TabIndex = 1;
            this.checkEdit1.CheckedChanged += new EventHandler(this.CheckEdit1_CheckedChanged);
            // 
            // checkEdit2
            // 
            this.checkEdit2.Enabled = false;
            this.checkEdit2.Location = new Point(3, 24);
            this.checkEdit2.Name = "checkEdit2";
            this.checkEdit2.Properties.Caption = ProxyChecker2StringResources.разрешить_ответ_в_виде_каптчи_;
            this.checkEdit2.Size = new Size(226, 19);
            this.checkEdit2.TabIndex = 3;
            // 
            // SupportGoogleSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.checkEdit2);
            this.Controls.Add(this.checkEdit1);
            this.Name = "SupportGoogleSettings";
            this.Size = new Size(339, 203);
            ((ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            ((ISupportInitialize)(this.checkEdit2.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
