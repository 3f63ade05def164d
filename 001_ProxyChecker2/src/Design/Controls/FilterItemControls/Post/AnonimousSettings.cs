/*
 * Binds one checkbox to the IsSupport flag of an AnonimousFilterItem. The Load event copies the
 * flag into the checkbox, and SaveSettingsToItem writes the checked state back and always reports
 * success. ParentFilterItem must be assigned before the control loads, because loading reads
 * through it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;
using ProxyChecker2.Properties;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class AnonimousSettings : XtraUserControl, IFilterItemSettings
    {
        private AnonimousFilterItem _parentItem;

        private IContainer components;
        private CheckEdit checkEdit1;
        private LabelControl labelControl1;

        public AnonimousSettings()
        {
            InitializeComponent();
            Load += AnonimousSettings_Load;
        }

        private void AnonimousSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }

        public FilterItem ParentFilterItem
        {
            get => _parentItem;
            // The cast throws InvalidCastException for any other FilterItem type, so only
            // AnonimousFilterItem, or null, can be assigned here.
            set => _parentItem = (AnonimousFilterItem)value;
        }

        public void LoadSettingsFromItem()
        {
            checkEdit1.EditValue = _parentItem.IsSupport;
        }

        public bool SaveSettingsToItem()
        {
            _parentItem.IsSupport =(bool) checkEdit1.EditValue;
            // Returning true means this control never blocks a save.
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
            checkEdit1 = new CheckEdit();
            labelControl1 = new LabelControl();
            ((ISupportInitialize) checkEdit1.Properties).BeginInit();
            SuspendLayout();

            checkEdit1.Location = new Point(3, 3);
            checkEdit1.Name = "checkEdit1";
            checkEdit1.Properties.Caption = ProxyChecker2StringResources.анонимность;
            checkEdit1.Size = new Size(93, 19);
            checkEdit1.TabIndex = 0;

            labelControl1.Appearance.BackColor = Color.Transparent;
            labelControl1.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            labelControl1.Appearance.Options.UseBackColor = true;
            labelControl1.Appearance.Options.UseForeColor = true;
            labelControl1.Location = new Point(5, 27);
            labelControl1.Name = "labelControl1";
            labelControl1.Padding = new Padding(3);
            labelControl1.Size = new Size(197, 71);
            labelControl1.TabIndex = 2;
            labelControl1.Text = ProxyChecker2StringResources.должен_ли_прокси_быть_анонимныман;

            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(labelControl1);
            Controls.Add(checkEdit1);
            Name = "AnonimousSettings";
            Size = new Size(242, 140);
            ((ISupportInitialize) checkEdit1.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
