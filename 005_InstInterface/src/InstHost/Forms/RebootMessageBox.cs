/*
 * Shows a modal yes/no prompt with a warning icon, text from resources and two buttons, and
 * reports which button was pressed. Show creates a fresh form and blocks in ShowDialog. Each
 * button's click handler sets DialogResult, which ends the modal loop and becomes Show's return
 * value.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost.Forms
{
    public class RebootMessageBox : XtraForm
    {
        public RebootMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns Yes or No from the buttons, or Cancel if the window is closed without pressing
        /// either.
        /// </summary>
        public static DialogResult Show()
        {
            return new RebootMessageBox().ShowDialog();
        }

        /// <summary>
        /// okButton is wired to this handler, and cancelButton to noButton_Click.
        /// </summary>
        private void yesButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
        }

        private void noButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.rootTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.messageTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.resultLabelControl = new DevExpress.XtraEditors.LabelControl();
            this.rootTableLayoutPanel.SuspendLayout();
            this.buttonsTableLayoutPanel.SuspendLayout();
            this.messageTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            this.rootTableLayoutPanel.ColumnCount = 1;
            this.rootTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.buttonsTableLayoutPanel, 0, 1);
            this.rootTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.messageTableLayoutPanel, 0, 0);
            ((System.Windows.Forms.Control)(this.rootTableLayoutPanel)).Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.Windows.Forms.Control)(this.rootTableLayoutPanel)).Location = new System.Drawing.Point(0, 0);
            ((System.Windows.Forms.Control)(this.rootTableLayoutPanel)).Name = "rootTableLayoutPanel";
            this.rootTableLayoutPanel.Padding = new System.Windows.Forms.Padding(12);
            this.rootTableLayoutPanel.RowCount = 2;
            this.rootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            ((System.Windows.Forms.Control)(this.rootTableLayoutPanel)).Size = new System.Drawing.Size(359, 111);
            this.rootTableLayoutPanel.TabIndex = 0;
            this.buttonsTableLayoutPanel.ColumnCount = 4;
            this.buttonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.buttonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonsTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.okButton, 1, 0);
            this.buttonsTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.cancelButton, 2, 0);
            ((System.Windows.Forms.Control)(this.buttonsTableLayoutPanel)).Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.Windows.Forms.Control)(this.buttonsTableLayoutPanel)).Location = new System.Drawing.Point(12, 69);
            this.buttonsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            ((System.Windows.Forms.Control)(this.buttonsTableLayoutPanel)).Name = global::InstHost.Properties.Resources.Rebootmessageboxbuttonblock_Name;
            this.buttonsTableLayoutPanel.RowCount = 1;
            this.buttonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            ((System.Windows.Forms.Control)(this.buttonsTableLayoutPanel)).Size = new System.Drawing.Size(335, 30);
            this.buttonsTableLayoutPanel.TabIndex = 0;
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            ((System.Windows.Forms.Control)(this.okButton)).Location = new System.Drawing.Point(14, 3);
            ((System.Windows.Forms.Control)(this.okButton)).Name = "okButton";
            ((System.Windows.Forms.Control)(this.okButton)).Size = new System.Drawing.Size(150, 24);
            this.okButton.TabIndex = 0;
            this.okButton.Text = global::InstHost.Properties.Resources.Rebootmessageboxyes_Text;
            this.okButton.Click += new System.EventHandler(this.yesButton_Click);
            this.cancelButton.Anchor = AnchorStyles.None;
            ((System.Windows.Forms.Control)(this.cancelButton)).Location = new System.Drawing.Point(170, 3);
            ((System.Windows.Forms.Control)(this.cancelButton)).Name = "cancelButton";
            ((System.Windows.Forms.Control)(this.cancelButton)).Size = new System.Drawing.Size(150, 24);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = global::InstHost.Properties.Resources.Rebootmessageboxno_Text;
            this.cancelButton.Click += new System.EventHandler(this.noButton_Click);
            this.messageTableLayoutPanel.ColumnCount = 2;
            this.messageTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 19.32773F));
            this.messageTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 80.67227F));
            this.messageTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.pictureBox1, 0, 0);
            this.messageTableLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.resultLabelControl, 1, 0);
            ((System.Windows.Forms.Control)(this.messageTableLayoutPanel)).Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.Windows.Forms.Control)(this.messageTableLayoutPanel)).Location = new System.Drawing.Point(12, 12);
            this.messageTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            ((System.Windows.Forms.Control)(this.messageTableLayoutPanel)).Name = global::InstHost.Properties.Resources.Rebootmessageboxmessageblock_Name;
            this.messageTableLayoutPanel.RowCount = 1;
            this.messageTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.messageTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62F));
            ((System.Windows.Forms.Control)(this.messageTableLayoutPanel)).Size = new System.Drawing.Size(335, 57);
            this.messageTableLayoutPanel.TabIndex = 1;
            this.pictureBox1.Anchor = AnchorStyles.None;
            this.pictureBox1.Image = global::InstHost.Properties.Resources.warning;
            ((System.Windows.Forms.Control)(this.pictureBox1)).Location = new System.Drawing.Point(8, 4);
            ((System.Windows.Forms.Control)(this.pictureBox1)).Margin = new System.Windows.Forms.Padding(0);
            ((System.Windows.Forms.Control)(this.pictureBox1)).Name = global::InstHost.Properties.Resources.Rebootmessageboxpb_Name;
            ((System.Windows.Forms.Control)(this.pictureBox1)).Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.resultLabelControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Location = new System.Drawing.Point(70, 15);
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Name = global::InstHost.Properties.Resources.Rebootmessageboxtext_Name;
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Size = new System.Drawing.Size(259, 26);
            this.resultLabelControl.TabIndex = 1;
            ((System.Windows.Forms.Control)(this.resultLabelControl)).Text = global::InstHost.Properties.Resources.Rebootmessageboxtext_Text;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(359, 111);
            ((System.Windows.Forms.Control.ControlCollection)(this.Controls)).Add((System.Windows.Forms.Control)this.rootTableLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(375, 145);
            this.Name = "RebootMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.Windows.Forms.Control)(this)).Text = global::InstHost.Properties.Resources.Rebootmessageboxtitle_Text;
            this.rootTableLayoutPanel.ResumeLayout(false);
            this.buttonsTableLayoutPanel.ResumeLayout(false);
            this.messageTableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel rootTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel buttonsTableLayoutPanel;
        private DevExpress.XtraEditors.SimpleButton okButton;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
        private DevExpress.XtraEditors.LabelControl resultLabelControl;
        private System.Windows.Forms.TableLayoutPanel messageTableLayoutPanel;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
