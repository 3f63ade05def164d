namespace InstHost
{
    partial class RequirementsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequirementsControl));
            this.pbLoading = new DevExpress.XtraEditors.PictureEdit();
            this.dgGrid = new DevExpress.XtraGrid.GridControl();
            this.dgView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gclImg = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gclCaption = new DevExpress.XtraGrid.Columns.GridColumn();
            this.reposImageEditors = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.reposHyperLinkEditors = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.reposMemoEditors = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.dgImages = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposImageEditors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposHyperLinkEditors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposMemoEditors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgImages)).BeginInit();
            this.SuspendLayout();
            // 
            // pbLoading
            // 
            this.pbLoading.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pbLoading.EditValue = global::InstHost.Properties.Resources.Loading_Big;
            this.pbLoading.Location = new System.Drawing.Point(143, 30);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Properties.AllowFocused = false;
            this.pbLoading.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pbLoading.Properties.ShowMenu = false;
            this.pbLoading.Size = new System.Drawing.Size(206, 100);
            this.pbLoading.TabIndex = 3;
            // 
            // dgGrid
            // 
            this.dgGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgGrid.Location = new System.Drawing.Point(0, 0);
            this.dgGrid.MainView = this.dgView;
            this.dgGrid.Name = "dgGrid";
            this.dgGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.reposImageEditors,
            this.reposHyperLinkEditors,
            this.reposMemoEditors});
            this.dgGrid.Size = new System.Drawing.Size(493, 220);
            this.dgGrid.TabIndex = 4;
            this.dgGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.dgView});
            this.dgGrid.Visible = false;
            // 
            // dgView
            // 
            this.dgView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dgView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gclImg,
            this.gclCaption});
            this.dgView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.dgView.GridControl = this.dgGrid;
            this.dgView.Images = this.dgImages;
            this.dgView.Name = "dgView";
            this.dgView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.dgView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.dgView.OptionsView.AllowHtmlDrawHeaders = true;
            this.dgView.OptionsView.RowAutoHeight = true;
            this.dgView.OptionsView.ShowColumnHeaders = false;
            this.dgView.OptionsView.ShowDetailButtons = false;
            this.dgView.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.dgView.OptionsView.ShowGroupPanel = false;
            this.dgView.OptionsView.ShowHorzLines = false;
            this.dgView.OptionsView.ShowIndicator = false;
            this.dgView.OptionsView.ShowPreviewLines = false;
            this.dgView.OptionsView.ShowVertLines = false;
            this.dgView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.Default;
            this.dgView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.dgView_CustomRowCellEdit);
            this.dgView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.dgView_CustomDrawCell);
            this.dgView.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.dgView_RowCellClick);
            // 
            // gclImg
            // 
            this.gclImg.AppearanceCell.Options.UseTextOptions = true;
            this.gclImg.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.gclImg.ColumnEdit = this.reposImageEditors;
            this.gclImg.FieldName = "Image";
            this.gclImg.MaxWidth = 24;
            this.gclImg.MinWidth = 24;
            this.gclImg.Name = "gclImg";
            this.gclImg.OptionsColumn.AllowEdit = false;
            this.gclImg.OptionsColumn.AllowFocus = false;
            this.gclImg.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.gclImg.OptionsColumn.AllowIncrementalSearch = false;
            this.gclImg.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.gclImg.OptionsColumn.AllowMove = false;
            this.gclImg.OptionsColumn.AllowShowHide = false;
            this.gclImg.OptionsColumn.ReadOnly = true;
            this.gclImg.OptionsColumn.ShowCaption = false;
            this.gclImg.OptionsColumn.ShowInCustomizationForm = false;
            this.gclImg.OptionsColumn.ShowInExpressionEditor = false;
            this.gclImg.Visible = true;
            this.gclImg.VisibleIndex = 0;
            this.gclImg.Width = 24;
            // 
            // gclCaption
            // 
            this.gclCaption.Caption = "Text";
            this.gclCaption.ColumnEdit = this.reposMemoEditors;
            this.gclCaption.FieldName = "Text";
            this.gclCaption.Name = "gclCaption";
            this.gclCaption.OptionsColumn.AllowEdit = false;
            this.gclCaption.OptionsColumn.AllowFocus = false;
            this.gclCaption.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.gclCaption.OptionsColumn.AllowIncrementalSearch = false;
            this.gclCaption.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.gclCaption.OptionsColumn.AllowMove = false;
            this.gclCaption.OptionsColumn.AllowShowHide = false;
            this.gclCaption.OptionsColumn.AllowSize = false;
            this.gclCaption.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.gclCaption.OptionsColumn.ReadOnly = true;
            this.gclCaption.OptionsColumn.ShowCaption = false;
            this.gclCaption.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.gclCaption.Visible = true;
            this.gclCaption.VisibleIndex = 1;
            // 
            // reposImageEditors
            // 
            this.reposImageEditors.AllowFocused = false;
            this.reposImageEditors.AutoHeight = false;
            this.reposImageEditors.Name = "reposImageEditors";
            this.reposImageEditors.SmallImages = this.dgImages;
            this.reposImageEditors.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.reposImageEditors.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "none", -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "0", 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "1", 1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "2", 2)});
            // 
            // reposHyperLinkEditors
            // 
            this.reposHyperLinkEditors.Name = "reposHyperLinkEditors";
            this.reposHyperLinkEditors.SingleClick = true;
            this.reposHyperLinkEditors.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            // 
            // reposMemoEditors
            // 
            this.reposMemoEditors.Name = "reposMemoEditors";
            // 
            // dgImages
            // 
            this.dgImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("dgImages.ImageStream")));
            this.dgImages.Images.SetKeyName(0, "err.png");
            this.dgImages.Images.SetKeyName(1, "attention.png");
            this.dgImages.Images.SetKeyName(2, "img2.png");
            // 
            // RequirementsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pbLoading);
            this.Controls.Add(this.dgGrid);
            this.Name = "RequirementsControl";
            this.Size = new System.Drawing.Size(493, 220);
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposImageEditors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposHyperLinkEditors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reposMemoEditors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgImages)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.PictureEdit pbLoading;
        private DevExpress.XtraGrid.GridControl dgGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView dgView;
        private DevExpress.XtraGrid.Columns.GridColumn gclCaption;
        private DevExpress.XtraGrid.Columns.GridColumn gclImg;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox reposImageEditors;
        private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit reposHyperLinkEditors;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit reposMemoEditors;
        private DevExpress.Utils.ImageCollection dgImages;
    }
}
