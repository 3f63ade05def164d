namespace ProxyChecker2.Design.Dialogs
{
    partial class TestCheckServerDialog
    {
        /// <summary>
        ///  Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Освободить все используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        ///  Обязательный метод для поддержки конструктора - не изменяйте
        ///  содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            pictureEditHttps = new DevExpress.XtraEditors.PictureEdit();
            pictureEditHttp = new DevExpress.XtraEditors.PictureEdit();
            timer1 = new System.Windows.Forms.Timer(components);
            labelControl3 = new DevExpress.XtraEditors.LabelControl();
            textEdit1 = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(pictureEditHttps.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureEditHttp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(textEdit1.Properties)).BeginInit();
            SuspendLayout();
            // 
            // simpleButton1
            // 
            simpleButton1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            simpleButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            simpleButton1.Location = new System.Drawing.Point(265, 95);
            simpleButton1.Name = "simpleButton1";
            simpleButton1.Size = new System.Drawing.Size(75, 23);
            simpleButton1.TabIndex = 0;
            simpleButton1.Text = "OK";
            // 
            // labelControl1
            // 
            labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            labelControl1.Appearance.ForeColor = System.Drawing.Color.Black;
            labelControl1.Appearance.Options.UseFont = true;
            labelControl1.Appearance.Options.UseForeColor = true;
            labelControl1.Location = new System.Drawing.Point(12, 41);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(93, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.доступность_http;
            // 
            // labelControl2
            // 
            labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            labelControl2.Appearance.ForeColor = System.Drawing.Color.Black;
            labelControl2.Appearance.Options.UseFont = true;
            labelControl2.Appearance.Options.UseForeColor = true;
            labelControl2.Location = new System.Drawing.Point(12, 67);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(98, 13);
            labelControl2.TabIndex = 2;
            labelControl2.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.доступность_https;
            // 
            // pictureEditHttps
            // 
            pictureEditHttps.EditValue = ProxyChecker2.Properties.Resources.ajax_loader;
            pictureEditHttps.Location = new System.Drawing.Point(118, 64);
            pictureEditHttps.Name = "pictureEditHttps";
            pictureEditHttps.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEditHttps.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            pictureEditHttps.Properties.Appearance.Options.UseBackColor = true;
            pictureEditHttps.Properties.Appearance.Options.UseFont = true;
            pictureEditHttps.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pictureEditHttps.Size = new System.Drawing.Size(20, 20);
            pictureEditHttps.TabIndex = 4;
            // 
            // pictureEditHttp
            // 
            pictureEditHttp.EditValue = ProxyChecker2.Properties.Resources.ajax_loader;
            pictureEditHttp.Location = new System.Drawing.Point(118, 38);
            pictureEditHttp.Name = "pictureEditHttp";
            pictureEditHttp.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            pictureEditHttp.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            pictureEditHttp.Properties.Appearance.Options.UseBackColor = true;
            pictureEditHttp.Properties.Appearance.Options.UseFont = true;
            pictureEditHttp.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pictureEditHttp.Size = new System.Drawing.Size(20, 20);
            pictureEditHttp.TabIndex = 3;
            // 
            // timer1
            // 
            timer1.Interval = 1000;
            timer1.Tick += Timer1_Tick;
            // 
            // labelControl3
            // 
            labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            labelControl3.Appearance.ForeColor = System.Drawing.Color.Black;
            labelControl3.Appearance.Options.UseFont = true;
            labelControl3.Appearance.Options.UseForeColor = true;
            labelControl3.Location = new System.Drawing.Point(12, 12);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new System.Drawing.Size(35, 13);
            labelControl3.TabIndex = 5;
            labelControl3.Text = ProxyChecker2.Properties.ProxyChecker2StringResources.адрес5666eb06_5a69_45da_9317_c00d8fb550b4;
            // 
            // textEdit1
            // 
            textEdit1.Location = new System.Drawing.Point(53, 9);
            textEdit1.Name = "textEdit1";
            textEdit1.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            textEdit1.Properties.Appearance.Options.UseFont = true;
            textEdit1.Properties.ReadOnly = true;
            textEdit1.Size = new System.Drawing.Size(286, 20);
            textEdit1.TabIndex = 6;
            // 
            // TestCheckServerDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(352, 130);
            Controls.Add(textEdit1);
            Controls.Add(labelControl3);
            Controls.Add(pictureEditHttps);
            Controls.Add(pictureEditHttp);
            Controls.Add(labelControl2);
            Controls.Add(labelControl1);
            Controls.Add(simpleButton1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximumSize = new System.Drawing.Size(358, 154);
            MinimumSize = new System.Drawing.Size(358, 154);
            Name = "TestCheckServerDialog";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = ProxyChecker2.Properties.ProxyChecker2StringResources.проверка_адреса;
            ((System.ComponentModel.ISupportInitialize)(pictureEditHttps.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureEditHttp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(textEdit1.Properties)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.PictureEdit pictureEditHttp;
        private DevExpress.XtraEditors.PictureEdit pictureEditHttps;
        private System.Windows.Forms.Timer timer1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.TextEdit textEdit1;
    }
}
