/*
 * Builds a white, flat-styled control with one borderless, unfocusable picture, which starts with
 * the Planet image.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SupportLib
{
    public partial class LoadingControl
    {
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
            this.loadingPicture = new DevExpress.XtraEditors.PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.loadingPicture.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // loadingPicture
            // 
            this.loadingPicture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.loadingPicture.EditValue = SupportLib.Properties.Resources.euTZoW2bQe();
            this.loadingPicture.Location = new System.Drawing.Point(114, 35);
            this.loadingPicture.Name = "loadingPicture";
            ((DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit)(this.loadingPicture.Properties)).AllowFocused = false;
            ((DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit)(this.loadingPicture.Properties)).BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            ((DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit)(this.loadingPicture.Properties)).ShowMenu = false;
            this.loadingPicture.Size = new System.Drawing.Size(126, 100);
            this.loadingPicture.TabIndex = 6;
            // 
            // LoadingControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.loadingPicture);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "LoadingControl";
            this.Size = new System.Drawing.Size(355, 219);
            ((System.ComponentModel.ISupportInitialize)(this.loadingPicture.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #region Fields

        private DevExpress.XtraEditors.PictureEdit loadingPicture;

        private IContainer components = null;

        #endregion

        public LoadingControl()
        {
            // This must run before StatusIcon is set, because the setter writes to loadingPicture,
            // which is created here.
            InitializeComponent();
        }
    }
}
