/*
 * Gives a SortByNostrictFilterItem a settings panel made of a single explanatory label and no
 * inputs. Loading and clearing errors are no-ops, and saving always succeeds, so this item's
 * settings can never fail validation.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class SortByNoStrictSettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private LabelControl labelControl1;

        public SortByNoStrictSettings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Kept only for the ParentFilterItem getter. The cast in the setter throws
        /// InvalidCastException for any other FilterItem subtype.
        /// </summary>
        SortByNostrictFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (SortByNostrictFilterItem)value; }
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
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new Point(3, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(227, 39);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.делает_правило_нестрогим__при_отс;
            // 
            // SortByNoStrictSettings
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.labelControl1);
            this.Name = "SortByNoStrictSettings";
            this.Size = new Size(321, 77);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
