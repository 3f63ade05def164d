using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost
{
    /// <summary>
    /// The wizard's terms page: the terms of service and a box to accept them; the wizard allows
    /// Next only while it is checked.
    /// </summary>
    public class TermsOfServicesControl : XtraUserControl
    {
        private MemoEdit termsMemo;
        private CheckEdit agreeCheck;

        public TermsOfServicesControl()
        {
            InitializeComponent();
        }

        public bool IsAgree
        {
            get { return agreeCheck.Checked; }
        }

        public event EventHandler IsAgreeChanged;

        private void agreeCheck_CheckedChanged(object sender, EventArgs e)
        {
            if (IsAgreeChanged != null)
                IsAgreeChanged(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            termsMemo = new MemoEdit();
            agreeCheck = new CheckEdit();
            SuspendLayout();
            termsMemo.Dock = DockStyle.Fill;
            termsMemo.Name = "termsMemo";
            termsMemo.ReadOnly = true;
            termsMemo.Text = "Terms of service of the product.";
            agreeCheck.Dock = DockStyle.Bottom;
            agreeCheck.Name = "agreeCheck";
            agreeCheck.Text = "I accept the terms of service";
            agreeCheck.CheckedChanged += agreeCheck_CheckedChanged;
            Controls.Add(termsMemo);
            Controls.Add(agreeCheck);
            Name = "TermsOfServicesControl";
            Size = new System.Drawing.Size(514, 240);
            ResumeLayout(false);
        }
    }
}
