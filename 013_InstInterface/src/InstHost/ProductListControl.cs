/*
 * Shows a DevExpress list of install choices for one loaded product and records the chosen row on
 * that product's install instruction. RefreshList rebuilds the visible rows and the parallel list
 * _productsLB together. A null entry in _productsLB means install or uninstall of the loaded
 * product itself, and a non-null entry names an installed product to update. Selecting a row runs
 * ProductChange, which sets Status and UpdatedProduct on ProductLoaded, makes it the only element
 * of ProductsSelected and raises ProductSelectChanged. ProductLoaded and OtherProducts must be
 * assigned before RefreshList runs. DrawItem paints rows containing a newline as a main line with
 * a small gray second line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib.Services;

namespace InstHost
{
	public class ProductListControl : XtraUserControl
	{
		/// <summary>
		/// Kept index-aligned with lBox.Items, so row i of the list box maps to entry i here.
		/// </summary>
		readonly List<ProductDescription> _productsLB = new List<ProductDescription>();
		/// <summary>
		/// ProductChange clears this before adding, so it holds at most one instruction:
		/// ProductLoaded.
		/// </summary>
		readonly List<IProductInstallInstruction> _productsSelectedList = new List<IProductInstallInstruction>();
		IProductInstallInstruction _productLoaded;
		List<ProductDescription> _otherProducts;
		/// <summary>
		/// Raised after each handled selection and at the end of RefreshList; it may be left null.
		/// </summary>
		public DotNet4Replacement.Action ProductSelectChanged;
		/// <summary>
		/// Used for the smaller second text line of a two-line row.
		/// </summary>
		readonly Font _productDescriptionFont = new Font("Tahoma", 7f, FontStyle.Regular, GraphicsUnit.Point);
		readonly Color _guiColor = Color.Gray;
		readonly SolidBrush _selectionBrush;
		private IContainer components;
        private ListBoxControl lBox;
        private LabelControl emptyLabel;

		public IProductInstallInstruction ProductLoaded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _productLoaded;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_productLoaded = value;
			}
		}

		public List<IProductInstallInstruction> ProductsSelected
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _productsSelectedList;
			}
		}

		public List<ProductDescription> OtherProducts
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _otherProducts;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_otherProducts = value;
			}
		}

        /// <summary>
        /// 寿如果是老安装方式，并且只需要更新老安装的版本
        /// </summary>
        public bool OnlyOldInstallerStyleUpdate
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				var flag = false;
				// Only lists of one or two rows are checked, and the first non-null entry decides.
				// For rows [install, A] with A.OldInstallStyle true, the result is true; a list
				// with only the install row gives false.
				if (_productsLB.Count == 1 || _productsLB.Count == 2)
				{
					var enumerator = _productsLB.GetEnumerator();
					while (enumerator.MoveNext())
					{
						var productDescription = enumerator.Current;
						if (productDescription == null)
						{
							continue;
						}
						flag = productDescription.OldInstallStyle;
						break;
					}
				}
				return flag;
			}
		}

		public string OldInstallerStyleUpdateVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				string str = string.Empty;
				// Returns the Version of the first non-null entry. This is null if that Version is
				// not a string, and empty if no such entry exists or the row count is not 1 or 2.
				if (_productsLB.Count == 1 || _productsLB.Count == 2)
				{
					var enumerator = _productsLB.GetEnumerator();
					while (enumerator.MoveNext())
					{
						var productDescription = enumerator.Current;
						if (productDescription == null)
						{
							continue;
						}
						str = (productDescription.Version as string);
						return str;
					}
				}
				return str;
			}
		}

		/// <summary>
		/// 获取老安装产品，最适合升级或卸载的老版本产品
		/// </summary>
		public ProductDescription OldInstallerProduct
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				ProductDescription productDescription;
				// Both branches behave the same. The first non-null entry is returned only if it
				// is old-style. A non-null entry that is not old-style stops the search and yields
				// null.
				if (_productsLB.Count == 1)
				{
					var enumerator = _productsLB.GetEnumerator();
					while (enumerator.MoveNext())
					{
						var productDescription1 = enumerator.Current;
						if (productDescription1 == null)
						{
							continue;
						}
						if (!productDescription1.OldInstallStyle)
						{
							break;
						}
						productDescription = productDescription1;
						return productDescription;
					}
				}
				else if (_productsLB.Count == 2)
				{
					var enumerator1 = _productsLB.GetEnumerator();
					while (enumerator1.MoveNext())
					{
						var productDescription2 = enumerator1.Current;
						if (productDescription2 == null)
						{
							continue;
						}
						if (!productDescription2.OldInstallStyle)
						{
							break;
						}
						productDescription = productDescription2;
						return productDescription;
					}
				}
				productDescription = null;
				return productDescription;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProductListControl()
		{
            InitializeComponent();

            // The handler is attached to a static event and runs through Invoke on the control's
            // thread. Moving the selection to row 0 fires ProductChange if the index actually
            // changes. ExecutedCommand is then reset, and any exception is logged.
            SupportLib.Services.InstallerService.OnCommand += delegate (object a, ServiceCommandArgs args) {
                if (args.Command == InstallerServiceCommand.ChooseAllProducts)
                {
                    try
                    {
                        this.Invoke(new MethodInvoker(() => {
                            this.lBox.SelectedIndex = 0;
                        }));
                        SupportLib.Services.InstallerService.Instance.ExecutedCommand = SupportLib.Services.InstallerServiceCommand.None;

                    }
                    catch (Exception ex)
                    {
                        Logger.WriteE(string.Format("ProductListControl.ChooseFirstItem: {0}.", ex));
                    }

                }
            };

            var skin = CommonSkins.GetSkin(this.lBox.LookAndFeel);
            Color selectionColor = skin[CommonSkins.SkinSelection].Color.BackColor;
            // The skin's selection colour is kept at alpha 96 of 255, so it is partly transparent.
            _selectionBrush = new SolidBrush(Color.FromArgb(96, selectionColor.R, selectionColor.G, selectionColor.B));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (this.components != null)
			{
				if (disposing)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ProductChange(object sender, EventArgs e)
		{
			try
			{
				// The index is -1 while RefreshList resets the selection, and nothing is changed
				// then.
				if (lBox.SelectedIndex != -1)
				{
					_productsSelectedList.Clear();
					// Because the two lists are index-aligned, the selected row maps to its
					// product entry or to null.
					ProductDescription item = _productsLB[lBox.SelectedIndex];
					if (item != null)
					{
						// A non-null entry means the loaded product will update that installed
						// product.
						ProductLoaded.Status = ProductInstructionStatusEnum.Update;
						ProductLoaded.UpdatedProduct = item;
					}
					else
					{
						// A null entry means a fresh install, or an uninstall when the application
						// runs in uninstall mode.
						ProductLoaded.Status = !AppSettings.Instance.Uninstall ? ProductInstructionStatusEnum.New : ProductInstructionStatusEnum.Uninstall;
						ProductLoaded.UpdatedProduct = null;
					}
					_productsSelectedList.Add(ProductLoaded);
					InvokeProductSelectChanged();
				}
            }
            catch (Exception exception)
            {
                Logger.Write(string.Concat("ProductListControl.ProductChange: ", exception), Logger.MessageStatus.Error);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RefreshList()
		{
			try
			{
                // ProductChange is detached so that clearing the list and resetting the index do
                // not act on a half-built list.
                this.lBox.SelectedIndexChanged -= new System.EventHandler(this.ProductChange);
                this.lBox.Items.Clear();
                _productsLB.Clear();

				if (!AppSettings.Instance.Uninstall)
				{
					if (ProductLoaded.Status != ProductInstructionStatusEnum.None)
					{
						// When only old versions may be updated and some exist, the install row is
						// left out. For two other products A and B, the rows become [Update A,
						// Update B] and _productsLB becomes [A, B].
						if (ProductLoaded.OnlyUpdateOldVersion)
						{
							if (OtherProducts.Count == 0)
							{
								this.lBox.Items.Add(string.Format("Install {0}\nRecommended", ProductLoaded.ProductDescription));
								_productsLB.Add(null);
							}
						}
						else
						{
							this.lBox.Items.Add(string.Format("Install {0}\nRecommended", ProductLoaded.ProductDescription));
							_productsLB.Add(null);
						}
						foreach (var otherProduct in OtherProducts)
						{
							// The text after the newline is the install directory, which DrawItem
							// shows as the gray second line.
							this.lBox.Items.Add(string.Format("Update {0} to version {1}\n{2}", otherProduct, ((ProductDescription)ProductLoaded.ProductDescription).Version, otherProduct.InstallDir));
							_productsLB.Add(otherProduct);
						}
					}
					else
					{
                        // With status None the list stays empty and hidden, and the label asks the
                        // user to choose.
                        this.emptyLabel.Text = string.Format("Please choose what to do with {0}.", ProductLoaded.ProductDescription);
						this.lBox.Visible = false;
						this.emptyLabel.Visible = true;
					}
				}
				else if (ProductLoaded.Status != ProductInstructionStatusEnum.None)
				{
					// Uninstall mode gives a single row and forces the status to Uninstall. If the
					// status is None in this mode, the list stays empty.
					this.lBox.Items.Add(string.Format("Uninstall {0}", ProductLoaded.ProductDescription));
					ProductLoaded.Status = ProductInstructionStatusEnum.Uninstall;
					this._productsLB.Add(null);
				}

				// The index is set to -1 before reattaching and then to 0. The change to 0 is
				// therefore a real change and fires ProductChange for the first row.
				lBox.SelectedIndex = -1;
				this.lBox.SelectedIndexChanged += new System.EventHandler(this.ProductChange);
				lBox.SelectedIndex = 0;
				lBox.Invalidate();
				// This raises the callback again even when ProductChange has just raised it.
				InvokeProductSelectChanged();
				// On the test system, any pending service command is cleared once the list is
				// rebuilt.
				if (Program.TestSystem)
                {
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }

            }
            catch (Exception exception)
            {
                Logger.Write(string.Concat("ProductListControl.RefreshList: ", exception), Logger.MessageStatus.Error);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	    void DrawItem(object sender, ListBoxDrawItemEventArgs e)
	    {
            // Only two-line rows are custom drawn. Plain rows, such as the uninstall row, fall
            // back to default drawing.
            string text = e.Item.ToString();
	        if (!text.Contains("\n"))
	        {
	            e.Handled = false;
	            return;
	        }
	        try
	        {
	            var graphics = e.Graphics;
	            // For the selected row, the appearance back brush fills the row. When the list is
	            // focused, a dotted frame is drawn one pixel inside the bounds.
	            if (lBox.SelectedItem == e.Item)
	            {
                    graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);
                    if (lBox.Focused)
                    {
                        Pen _pen = new Pen(Color.DimGray, 1.0f);
                        _pen.DashPattern = new[] { 1f, 1f }; // forexample (1,1) is dot linestyle

                        graphics.DrawRectangle(_pen, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
                    }
	            }
	            // The text is split at the newline into a headline and a description. When the
	            // description is empty, the row text is not drawn, but the row still counts as
	            // handled.
	            string msg = text.Split(new string[] { "\n" }, StringSplitOptions.None)[0];
	            var description = text.Split(new string[] {"\n"}, StringSplitOptions.None)[1];
                if (!string.IsNullOrEmpty(description))
	            {
	                // The headline height is measured so the description can start directly below
	                // it.
	                SizeF _sizef = graphics.MeasureString(msg, this.lBox.Appearance.Font);
                    graphics.DrawString(msg, this.lBox.Appearance.Font, new SolidBrush(this.lBox.Appearance.ForeColor), 
                        e.Bounds.X, e.Bounds.Y);
                    graphics.DrawString(description, this._productDescriptionFont, new SolidBrush(this._guiColor), e.Bounds.X, e.Bounds.Y + _sizef.Height);
	            }

                e.Handled = true;
	        }
	        catch (Exception)
	        {
	            // If drawing fails, the control paints the row itself.
	            e.Handled = false;
	            return;
	        }
	    }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InvokeProductSelectChanged()
		{
			if (ProductSelectChanged != null)
			{
				ProductSelectChanged();
			}
		}

		/// <summary>
		/// ItemHeight 28 leaves room for the two text lines. ProductChange and DrawItem are wired
		/// here, and emptyLabel starts hidden.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void InitializeComponent()
		{
            this.lBox = new DevExpress.XtraEditors.ListBoxControl();
            this.emptyLabel = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.lBox)).BeginInit();
            this.SuspendLayout();
            // 
            // lBox
            // 
            this.lBox.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lBox.Appearance.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.lBox.Appearance.Options.UseFont = true;
            this.lBox.Appearance.Options.UseForeColor = true;
            this.lBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lBox.ItemHeight = 28;
            this.lBox.Location = new System.Drawing.Point(0, 0);
            this.lBox.Name = "lBox";
            this.lBox.Size = new System.Drawing.Size(492, 264);
            this.lBox.TabIndex = 2;
            this.lBox.SelectedIndexChanged += new System.EventHandler(this.ProductChange);
            this.lBox.DrawItem += DrawItem;
            // 
            // emptyLabel
            // 
            this.emptyLabel.Location = new System.Drawing.Point(3, 3);
            this.emptyLabel.Name = "emptyLabel";
            this.emptyLabel.Size = new System.Drawing.Size(63, 13);
            this.emptyLabel.TabIndex = 3;
            this.emptyLabel.Text = "emptyLabel";
            this.emptyLabel.Visible = false;
            // 
            // ProductListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.emptyLabel);
            this.Controls.Add(this.lBox);
            this.Name = "ProductListControl";
            this.Size = new System.Drawing.Size(492, 264);
            ((System.ComponentModel.ISupportInitialize)(this.lBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
	}
}
