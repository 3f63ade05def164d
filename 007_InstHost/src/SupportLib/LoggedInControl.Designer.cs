namespace SupportLib
{
    partial class LoggedInControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnGetLicense = new DevExpress.XtraEditors.SimpleButton();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblLogin = new DevExpress.XtraEditors.LabelControl();
            this.lblLoginCaption = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnGetLicense
            // 
            this.btnGetLicense.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.btnGetLicense.Appearance.Options.UseTextOptions = true;
            this.btnGetLicense.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.btnGetLicense.Location = new System.Drawing.Point(187, 70);
            this.btnGetLicense.Name = "btnGetLicense";
            this.btnGetLicense.Size = new System.Drawing.Size(150, 25);
            this.btnGetLicense.TabIndex = 0;
            this.btnGetLicense.Text = "";
            this.btnGetLicense.Click += new System.EventHandler(this.ClickGetLicense_Click);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.lblLogin, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.lblLoginCaption, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(520, 24);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // lblLogin
            // 
            this.lblLogin.Location = new System.Drawing.Point(106, 3);
            this.lblLogin.Name = "licenseLabel";
            this.lblLogin.Size = new System.Drawing.Size(12, 13);
            this.lblLogin.TabIndex = 1;
            this.lblLogin.Text = "";
            // 
            // lblLoginCaption
            // 
            this.lblLoginCaption.Location = new System.Drawing.Point(3, 3);
            this.lblLoginCaption.Name = "label1";
            this.lblLoginCaption.Size = new System.Drawing.Size(97, 13);
            this.lblLoginCaption.TabIndex = 0;
            this.lblLoginCaption.Text = "Логин:";
            // 
            // LoggedInControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.btnGetLicense);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "LoggedInControl";
            this.Size = new System.Drawing.Size(523, 219);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnGetLicense;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl lblLogin;
        private DevExpress.XtraEditors.LabelControl lblLoginCaption;
    }
}
