#region Usings

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using InstInterface;

#endregion

namespace InstHost
{
    /// <summary>
    ///     Отчёт по установке продуктов
    /// </summary>
    public class FinalReportControl : XtraUserControl
    {
        private IContainer components;
        private ImageListBoxControl imageListBoxResult;
        private ImageCollection imageCollection;
        private LabelControl labelNothingSelected;

        /// <summary>
        ///     Загруженные в Хост продукты
        /// </summary>
        public List<IProductInstallInstruction> ProductsLoaded { get; set; }

        /// <summary>
        ///     Продукты выбранные пользователем для установки
        /// </summary>
        public List<IProductInstallInstruction> ProductsSelected { get; set; }

        /// <summary>
        ///     Установленные продукты
        /// </summary>
        public List<IProductInstallInstruction> ProductsInstalled { get; set; }

        /// <summary>
        ///     Обновлённые продукты
        /// </summary>
        public List<IProductInstallInstruction> ProductsUpdated { get; set; }

        /// <summary>
        ///     Удалённые продукты
        /// </summary>
        public List<IProductInstallInstruction> ProductsRemoved { get; set; }

        public FinalReportControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Обновить результаты
        /// </summary>
        public void RefreshResult()
        {
            imageListBoxResult.Items.Clear();
            if (ProductsSelected.Count == 0)
            {
                labelNothingSelected.Visible = true;
                return;
            }
            labelNothingSelected.Visible = false;
            var products = new List<IProductInstallInstruction>(ProductsLoaded);
            imageListBoxResult.Items.Clear();
            // Если не удаление (установка, обновление)
            if (AppSettings.Instance.Uninstall == false)
            {
                #region Install + Update

                // Установлены
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return ProductsInstalled.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.Installed, 1)).ToArray());
                // Обновлены
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return ProductsUpdated.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.Updated, 1)).ToArray());
                // Не установлены / ошибка установки
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a)
                    { return ProductsSelected.Contains(a) && !ProductsInstalled.Contains(a) && !ProductsUpdated.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.NotInstalled, 0)).ToArray());
                // Пропущены (не выбраны)
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return !ProductsSelected.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.Skipped, 3)).ToArray());

                #endregion
            }
            else
            {
                #region Uninstall

                // Удалены
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return ProductsRemoved.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.Removed, 1)).ToArray());
                // Не удалены / ошибка удаления
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return ProductsSelected.Contains(a) && !ProductsRemoved.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.NotRemoved, 0)).ToArray());
                // Пропущены (не выбраны)
                imageListBoxResult.Items.AddRange(products.FindAll(
                    delegate(IProductInstallInstruction a) { return !ProductsSelected.Contains(a); }).ConvertAll(
                    x => new ImageListBoxItem(x.ProductDescription + Properties.Resources.Skipped, 3)).ToArray());

                #endregion
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(FinalReportControl));
            imageListBoxResult = new ImageListBoxControl();
            imageCollection = new ImageCollection(components);
            labelNothingSelected = new LabelControl();
            ((ISupportInitialize)(imageListBoxResult)).BeginInit();
            ((ISupportInitialize)(imageCollection)).BeginInit();
            SuspendLayout();
            // 
            // imageListBoxResult
            // 
            imageListBoxResult.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            imageListBoxResult.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            imageListBoxResult.Appearance.Options.UseFont = true;
            imageListBoxResult.Appearance.Options.UseForeColor = true;
            imageListBoxResult.BorderStyle = BorderStyles.NoBorder;
            imageListBoxResult.Dock = DockStyle.Fill;
            imageListBoxResult.ImageList = imageCollection;
            imageListBoxResult.ItemHeight = 24;
            imageListBoxResult.Items.AddRange(new ImageListBoxItem[]
                {
                    new ImageListBoxItem("Продукт 1", 1),
                    new ImageListBoxItem("Продукт 2", 0),
                    new ImageListBoxItem(null, 3),
                    new ImageListBoxItem(null, 2)
                });
            imageListBoxResult.Location = new Point(0, 0);
            imageListBoxResult.LookAndFeel.Style = LookAndFeelStyle.Flat;
            imageListBoxResult.LookAndFeel.UseDefaultLookAndFeel = false;
            imageListBoxResult.Margin = new System.Windows.Forms.Padding(0);
            imageListBoxResult.Name = "imageListBoxResult";
            imageListBoxResult.SelectionMode = System.Windows.Forms.SelectionMode.None;
            imageListBoxResult.Size = new Size(398, 241);
            imageListBoxResult.TabIndex = 3;
            // 
            // imageCollection
            // 
            imageCollection.ImageStream = ((ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
            imageCollection.Images.SetKeyName(0, "image0");
            imageCollection.Images.SetKeyName(1, "image1");
            imageCollection.Images.SetKeyName(2, "image2");
            imageCollection.Images.SetKeyName(3, "image3");
            // 
            // labelNothingSelected
            // 
            labelNothingSelected.Appearance.BackColor = Color.White;
            labelNothingSelected.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            labelNothingSelected.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            labelNothingSelected.Location = new Point(0, 0);
            labelNothingSelected.Margin = new System.Windows.Forms.Padding(0);
            labelNothingSelected.Name = "labelNothingSelected";
            labelNothingSelected.Size = new Size(120, 16);
            labelNothingSelected.TabIndex = 6;
            labelNothingSelected.Text = "Продукты не выбраны";
            // 
            // FinalReportControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(labelNothingSelected);
            Controls.Add(imageListBoxResult);
            Name = "FinalReportControl";
            Size = new Size(398, 241);
            ((ISupportInitialize)(imageListBoxResult)).EndInit();
            ((ISupportInitialize)(imageCollection)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
