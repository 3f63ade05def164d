/*
 * A DevExpress user control that lists the product to install, update or uninstall, together with
 * related products, and lets the user pick one row. RefreshList fills the list box and the
 * parallel _prodListNewVersion list from ProductLoaded and OtherProducts, so both must be set
 * before it is called. Choosing a row writes a status and target product back into ProductLoaded,
 * makes it the only entry of ProductsSelected and raises ProductSelectChanged. Rows containing
 * ">>" are custom-drawn on two lines. A ChooseAllProducts command from InstallerService selects
 * the first row on the control's UI thread.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using InstInterface;
using SupportLib;
using SupportLib.Services;

#endregion

namespace InstHost {
    public class ProductListControl : XtraUserControl {
        /// <summary>
        /// Runs in step with the list box items, so row index N maps to entry N; a null entry
        /// stands for ProductLoaded itself rather than another product.
        /// </summary>
        private readonly List<ProductDescription> _prodListNewVersion;
        private readonly List<IProductInstallInstruction> _selectedProducts;

        /// <summary>
        /// Raised after every selection change and again at the end of each RefreshList.
        /// </summary>
        public DotNet4Replacement.Action ProductSelectChanged;

        /// <summary>
        ///     Выбранный для установки/обновления продукт
        /// </summary>
        public IProductInstallInstruction ProductLoaded { get; set; }


        public List<IProductInstallInstruction> ProductsSelected => _selectedProducts;

        /// <summary>
        ///     Продукты, которые мы не выбирали, но сгруппированы с выбранным
        /// </summary>
        public List<ProductDescription> OtherProducts { get; set; }

        /// <summary>
        /// Smaller font used for the second, gray line of rows drawn by productList_DrawItem.
        /// </summary>
        private readonly Font _renameFont;
        private readonly Color _renameProductColor;
        private readonly SolidBrush _selectColor;

        private System.ComponentModel.IContainer components = null;
        private ListBoxControl lbx_ProductList;
        private LabelControl lbl_ProductName;

        /// <summary>
        /// Only answers when the list holds one or two entries, returning OldInstallStyle of the
        /// first non-null one; for example [null, A] gives A.OldInstallStyle. With zero or three or
        /// more entries, or all entries null, the result is false.
        /// </summary>
        public bool OnlyOldInstallerStyleUpdate {
            get {
                foreach (var product in _prodListNewVersion) {
                    if (_prodListNewVersion.Count == 1 || _prodListNewVersion.Count == 2) {
                        if (product != null) {
                            return product.OldInstallStyle;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Under the same one-or-two-entry rule, gives the Version of the first non-null entry, or
        /// an empty string otherwise.
        /// </summary>
        public string OldInstallerStyleUpdateVersion {
            get {
                string versionOldStyle = string.Empty;

                if (_prodListNewVersion.Count == 1 || _prodListNewVersion.Count == 2) {
                    foreach (var product in _prodListNewVersion) {
                        if (product != null) {
                            versionOldStyle = product.Version;
                            break;
                        }
                    }
                }

                return versionOldStyle;
            }
        }

        /// <summary>
        /// Takes the first non-null entry and returns it only if it is old style; the loop stops
        /// there even when that entry is not old style, so later entries are never checked.
        /// </summary>
        public ProductDescription OldInstallerProduct {
            get {
                ProductDescription versionOldStyle = null;

                if (_prodListNewVersion.Count == 1 || _prodListNewVersion.Count == 2) {
                    foreach (var product in _prodListNewVersion) {
                        if (product != null) {
                            if (product.OldInstallStyle) {
                                versionOldStyle = product;
                            }

                            break;
                        }
                    }
                }

                return versionOldStyle;
            }
        }

        public ProductListControl() {
            InitializeComponent();
            _prodListNewVersion = new List<ProductDescription>();
            _selectedProducts = new List<IProductInstallInstruction>();
            // Reads the skin's selection colour so the brush below matches the current look and
            // feel.
            var color = CommonSkins.GetSkin(lbx_ProductList.LookAndFeel)[CommonSkins.SkinSelection].Color.BackColor;
            _renameFont = new Font("Tahoma", 7F, FontStyle.Regular, GraphicsUnit.Point);
            _renameProductColor = Color.Gray;
            // Same colour as the skin selection, made semi-transparent with alpha 96.
            _selectColor = new SolidBrush(Color.FromArgb(96, color.R, color.G, color.B));

            // The event belongs to the InstallerService type, not to this instance, so commands
            // reach every control created this way.
            InstallerService.OnCommand += InstallerService_OnCommand;
        }

        private void InstallerService_OnCommand(object sender, ServiceCommandArgs e) {
            if (e.Command == InstallerServiceCommand.ChooseAllProducts) {
                try {
                    // Invoke runs the selection on the thread that owns the control and waits for
                    // it. Setting index 0 then fires productList_SelectedIndexChanged as if the
                    // user had clicked.
                    Invoke(new MethodInvoker(ChooseFirstProductToInstall));
                    // Resets the service's pending command to None once the selection has run.
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                } catch (Exception ex) {
                    Logger.WriteE($"Ошибка автонажатия по списку продуктов {ex}");
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if ((disposing) && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void productList_SelectedIndexChanged(object sender, EventArgs e) {
            ProductDescription product = null;

            try {
                // An index of -1 means no row is selected, so ProductLoaded is left unchanged.
                if (lbx_ProductList.SelectedIndex == -1) return;
                ProductsSelected.Clear();
                // Safe to index because RefreshList adds one _prodListNewVersion entry for every
                // list box row.
                product = _prodListNewVersion[lbx_ProductList.SelectedIndex];

                if (product != null) {
                    ProductLoaded.Status = ProductInstructionStatusEnum.Update;
                    ProductLoaded.UpdatedProduct = product;
                } else {
                    // The null row is the loaded product itself: it becomes Update, or Uninstall
                    // when the application runs in uninstall mode.
                    ProductLoaded.Status = !AppSettings.Instance.Uninstall
                        ? ProductInstructionStatusEnum.Update
                        : ProductInstructionStatusEnum.Uninstall;
                    ProductLoaded.UpdatedProduct = null;
                }

                // ProductsSelected was cleared above, so it always ends with exactly one entry,
                // ProductLoaded.
                ProductsSelected.Add(ProductLoaded);

                OnProductSelectChanged();
            }
            catch (Exception ex) {
                Logger.Write(@"Ошибка при обработке SelectedIndexChanged в ProductListControl: " + ex,
                    Logger.MessageStatus.Error);
            }
        }

        public void RefreshList() {
            try {
                // Detached so that clearing items and resetting the index below do not run the
                // selection handler against a half-built list.
                lbx_ProductList.SelectedIndexChanged -= productList_SelectedIndexChanged;
                lbx_ProductList.Items.Clear();
                _prodListNewVersion.Clear();

                if (!AppSettings.Instance.Uninstall) {
                    if (ProductLoaded.Status != ProductInstructionStatusEnum.None) {
                        // In update-only-old-version mode the loaded product gets its own "!!" row
                        // only when there are no other products to offer.
                        if (ProductLoaded.OnlyUpdateOldVersion) {
                            if (OtherProducts.Count == 0) {
                                lbx_ProductList.Items.Add(string.Format("!! {0}", ProductLoaded.ProductDescription));
                                _prodListNewVersion.Add(null);
                            }
                        } else {
                            lbx_ProductList.Items.Add($"!! {ProductLoaded.ProductDescription}");
                            _prodListNewVersion.Add(null);
                        }

                        foreach (var product in OtherProducts) {
                            _prodListNewVersion.Add(product);
                            // Each other product shows its own name and install folder but
                            // ProductLoaded's version number.
                            lbx_ProductList.Items.Add(string.Format(">> {0} v{1} - {2}", product,
                                ProductLoaded.ProductDescription.Version, product.InstallDir));
                        }
                    } else {
                        // With status None the list is hidden and a plain label shows the loaded
                        // product instead.
                        lbl_ProductName.Text = string.Format(@">> {0} v{1} - {2}",
                            ProductLoaded.ProductDescription, ProductLoaded.ProductDescription.Version,
                            ProductLoaded.ProductDescription.InstallDir);
                        lbx_ProductList.Visible = false;
                        lbl_ProductName.Visible = true;
                    }
                } else if (ProductLoaded.Status != ProductInstructionStatusEnum.None) {
                    lbx_ProductList.Items.Add("!! " + ProductLoaded.ProductDescription);
                    // In uninstall mode the single row forces the status to Uninstall.
                    ProductLoaded.Status = ProductInstructionStatusEnum.Uninstall;
                    _prodListNewVersion.Add(null);
                }

                // Going to -1 before reattaching and then to 0 makes the change to 0 fire the
                // handler, so the first row is applied to ProductLoaded.
                lbx_ProductList.SelectedIndex = -1;
                lbx_ProductList.SelectedIndexChanged += productList_SelectedIndexChanged;
                lbx_ProductList.SelectedIndex = 0;
                lbx_ProductList.Invalidate();
                OnProductSelectChanged();

                // In test-system mode any pending service command is cleared after a refresh.
                if (Program.TestSystem) InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
            }
            catch (Exception ex) {
                Logger.Write(@"Ошибка при попытке заполнить лист продуктов в ProductListControl: " + ex,
                    Logger.MessageStatus.Error);
            }
        }

        private void productList_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
            string str;
            try {
                str = e.Item.ToString();

                // Rows without ">>", such as the "!!" rows, fall back to the list box's default
                // drawing.
                if (!str.Contains(">>")) {
                    e.Handled = false;
                    return;
                }

                Graphics graphics = e.Graphics;

                // The selected row is painted by hand, with a dotted focus frame drawn only when
                // the list has focus.
                if (lbx_ProductList.SelectedItem == e.Item) {
                    graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);

                    if (lbx_ProductList.Focused) {
                        Pen pen = new Pen(Color.DimGray, 1f) { DashPattern = new float[] { 1, 1 } };
                        graphics.DrawRectangle(pen, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
                    }
                }

                // The text before the first ">>" is drawn in the list font and the text after it
                // is drawn below in small gray type. For ">> name v1 - dir" rows the first part is
                // empty, and any text after a second ">>" is dropped.
                string productVersion = str.Split(new[] { ">>" }, StringSplitOptions.None)[0];
                string productName = str.Split(new[] { ">>" }, StringSplitOptions.None)[1];

                if (!string.IsNullOrEmpty(productName)) {
                    SizeF sizeText = graphics.MeasureString(productVersion, lbx_ProductList.Appearance.Font);

                    graphics.DrawString(productVersion,
                        lbx_ProductList.Appearance.Font,
                        new SolidBrush(lbx_ProductList.Appearance.ForeColor), e.Bounds.X, e.Bounds.Y);

                    graphics.DrawString(productName, _renameFont,
                        new SolidBrush(_renameProductColor), e.Bounds.X, e.Bounds.Y + sizeText.Height);
                }

                e.Handled = true;
            }
            catch {
                // On any drawing error the row is handed back to default drawing.
                e.Handled = false;
            }
        }

        private void OnProductSelectChanged() {
            // Does nothing when no handler is attached.
            if (ProductSelectChanged != null) ProductSelectChanged();
        }

        private void ChooseFirstProductToInstall() {
            lbx_ProductList.SelectedIndex = 0;
        }

        /// <summary>
        /// The list fills the control, and its 28-pixel row height leaves room for the two text
        /// lines drawn in productList_DrawItem. The label stays hidden until RefreshList shows it.
        /// </summary>
        private void InitializeComponent() {
            this.lbx_ProductList = new DevExpress.XtraEditors.ListBoxControl();
            this.lbl_ProductName = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.lbx_ProductList)).BeginInit();
            this.SuspendLayout();
            // 
            // lbx_ProductList
            // 
            this.lbx_ProductList.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            this.lbx_ProductList.Appearance.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lbx_ProductList.Appearance.Options.UseFont = true;
            this.lbx_ProductList.Appearance.Options.UseForeColor = true;
            this.lbx_ProductList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbx_ProductList.ItemHeight = 28;
            this.lbx_ProductList.Location = new System.Drawing.Point(0, 0);
            this.lbx_ProductList.Name = "lbx_ProductList";
            this.lbx_ProductList.Size = new System.Drawing.Size(492, 264);
            this.lbx_ProductList.TabIndex = 2;
            this.lbx_ProductList.SelectedIndexChanged += new System.EventHandler(this.productList_SelectedIndexChanged);
            this.lbx_ProductList.DrawItem += new ListBoxDrawItemEventHandler(this.productList_DrawItem);
            // 
            // lbl_ProductName
            // 
            this.lbl_ProductName.Location = new System.Drawing.Point(3, 3);
            this.lbl_ProductName.Name = "lbl_ProductName";
            this.lbl_ProductName.Size = new System.Drawing.Size(63, 13);
            this.lbl_ProductName.TabIndex = 3;
            this.lbl_ProductName.Text = "lbl_ProductName";
            this.lbl_ProductName.Visible = false;
            // 
            // ProductListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbl_ProductName);
            this.Controls.Add(this.lbx_ProductList);
            this.Name = "ProductListControl";
            this.Size = new System.Drawing.Size(492, 264);
            ((System.ComponentModel.ISupportInitialize)(this.lbx_ProductList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
