/*
 * Fills the IFilterItemSettings slot for a SortByLatencyFilterItem, which has no editable options,
 * with two descriptive labels. Loading and clearing errors do nothing, and SaveSettingsToItem
 * always returns true. This lets the surrounding host treat it like any other settings panel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class SortByLatencySettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private LabelControl labelControl1;
        private LabelControl labelControl2;

        public SortByLatencySettings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The setter casts, so assigning a different FilterItem subtype throws
        /// InvalidCastException. The item is stored for the getter but never read here.
        /// </summary>
        SortByLatencyFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (SortByLatencyFilterItem)value; }
        }

        public void LoadSettingsFromItem()
        {
            
        }

        public bool SaveSettingsToItem()
        {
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
            this.labelControl2 = new LabelControl();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new Point(3, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(173, 26);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.сортировка_по_задержке_проксейпо_;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = Color.Transparent;
            this.labelControl2.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelControl2.Appearance.Options.UseBackColor = true;
            this.labelControl2.Appearance.Options.UseForeColor = true;
            this.labelControl2.Location = new Point(3, 35);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new Padding(3);
            this.labelControl2.Size = new Size(183, 32);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = Properties.ProxyChecker2StringResources.вначале_идут_прокси_с_меньшейзаде;
            // 
            // SortByLatencySettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Name = "SortByLatencySettings";
            this.Size = new Size(284, 97);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
