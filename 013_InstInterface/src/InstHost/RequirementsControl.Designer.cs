namespace InstHost
{
	partial class RequirementsControl
	{
		private System.ComponentModel.IContainer components;

		private DevExpress.Utils.ImageCollection imageCollection;

		private DevExpress.XtraEditors.PictureEdit pictureEditStatus;

		private DevExpress.XtraGrid.GridControl gridControlSoft;

		private DevExpress.XtraGrid.Views.Grid.GridView gridViewSoft;

		private DevExpress.XtraGrid.Columns.GridColumn gridColumnImage;

		private DevExpress.XtraGrid.Columns.GridColumn gridColumnText;

		private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemImageComboBox1;

		private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit1;

		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;

		protected override void Dispose(bool disposing)
		{
			bool flag = disposing;
			if (flag)
			{
				bool flag2 = this.components != null;
				if (flag2)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RequirementsControl));
			this.imageCollection = new DevExpress.Utils.ImageCollection(this.components);
			this.pictureEditStatus = new DevExpress.XtraEditors.PictureEdit();
			this.gridControlSoft = new DevExpress.XtraGrid.GridControl();
			this.gridViewSoft = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridColumnImage = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemImageComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
			this.gridColumnText = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.repositoryItemHyperLinkEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
			((System.ComponentModel.ISupportInitialize)this.imageCollection).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureEditStatus.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.gridControlSoft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.gridViewSoft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemImageComboBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemMemoEdit1).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemHyperLinkEdit1).BeginInit();
			base.SuspendLayout();
			this.imageCollection.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject(hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(2718));
			this.imageCollection.Images.SetKeyName(0, hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(2764));
			this.imageCollection.Images.SetKeyName(1, hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(2792));
			this.imageCollection.Images.SetKeyName(2, hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(2816));
			this.pictureEditStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top);
			this.pictureEditStatus.EditValue = Properties.Resources.Bg;
			this.pictureEditStatus.Location = new System.Drawing.Point(143, 30);
			this.pictureEditStatus.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6260);
			this.pictureEditStatus.Properties.AllowFocused = false;
			this.pictureEditStatus.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pictureEditStatus.Properties.ShowMenu = false;
			this.pictureEditStatus.Size = new System.Drawing.Size(206, 100);
			this.pictureEditStatus.TabIndex = 3;
			this.gridControlSoft.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControlSoft.Location = new System.Drawing.Point(0, 0);
			this.gridControlSoft.MainView = this.gridViewSoft;
			this.gridControlSoft.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6286);
			this.gridControlSoft.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { this.repositoryItemImageComboBox1, this.repositoryItemHyperLinkEdit1, this.repositoryItemMemoEdit1 });
			this.gridControlSoft.Size = new System.Drawing.Size(493, 220);
			this.gridControlSoft.TabIndex = 4;
			this.gridControlSoft.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewSoft });
			this.gridControlSoft.Visible = false;
			this.gridViewSoft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridViewSoft.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.gridColumnImage, this.gridColumnText });
			this.gridViewSoft.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridViewSoft.GridControl = this.gridControlSoft;
			this.gridViewSoft.Images = this.imageCollection;
			this.gridViewSoft.Name = "gridViewSoft";
			this.gridViewSoft.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridViewSoft.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.gridViewSoft.OptionsView.AllowHtmlDrawHeaders = true;
			this.gridViewSoft.OptionsView.RowAutoHeight = true;
			this.gridViewSoft.OptionsView.ShowColumnHeaders = false;
			this.gridViewSoft.OptionsView.ShowDetailButtons = false;
			this.gridViewSoft.OptionsView.ShowGroupExpandCollapseButtons = false;
			this.gridViewSoft.OptionsView.ShowGroupPanel = false;
			this.gridViewSoft.OptionsView.ShowHorzLines = false;
			this.gridViewSoft.OptionsView.ShowIndicator = false;
			this.gridViewSoft.OptionsView.ShowPreviewLines = false;
			this.gridViewSoft.OptionsView.ShowVertLines = false;
			this.gridViewSoft.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			this.gridViewSoft.RowCellClick += new DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler(this.GridViewSoftware_RowCellClick);
			this.gridViewSoft.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GridViewSoftware_CustomDrawCell);
			this.gridViewSoft.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.GridViewSoftware_CustomRowCellEdit);
			this.gridColumnImage.AppearanceCell.Options.UseTextOptions = true;
			this.gridColumnImage.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.gridColumnImage.ColumnEdit = this.repositoryItemImageComboBox1;
			this.gridColumnImage.FieldName = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6182);
			this.gridColumnImage.MaxWidth = 24;
			this.gridColumnImage.MinWidth = 24;
			this.gridColumnImage.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6332);
			this.gridColumnImage.OptionsColumn.AllowEdit = false;
			this.gridColumnImage.OptionsColumn.AllowFocus = false;
			this.gridColumnImage.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			this.gridColumnImage.OptionsColumn.AllowIncrementalSearch = false;
			this.gridColumnImage.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
			this.gridColumnImage.OptionsColumn.AllowMove = false;
			this.gridColumnImage.OptionsColumn.AllowShowHide = false;
			this.gridColumnImage.OptionsColumn.ReadOnly = true;
			this.gridColumnImage.OptionsColumn.ShowCaption = false;
			this.gridColumnImage.OptionsColumn.ShowInCustomizationForm = false;
			this.gridColumnImage.OptionsColumn.ShowInExpressionEditor = false;
			this.gridColumnImage.Visible = true;
			this.gridColumnImage.VisibleIndex = 0;
			this.gridColumnImage.Width = 24;
			this.repositoryItemImageComboBox1.AllowFocused = false;
			this.repositoryItemImageComboBox1.AutoHeight = false;
			this.repositoryItemImageComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
			this.repositoryItemImageComboBox1.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[]
			{
				new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6056), -1),
				new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(4286), 0),
				new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6358), 1),
				new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6364), 2)
			});
			this.repositoryItemImageComboBox1.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6370);
			this.repositoryItemImageComboBox1.SmallImages = this.imageCollection;
			this.gridColumnText.Caption = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6170);
			this.gridColumnText.ColumnEdit = this.repositoryItemMemoEdit1;
			this.gridColumnText.FieldName = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6170);
			this.gridColumnText.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6430);
			this.gridColumnText.OptionsColumn.AllowEdit = false;
			this.gridColumnText.OptionsColumn.AllowFocus = false;
			this.gridColumnText.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			this.gridColumnText.OptionsColumn.AllowIncrementalSearch = false;
			this.gridColumnText.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
			this.gridColumnText.OptionsColumn.AllowMove = false;
			this.gridColumnText.OptionsColumn.AllowShowHide = false;
			this.gridColumnText.OptionsColumn.AllowSize = false;
			this.gridColumnText.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
			this.gridColumnText.OptionsColumn.ReadOnly = true;
			this.gridColumnText.OptionsColumn.ShowCaption = false;
			this.gridColumnText.UnboundType = DevExpress.Data.UnboundColumnType.String;
			this.gridColumnText.Visible = true;
			this.gridColumnText.VisibleIndex = 1;
			this.repositoryItemMemoEdit1.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6454);
			this.repositoryItemHyperLinkEdit1.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6504);
			this.repositoryItemHyperLinkEdit1.SingleClick = true;
			this.repositoryItemHyperLinkEdit1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.pictureEditStatus);
			base.Controls.Add(this.gridControlSoft);
			base.Name = hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(6564);
			base.Size = new System.Drawing.Size(493, 220);
			((System.ComponentModel.ISupportInitialize)this.imageCollection).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureEditStatus.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.gridControlSoft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.gridViewSoft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemImageComboBox1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemMemoEdit1).EndInit();
			((System.ComponentModel.ISupportInitialize)this.repositoryItemHyperLinkEdit1).EndInit();
			base.ResumeLayout(false);
		}
	}
}
