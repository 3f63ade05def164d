using jM37hCqOX9m8Nh9Qnf;

namespace SupportLib
{
    public partial class LoadingControl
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
            if (disposing)
            {
                if (components != null) components.Dispose();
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
            pbStatus = new DevExpress.XtraEditors.PictureEdit();
            pbStatus.Properties.BeginInit();
            SuspendLayout();
            // 
            // pbStatus
            // 
            pbStatus.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            pbStatus.EditValue = Properties.Resources._05;
            pbStatus.Location = new System.Drawing.Point(114, 35);
            pbStatus.Name = jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(9108);
            pbStatus.Properties.AllowFocused = false;
            pbStatus.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pbStatus.Properties.ShowMenu = false;
            pbStatus.Size = new System.Drawing.Size(126, 100);
            pbStatus.TabIndex = 6;
            // 
            // LoadingControl
            // 
            Appearance.BackColor = System.Drawing.Color.White;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pbStatus);
            LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            LookAndFeel.UseDefaultLookAndFeel = false;
            Name = jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(20044);
            Size = new System.Drawing.Size(355, 219);
            pbStatus.Properties.EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PictureEdit pbStatus;

        public IconEnum StatusIcon
        {
            set
            {
                switch (value)
                {
                    case IconEnum.Planet:
                        pbStatus.Image = Properties.Resources._05;
                        break;
                    case IconEnum.Ok:
                        pbStatus.Image = Properties.Resources.ok;
                        break;
                    default:

                        pbStatus.Image = Properties.Resources.gears;
                        break;
                }
            }
        }
    }
}
