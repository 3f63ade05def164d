/*
 * Presents a two-choice picker that shows a dark and a light preview image side by side, with a
 * check box under each acting as a pair of radio buttons. SetRandomPics randomly decides which
 * side shows dark and which choice starts checked, and the check box handler records the user's
 * pick. DefaultSelect and UserSelect report the preset and the current pick as "dark" or "light".
 * SkinSelectedOperations sends both values in one web request and logs the outcome.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface;

namespace InstHost
{
    public class SelectSkinControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// True when the left side shows the dark image; decides which check box means dark.
        /// </summary>
        bool isDarkOnLeft;
        /// <summary>
        /// The randomly preset choice, reported by DefaultSelect.
        /// </summary>
        bool isDarkSkin;
        /// <summary>
        /// True while dark is checked; read by UserSelect.
        /// </summary>
        bool isSkinSwitching;
        /// <summary>
        /// Guards the handler, because setting Checked inside it raises CheckedChanged again.
        /// </summary>
        bool isUpdating;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private DevExpress.XtraEditors.PictureEdit pictureRight;
        private DevExpress.XtraEditors.PictureEdit pictureLeft;
        private DevExpress.XtraEditors.CheckEdit checkLeft;
        private DevExpress.XtraEditors.CheckEdit checkRight;
        private DevExpress.XtraEditors.LabelControl labelControl;

        public string DefaultSelect
        {
            get { return isDarkSkin ? "dark" : "light"; }
        }

        public string UserSelect
        {
            get { return isSkinSwitching ? "dark" : "light"; }
        }

        public SelectSkinControl()
        {
            InitializeComponent();
            checkLeft.CheckedChanged += new EventHandler(skin_CheckChanged);
            checkRight.CheckedChanged += new EventHandler(skin_CheckChanged);
        }

        void skin_CheckChanged(object sender, EventArgs e)
        {
            if(isUpdating)
                return;
            isUpdating = true;
            // The sender always ends up checked, so clicking an already checked box leaves it
            // checked rather than clearing both.
            checkLeft.Checked = sender == checkLeft;
            checkRight.Checked = sender == checkRight;
            // Example: with dark on the right, clicking checkRight sets isSkinSwitching to true,
            // so UserSelect becomes "dark".
            isSkinSwitching = isDarkOnLeft ? checkLeft.Checked : checkRight.Checked;
            isUpdating = false;
        }

        public void SetRandomPics()
        {
            isUpdating = true;
            // Seeds a new generator from another generator's output.
            Random rnd = new Random(new Random().Next());
            isDarkOnLeft = rnd.NextDouble() >= 0.5;
            isDarkSkin = rnd.NextDouble() >= 0.5;
            if(isDarkOnLeft)
            {
                pictureLeft.Image = Properties.Resources.paquwySl70();
                pictureRight.Image = Properties.Resources.SDRuOSXdN2();
                checkLeft.Text = "dark";
                checkRight.Text = "light";
                checkLeft.Checked = isDarkSkin;
                checkRight.Checked = !isDarkSkin;
            }
            else
            {
                pictureLeft.Image = Properties.Resources.SDRuOSXdN2();
                pictureRight.Image = Properties.Resources.paquwySl70();
                checkLeft.Text = "light";
                checkRight.Text = "dark";
                checkLeft.Checked = !isDarkSkin;
                checkRight.Checked = isDarkSkin;
            }
            // Makes UserSelect equal DefaultSelect until the user clicks.
            isSkinSwitching = isDarkSkin;
            isUpdating = false;
        }

        /// <summary>
        /// Blocks the caller for up to the 10-second timeout; any exception is logged, not
        /// rethrown.
        /// </summary>
        public void SkinSelectedOperations()
        {
            WebResponse response = null;
            try
            {
                Logger.Write("Начало сета: ");
                var request = WebRequest.Create(
                    string.Concat("http://skins.devexpress.com/traffic-light.ashx?" ,
                                "product=UI-Trial&comId=YOUR_COM_ID&version=11.1.8.0",
                                "&action=skinChange",
                                "&newskin=", UserSelect ,
                            "&oldskin=", DefaultSelect));
                request.Timeout = 10000;
                response = request.GetResponse();
                if (response != null)
                {
                    Logger.Write("Конец сета: " + ((HttpWebResponse)response).StatusDescription);
                    response.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteE("Exception: " + ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureRight = new DevExpress.XtraEditors.PictureEdit();
            this.pictureLeft = new DevExpress.XtraEditors.PictureEdit();
            this.checkLeft = new DevExpress.XtraEditors.CheckEdit();
            this.checkRight = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRight.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLeft.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkLeft.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkRight.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.pictureRight, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.pictureLeft, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.checkLeft, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.checkRight, 1, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(504, 190);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // pictureRight
            // 
            this.pictureRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureRight.EditValue = Properties.Resources.paquwySl70();
            this.pictureRight.Location = new System.Drawing.Point(264, 8);
            this.pictureRight.Margin = new System.Windows.Forms.Padding(12, 8, 4, 8);
            this.pictureRight.Name = "pictureRight";
            this.pictureRight.Properties.AllowFocused = false;
            this.pictureRight.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureRight.Properties.Appearance.Options.UseBackColor = true;
            this.pictureRight.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureRight.Properties.NullText = "Images …";
            this.pictureRight.Properties.ShowMenu = false;
            this.pictureRight.Size = new System.Drawing.Size(236, 145);
            this.pictureRight.TabIndex = 3;
            // 
            // pictureLeft
            // 
            this.pictureLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureLeft.EditValue = Properties.Resources.SDRuOSXdN2();
            this.pictureLeft.Location = new System.Drawing.Point(4, 8);
            this.pictureLeft.Margin = new System.Windows.Forms.Padding(4, 8, 12, 8);
            this.pictureLeft.Name = "pictureLeft";
            this.pictureLeft.Properties.AllowFocused = false;
            this.pictureLeft.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureLeft.Properties.Appearance.Options.UseBackColor = true;
            this.pictureLeft.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureLeft.Properties.NullText = "Images …";
            this.pictureLeft.Properties.ShowMenu = false;
            this.pictureLeft.Size = new System.Drawing.Size(236, 145);
            this.pictureLeft.TabIndex = 2;
            // 
            // checkLeft
            // 
            this.checkLeft.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.checkLeft.Location = new System.Drawing.Point(87, 164);
            this.checkLeft.Name = "checkLeft";
            this.checkLeft.Properties.AllowFocused = false;
            this.checkLeft.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkLeft.Properties.Appearance.Options.UseFont = true;
            this.checkLeft.Properties.AutoWidth = true;
            this.checkLeft.Properties.Caption = "light";
            this.checkLeft.Size = new System.Drawing.Size(78, 23);
            this.checkLeft.TabIndex = 4;
            // 
            // checkRight
            // 
            this.checkRight.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.checkRight.Location = new System.Drawing.Point(342, 164);
            this.checkRight.Name = "checkRight";
            this.checkRight.Properties.AllowFocused = false;
            this.checkRight.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.checkRight.Properties.Appearance.Options.UseFont = true;
            this.checkRight.Properties.AutoWidth = true;
            this.checkRight.Properties.Caption = "dark";
            this.checkRight.Size = new System.Drawing.Size(72, 23);
            this.checkRight.TabIndex = 5;
            // 
            // labelControl
            // 
            this.labelControl.Location = new System.Drawing.Point(7, 7);
            this.labelControl.Name = "labelControl";
            this.labelControl.Size = new System.Drawing.Size(63, 13);
            this.labelControl.TabIndex = 1;
            this.labelControl.Text = "labelControl";
            this.labelControl.Visible = false;
            // 
            // SelectSkinControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControl);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SelectSkinControl";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.Size = new System.Drawing.Size(524, 210);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureRight.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLeft.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkLeft.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkRight.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
