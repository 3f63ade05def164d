/*
 * A DevExpress user control that collects a login and password, hands them back through a User
 * object and raises ClickAuthorize when the Authorize button is pressed. Setting User fills both
 * fields and locks them if a login is present, and the Clear link unlocks them for new input. It
 * also listens to the static InstallerService.OnCommand, so outside commands can insert a login or
 * a password, or press Authorize, on the control's UI thread. IsHash records whether the password
 * box still holds a stored hash, and any edit to the password resets it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using InstGlobal.UserAuth;
using SupportLib.Properties;
using SupportLib.Services;
using InstInterface;
using DotNet4Replacement;

namespace SupportLib
{
    public class AuthorizationControl : XtraUserControl
    {
        #region Fields

        private User _user;
        private string    _locale;

        protected string Login
        {
            // The login is trimmed and lowercased, so " Bob " comes back as "bob".
            get { return this.textEdit1.Text.Trim().ToLower(); }
            set { this.textEdit1.Text = value; }
        }

        protected string Password
        {
            get { return this.textEdit2.Text; }
            set { this.textEdit2.Text = value; }
        }

        public User User
        {
            get
            {
                // The typed values are copied into the stored User only while both fields are
                // editable. When the fields are locked, the User keeps the values it was given,
                // and the same instance is returned.
                if (this.checkTextBoxText())
                {
                    this._user.Login = this.Login;
                    if (this.IsHash)
                        this._user.PasswordHash = this.Password;
                    else
                        this._user.Password = this.Password;
                }

                return this._user;
            }
            set
            {
                this._user = value;

                // Order matters here. Assigning Password fires PasswordTextChanged, which clears
                // IsHash, so IsHash must be set after Password or a stored hash would be treated
                // as plain text. Clear() then locks the fields when a login was supplied.
                this.Login = this._user.VisibleLogin;
                this.Password = this._user.IsPasswordHash ? this._user.PasswordHash : this._user.Password;
                this.IsHash  = this._user.IsPasswordHash;
                this.Clear();
            }
        }

        public bool ShowRegLink
        {
            get { return this.RegLink.Visible; }
            set { this.RegLink.Visible = value; }
        }

        public string     Locale
        {
            get { return this._locale; }
            set { this._locale = value; }
        }

        protected bool     IsHash { get; set; }

        public DotNet4Replacement.Action ClickAuthorize;

        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label2;
        private Label label1;
        private SimpleButton btnAuthorize;
        private TextEdit textEdit1;
        private TextEdit textEdit2;
        private LinkLabel RegLink;
        private LinkLabel LinkClear;
        #endregion

        public AuthorizationControl()
        {
            this.InitializeComponent();
            this.textEdit2.TextChanged += this.PasswordTextChanged;

            InstallerService.OnCommand += this.EnsureFocusOnCommand;
        }

        private void EnsureFocusOnCommand(object sender, ServiceCommandArgs e)
        {
            if (e.Command == InstallerServiceCommand.InsertEmail)
            {
                try
                {
                    // Invoke needs a window handle, so before the control is created the command
                    // is ignored and ExecutedCommand is left unchanged. ExecutedCommand is reset
                    // to None only after the value has been applied.
                    if (!this.IsHandleCreated)
                        return;

                    this.Invoke(new MethodInvoker(() => this.Login = (string)e.Argument));
                    (InstallerService.Instance).ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception ex)
                {
                    // All three commands log with this same resource message.
                    Logger.WriteE(string.Format(Resources.Couldn_t_set___Password_with_value___0____1_, ex));
                }
            }

            if (e.Command == InstallerServiceCommand.InsertPassword)
            {
                try
                {
                    if (!this.IsHandleCreated)
                        return;

                    this.Invoke(new MethodInvoker(() => this.Password = (string)e.Argument));
                    (InstallerService.Instance).ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception ex)
                {
                    Logger.WriteE(string.Format(Resources.Couldn_t_set___Password_with_value___0____1_, ex));
                }
            }

            if (e.Command == InstallerServiceCommand.Authorize)
            {
                try
                {
                    if (!this.IsHandleCreated)
                        return;

                    // Authorize is simulated by calling the click handler with null arguments,
                    // which raises ClickAuthorize.
                    this.Invoke(new MethodInvoker(() => this.btnAuthorize_Click(null, null)));
                    (InstallerService.Instance).ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception ex)
                {
                    Logger.WriteE(string.Format(Resources.Couldn_t_set___Password_with_value___0____1_, ex));
                }
            }
        }

        private void PasswordTextChanged(object sender, EventArgs e)
        {
            // Once the user edits the password box, it no longer holds the stored hash.
            this.IsHash = false;
        }

        private void btnAuthorize_Click(object sender, EventArgs e)
        {
            if (this.ClickAuthorize != null)
                this.ClickAuthorize();
        }

        private void RegLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The URL is built from two resource strings with Locale placed between them.
            System.Diagnostics.Process.Start(Resources.ReturnUrlWithLocal + this.Locale + Resources.replaceRegUrl);
        }

        private void Clear(bool login = false)
        {
            // With Login "bob", Clear() disables both boxes and shows the Clear link. Clear(true),
            // or an empty login, enables the boxes and hides the link.
            login = string.IsNullOrEmpty(this.Login) | login;
            this.textEdit1.Enabled = this.textEdit2.Enabled = login;
            this.LinkClear.Visible = !login;
        }

        private bool checkTextBoxText()
        {
            // Whether the fields are enabled decides whether the User getter takes the typed
            // values.
            return this.textEdit1.Enabled && this.textEdit2.Enabled;
        }

        private void LinkClear_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Emptying textEdit2 also fires PasswordTextChanged, which sets IsHash to false.
            this.textEdit1.Text = "";
            this.textEdit2.Text = "";
            this.Clear(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a single-column table with the login label and box, the password label
        /// and masked box, the Authorize button, the Clear link and the registration link.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.textEdit2 = new TextEdit();
            this.label2 = new Label();
            this.btnAuthorize = new SimpleButton();
            this.label1 = new Label();
            this.RegLink = new LinkLabel();
            this.LinkClear = new LinkLabel();
            this.textEdit1 = new TextEdit();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.textEdit2.Properties)).BeginInit();
            ((ISupportInitialize)(this.textEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.textEdit2, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnAuthorize, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.RegLink, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.LinkClear, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.textEdit1, 0, 2);
            this.tableLayoutPanel1.Location = new Point(116, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 9;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(220, 253);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // textEdit2
            // 
            this.textEdit2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.textEdit2.EditValue = "";
            this.textEdit2.Location = new Point(6, 94);
            this.textEdit2.Margin = new Padding(6);
            this.textEdit2.Name = "textEdit2";
            this.textEdit2.Properties.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textEdit2.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
            this.textEdit2.Properties.Appearance.Options.UseFont = true;
            this.textEdit2.Properties.Appearance.Options.UseForeColor = true;
            this.textEdit2.Properties.Appearance.Options.UseTextOptions = true;
            this.textEdit2.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            this.textEdit2.Properties.PasswordChar = '●';
            this.textEdit2.Size = new Size(208, 22);
            this.textEdit2.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Top;
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label2.ForeColor = Color.FromArgb(50, 50, 50);
            this.label2.Location = new Point(82, 69);
            this.label2.Margin = new Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(56, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Password";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnAuthorize
            // 
            this.btnAuthorize.Anchor = AnchorStyles.Top;
            this.btnAuthorize.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.btnAuthorize.Appearance.Options.UseFont = true;
            this.btnAuthorize.Image = Resources.Authorize;
            this.btnAuthorize.Location = new Point(53, 128);
            this.btnAuthorize.Margin = new Padding(6);
            this.btnAuthorize.Name = "btnAuthorize";
            this.btnAuthorize.Size = new Size(114, 30);
            this.btnAuthorize.TabIndex = 5;
            this.btnAuthorize.Text = "Authorize";
            this.btnAuthorize.Click += new EventHandler(this.btnAuthorize_Click);
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top;
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.label1.ForeColor = Color.FromArgb(50, 50, 50);
            this.label1.Location = new Point(47, 13);
            this.label1.Margin = new Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(126, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Login";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // RegLink
            // 
            this.RegLink.Anchor = AnchorStyles.Top;
            this.RegLink.AutoSize = true;
            this.RegLink.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.RegLink.LinkColor = Color.RoyalBlue;
            this.RegLink.Location = new Point(26, 189);
            this.RegLink.Margin = new Padding(3);
            this.RegLink.Name = "RegLink";
            this.RegLink.Size = new Size(167, 16);
            this.RegLink.TabIndex = 6;
            this.RegLink.TabStop = true;
            this.RegLink.Text = "Registration";
            this.RegLink.Visible = false;
            this.RegLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.RegLink_LinkClicked);
            // 
            // LinkClear
            // 
            this.LinkClear.Anchor = AnchorStyles.Top;
            this.LinkClear.AutoSize = true;
            this.LinkClear.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.LinkClear.LinkColor = Color.RoyalBlue;
            this.LinkClear.Location = new Point(49, 167);
            this.LinkClear.Margin = new Padding(3);
            this.LinkClear.Name = "LinkClear";
            this.LinkClear.Size = new Size(122, 16);
            this.LinkClear.TabIndex = 6;
            this.LinkClear.TabStop = true;
            this.LinkClear.Text = "Clear";
            this.LinkClear.Visible = false;
            this.LinkClear.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkClear_LinkClicked);
            // 
            // textEdit1
            // 
            this.textEdit1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.textEdit1.EditValue = "";
            this.textEdit1.Location = new Point(6, 38);
            this.textEdit1.Margin = new Padding(6);
            this.textEdit1.Name = "textEdit1";
            this.textEdit1.Properties.Appearance.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.textEdit1.Properties.Appearance.ForeColor = Color.FromArgb(50, 50, 50);
            this.textEdit1.Properties.Appearance.Options.UseFont = true;
            this.textEdit1.Properties.Appearance.Options.UseForeColor = true;
            this.textEdit1.Properties.Appearance.Options.UseTextOptions = true;
            this.textEdit1.Properties.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            this.textEdit1.Size = new Size(208, 22);
            this.textEdit1.TabIndex = 2;
            // 
            // AuthorizationControl
            // 
            this.Appearance.BackColor = Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.LookAndFeel.Style = LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "AuthorizationControl";
            this.Size = new Size(453, 256);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)(this.textEdit2.Properties)).EndInit();
            ((ISupportInitialize)(this.textEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
