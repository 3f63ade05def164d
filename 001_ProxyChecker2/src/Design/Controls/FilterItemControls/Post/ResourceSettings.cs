/*
 * Edits the source address kept in a ResourceFilterItem's ParentResource through one text box. The
 * Load handler fills the box from the item. SaveSettingsToItem validates the text and writes it
 * back, then shows or clears a DevExpress error icon on the box depending on the outcome.
 * ClearErrors removes the icon without touching the item.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using ProxyChecker2.Filters;
using ProxyChecker2.Filters.Post;

namespace ProxyChecker2.Design.Controls.FilterItemControls.Post
{
    public class ResourceSettings : XtraUserControl, IFilterItemSettings
    {
        private IContainer components;
        private LabelControl labelControl2;
        private TableLayoutPanel tableLayoutPanel1;
        private LabelControl labelControl1;
        private TextEdit textEdit1;
        private DXErrorProvider dxErrorProvider1;

        /// <summary>
        /// Set through ParentFilterItem, whose cast throws InvalidCastException for any
        /// non-ResourceFilterItem. It must be set before Load fires.
        /// </summary>
        ResourceFilterItem _parentItem;
        public FilterItem ParentFilterItem
        {
            get { return _parentItem; }
            set { _parentItem = (ResourceFilterItem)value; }
        }

        public ResourceSettings()
        {
            InitializeComponent();
            Load += LabelSettings_Load;
        }

        void LabelSettings_Load(object sender, EventArgs e)
        {
            LoadSettingsFromItem();
        }

        public void LoadSettingsFromItem()
        {
            textEdit1.Text = _parentItem.ParentResource;
        }

        public bool SaveSettingsToItem()
        {
            bool ok = true;
            // An empty box only marks failure here; the assignment below still runs.
            if (textEdit1.Text == "")
            {
                ok = false;
            }
            try
            {
                // The stored text is trimmed, so "  a  " is saved as "a". Any exception from the
                // ParentResource setter is caught and reported as the same error as an empty box.
                _parentItem.ParentResource = textEdit1.Text.Trim();
            }
            catch 
            {
                ok = false;
            }

            if (!ok)
            {
                dxErrorProvider1.SetError(textEdit1, Properties.ProxyChecker2StringResources.введите_адрес_источника);
            }
            else
            {
                // On success the icon is cleared here, so an earlier error disappears as soon as a
                // valid value is saved.
                dxErrorProvider1.ClearErrors();
            }

            return ok;
        }

        public void ClearErrors()
        {
            dxErrorProvider1.ClearErrors();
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
            this.labelControl2 = new LabelControl();
            this.textEdit1 = new TextEdit();
            this.labelControl1 = new LabelControl();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.dxErrorProvider1 = new DXErrorProvider(this.components);
            ((ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.dxErrorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.BackColor = Color.Transparent;
            this.labelControl2.Appearance.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelControl2.BorderStyle = BorderStyles.Default;
            this.tableLayoutPanel1.SetColumnSpan(this.labelControl2, 2);
            this.labelControl2.Location = new Point(3, 33);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new Padding(3);
            this.labelControl2.Size = new Size(159, 19);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = Properties.ProxyChecker2StringResources.адреспуть_источника_прокси;
            // 
            // textEdit1
            // 
            this.textEdit1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.textEdit1.Location = new Point(61, 5);
            this.textEdit1.Name = "textEdit1";
            this.textEdit1.Size = new Size(216, 20);
            this.textEdit1.TabIndex = 4;
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = AnchorStyles.Left;
            this.labelControl1.Location = new Point(3, 8);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(52, 13);
            this.labelControl1.TabIndex = 3;
            this.labelControl1.Text = Properties.ProxyChecker2StringResources.источник80f3dfc0_d5ea_409b_af5f_bfe49fbf6121;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelControl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelControl2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textEdit1, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(280, 192);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // dxErrorProvider1
            // 
            this.dxErrorProvider1.ContainerControl = this;
            // 
            // ResourceSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ResourceSettings";
            this.Size = new Size(280, 192);
            ((ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.dxErrorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
