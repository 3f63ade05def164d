namespace ProxyChecker2.Design.Controls
{
    partial class RulesControl
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraGrid.GridLevelNode gridLevelNode3 = new DevExpress.XtraGrid.GridLevelNode();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSummary = new DevExpress.XtraGrid.Columns.GridColumn();
            this.filtersGrid = new DevExpress.XtraGrid.GridControl();
            this.filterManagerBindingSource = new System.Windows.Forms.BindingSource();
            this.filtersGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colItemsToString = new DevExpress.XtraGrid.Columns.GridColumn();
            this.layoutView1 = new DevExpress.XtraGrid.Views.Layout.LayoutView();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.groupFilters = new DevExpress.XtraEditors.GroupControl();
            this.groupElements = new DevExpress.XtraEditors.GroupControl();
            this.availableItemsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gcSettings = new DevExpress.XtraEditors.GroupControl();
            this.settingsPanelHL = new DevExpress.XtraEditors.PanelControl();
            this.settingsPanel = new DevExpress.XtraEditors.PanelControl();
            this.gcConstruct = new DevExpress.XtraEditors.GroupControl();
            this.constructPanelHL = new DevExpress.XtraEditors.PanelControl();
            this.constructPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.toolTipController = new DevExpress.Utils.ToolTipController();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filtersGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterManagerBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filtersGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupFilters)).BeginInit();
            this.groupFilters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupElements)).BeginInit();
            this.groupElements.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcSettings)).BeginInit();
            this.gcSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.settingsPanelHL)).BeginInit();
            this.settingsPanelHL.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.settingsPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcConstruct)).BeginInit();
            this.gcConstruct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.constructPanelHL)).BeginInit();
            this.constructPanelHL.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridView1
            // 
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName1,
            this.colSummary});
            this.gridView1.DetailTabHeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Top;
            this.gridView1.GridControl = this.filtersGrid;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsView.RowAutoHeight = true;
            this.gridView1.OptionsView.ShowColumnHeaders = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // colName1
            // 
            this.colName1.FieldName = "Name";
            this.colName1.MinWidth = 100;
            this.colName1.Name = "colName1";
            this.colName1.OptionsColumn.AllowEdit = false;
            this.colName1.OptionsColumn.AllowFocus = false;
            this.colName1.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colName1.OptionsColumn.AllowIncrementalSearch = false;
            this.colName1.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colName1.OptionsColumn.FixedWidth = true;
            this.colName1.OptionsColumn.ReadOnly = true;
            this.colName1.OptionsColumn.ShowCaption = false;
            this.colName1.OptionsColumn.ShowInCustomizationForm = false;
            this.colName1.OptionsColumn.TabStop = false;
            this.colName1.Visible = true;
            this.colName1.VisibleIndex = 0;
            this.colName1.Width = 100;
            // 
            // colSummary
            // 
            this.colSummary.FieldName = "Summary";
            this.colSummary.Name = "colSummary";
            this.colSummary.OptionsColumn.AllowEdit = false;
            this.colSummary.OptionsColumn.AllowFocus = false;
            this.colSummary.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colSummary.OptionsColumn.AllowIncrementalSearch = false;
            this.colSummary.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colSummary.OptionsColumn.ReadOnly = true;
            this.colSummary.OptionsColumn.ShowCaption = false;
            this.colSummary.OptionsColumn.ShowInCustomizationForm = false;
            this.colSummary.OptionsColumn.TabStop = false;
            this.colSummary.Visible = true;
            this.colSummary.VisibleIndex = 1;
            // 
            // filtersGrid
            // 
            this.filtersGrid.DataMember = "Filters";
            this.filtersGrid.DataSource = this.filterManagerBindingSource;
            this.filtersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            gridLevelNode3.LevelTemplate = this.gridView1;
            gridLevelNode3.RelationName = "Items";
            this.filtersGrid.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode3});
            this.filtersGrid.Location = new System.Drawing.Point(2, 24);
            this.filtersGrid.MainView = this.filtersGridView;
            this.filtersGrid.Name = "filtersGrid";
            this.filtersGrid.Size = new System.Drawing.Size(794, 192);
            this.filtersGrid.TabIndex = 0;
            this.filtersGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.filtersGridView,
            this.layoutView1,
            this.gridView1});
            // 
            // filterManagerBindingSource
            // 
            this.filterManagerBindingSource.DataSource = typeof(ProxyChecker2.Filters.FilterManager);
            // 
            // filtersGridView
            // 
            this.filtersGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colItemsToString});
            this.filtersGridView.GridControl = this.filtersGrid;
            this.filtersGridView.Name = "filtersGridView";
            this.filtersGridView.OptionsDetail.AllowZoomDetail = false;
            this.filtersGridView.OptionsDetail.ShowDetailTabs = false;
            this.filtersGridView.OptionsView.ShowGroupPanel = false;
            this.filtersGridView.OptionsView.ShowVertLines = false;
            // 
            // colName
            // 
            this.colName.Caption = ProxyChecker2.Properties.ProxyChecker2StringResources.имя;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsColumn.AllowFocus = false;
            this.colName.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colName.OptionsColumn.AllowIncrementalSearch = false;
            this.colName.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colName.OptionsColumn.AllowMove = false;
            this.colName.OptionsColumn.AllowShowHide = false;
            this.colName.OptionsFilter.AllowAutoFilter = false;
            this.colName.OptionsFilter.AllowFilter = false;
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 394;
            // 
            // colItemsToString
            // 
            this.colItemsToString.Caption = ProxyChecker2.Properties.ProxyChecker2StringResources.компоненты;
            this.colItemsToString.FieldName = "ItemsToString";
            this.colItemsToString.Name = "colItemsToString";
            this.colItemsToString.OptionsColumn.AllowEdit = false;
            this.colItemsToString.OptionsColumn.AllowFocus = false;
            this.colItemsToString.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colItemsToString.OptionsColumn.AllowIncrementalSearch = false;
            this.colItemsToString.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colItemsToString.OptionsColumn.AllowMove = false;
            this.colItemsToString.OptionsColumn.AllowShowHide = false;
            this.colItemsToString.OptionsColumn.ReadOnly = true;
            this.colItemsToString.OptionsFilter.AllowAutoFilter = false;
            this.colItemsToString.OptionsFilter.AllowFilter = false;
            this.colItemsToString.Visible = true;
            this.colItemsToString.VisibleIndex = 1;
            this.colItemsToString.Width = 414;
            // 
            // layoutView1
            // 
            this.layoutView1.GridControl = this.filtersGrid;
            this.layoutView1.Name = "layoutView1";
            this.layoutView1.TemplateCard = null;
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.tableLayoutPanel2);
            this.splitContainerControl1.Panel1.MinSize = 150;
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.groupFilters);
            this.splitContainerControl1.Panel2.MinSize = 100;
            this.splitContainerControl1.Panel2.Padding = new System.Windows.Forms.Padding(1);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(800, 567);
            this.splitContainerControl1.SplitterPosition = 341;
            this.splitContainerControl1.TabIndex = 0;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // groupFilters
            // 
            this.groupFilters.CaptionImage = ProxyChecker2.Properties.Resources.FilterControl_FiltersList_title;
            this.groupFilters.Controls.Add(this.filtersGrid);
            this.groupFilters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupFilters.Location = new System.Drawing.Point(1, 1);
            this.groupFilters.Margin = new System.Windows.Forms.Padding(1);
            this.groupFilters.Name = "groupFilters";
            this.groupFilters.Size = new System.Drawing.Size(798, 218);
            this.groupFilters.TabIndex = 2;
            this.groupFilters.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.список_фильтров;
            // 
            // groupElements
            // 
            this.groupElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupElements.CaptionImage = ProxyChecker2.Properties.Resources.FilterControl_ItemsList_title;
            this.groupElements.Controls.Add(this.availableItemsPanel);
            this.groupElements.Location = new System.Drawing.Point(1, 1);
            this.groupElements.Margin = new System.Windows.Forms.Padding(1);
            this.groupElements.Name = "groupElements";
            this.groupElements.Size = new System.Drawing.Size(798, 186);
            this.groupElements.TabIndex = 9;
            this.groupElements.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.доступные_компоненты_для_фильтра;
            this.toolTipController.SetToolTip(this.groupElements, ProxyChecker2.Properties.ProxyChecker2StringResources.перетащите_компонент_на_панель_сб);
            // 
            // availableItemsPanel
            // 
            this.availableItemsPanel.AllowDrop = true;
            this.availableItemsPanel.AutoScroll = true;
            this.availableItemsPanel.BackColor = System.Drawing.Color.Transparent;
            this.availableItemsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.availableItemsPanel.Location = new System.Drawing.Point(2, 24);
            this.availableItemsPanel.Name = "availableItemsPanel";
            this.availableItemsPanel.Size = new System.Drawing.Size(794, 160);
            this.availableItemsPanel.TabIndex = 0;
            this.toolTipController.SetToolTip(this.availableItemsPanel, ProxyChecker2.Properties.ProxyChecker2StringResources.перетащите_компоненты_на_панель_с);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.gcSettings, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.gcConstruct, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 188);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(800, 153);
            this.tableLayoutPanel1.TabIndex = 8;
            // 
            // gcSettings
            // 
            this.gcSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gcSettings.CaptionImage = ProxyChecker2.Properties.Resources.FilterControl_SettingsPanel_title;
            this.gcSettings.Controls.Add(this.settingsPanelHL);
            this.gcSettings.Location = new System.Drawing.Point(401, 1);
            this.gcSettings.Margin = new System.Windows.Forms.Padding(1);
            this.gcSettings.Name = "gcSettings";
            this.gcSettings.Size = new System.Drawing.Size(398, 151);
            this.gcSettings.TabIndex = 0;
            this.gcSettings.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.свойства_компонента;
            // 
            // settingsPanelHL
            // 
            this.settingsPanelHL.Appearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.settingsPanelHL.Appearance.Options.UseBorderColor = true;
            this.settingsPanelHL.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.settingsPanelHL.Controls.Add(this.settingsPanel);
            this.settingsPanelHL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsPanelHL.Location = new System.Drawing.Point(2, 24);
            this.settingsPanelHL.Name = "settingsPanelHL";
            this.settingsPanelHL.Padding = new System.Windows.Forms.Padding(3);
            this.settingsPanelHL.Size = new System.Drawing.Size(394, 125);
            this.settingsPanelHL.TabIndex = 0;
            // 
            // settingsPanel
            // 
            this.settingsPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.settingsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsPanel.Location = new System.Drawing.Point(5, 5);
            this.settingsPanel.Name = "settingsPanel";
            this.settingsPanel.Size = new System.Drawing.Size(384, 115);
            this.settingsPanel.TabIndex = 0;
            this.toolTipController.SetToolTip(this.settingsPanel, ProxyChecker2.Properties.ProxyChecker2StringResources.здесь_отображаются_свойства_выбра);
            // 
            // gcConstruct
            // 
            this.gcConstruct.CaptionImage = ProxyChecker2.Properties.Resources.FilterControl_ConstructPanel_title;
            this.gcConstruct.Controls.Add(this.constructPanelHL);
            this.gcConstruct.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcConstruct.Location = new System.Drawing.Point(1, 1);
            this.gcConstruct.Margin = new System.Windows.Forms.Padding(1);
            this.gcConstruct.Name = "gcConstruct";
            this.gcConstruct.Size = new System.Drawing.Size(398, 151);
            this.gcConstruct.TabIndex = 0;
            this.gcConstruct.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.панель_сборки;
            this.toolTipController.SetToolTip(this.gcConstruct, ProxyChecker2.Properties.ProxyChecker2StringResources.перетащите_сюда_доступные_компоне);
            // 
            // constructPanelHL
            // 
            this.constructPanelHL.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.constructPanelHL.Appearance.BorderColor = System.Drawing.Color.DarkOrange;
            this.constructPanelHL.Appearance.Options.UseBackColor = true;
            this.constructPanelHL.Appearance.Options.UseBorderColor = true;
            this.constructPanelHL.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.constructPanelHL.Controls.Add(this.constructPanel);
            this.constructPanelHL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.constructPanelHL.Location = new System.Drawing.Point(2, 24);
            this.constructPanelHL.Name = "constructPanelHL";
            this.constructPanelHL.Padding = new System.Windows.Forms.Padding(3);
            this.constructPanelHL.Size = new System.Drawing.Size(394, 125);
            this.constructPanelHL.TabIndex = 5;
            // 
            // constructPanel
            // 
            this.constructPanel.AllowDrop = true;
            this.constructPanel.AutoScroll = true;
            this.constructPanel.BackColor = System.Drawing.Color.Transparent;
            this.constructPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.constructPanel.Location = new System.Drawing.Point(5, 5);
            this.constructPanel.Margin = new System.Windows.Forms.Padding(0);
            this.constructPanel.Name = "constructPanel";
            this.constructPanel.Size = new System.Drawing.Size(384, 115);
            this.constructPanel.TabIndex = 0;
            this.toolTipController.SetToolTip(this.constructPanel, ProxyChecker2.Properties.ProxyChecker2StringResources.перетащите_сюда_доступные_компоне);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.groupElements, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(800, 341);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // RulesControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainerControl1);
            this.Name = "RulesControl";
            this.Size = new System.Drawing.Size(800, 567);
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filtersGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterManagerBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filtersGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupFilters)).EndInit();
            this.groupFilters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupElements)).EndInit();
            this.groupElements.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcSettings)).EndInit();
            this.gcSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.settingsPanelHL)).EndInit();
            this.settingsPanelHL.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.settingsPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcConstruct)).EndInit();
            this.gcConstruct.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.constructPanelHL)).EndInit();
            this.constructPanelHL.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.GroupControl groupFilters;
        private DevExpress.XtraEditors.GroupControl groupElements;
        private System.Windows.Forms.FlowLayoutPanel availableItemsPanel;
        private System.Windows.Forms.FlowLayoutPanel constructPanel;
        private DevExpress.XtraGrid.GridControl filtersGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView filtersGridView;
        private DevExpress.XtraEditors.PanelControl settingsPanelHL;
        private DevExpress.Utils.ToolTipController toolTipController;
        private DevExpress.XtraEditors.PanelControl settingsPanel;
        private System.Windows.Forms.BindingSource filterManagerBindingSource;
        private DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colItemsToString;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.GroupControl gcSettings;
        private DevExpress.XtraEditors.GroupControl gcConstruct;
        private DevExpress.XtraEditors.PanelControl constructPanelHL;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn colName1;
        private DevExpress.XtraGrid.Columns.GridColumn colSummary;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
