/*
 * Shows a modal question dialog with an image, a message label and two buttons. Show builds the
 * form and returns ShowDialog's result. Each click handler sets DialogResult, which closes the
 * form and becomes that result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstHost.Properties;

namespace InstHost.Forms {
    public class RebootMessageBox : XtraForm {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private SimpleButton bYesStay;
        private SimpleButton bNoReboot;
        private LabelControl labelControl;
        private TableLayoutPanel icTLP;
        private PictureBox qHardMark;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RebootMessageBox() 
        {
            this.InitializeComponent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DialogResult Show()
        {
            // Closing the window by its title bar returns Cancel instead of Yes or No.
            return new RebootMessageBox().ShowDialog();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void bYesStay_Click(object sender, EventArgs e)
        {
            // Setting a non-None DialogResult closes the modal form.
            this.DialogResult = DialogResult.Yes;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void bNoReboot_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // disposing is false when called from the finalizer, where managed objects must not be
            // touched.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons sit in the two auto-sized middle columns of a four-column row, so the two
        /// 50% outer columns keep them centred.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.bYesStay = new SimpleButton();
            this.bNoReboot = new SimpleButton();
            this.icTLP = new TableLayoutPanel();
            this.qHardMark = new PictureBox();
            this.labelControl = new LabelControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.icTLP.SuspendLayout();
            ((ISupportInitialize)this.qHardMark).BeginInit();
            this.SuspendLayout();

            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.icTLP, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18812);
            this.tableLayoutPanel1.Padding = new Padding(12);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(359, 111);
            this.tableLayoutPanel1.TabIndex = 0;

            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            this.tableLayoutPanel2.Controls.Add(this.bYesStay, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.bNoReboot, 2, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(12, 69);
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(16496);
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel2.Size = new Size(335, 30);
            this.tableLayoutPanel2.TabIndex = 0;

            this.bYesStay.Anchor = AnchorStyles.None;
            this.bYesStay.Location = new Point(14, 3);
            this.bYesStay.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18848);
            this.bYesStay.Size = new Size(150, 24);
            this.bYesStay.TabIndex = 0;
            this.bYesStay.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18882);
            this.bYesStay.Click += new EventHandler(this.bYesStay_Click);

            this.bNoReboot.Anchor = AnchorStyles.None;
            this.bNoReboot.Location = new Point(170, 3);
            this.bNoReboot.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18926);
            this.bNoReboot.Size = new Size(150, 24);
            this.bNoReboot.TabIndex = 1;
            this.bNoReboot.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(18962);
            this.bNoReboot.Click += new EventHandler(this.bNoReboot_Click);

            this.icTLP.ColumnCount = 2;
            this.icTLP.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 19.32773f));
            this.icTLP.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80.67227f));
            this.icTLP.Controls.Add(this.qHardMark, 0, 0);
            this.icTLP.Controls.Add(this.labelControl, 1, 0);
            this.icTLP.Dock = DockStyle.Fill;
            this.icTLP.Location = new Point(12, 12);
            this.icTLP.Margin = new Padding(0);
            this.icTLP.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19008);
            this.icTLP.RowCount = 1;
            this.icTLP.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.icTLP.RowStyles.Add(new RowStyle(SizeType.Absolute, 62f));
            this.icTLP.Size = new Size(335, 57);
            this.icTLP.TabIndex = 1;

            this.qHardMark.Anchor = AnchorStyles.None;
            this.qHardMark.Image = Resources.OxJHNdS2vT();
            this.qHardMark.Location = new Point(8, 4);
            this.qHardMark.Margin = new Padding(0);
            this.qHardMark.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19046);
            this.qHardMark.Size = new Size(48, 48);
            this.qHardMark.TabIndex = 2;
            this.qHardMark.TabStop = false;

            this.labelControl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.labelControl.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.labelControl.Location = new Point(70, 15);
            this.labelControl.Margin = new Padding(6, 3, 6, 3);
            this.labelControl.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19070);
            this.labelControl.Size = new Size(259, 26);
            this.labelControl.TabIndex = 1;
            this.labelControl.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19098);

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(359, 111);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(375, 145);
            this.Name = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19238);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(19274);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.icTLP.ResumeLayout(false);
            ((ISupportInitialize)this.qHardMark).EndInit();
            this.ResumeLayout(false);
        }
    }
}
