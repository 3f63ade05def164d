/*
 * A DevExpress user control that keeps a list of DNSBL base names in a read-only, multi-select
 * grid and exposes a per-check timeout from a spin editor. AddBases and RemoveBases update
 * SelectedBases and the grid's backing list together and then refresh the grid. The Add button
 * opens a dialog seeded with the current names and merges back what it returns. The Remove button
 * maps the selected grid rows back to names and passes them to RemoveBases.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ProxyChecker2.Design.Controls.IndControls;
using ProxyChecker2.Design.Dialogs;
using ProxyChecker2.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Controls
{
    public class DnsblSelectorControl : XtraUserControl
    {
        /// <summary>
        /// Backing list bound to the grid; a plain List raises no change events, so every change
        /// must be followed by RefreshDataSource.
        /// </summary>
        private readonly List<DnsblData> _dnsblBasesList;
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private SimpleButton sbAddNewBases;
        private SimpleButton sbRemoveBases;
        private DevExpress.XtraGrid.GridControl gcDnsblBases;
        private GridView gvDnsblBases;
        private GridColumn gcDnsblBaseName;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tSecondRequest;
        private LabelControl labelControl23;
        private LabelControl labelControl22;
        private IndControls.IndSpinEdit teSecondTimeout;
        public List<string> SelectedBases { get; private set; }
        public int Timeout
        {
            get
            {
                // Parses the editor text with Convert.ToInt32, so non-numeric text throws
                // FormatException.
                return Convert.ToInt32(teSecondTimeout.Text);
            }
            set
            {
                teSecondTimeout.Text = value.ToString();
            }
        }
        #region [.ctor().]
        public DnsblSelectorControl()
        {
            InitializeComponent();
            _dnsblBasesList = new List<DnsblData>();
            SelectedBases = new List<string>();
            gcDnsblBases.DataSource = _dnsblBasesList;
            // These settings run after InitializeComponent, so they override the designer's Mask
            // "" and Indeterminate false; the range is 5 to 15 seconds, starting at 5.
            teSecondTimeout.Properties.MinValue = 5;
            teSecondTimeout.Properties.MaxValue = 15;
            teSecondTimeout.Mask = "d";
            teSecondTimeout.Indeterminate = true;
            teSecondTimeout.Text = "5";
        }

        #endregion
        #region [.public methods.]

        public void AddBases(List<string> bases)
        {
            if(bases == null) { return; }
            if(bases.Count == 0) { return; }
            foreach(var item in bases)
            {
                // Skips names already present, so existing ["a"] plus input ["a","b","b"] adds
                // only one "b"; the backing list therefore never holds duplicates.
                if(!SelectedBases.Contains(item))
                {
                    SelectedBases.Add(item);
                    _dnsblBasesList.Add(new DnsblData() { DnsblBaseName = item });
                }
            }
            gcDnsblBases.RefreshDataSource();
        }
        public void RemoveBases(List<string> bases)
        {
            if(bases == null) { return; }
            if(bases.Count == 0) { return; }
            foreach(var item in bases)
            {
                if(SelectedBases.Contains(item))
                {
                    SelectedBases.Remove(item);
                    // Find returns the single row with this name, which the duplicate check in
                    // AddBases guarantees.
                    _dnsblBasesList.Remove(_dnsblBasesList.Find(a => a.DnsblBaseName == item));
                }
            }
            gcDnsblBases.RefreshDataSource();
        }
        public void Clear()
        {
            // Passes a copy because RemoveBases removes from SelectedBases while looping over its
            // argument, which would break enumeration of the same list.
            RemoveBases(new List<string>(SelectedBases));
        }

        #endregion
        #region [.control event.]

        private void SbAddNewBases_Click(object sender, System.EventArgs e)
        {
            DnsblBasesSelectorDialog form = new DnsblBasesSelectorDialog(SelectedBases);
            form.ShowDialog();
            if(form.SelectedBases != null)
            {
                if(form.SelectedBases.Count > 0)
                {
                    AddBases(form.SelectedBases);
                }
            }
            // A form shown with ShowDialog is not disposed on close, so it is disposed here.
            form.Dispose();
        }
        private void SbRemoveBases_Click(object sender, System.EventArgs e)
        {
            int[] selectedRows = gvDnsblBases.GetSelectedRows();
            List<string> selectedBases = new List<string>();
            foreach(int item in selectedRows)
            {
                // Row handles are view positions; this maps each one to its index in the backing
                // list and skips handles with no matching list row.
                int index = gvDnsblBases.GetDataSourceRowIndex(item);
                if(index < 0 || index >= _dnsblBasesList.Count) { continue; }
                selectedBases.Add(_dnsblBasesList[index].DnsblBaseName);
            }
            // Names are gathered first so that removing rows does not shift the indices still
            // being read.
            RemoveBases(selectedBases);
        }

        #endregion
        #region [.Designer code.]
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            this.gcDnsblBases = new DevExpress.XtraGrid.GridControl();
            this.gvDnsblBases = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gcDnsblBaseName = new DevExpress.XtraGrid.Columns.GridColumn();
            tableLayoutPanel2 = new TableLayoutPanel();
            this.sbAddNewBases = new DevExpress.XtraEditors.SimpleButton();
            this.sbRemoveBases = new DevExpress.XtraEditors.SimpleButton();
            tableLayoutPanel3 = new TableLayoutPanel();
            tSecondRequest = new TableLayoutPanel();
            labelControl23 = new LabelControl();
            labelControl22 = new LabelControl();
            teSecondTimeout = new IndSpinEdit();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.gcDnsblBases).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.gvDnsblBases).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tSecondRequest.SuspendLayout();
            this.SuspendLayout();
            // tableLayoutPanel1
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            tableLayoutPanel1.Controls.Add(this.gcDnsblBases, 0, 0);
            tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(383, 208);
            tableLayoutPanel1.TabIndex = 0;
            // gcDnsblBases
            this.gcDnsblBases.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcDnsblBases.Location = new System.Drawing.Point(3, 3);
            this.gcDnsblBases.MainView = this.gvDnsblBases;
            this.gcDnsblBases.Name = "gcDnsblBases";
            this.gcDnsblBases.Size = new System.Drawing.Size(257, 202);
            this.gcDnsblBases.TabIndex = 1;
            this.gcDnsblBases.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvDnsblBases});
            // gvDnsblBases
            this.gvDnsblBases.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gcDnsblBaseName});
            this.gvDnsblBases.GridControl = this.gcDnsblBases;
            this.gvDnsblBases.Name = "gvDnsblBases";
            this.gvDnsblBases.OptionsBehavior.ReadOnly = true;
            this.gvDnsblBases.OptionsSelection.MultiSelect = true;
            this.gvDnsblBases.OptionsView.ShowGroupPanel = false;
            this.gvDnsblBases.OptionsView.ShowIndicator = false;
            this.gvDnsblBases.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // gcDnsblBaseName
            this.gcDnsblBaseName.Caption = ProxyChecker2StringResources.адреса_dnsbl_серверов;
            this.gcDnsblBaseName.FieldName = "DnsblBaseName";
            this.gcDnsblBaseName.Name = "gcDnsblBaseName";
            this.gcDnsblBaseName.OptionsColumn.AllowFocus = false;
            this.gcDnsblBaseName.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.gcDnsblBaseName.Visible = true;
            this.gcDnsblBaseName.VisibleIndex = 0;
            // tableLayoutPanel2
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(this.sbAddNewBases, 0, 0);
            tableLayoutPanel2.Controls.Add(this.sbRemoveBases, 0, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(263, 0);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 3;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(120, 208);
            tableLayoutPanel2.TabIndex = 0;
            // sbAddNewBases
            this.sbAddNewBases.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.sbAddNewBases.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.sbAddNewBases.Appearance.Options.UseFont = true;
            this.sbAddNewBases.Location = new System.Drawing.Point(3, 3);
            this.sbAddNewBases.Name = "sbAddNewBases";
            this.sbAddNewBases.Size = new System.Drawing.Size(114, 23);
            this.sbAddNewBases.TabIndex = 1;
            this.sbAddNewBases.Text = ProxyChecker2StringResources.добавить;
            this.sbAddNewBases.Click += new System.EventHandler(this.SbAddNewBases_Click);
            // sbRemoveBases
            this.sbRemoveBases.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.sbRemoveBases.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.sbRemoveBases.Appearance.Options.UseFont = true;
            this.sbRemoveBases.Location = new System.Drawing.Point(3, 33);
            this.sbRemoveBases.Name = "sbRemoveBases";
            this.sbRemoveBases.Size = new System.Drawing.Size(114, 23);
            this.sbRemoveBases.TabIndex = 2;
            this.sbRemoveBases.Text = ProxyChecker2StringResources.удалить;
            this.sbRemoveBases.Click += new System.EventHandler(this.SbRemoveBases_Click);
            // tableLayoutPanel3
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(tableLayoutPanel1, 0, 0);
            tableLayoutPanel3.Controls.Add(tSecondRequest, 0, 1);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(0, 0);
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle());
            tableLayoutPanel3.Size = new Size(383, 234);
            tableLayoutPanel3.TabIndex = 1;
            // tSecondRequest
            tSecondRequest.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            tSecondRequest.ColumnCount = 3;
            tSecondRequest.ColumnStyles.Add(new ColumnStyle());
            tSecondRequest.ColumnStyles.Add(new ColumnStyle());
            tSecondRequest.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tSecondRequest.Controls.Add(labelControl23, 2, 0);
            tSecondRequest.Controls.Add(labelControl22, 0, 0);
            tSecondRequest.Controls.Add(teSecondTimeout, 1, 0);
            tSecondRequest.Location = new Point(0, 208);
            tSecondRequest.Margin = new Padding(0);
            tSecondRequest.MaximumSize = new Size(0, 26);
            tSecondRequest.MinimumSize = new Size(0, 26);
            tSecondRequest.Name = "tSecondRequest";
            tSecondRequest.RowCount = 1;
            tSecondRequest.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tSecondRequest.Size = new Size(383, 26);
            tSecondRequest.TabIndex = 52;
            // labelControl23
            labelControl23.Anchor = AnchorStyles.Left;
            labelControl23.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            labelControl23.Appearance.ForeColor = Color.FromArgb(32, 31, 53);
            labelControl23.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl23.Appearance.ImageIndex = 9;
            labelControl23.Appearance.Options.UseFont = true;
            labelControl23.Appearance.Options.UseForeColor = true;
            labelControl23.Appearance.Options.UseImageAlign = true;
            labelControl23.Appearance.Options.UseImageIndex = true;
            labelControl23.Location = new Point(220, 6);
            labelControl23.Name = "labelControl23";
            labelControl23.Size = new Size(23, 14);
            labelControl23.TabIndex = 2;
            labelControl23.Text = ProxyChecker2StringResources.сек;
            // labelControl22
            labelControl22.Anchor = AnchorStyles.Left;
            labelControl22.Appearance.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            labelControl22.Appearance.ForeColor = Color.FromArgb(32, 31, 53);
            labelControl22.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            labelControl22.Appearance.ImageIndex = 9;
            labelControl22.Appearance.Options.UseFont = true;
            labelControl22.Appearance.Options.UseForeColor = true;
            labelControl22.Appearance.Options.UseImageAlign = true;
            labelControl22.Appearance.Options.UseImageIndex = true;
            labelControl22.Location = new Point(3, 6);
            labelControl22.Name = "labelControl22";
            labelControl22.Size = new Size(155, 14);
            labelControl22.TabIndex = 0;
            labelControl22.Text = ProxyChecker2StringResources.timeout_каждой_проверки;
            labelControl22.ToolTip = ProxyChecker2StringResources.таймаут_после_первого_запроса_115;
            // teSecondTimeout
            teSecondTimeout.Anchor = AnchorStyles.Left;
            teSecondTimeout.Appearance.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            teSecondTimeout.Appearance.ForeColor = Color.FromArgb(32, 31, 53);
            teSecondTimeout.Appearance.Options.UseFont = true;
            teSecondTimeout.Appearance.Options.UseForeColor = true;
            teSecondTimeout.ControlFont = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            teSecondTimeout.Indeterminate = false;
            teSecondTimeout.LabelText = "<...>";
            teSecondTimeout.Location = new Point(164, 3);
            teSecondTimeout.Margin = new Padding(3, 1, 3, 0);
            teSecondTimeout.Mask = "";
            teSecondTimeout.Name = "teSecondTimeout";
            teSecondTimeout.Size = new Size(50, 21);
            teSecondTimeout.TabIndex = 1;
            // DnsblSelectorControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanel3);
            this.Margin = new Padding(0);
            this.Name = "DnsblSelectorControl";
            this.Size = new Size(383, 234);
            tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.gcDnsblBases).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.gvDnsblBases).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tSecondRequest.ResumeLayout(false);
            tSecondRequest.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Row type for the grid; the column binds to it by the FieldName string "DnsblBaseName",
        /// so renaming the property breaks that binding.
        /// </summary>
        internal class DnsblData
        {
            public string DnsblBaseName { get; set; }
            public DnsblData()
            {
                DnsblBaseName = "";
            }
        }

    }
}
