using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    partial class RunAfterControl
    {
        private IContainer components = null;

        private CheckedListBoxControl clbRunAfter;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.clbRunAfter = new DevExpress.XtraEditors.CheckedListBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.clbRunAfter)).BeginInit();
            this.SuspendLayout();
            // 
            // clb_RunAfter
            // 
            this.clbRunAfter.Appearance.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.clbRunAfter.Appearance.Options.UseFont = true;
            this.clbRunAfter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.clbRunAfter.CheckOnClick = true;
            this.clbRunAfter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbRunAfter.HotTrackItems = true;
            this.clbRunAfter.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
            this.clbRunAfter.ItemHeight = 24;
            this.clbRunAfter.Location = new System.Drawing.Point(0, 0);
            this.clbRunAfter.Name = "clb_RunAfter";
            this.clbRunAfter.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.clbRunAfter.Size = new System.Drawing.Size(476, 243);
            this.clbRunAfter.TabIndex = 3;
            // 
            // RunAfterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.clbRunAfter);
            this.Name = "RunAfterControl";
            this.Size = new System.Drawing.Size(476, 243);
            ((System.ComponentModel.ISupportInitialize)(this.clbRunAfter)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
