/*
 * A borderless form holding one progress bar that shows its value as a title, sized 500 by 65 and
 * placed manually by the caller; the caller moves the bar by setting Percent.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing;
using ProxyChecker2.Properties;
using System.Windows.Forms;

namespace ProxyChecker2.Design.Dialogs
{
    public class ProgressDialog : XtraForm
    {
        public int Percent
        {
            get => (int)progressBarControl1.EditValue;
            set
            {
                // Values outside 0 to 100 are ignored, so the bar keeps its last value; setting
                // 150 after 40 leaves it at 40.
                if (value < 0 || value > 100)
                    return;
                progressBarControl1.EditValue = value;
            }
        }

        public ProgressDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            progressBarControl1 = new DevExpress.XtraEditors.ProgressBarControl();
            ((System.ComponentModel.ISupportInitialize)(progressBarControl1.Properties)).BeginInit();
            SuspendLayout();
            // 
            // progressBarControl1
            // 
            progressBarControl1.Dock = DockStyle.Fill;
            progressBarControl1.Location = new System.Drawing.Point(0, 0);
            progressBarControl1.Name = "progressBarControl1";
            progressBarControl1.Properties.Appearance.Font = new Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            progressBarControl1.Properties.Appearance.Options.UseFont = true;
            progressBarControl1.Properties.ShowTitle = true;
            progressBarControl1.Properties.Step = 1;
            progressBarControl1.Size = new System.Drawing.Size(500, 65);
            progressBarControl1.TabIndex = 0;
            // 
            // ProgressDialog
            // 
            Appearance.Font = new Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            Appearance.Options.UseFont = true;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(500, 65);
            Controls.Add(progressBarControl1);
            FormBorderStyle = FormBorderStyle.None;
            Name = "ProgressDialog";
            StartPosition = FormStartPosition.Manual;
            Text = ProxyChecker2StringResources.тестирование_модуля;
            ((System.ComponentModel.ISupportInitialize)(progressBarControl1.Properties)).EndInit();
            ResumeLayout(false);

        }

        private IContainer components = null;
        private ProgressBarControl progressBarControl1;
    }
}
