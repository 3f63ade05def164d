namespace InstHost
{
    partial class SelectSkinControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel TableRoot;
        private DevExpress.XtraEditors.PictureEdit picSkin1;
        private DevExpress.XtraEditors.PictureEdit picSkin2;
        private DevExpress.XtraEditors.CheckEdit chkSkin1;
        private DevExpress.XtraEditors.CheckEdit chkSkin2;
        private DevExpress.XtraEditors.LabelControl lblSkin1;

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
            this.TableRoot = new System.Windows.Forms.TableLayoutPanel();
            this.picSkin2 = new DevExpress.XtraEditors.PictureEdit();
            this.picSkin1 = new DevExpress.XtraEditors.PictureEdit();
            this.chkSkin1 = new DevExpress.XtraEditors.CheckEdit();
            this.chkSkin2 = new DevExpress.XtraEditors.CheckEdit();
            this.lblSkin1 = new DevExpress.XtraEditors.LabelControl();
            this.TableRoot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSkin2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSkin1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSkin1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSkin2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // TableRoot
            // 
            this.TableRoot.ColumnCount = 2;
            this.TableRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.TableRoot.Controls.Add(this.picSkin2, 1, 0);
            this.TableRoot.Controls.Add(this.picSkin1, 0, 0);
            this.TableRoot.Controls.Add(this.chkSkin1, 0, 1);
            this.TableRoot.Controls.Add(this.chkSkin2, 1, 1);
            this.TableRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TableRoot.Location = new System.Drawing.Point(10, 10);
            this.TableRoot.Name = "TableRoot";
            this.TableRoot.RowCount = 2;
            this.TableRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TableRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableRoot.Size = new System.Drawing.Size(504, 190);
            this.TableRoot.TabIndex = 0;
            // 
            // picSkin2
            // 
            this.picSkin2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picSkin2.EditValue = global::InstHost.Properties.Resources.Skin2Pic;
            this.picSkin2.Location = new System.Drawing.Point(264, 8);
            this.picSkin2.Margin = new System.Windows.Forms.Padding(12, 8, 4, 8);
            this.picSkin2.Name = "picSkin2";
            this.picSkin2.Properties.AllowFocused = false;
            this.picSkin2.Properties.Appearance.BackColor = global::System.Drawing.Color.Transparent;
            this.picSkin2.Properties.Appearance.Options.UseBackColor = true;
            this.picSkin2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picSkin2.Properties.NullText = "PICTURE1";
            this.picSkin2.Properties.ShowMenu = false;
            this.picSkin2.Size = new System.Drawing.Size(236, 145);
            this.picSkin2.TabIndex = 3;
            // 
            // picSkin1
            // 
            this.picSkin1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picSkin1.EditValue = global::InstHost.Properties.Resources.Skin1Pic;
            this.picSkin1.Location = new System.Drawing.Point(4, 8);
            this.picSkin1.Margin = new System.Windows.Forms.Padding(4, 8, 12, 8);
            this.picSkin1.Name = "picSkin1";
            this.picSkin1.Properties.AllowFocused = false;
            this.picSkin1.Properties.Appearance.BackColor = global::System.Drawing.Color.Transparent;
            this.picSkin1.Properties.Appearance.Options.UseBackColor = true;
            this.picSkin1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picSkin1.Properties.NullText = "PICTURE1";
            this.picSkin1.Properties.ShowMenu = false;
            this.picSkin1.Size = new System.Drawing.Size(236, 145);
            this.picSkin1.TabIndex = 2;
            // 
            // chkSkin1
            // 
            this.chkSkin1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkSkin1.Location = new System.Drawing.Point(87, 164);
            this.chkSkin1.Name = "chkSkin1";
            this.chkSkin1.Properties.AllowFocused = false;
            this.chkSkin1.Properties.Appearance.Font = new System.Drawing.Font("SkinFont", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chkSkin1.Properties.Appearance.Options.UseFont = true;
            this.chkSkin1.Properties.AutoWidth = true;
            this.chkSkin1.Properties.Caption = "Skin1";
            this.chkSkin1.Size = new System.Drawing.Size(78, 23);
            this.chkSkin1.TabIndex = 4;
            // 
            // chkSkin2
            // 
            this.chkSkin2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.chkSkin2.Location = new System.Drawing.Point(342, 164);
            this.chkSkin2.Name = "chkSkin2";
            this.chkSkin2.Properties.AllowFocused = false;
            this.chkSkin2.Properties.Appearance.Font = new System.Drawing.Font("SkinFont", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.chkSkin2.Properties.Appearance.Options.UseFont = true;
            this.chkSkin2.Properties.AutoWidth = true;
            this.chkSkin2.Properties.Caption = "Skin2";
            this.chkSkin2.Size = new System.Drawing.Size(72, 23);
            this.chkSkin2.TabIndex = 5;
            // 
            // lblSkin1
            // 
            this.lblSkin1.Location = new System.Drawing.Point(7, 7);
            this.lblSkin1.Name = "lblSkin1";
            this.lblSkin1.Size = new System.Drawing.Size(63, 13);
            this.lblSkin1.TabIndex = 1;
            this.lblSkin1.Text = "lblSkin1";
            this.lblSkin1.Visible = false;
            // 
            // SelectSkinControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSkin1);
            this.Controls.Add(this.TableRoot);
            this.Name = "SelectSkinControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(524, 210);
            this.TableRoot.ResumeLayout(false);
            this.TableRoot.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSkin2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSkin1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSkin1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkSkin2.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
