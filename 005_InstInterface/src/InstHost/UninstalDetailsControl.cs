/*
 * Shows a white panel with two check boxes, each above a gray wrapped description label, stacked
 * in a table whose last row takes the spare height. ProgramFiles and AppData read and write the
 * boxes' checked state directly.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace InstHost
{
    public class UninstalDetailsControl : XtraUserControl
    {
        private IContainer components;

        private TableLayoutPanel tableLayoutPanel;

        private CheckEdit programFilesCheckEdit;

        private CheckEdit appDataCheckEdit;

        private LabelControl programFilesLabel;

        private LabelControl appDataLabel;

        /// <summary>
        /// The value lives only in the check box, so it is usable once the constructor has run
        /// InitializeComponent.
        /// </summary>
        public bool ProgramFiles
        {
            get
            {
                return this.programFilesCheckEdit.Checked;
            }
            set
            {
                this.programFilesCheckEdit.Checked = value;
            }
        }

        public bool AppData
        {
            get
            {
                return this.appDataCheckEdit.Checked;
            }
            set
            {
                this.appDataCheckEdit.Checked = value;
            }
        }

        public UninstalDetailsControl()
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
        /// Rows are 24, 40, 24 and 40 pixels, then the remainder; each label's 23-pixel left margin
        /// indents it under its box.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.appDataLabel = new LabelControl();
            this.programFilesCheckEdit = new CheckEdit();
            this.appDataCheckEdit = new CheckEdit();
            this.programFilesLabel = new LabelControl();
            this.tableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)this.programFilesCheckEdit.Properties).BeginInit();
            ((ISupportInitialize)this.appDataCheckEdit.Properties).BeginInit();
            this.SuspendLayout();
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Controls.Add(this.appDataLabel, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.programFilesCheckEdit, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.appDataCheckEdit, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.programFilesLabel, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 0);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(2660);
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel.Size = new Size(424, 182);
            this.tableLayoutPanel.TabIndex = 0;
            this.appDataLabel.Appearance.ForeColor = Color.Gray;
            this.appDataLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.appDataLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.appDataLabel.AutoSizeMode = LabelAutoSizeMode.None;
            this.appDataLabel.Dock = DockStyle.Fill;
            this.appDataLabel.Location = new Point(23, 91);
            this.appDataLabel.Margin = new Padding(23, 3, 3, 3);
            this.appDataLabel.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(2996);
            this.appDataLabel.Size = new Size(398, 34);
            this.appDataLabel.TabIndex = 3;
            this.appDataLabel.Text = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3026);
            this.programFilesCheckEdit.Anchor = AnchorStyles.Left;
            this.programFilesCheckEdit.Location = new Point(1, 2);
            this.programFilesCheckEdit.Margin = new Padding(1, 2, 1, 3);
            this.programFilesCheckEdit.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3252);
            this.programFilesCheckEdit.Properties.AllowFocused = false;
            this.programFilesCheckEdit.Properties.Appearance.Font = new Font((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(868), 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.programFilesCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.programFilesCheckEdit.Properties.AutoWidth = true;
            this.programFilesCheckEdit.Properties.Caption = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3284);
            this.programFilesCheckEdit.Size = new Size(292, 19);
            this.programFilesCheckEdit.TabIndex = 0;
            this.appDataCheckEdit.Anchor = AnchorStyles.Left;
            this.appDataCheckEdit.Location = new Point(1, 66);
            this.appDataCheckEdit.Margin = new Padding(1, 2, 1, 3);
            this.appDataCheckEdit.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3358);
            this.appDataCheckEdit.Properties.AllowFocused = false;
            this.appDataCheckEdit.Properties.Appearance.Font = new Font((string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(868), 9f, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.appDataCheckEdit.Properties.Appearance.Options.UseFont = true;
            this.appDataCheckEdit.Properties.AutoWidth = true;
            this.appDataCheckEdit.Properties.Caption = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3380);
            this.appDataCheckEdit.Size = new Size(283, 19);
            this.appDataCheckEdit.TabIndex = 1;
            this.programFilesLabel.Appearance.ForeColor = Color.Gray;
            this.programFilesLabel.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.programFilesLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.programFilesLabel.AutoSizeMode = LabelAutoSizeMode.None;
            this.programFilesLabel.Dock = DockStyle.Fill;
            this.programFilesLabel.Location = new Point(23, 27);
            this.programFilesLabel.Margin = new Padding(23, 3, 3, 3);
            this.programFilesLabel.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3442);
            this.programFilesLabel.Size = new Size(398, 34);
            this.programFilesLabel.TabIndex = 2;
            this.programFilesLabel.Text = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3472);
            this.Appearance.BackColor = Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = (string)jM37hCqOX9m8Nh9Qnf.Yudhw4biXbegjf7rTW.ITA6ZVEH4W(3720);
            this.Size = new Size(424, 182);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((ISupportInitialize)this.programFilesCheckEdit.Properties).EndInit();
            ((ISupportInitialize)this.appDataCheckEdit.Properties).EndInit();
            this.ResumeLayout(false);
        }
    }
}
