using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstGlobal.UserAuth
{
    /// <summary>
    /// Asks for the account of a product (login and password) and, on OK, keeps it for the product
    /// (UserAuthInfo) where the installer's helper reads it back.
    /// </summary>
    public class GetAuthCredentials : XtraForm
    {
        /// <summary>The manufacturer key the installer's helper reads the account from.</summary>
        private const string Manufacturer = "960508aea7c5cc3a";

        private readonly string locale;
        private readonly string name;
        private TextEdit loginEdit;
        private TextEdit passwordEdit;
        private SimpleButton okButton;
        private SimpleButton cancelButton;

        public GetAuthCredentials(string locale, string name)
        {
            this.locale = locale;
            this.name = name;
            InitializeComponent();
            Text = name;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(loginEdit.Text) || string.IsNullOrEmpty(passwordEdit.Text))
                return;
            UserAuthInfo.StoreAuthInfoToRegistry(Manufacturer, locale, name, new User { Login = loginEdit.Text, Password = passwordEdit.Text });
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            loginEdit = new TextEdit();
            passwordEdit = new TextEdit();
            okButton = new SimpleButton();
            cancelButton = new SimpleButton();
            SuspendLayout();
            loginEdit.Location = new System.Drawing.Point(12, 12);
            loginEdit.Size = new System.Drawing.Size(260, 20);
            passwordEdit.Location = new System.Drawing.Point(12, 40);
            passwordEdit.Size = new System.Drawing.Size(260, 20);
            passwordEdit.PasswordChar = '*';
            okButton.Location = new System.Drawing.Point(116, 70);
            okButton.Text = "OK";
            okButton.Click += okButton_Click;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(197, 70);
            cancelButton.Text = "Cancel";
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(284, 104);
            Controls.Add(loginEdit);
            Controls.Add(passwordEdit);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
    }
}
