/*
 * A DevExpress user control that stacks a header label, an operation label and a progress bar from
 * top to bottom. Callers drive it through three properties that read and write the child controls
 * directly, with no state of its own. The constructor must run InitializeComponent first, because
 * every property dereferences the child controls it creates.
 */
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InstHost
{
    public class FilesOperationsControl : XtraUserControl
    {
        private IContainer components;

        private TableLayoutPanel tableLayoutPanel;

        private ProgressBarControl progressBar;

        private LabelControl operationLabel;

        private LabelControl headerLabel;

        public string HeaderText
        {
            get
            {
                return this.headerLabel.Text;
            }
            set
            {
                this.headerLabel.Text = value;
            }
        }

        public string OperationText
        {
            get
            {
                return this.operationLabel.Text;
            }
            set
            {
                this.operationLabel.Text = value;
            }
        }

        /// <summary>
        /// Values outside 0 to 100 are dropped without error. For example, setting 150 leaves the
        /// bar at its previous position.
        /// </summary>
        public int Progress
        {
            get
            {
                return this.progressBar.Position;
            }
            set
            {
                if (value < 0)
                {
                    return;
                }
                if (value > 100)
                {
                    return;
                }
                this.progressBar.Position = value;
            }
        }

        public FilesOperationsControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rows are 45 and 20 pixels high, and the bar's row takes the rest. Cell coordinates place
        /// each child, so the order of Controls.Add calls does not matter. The bar shows 50 until
        /// Progress is first set.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.headerLabel = new LabelControl();
            this.progressBar = new ProgressBarControl();
            this.operationLabel = new LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.progressBar.Properties)).BeginInit();
            this.SuspendLayout();
            this.tableLayoutPanel.BackColor = Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Controls.Add(this.headerLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.progressBar, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.operationLabel, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Top;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(10);
            this.tableLayoutPanel.Name = "tableLayoutPanel1";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 45f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Size = new Size(437, 109);
            this.tableLayoutPanel.TabIndex = 3;
            this.headerLabel.Appearance.Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.headerLabel.Appearance.ForeColor = Color.Maroon;
            this.headerLabel.Dock = DockStyle.Top;
            this.headerLabel.Location = new Point(3, 3);
            this.headerLabel.Name = "label1";
            this.headerLabel.Size = new Size(210, 13);
            this.headerLabel.TabIndex = 4;
            this.headerLabel.Text = "Header";
            this.progressBar.Dock = DockStyle.Top;
            this.progressBar.EditValue = 50;
            this.progressBar.Location = new Point(0, 70);
            this.progressBar.Margin = new Padding(0, 5, 0, 0);
            this.progressBar.Name = "zSxMMV9cU7";
            this.progressBar.Properties.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            this.progressBar.Properties.EditFormat.FormatType = FormatType.Numeric;
            this.progressBar.Properties.LookAndFeel.SkinName = "DevExpress Style";
            this.progressBar.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.progressBar.Properties.NullText = "";
            this.progressBar.Properties.ShowTitle = true;
            this.progressBar.Size = new Size(437, 33);
            this.progressBar.TabIndex = 0;
            this.operationLabel.Appearance.Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.operationLabel.Appearance.ForeColor = Color.FromArgb(32, 32, 32);
            this.operationLabel.AutoSizeMode = LabelAutoSizeMode.None;
            this.operationLabel.Dock = DockStyle.Top;
            this.operationLabel.Location = new Point(3, 48);
            this.operationLabel.Name = "label2";
            this.operationLabel.Size = new Size(431, 14);
            this.operationLabel.TabIndex = 1;
            this.operationLabel.Text = "Operation";
            this.Appearance.BackColor = Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.LookAndFeel.Style = LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "FilesOperationsControl";
            this.Size = new Size(437, 221);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.progressBar.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
