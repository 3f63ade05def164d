using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;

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
            this.imageCollection = new DevExpress.Utils.ImageCollection(this.components);
            this.pictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView= new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colImg = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colText = new DevExpress.XtraGrid.Columns.GridColumn();
            this.imageComboBox = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.linkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.memoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.linkEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // imageCollection
            // 
            this.imageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
            this.imageCollection.Images.SetKeyName(0, "10019_BlueWhiteBall.ico");
            this.imageCollection.Images.SetKeyName(1, "Green-Check-icon.png");
            this.imageCollection.Images.SetKeyName(2, "10043_FireAttention.ico");
            // 
            // pictureEdit
            // 
            this.pictureEdit.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pictureEdit.Location = new System.Drawing.Point(143, 30);
            this.pictureEdit.Name = "pictureBoxSplash";            
            this.pictureEdit.Properties.AllowFocused = false;
            this.pictureEdit.Size = new System.Drawing.Size(206, 100);
            this.pictureEdit.TabIndex = 3;
            this.pictureEdit.EditValue = InstHost.Properties.Resources.WizardLogo;
            this.pictureEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit.Properties.ShowMenu = false;
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.Location = new System.Drawing.Point(0, 0);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "labelCtrl";
            this.gridControl.ViewCollection.AddRange(new BaseView[] { this.gridView });
            this.gridControl.Visible = false;
            this.gridControl.Size = new System.Drawing.Size(493, 220);
            this.gridControl.TabIndex = 4;
            this.gridControl.RepositoryItems.AddRange(new RepositoryItem[] { this.imageComboBox, this.linkEdit, this.memoEdit });

            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colImg, this.colText });
            this.gridView.BorderStyle = BorderStyles.NoBorder;
            this.gridView.GridControl = this.gridControl;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.Images = this.imageCollection;
            this.gridView.Name = "necessarySoft";
            this.gridView.RowCellClick += new RowCellClickEventHandler(GridViewOnRowCellClick);
            this.gridView.OptionsView.AllowHtmlDrawHeaders = true;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowColumnHeaders = false;
            this.gridView.OptionsView.ShowDetailButtons = false;
            this.gridView.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridView.OptionsView.ShowHorzLines = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.OptionsView.ShowPreviewLines = false;
            this.gridView.OptionsView.ShowVertLines = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.ShowButtonMode = ShowButtonModeEnum.Default;
            this.gridView.CustomDrawCell += GridViewCustomDrawCell;
            this.gridView.CustomRowCellEdit += View_CustomRowCellEdit;
            // 
            // imageComboBox
            // 
            this.imageComboBox.AutoHeight = false;
            this.imageComboBox.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            this.imageComboBox.SmallImages = this.imageCollection;
            this.imageComboBox.AllowFocused = false;
            this.imageComboBox.Name = "imageComboBox";
            this.imageComboBox.Items.AddRange(new ImageComboBoxItem[]{new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "link", -1), 
                new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "0", 0), 
                new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "1", 1),
                new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "2", 2)});

            this.memoEdit.Name = "memoEdit";

            this.linkEdit.Name = "linkEdit";
            this.linkEdit.SingleClick = true;
            this.linkEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;

            // 
            // colImg
            // 
            this.colImg.FieldName = "Image";
            this.colImg.MaxWidth = 24;
            this.colImg.MinWidth = 24;
            this.colImg.Name = "colImg";
            this.colImg.Visible = true;
            this.colImg.VisibleIndex = 0;
            this.colImg.Width = 24;
            this.colImg.OptionsColumn.AllowEdit = false;
            this.colImg.OptionsColumn.AllowFocus = false;
            this.colImg.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colImg.OptionsColumn.AllowIncrementalSearch = false;
            this.colImg.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colImg.OptionsColumn.AllowMove = false;
            this.colImg.OptionsColumn.AllowShowHide = false;
            this.colImg.OptionsColumn.ReadOnly = true;
            this.colImg.OptionsColumn.ShowCaption = false;
            this.colImg.OptionsColumn.ShowInCustomizationForm = false;
            this.colImg.OptionsColumn.ShowInExpressionEditor = false;
            this.colImg.ColumnEdit = this.imageComboBox; 
            this.colImg.AppearanceCell.Options.UseTextOptions = true;
            this.colImg.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            // 
            // colText
            // 
            this.colText.Caption = "Text";
            this.colText.FieldName = "Text";
            this.colText.Name = "colText";
            this.colText.Visible = true;
            this.colText.VisibleIndex = 1;
            this.colText.OptionsColumn.AllowEdit = false;
            this.colText.OptionsColumn.AllowFocus = false;
            this.colText.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
            this.colText.OptionsColumn.AllowIncrementalSearch = false;
            this.colText.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colText.OptionsColumn.AllowMove = false;
            this.colText.OptionsColumn.AllowShowHide = false;
            this.colText.OptionsColumn.AllowSize = false;
            this.colText.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colText.OptionsColumn.ReadOnly = true;
            this.colText.OptionsColumn.ShowCaption = false;
            this.colText.UnboundType = DevExpress.Data.UnboundColumnType.String;
            this.colText.ColumnEdit = this.memoEdit;
            // 
            // RequirementsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureEdit);
            this.Controls.Add(this.gridControl);
            this.Name = "RequirementsControl";
            this.Size = new System.Drawing.Size(493, 220);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.linkEdit)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.PictureEdit pictureEdit;
        private GridControl gridControl;
        private GridView gridView;
        private ImageCollection imageCollection;
        private GridColumn colImg, colText;
        private RepositoryItemImageComboBox imageComboBox;
        private RepositoryItemHyperLinkEdit linkEdit;
        private RepositoryItemMemoEdit memoEdit;

    }
}
