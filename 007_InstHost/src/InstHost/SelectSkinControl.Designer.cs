namespace InstHost
{
    partial class SelectSkinControl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.graySkinPic = new DevExpress.XtraEditors.PictureEdit();
            this.landingPic = new DevExpress.XtraEditors.PictureEdit();
            this.winterSkinCheck = new DevExpress.XtraEditors.CheckEdit();
            this.graySkinCheck = new DevExpress.XtraEditors.CheckEdit();
            this.headsUp = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.graySkinCheck.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.winterSkinCheck.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.landingPic.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.graySkinPic.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.winterSkinCheck, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.graySkinCheck, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.landingPic, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.graySkinPic, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(504, 190);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // landingPic
            // 
            this.landingPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.landingPic.EditValue = global::InstHost.Properties.Resources.Gray;
            this.landingPic.Location = new System.Drawing.Point(4, 8);
            this.landingPic.Margin = new System.Windows.Forms.Padding(4, 8, 12, 8);
            this.landingPic.Name = "landingPic";
            this.landingPic.Properties.AllowFocused = false;
            this.landingPic.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.landingPic.Properties.Appearance.Options.UseBackColor = true;
            this.landingPic.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.landingPic.Properties.NullText = "failed to load";
            this.landingPic.Properties.ShowMenu = false;
            this.landingPic.Size = new System.Drawing.Size(236, 145);
            this.landingPic.TabIndex = 2;
            // 
            // graySkinPic
            // 
            this.graySkinPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graySkinPic.EditValue = global::InstHost.Properties.Resources.Winter;
            this.graySkinPic.Location = new System.Drawing.Point(264, 8);
            this.graySkinPic.Margin = new System.Windows.Forms.Padding(12, 8, 4, 8);
            this.graySkinPic.Name = "graySkinPic";
            this.graySkinPic.Properties.AllowFocused = false;
            this.graySkinPic.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.graySkinPic.Properties.Appearance.Options.UseBackColor = true;
            this.graySkinPic.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.graySkinPic.Properties.NullText = "failed to load";
            this.graySkinPic.Properties.ShowMenu = false;
            this.graySkinPic.Size = new System.Drawing.Size(236, 145);
            this.graySkinPic.TabIndex = 3;
            // 
            // graySkinCheck
            // 
            this.graySkinCheck.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.graySkinCheck.Location = new System.Drawing.Point(342, 164);
            this.graySkinCheck.Name = "graySkinCheck";
            this.graySkinCheck.Properties.AllowFocused = false;
            this.graySkinCheck.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.graySkinCheck.Properties.Appearance.Options.UseFont = true;
            this.graySkinCheck.Properties.AutoWidth = true;
            this.graySkinCheck.Properties.Caption = "Winter";
            this.graySkinCheck.Size = new System.Drawing.Size(72, 23);
            this.graySkinCheck.TabIndex = 5;
            // 
            // winterSkinCheck
            // 
            this.winterSkinCheck.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.winterSkinCheck.Location = new System.Drawing.Point(87, 164);
            this.winterSkinCheck.Name = "winterSkinCheck";
            this.winterSkinCheck.Properties.AllowFocused = false;
            this.winterSkinCheck.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.winterSkinCheck.Properties.Appearance.Options.UseFont = true;
            this.winterSkinCheck.Properties.AutoWidth = true;
            this.winterSkinCheck.Properties.Caption = "Gray";
            this.winterSkinCheck.Size = new System.Drawing.Size(78, 23);
            this.winterSkinCheck.TabIndex = 4;
            // 
            // headsUp
            // 
            this.headsUp.Location = new System.Drawing.Point(7, 7);
            this.headsUp.Name = "headsUp";
            this.headsUp.Size = new System.Drawing.Size(63, 13);
            this.headsUp.TabIndex = 1;
            this.headsUp.Text = "headsUp";
            this.headsUp.Visible = false;
            // 
            // SelectSkinControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.headsUp);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SelectSkinControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(524, 210);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.graySkinPic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.landingPic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.winterSkinCheck.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.graySkinCheck.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.PictureEdit landingPic;
        private DevExpress.XtraEditors.PictureEdit graySkinPic;
        private DevExpress.XtraEditors.CheckEdit graySkinCheck;
        private DevExpress.XtraEditors.CheckEdit winterSkinCheck;
        private DevExpress.XtraEditors.LabelControl headsUp;

    }
}
