/*
 * Edits which proxy protocols a ProxyTypeFilterItem accepts, using three check boxes. Once
 * ParentFilterItem is set, the Load handler copies the item's three flags into the boxes.
 * SaveSettingsToItem writes them back only when at least one box is checked. Otherwise it marks
 * the bold heading label through the error provider, leaves the item unchanged and returns false.
 * ClearErrors removes that mark.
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
    public class ProxyTypeSettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private LabelControl labelControl1;
        private LabelControl labelControl2;
        private CheckEdit checkEditHttp;
        private CheckEdit checkEditSocks4;
        private CheckEdit checkEditSocks5;
        private ErrorProvider errorProvider1;

        public ProxyTypeSettings()
        {
            InitializeComponent();
            Load += ProxyTypeSettings_Load;
        }

        void ProxyTypeSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }
        /// <summary>
        /// Holds the item as its concrete type. The setter casts, so passing any other FilterItem
        /// subtype throws InvalidCastException. It must be assigned before Load fires, because
        /// LoadSettingsFromItem dereferences it.
        /// </summary>
        ProxyTypeFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (ProxyTypeFilterItem)value; }
        }

        public void LoadSettingsFromItem()
        {
            checkEditHttp.Checked = _parentItem.IsHttp;
            checkEditSocks4.Checked = _parentItem.IsSocks4;
            checkEditSocks5.Checked = _parentItem.IsSocks5;
        }

        public bool SaveSettingsToItem()
        {
            // The all-unchecked case is rejected before any flag is written, so a failed save
            // never leaves the item partly updated.
            if(!checkEditHttp.Checked && !checkEditSocks4.Checked && !checkEditSocks5.Checked)
            {
                errorProvider1.SetError(labelControl1, Properties.ProxyChecker2StringResources.выберите_хотябы_один_тип);
                return false;
            }
            _parentItem.IsHttp = checkEditHttp.Checked;
            _parentItem.IsSocks4 = checkEditSocks4.Checked;
            _parentItem.IsSocks5 = checkEditSocks5.Checked;
            return true;
        }

        public void ClearErrors()
        {
            errorProvider1.Clear();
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
            this.components = new Container();
            this.labelControl1 = new LabelControl();
            this.labelControl2 = new LabelControl();
            this.checkEditHttp = new CheckEdit();
            this.checkEditSocks4 = new CheckEdit();
            this.checkEditSocks5 = new CheckEdit();
            this.errorProvider1 = new ErrorProvider(this.components);
            ((ISupportInitialize)(this.checkEditHttp.Properties)).BeginInit();
            ((ISupportInitialize)(this.checkEditSocks4.Properties)).BeginInit();
            ((ISupportInitialize)(this.checkEditSocks5.Properties)).BeginInit();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new Point(5, 1);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(76, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.типы_прокси;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = Color.Transparent;
            this.labelControl2.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelControl2.Appearance.Options.UseBackColor = true;
            this.labelControl2.Appearance.Options.UseForeColor = true;
            this.labelControl2.Location = new Point(3, 89);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new Padding(3);
            this.labelControl2.Size = new Size(178, 19);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = Properties.ProxyChecker2StringResources.выберите_желаемые_типы_прокси;
            // 
            // checkEditHttp
            // 
            this.checkEditHttp.Location = new Point(3, 20);
            this.checkEditHttp.Name = "checkEditHttp";
            this.checkEditHttp.Properties.Caption = "http";
            this.checkEditHttp.Size = new Size(93, 19);
            this.checkEditHttp.TabIndex = 3;
            // 
            // checkEditSocks4
            // 
            this.checkEditSocks4.Location = new Point(3, 42);
            this.checkEditSocks4.Name = "checkEditSocks4";
            this.checkEditSocks4.Properties.Caption = "socks4";
            this.checkEditSocks4.Size = new Size(93, 19);
            this.checkEditSocks4.TabIndex = 4;
            // 
            // checkEditSocks5
            // 
            this.checkEditSocks5.Location = new Point(3, 64);
            this.checkEditSocks5.Name = "checkEditSocks5";
            this.checkEditSocks5.Properties.Caption = "socks5";
            this.checkEditSocks5.Size = new Size(93, 19);
            this.checkEditSocks5.TabIndex = 5;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ProxyTypeSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.checkEditSocks5);
            this.Controls.Add(this.checkEditSocks4);
            this.Controls.Add(this.checkEditHttp);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Name = "ProxyTypeSettings";
            this.Size = new Size(237, 142);
            ((ISupportInitialize)(this.checkEditHttp.Properties)).EndInit();
            ((ISupportInitialize)(this.checkEditSocks4.Properties)).EndInit();
            ((ISupportInitialize)(this.checkEditSocks5.Properties)).EndInit();
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
