/*
 * A DevExpress user control that lets the user choose how the loaded product instruction is
 * applied: a plain install or uninstall of that product, or an update of one of OtherProducts.
 * RefreshList fills the list box and the _productNodes list in step, so each row index is also a
 * node index. It then selects row 0, which runs the selection handler; that handler sets
 * ProductLoaded's Status and UpdatedProduct and raises ProductSelectChanged. ProductLoaded and
 * OtherProducts must be assigned before RefreshList is called. Rows whose text contains a
 * separator string are drawn as two lines, the name and then a smaller gray version.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using InstInterface;
using SupportLib.Services;
using DotNet4Replacement;
namespace InstHost
{
  public class ProductListControl:XtraUserControl
  {
    private System.ComponentModel.IContainer components;
    private ListBoxControl lbxProducts;
    private LabelControl lblMessage;
    /// <summary>
    /// Runs parallel to lbxProducts.Items. A null entry stands for the loaded product itself rather
    /// than another installed product.
    /// </summary>
    private readonly List<ProductDescription> _productNodes;
    /// <summary>
    /// Cleared on every selection and refilled with ProductLoaded alone, so after a selection it
    /// holds exactly one item.
    /// </summary>
    private readonly List<IProductInstallInstruction> _productsSelected;

    public IProductInstallInstruction ProductLoaded { get; set; }
    public List<IProductInstallInstruction> ProductsSelected
    {
      get { return _productsSelected; }
    }
    public List<ProductDescription> OtherProducts { get; set; }

    /// <summary>
    /// True only when the list has one or two rows and the first non-null node has OldInstallStyle
    /// set. For example, [null, P] with P.OldInstallStyle true gives true, while [null] gives
    /// false.
    /// </summary>
    public bool OnlyOldInstallerStyleUpdate
    {
      get
      {
        if (_productNodes.Count != 2 && _productNodes.Count != 1)
        {
          return false;
        }
        var result = false;
        foreach (var i in _productNodes)
        {
          if (i != null)
          {
            result = i.OldInstallStyle;
            break;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Uses the same one-or-two-row rule and returns the Version of the first non-null node. In
    /// every other case it returns an empty string.
    /// </summary>
    public string OldInstallerStyleUpdateVersion
    {
      get
      {
        var result = string.Empty;
        if (_productNodes.Count == 2 || _productNodes.Count == 1)
        {
        }
        else
        {
          return result;
        }
        foreach (var i in _productNodes)
        {
          if (i != null)
          {
            result = i.Version;
            break;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Looks only at the first non-null node and returns it only if that node is OldInstallStyle.
    /// Any later nodes are never examined.
    /// </summary>
    public ProductDescription OldInstallerProduct
    {
      get
      {
        ProductDescription result = null;
        if (_productNodes.Count == 2 || _productNodes.Count == 1)
        {
          foreach (var i in _productNodes)
          {
            if (i != null)
            {
              if (i.OldInstallStyle)
              {
                result = i;
              }
              break;
            }
          }
        }
        return result;
      }
    }

    public ProductListControl()
    {
      _productNodes = new List<ProductDescription>();
      _productsSelected = new List<IProductInstallInstruction>();
      // Smaller font used by DrawItem for the second, version line.
      _font = new Font(StringTable.Get(888), 7F, FontStyle.Regular, GraphicsUnit.Point);
      _fontSelectColor = Color.Gray;

      InitializeComponent();

      // Handles the static service's ChooseAllProducts command by selecting row 0 through Invoke
      // on the UI thread. It then resets ExecutedCommand to None to mark the command done;
      // failures are logged.
      InstallerService.OnCommand += (a, b) =>
      {
        if (b.Command == InstallerServiceCommand.ChooseAllProducts)
        {
          try
          {
            Invoke(new MethodInvoker(() =>
            {
              lbxProducts.SelectedIndex = 0;
            }));
            InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
          }
          catch (Exception ex)
          {
            InstInterface.Logger.WriteE(string.Format(StringTable.Get(4524), ex));
          }
        }
      };

      // Brush holding the skin's selection color at alpha 96 of 255.
      var skin = CommonSkins.GetSkin(lbxProducts.LookAndFeel);
      var baseColor = skin[CommonSkins.SkinSelection].Color.BackColor;
      _notSelectedColor = new SolidBrush(
        Color.FromArgb(96, baseColor.R, baseColor.G, baseColor.B));
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Обработка событий

    #region Выбор продукта в списке

    private void lbxProducts_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        // SelectedIndex is -1 when nothing is selected, and then nothing is changed.
        if (lbxProducts.SelectedIndex != -1)
        {
          ProductDescription description;

          ProductsSelected.Clear();
          description = _productNodes[lbxProducts.SelectedIndex];

          if (description == null)
          {
            // A null entry means no other product was picked: the loaded product is removed in
            // uninstall mode and otherwise installed new (013's copy), as the engine updates only
            // a product it is given.
            ProductLoaded.Status = AppSettings.Instance.Uninstall
              ? ProductInstructionStatusEnum.Uninstall
              : ProductInstructionStatusEnum.Install;
            ProductLoaded.UpdatedProduct = null;
          }
          else
          {
            // A non-null entry means the loaded instruction updates that other product.
            ProductLoaded.Status = ProductInstructionStatusEnum.Update;
            ProductLoaded.UpdatedProduct = description;
          }

          ProductsSelected.Add(ProductLoaded);
          OnProductSelectChanged();
        }
      }
      catch (Exception ex)
      {
        // Exceptions, such as ProductLoaded being null, are logged here rather than rethrown.
        Logger.Write(StringTable.Get(4666) + ex, Logger.MessageStatus.Error);
      }
    }
    #endregion

    public void RefreshList()
    {
      try
      {
        // Detaching the handler stops clearing and re-adding rows from firing it against a
        // half-built _productNodes.
        lbxProducts.SelectedIndexChanged -= lbxProducts_SelectedIndexChanged;
        lbxProducts.Items.Clear();
        _productNodes.Clear();

        if (!AppSettings.Instance.Uninstall)
        {
          // A NotInstalled product in install mode gets a message label instead of a list, and no
          // rows are added.
          if (ProductLoaded.Status != ProductInstructionStatusEnum.NotInstalled)
          {
            // When OnlyUpdateOldVersion is set, the plain row is offered only if there are no
            // other products to update.
            if (ProductLoaded.OnlyUpdateOldVersion)
            {
              if (OtherProducts.Count == 0)
              {
                lbxProducts.Items.Add(string.Format(StringTable.Get(4726), ProductLoaded.ProductDescription));
                _productNodes.Add(null);
              }
            }
            else
            {
              lbxProducts.Items.Add(
                string.Format(StringTable.Get(4726), ProductLoaded.ProductDescription));
              _productNodes.Add(null);
            }

            //Расширенное обновление
            foreach (var i in OtherProducts)
            {
              lbxProducts.Items.Add(string.Format(
                StringTable.Get(4756)
                , i, ProductLoaded.ProductDescription.Version, i.InstallDir));
              _productNodes.Add(i);
            }

          }
          else
          {
            lblMessage.Text =
            string.Format(StringTable.Get(4826), ProductLoaded.ProductDescription);
            lbxProducts.Visible = false;
            lblMessage.Visible = true;
          }
        }
        else
        {
          if (ProductLoaded.Status != ProductInstructionStatusEnum.NotInstalled)
          {
            lbxProducts.Items.Add(string.Format(StringTable.Get(4882), ProductLoaded.ProductDescription));
            // Status is preset to Uninstall here, before any selection happens.
            ProductLoaded.Status = ProductInstructionStatusEnum.Uninstall;
            _productNodes.Add(null);
          }
        }

        // Setting -1 before reattaching makes the next assignment of 0 a real change, so the
        // handler runs for the first row.
        lbxProducts.SelectedIndex = -1;
        lbxProducts.SelectedIndexChanged += lbxProducts_SelectedIndexChanged;
        lbxProducts.SelectedIndex = 0;
        lbxProducts.Invalidate();

        // Raised again so listeners are notified even when the list is empty and the handler never
        // ran.
        OnProductSelectChanged();

        if (Program.TestSystem)
        {
          InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }
      }
      catch (Exception ex)
      {
        Logger.Write(StringTable.Get(4910) + ex, Logger.MessageStatus.Error);
      }

    }

    #endregion

    #region Реализация собственных событий
    #region Срабатывает, при смене активного продукта

    /// <summary>
    /// Public delegate field, checked for null before it is invoked.
    /// </summary>
    public DotNet4Replacement.Action ProductSelectChanged;
    private void OnProductSelectChanged()
    {
      if (ProductSelectChanged != null)
      {
        ProductSelectChanged();
      }
    }
    #endregion
    #endregion

    #region Верстка
    private readonly Font _font;
    private readonly Color _fontSelectColor;
    private readonly SolidBrush _notSelectedColor;

    private void InitializeComponent()
    {
      this.lbxProducts = new DevExpress.XtraEditors.ListBoxControl();
      this.lblMessage = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.lbxProducts)).BeginInit();
      this.SuspendLayout();
      // 
      // lbxProducts
      // 
      this.lbxProducts.Appearance.Font = new System.Drawing.Font(StringTable.Get(888), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbxProducts.Appearance.ForeColor = System.Drawing.Color.FromArgb(50, 50, 50);
      this.lbxProducts.Appearance.Options.UseFont = true;
      this.lbxProducts.Appearance.Options.UseForeColor = true;
      this.lbxProducts.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbxProducts.ItemHeight = 28;
      this.lbxProducts.Location = new System.Drawing.Point(0, 0);
      this.lbxProducts.Name = StringTable.Get(5002);
      this.lbxProducts.Size = new System.Drawing.Size(492, 264);
      this.lbxProducts.TabIndex = 2;
      this.lbxProducts.SelectedIndexChanged += new System.EventHandler(this.lbxProducts_SelectedIndexChanged);
      this.lbxProducts.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.lbxProducts_DrawItem);
      // 
      // lblMessage
      // 
      this.lblMessage.Location = new System.Drawing.Point(3, 3);
      this.lblMessage.Name = StringTable.Get(3644);
      this.lblMessage.Size = new System.Drawing.Size(63, 13);
      this.lblMessage.TabIndex = 3;
      this.lblMessage.Text = StringTable.Get(3644);
      this.lblMessage.Visible = false;
      // 
      // ProductListControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lblMessage);
      this.Controls.Add(this.lbxProducts);
      this.Name = StringTable.Get(5030);
      this.Size = new System.Drawing.Size(492, 264);
      ((System.ComponentModel.ISupportInitialize)(this.lbxProducts)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    /// <summary>
    /// Rows without the separator get default drawing. For other rows, the name is drawn at the top
    /// in the list font and the version below it in gray, offset by the name's measured height. If
    /// the version part is empty, only the selection background is drawn, yet Handled is still
    /// true, so the row shows no text. Any exception falls back to default drawing.
    /// </summary>
    private void lbxProducts_DrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
      string name;

      SizeF sizeF;

      var itemText = e.Item.ToString();
      if (!itemText.Contains(StringTable.Get(4994)))
      {
        e.Handled = false;
        return;
      }

      try
      {

        var gr =e.Graphics;
        string productVersion;

        if (e.Item == this.lbxProducts.SelectedItem)
        {
          gr.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.Bounds);

          // The dotted focus frame is drawn one pixel smaller than the bounds, so its right and
          // bottom edges stay inside the row.
          if (lbxProducts.Focused)
          {
            Pen penSplittedBox = new Pen(Color.DimGray, 1);
            penSplittedBox.DashPattern = new float[] { 1, 1 };

            gr.DrawRectangle(
              penSplittedBox,
              e.Bounds.X,
              e.Bounds.Y,
              e.Bounds.Width - 1,
              e.Bounds.Height - 1);
          }
        }

        // Only the first two parts of the split are used; any text after a second separator is
        // ignored.
        name =
          itemText.Split(new[] { StringTable.Get(4994) }, System.StringSplitOptions.None)[0];
        productVersion =
          itemText.Split(new[] { StringTable.Get(4994) }, System.StringSplitOptions.None)[1];

        if (!string.IsNullOrEmpty(productVersion))
        {
          sizeF = gr.MeasureString(name, lbxProducts.Appearance.Font);

          gr.DrawString(
            name,
            lbxProducts.Appearance.Font,
            new SolidBrush(lbxProducts.Appearance.ForeColor),
            e.Bounds.X,
            e.Bounds.Y);

          gr.DrawString(
            productVersion,
            _font,
            new SolidBrush(_fontSelectColor),
            e.Bounds.X,
            e.Bounds.Y + sizeF.Height);
        }

        e.Handled = true;
      }
      catch (Exception)
      {
        e.Handled = false;
      }
    }
    #endregion
  }
}
