/*
 * Hosts a login form that either takes a login and password or, in demo mode, generates a
 * throwaway demo login, and hands the result to whoever listens on ClickAuthorize. Callers preload
 * a User, which fills the boxes and locks them when a login is present. Reading User back copies
 * any still-editable boxes into that same object. The IsLoginMode setter switches which controls
 * are visible, and the isHash flag records whether the password box holds a stored hash or typed
 * text. Commands from the installer service can fill the login, fill the password or press
 * authorize, each marshalled onto the control's thread.
 */
namespace SupportLib
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors;
    using SupportLib.Services;

    using InstGlobal.Lng;
    using InstInterface;
    using InstGlobal.UserAuth;

    /// <summary>
    /// Control that authorizes a user by login and password or by a generated demo login.
    /// </summary>
    public class DemoAuthorizationControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Only the IsLoginMode setter updates control visibility; assigning this field directly
        /// would leave the controls out of step with it.
        /// </summary>
        private bool isLoginMode;
        /// <summary>
        /// Shared seed source: each demo login click seeds a fresh Random from this generator's
        /// next value.
        /// </summary>
        private readonly Random rnd = new Random();
        /// <summary>
        /// Set only through the User setter. While the boxes are enabled the getter dereferences
        /// it, so reading User before one is assigned throws NullReferenceException.
        /// </summary>
        private User user;
        private string locale;
        /// <summary>
        /// True while the password box holds the user's stored hash rather than typed text; any
        /// change to the box's text resets it.
        /// </summary>
        private bool isHash;
        private string productTypeId;

        /// <summary>
        /// Raised when the user asks to authorize.
        /// </summary>
        public DotNet4Replacement.Action ClickAuthorize;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel formTableLayoutPanel;
        private System.Windows.Forms.Label loginCaptionLabel;
        private DevExpress.XtraEditors.SimpleButton authorizeButton;
        private System.Windows.Forms.LinkLabel demoLoginLinkLabel;
        private System.Windows.Forms.LinkLabel loginModeLinkLabel;
        private DevExpress.XtraEditors.TextEdit passwordTextEdit;
        private System.Windows.Forms.Label passwordLabel;
        private DevExpress.XtraEditors.TextEdit loginTextEdit;
        private System.Windows.Forms.TableLayoutPanel loginCaptionTableLayoutPanel;
        private System.Windows.Forms.Label loginMarkLabel;
        private System.Windows.Forms.TableLayoutPanel hintTableLayoutPanel;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.Label hintMarkLabel;
        private System.Windows.Forms.TableLayoutPanel rootTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel centerTableLayoutPanel;
        private System.Windows.Forms.LinkLabel demoModeLinkLabel;
        private System.Windows.Forms.LinkLabel registerLinkLabel;
        private System.Windows.Forms.LinkLabel changeUserLinkLabel;

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>
        /// The user.
        /// </value>
        public User User
        {
            get
            {
                // When a preset user has locked the boxes, the stored user is returned untouched
                // and keeps its original login and password.
                if (this.AreFieldsEnabled())
                {
                    this.user.Login = this.Login;

                    // The same box text is written either as a hash or as a plain password,
                    // depending on whether it still holds the value loaded from a hashed user.
                    if (this.IsHash)
                    {
                        this.user.PasswordHash = this.Password;
                    }
                    else
                    {
                        this.user.Password = this.Password;
                    }
                }

                return this.user;
            }

            set
            {
                this.user = value;
                // Assigning a null user throws here. The box is filled from VisibleLogin, not from
                // Login.
                this.Login = this.user.VisibleLogin;
                // Assigning the box text raises TextChanged, which clears IsHash, so the flag is
                // restored on the next line and must stay after this assignment.
                this.Password = this.user.IsPasswordHash ?
                    this.user.PasswordHash :
                    this.user.Password;
                this.IsHash = this.user.IsPasswordHash;
                // A non-empty login locks both boxes and shows the change-user link.
                this.UpdateFieldsState();
            }
        }

        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        /// <value>
        /// The login.
        /// </value>
        protected string Login
        {
            get
            {
                // Example: the box text " Ann " is returned as "ann", and this is what the User
                // getter stores.
                return this.loginTextEdit.Text.Trim().ToLower();
            }

            set
            {
                this.loginTextEdit.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        protected string Password
        {
            get
            {
                return this.passwordTextEdit.Text;
            }

            set
            {
                this.passwordTextEdit.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the locale.
        /// </summary>
        /// <value>
        /// The locale.
        /// </value>
        public string Locale
        {
            get
            {
                return this.locale;
            }

            set
            {
                this.locale = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hash.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hash; otherwise, <c>false</c>.
        /// </value>
        protected bool IsHash
        {
            get
            {
                return this.isHash;
            }

            set
            {
                this.isHash = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is login mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is login mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoginMode
        {
            get
            {
                return this.isLoginMode;
            }

            set
            {
                this.isLoginMode = value;

                if (this.isLoginMode)
                {
                    // Login mode shows the password row, the register link and the switch back to
                    // demo mode, and hides the demo-login link and the hint.
                    this.loginMarkLabel.Visible = false;
                    this.passwordLabel.Visible = true;
                    this.passwordTextEdit.Visible = true;
                    this.demoModeLinkLabel.Visible = true;
                    this.loginModeLinkLabel.Visible = false;
                    this.demoLoginLinkLabel.Visible = false;
                    this.registerLinkLabel.Visible = true;
                    this.hintTableLayoutPanel.Visible = false;
                }
                else
                {
                    // Demo mode hides the password row and clears both boxes, which also resets
                    // IsHash through TextChanged. It then forces the boxes enabled even if a
                    // preset user had locked them.
                    this.loginMarkLabel.Visible = true;
                    this.passwordLabel.Visible = false;
                    this.passwordTextEdit.Visible = false;
                    this.demoModeLinkLabel.Visible = false;
                    this.loginModeLinkLabel.Visible = true;
                    this.demoLoginLinkLabel.Visible = true;
                    this.registerLinkLabel.Visible = false;
                    this.hintTableLayoutPanel.Visible = true;
                    this.loginTextEdit.Text = string.Empty;
                    this.passwordTextEdit.Text = string.Empty;
                    this.UpdateFieldsState(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the product type identifier.
        /// </summary>
        /// <value>
        /// The product type identifier.
        /// </value>
        public string ProductTypeId
        {
            get
            {
                return this.productTypeId;
            }

            set
            {
                this.productTypeId = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoAuthorizationControl"/> class.
        /// </summary>
        public DemoAuthorizationControl()
        {
            this.InitializeComponent();

            this.demoLoginLinkLabel.Click += (a, b) =>
            {
                // Builds "D", a non-negative int and ".demo", e.g. "D123456789.demo", which the
                // Login getter later reads back as "d123456789.demo".
                Random random = new Random(this.rnd.Next());
                string pwd = "D" + random.Next() + ".demo";
                this.loginTextEdit.Text = pwd;
                // Raised directly, so the generated login never passes through IsLoginValid.
                if(this.ClickAuthorize != null)
                {
                    this.ClickAuthorize();
                }
            };

            this.registerLinkLabel.Click += (a, b) =>
                {
                    // Only "ru", in any letter case, selects the Russian page; every other locale,
                    // including empty, selects English. A null Locale throws here.
                    string locale = this.Locale.ToLowerInvariant() == "ru" ? "ru" : "en";
                    Process.Start("http://product.example/demoreg/" + locale + "/#connect-with-login");

                };

            this.demoModeLinkLabel.Click += (a, b) =>
            {
                this.IsLoginMode = false;
            };

            this.loginModeLinkLabel.Click += (a, b) =>
            {
                this.IsLoginMode = true;
            };

            this.changeUserLinkLabel.Click += (a, b) =>
            {
                // Unlocks the boxes so a preset user can be replaced; clearing the password also
                // resets IsHash.
                this.loginTextEdit.Text = string.Empty;
                this.passwordTextEdit.Text = string.Empty;
                this.UpdateFieldsState(true);
            };

            this.passwordTextEdit.TextChanged += (ax, ay) =>
            {
                // Any text change, including one made by code, marks the password as typed, so
                // User writes it to Password rather than PasswordHash.
                this.IsHash = false;
            };

            this.authorizeButton.Click += this.OnAuthorizeClick;

            // Lets the installer service fill the boxes or trigger authorization through
            // OnInstallerCommand.
            SupportLib.Services.InstallerService.OnCommand += this.OnInstallerCommand;
        }

        /// <summary>
        /// Handles the Click event of the authorize button.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAuthorizeClick(object sender, EventArgs e)
        {
            // Sender and e are not read, which lets OnInstallerCommand call this with nulls.
            if (this.IsLoginValid())
            {
                if (this.ClickAuthorize != null)
                {
                    this.ClickAuthorize();
                }

                return;
            }

            // Invalid input raises nothing; only an error message is shown.
            InfoMessage.Show(Lng.Current.CheckFillFieldsRetryAuthorization, "", System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Checks the login validity.
        /// </summary>
        /// <returns>Returns true if the login field matches the regex or is disabled.</returns>
        private bool IsLoginValid()
        {
            // The login box is disabled only when a preset user supplied a login, so that login is
            // accepted without checking.
            if (!this.loginTextEdit.Enabled)
            {
                return true;
            }
            else
            {
                // The pattern comes from localized resources and is tested on the raw text, before
                // the trimming and lower-casing that Login applies; IsMatch succeeds on a match
                // anywhere in the text unless the pattern is anchored.
                Regex regex = new Regex(Lng.AdminPanel.Auth.LoginValidationRegex);
                return regex.IsMatch(this.loginTextEdit.Text);
            }
        }

        /// <summary>
        /// Enables the login and password fields when no login is set or when forced.
        /// </summary>
        /// <param name="forceEnable">if set to <c>true</c> the fields are enabled in any case.</param>
        private void UpdateFieldsState(bool forceEnable = false)
        {
            // Example: Login "" gives b true, so both boxes are enabled and change-user is hidden;
            // Login "ann" with forceEnable false gives b false, which locks both boxes and shows
            // the link.
            bool b = string.IsNullOrEmpty(this.Login) || forceEnable;

            this.loginTextEdit.Enabled = b;
            this.passwordTextEdit.Enabled = b;
            this.changeUserLinkLabel.Visible = !b;
        }

        /// <summary>
        /// Checks whether the login and password fields are enabled.
        /// </summary>
        private bool AreFieldsEnabled()
        {
            // Both must be enabled for the User getter to copy the boxes back; UpdateFieldsState
            // always sets them together.
            return this.loginTextEdit.Enabled && this.passwordTextEdit.Enabled;
        }

        /// <summary>
        /// Handles commands sent by the installer service.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ServiceCommandArgs"/> instance containing the event data.</param>
        private void OnInstallerCommand(object sender, ServiceCommandArgs e)
        {
            // The three commands are checked independently with the same pattern: skip if there is
            // no window handle yet, run the change through Invoke on the control's thread, then
            // clear ExecutedCommand.
            if (e.Command == InstallerServiceCommand.InsertEmail)
            {
                try
                {
                    // Invoke needs a handle; returning here leaves ExecutedCommand set.
                    if (!this.IsHandleCreated)
                    {
                        return;
                    }

                    this.Invoke(new MethodInvoker(() =>
                        {
                            this.Login = e.Argument;
                        }));

                    // Invoke waits for the delegate, so the command is cleared only after the
                    // login is in place.
                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception ex)
                {
                    // Failures are logged with the exception text, and the command stays set.
                    Logger.WriteE(string.Format(Lng.StringTable.SmartInstaller.InsertEmail, ex));
                }
            }

            if (e.Command == InstallerServiceCommand.InsertPassword)
            {
                try
                {
                    if (!this.IsHandleCreated)
                    {
                        return;
                    }

                    this.Invoke(new MethodInvoker(() =>
                        {
                            // Switching to login mode first makes the password box visible; the
                            // password assigned next then counts as typed text, not a hash.
                            this.IsLoginMode = true;
                            this.Password = e.Argument;
                        }));

                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception)
                {
                    Logger.WriteE(Lng.StringTable.SmartInstaller.InsertPassword);
                }
            }

            if (e.Command == InstallerServiceCommand.Authorize)
            {
                try
                {
                    if (!this.IsHandleCreated)
                    {
                        return;
                    }

                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Runs the same validation as the button, so an invalid login shows the
                        // error message instead of raising ClickAuthorize.
                        this.OnAuthorizeClick(null, null);
                    }));

                    InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                }
                catch (Exception)
                {
                    Logger.WriteE(Lng.StringTable.SmartInstaller.Authorize);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are disposed only on an explicit Dispose call, not from the finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.formTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.loginCaptionTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.loginMarkLabel = new System.Windows.Forms.Label();
            this.loginCaptionLabel = new System.Windows.Forms.Label();
            this.passwordTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.loginModeLinkLabel = new System.Windows.Forms.LinkLabel();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.demoLoginLinkLabel = new System.Windows.Forms.LinkLabel();
            this.authorizeButton = new DevExpress.XtraEditors.SimpleButton();
            this.loginTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.demoModeLinkLabel = new System.Windows.Forms.LinkLabel();
            this.registerLinkLabel = new System.Windows.Forms.LinkLabel();
            this.changeUserLinkLabel = new System.Windows.Forms.LinkLabel();
            this.hintTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.hintLabel = new System.Windows.Forms.Label();
            this.hintMarkLabel = new System.Windows.Forms.Label();
            this.rootTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.centerTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.formTableLayoutPanel.SuspendLayout();
            this.loginCaptionTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginTextEdit.Properties)).BeginInit();
            this.hintTableLayoutPanel.SuspendLayout();
            this.rootTableLayoutPanel.SuspendLayout();
            this.centerTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // formTableLayoutPanel
            // 
            this.formTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.formTableLayoutPanel.ColumnCount = 1;
            this.formTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.formTableLayoutPanel.Controls.Add(this.loginCaptionTableLayoutPanel, 0, 1);
            this.formTableLayoutPanel.Controls.Add(this.passwordTextEdit, 0, 4);
            this.formTableLayoutPanel.Controls.Add(this.loginModeLinkLabel, 0, 8);
            this.formTableLayoutPanel.Controls.Add(this.passwordLabel, 0, 3);
            this.formTableLayoutPanel.Controls.Add(this.demoLoginLinkLabel, 0, 9);
            this.formTableLayoutPanel.Controls.Add(this.authorizeButton, 0, 5);
            this.formTableLayoutPanel.Controls.Add(this.loginTextEdit, 0, 2);
            this.formTableLayoutPanel.Controls.Add(this.demoModeLinkLabel, 0, 10);
            this.formTableLayoutPanel.Controls.Add(this.registerLinkLabel, 0, 7);
            this.formTableLayoutPanel.Controls.Add(this.changeUserLinkLabel, 0, 6);
            this.formTableLayoutPanel.Location = new System.Drawing.Point(116, 0);
            this.formTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.formTableLayoutPanel.Name = "formTableLayoutPanel";
            this.formTableLayoutPanel.RowCount = 12;
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.formTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.formTableLayoutPanel.Size = new System.Drawing.Size(220, 293);
            this.formTableLayoutPanel.TabIndex = 0;
            // 
            // loginCaptionTableLayoutPanel
            // 
            this.loginCaptionTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.loginCaptionTableLayoutPanel.ColumnCount = 4;
            this.loginCaptionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.loginCaptionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.loginCaptionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.loginCaptionTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.loginCaptionTableLayoutPanel.Controls.Add(this.loginMarkLabel, 2, 0);
            this.loginCaptionTableLayoutPanel.Controls.Add(this.loginCaptionLabel, 1, 0);
            this.loginCaptionTableLayoutPanel.Location = new System.Drawing.Point(0, 15);
            this.loginCaptionTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.loginCaptionTableLayoutPanel.Name = "loginCaptionTableLayoutPanel";
            this.loginCaptionTableLayoutPanel.RowCount = 1;
            this.loginCaptionTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.loginCaptionTableLayoutPanel.Size = new System.Drawing.Size(220, 21);
            this.loginCaptionTableLayoutPanel.TabIndex = 1;
            // 
            // loginMarkLabel
            // 
            this.loginMarkLabel.AutoSize = true;
            this.loginMarkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loginMarkLabel.ForeColor = System.Drawing.Color.Salmon;
            this.loginMarkLabel.Location = new System.Drawing.Point(165, 3);
            this.loginMarkLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.loginMarkLabel.Name = "loginMarkLabel";
            this.loginMarkLabel.Size = new System.Drawing.Size(16, 15);
            this.loginMarkLabel.TabIndex = 2;
            this.loginMarkLabel.Text = "";
            this.loginMarkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loginCaptionLabel
            // 
            this.loginCaptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.loginCaptionLabel.AutoSize = true;
            this.loginCaptionLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loginCaptionLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.loginCaptionLabel.Location = new System.Drawing.Point(39, 3);
            this.loginCaptionLabel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.loginCaptionLabel.Name = "loginCaptionLabel";
            this.loginCaptionLabel.Size = new System.Drawing.Size(126, 15);
            this.loginCaptionLabel.TabIndex = 1;
            this.loginCaptionLabel.Text = "";
            this.loginCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // passwordTextEdit
            // 
            this.passwordTextEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordTextEdit.EditValue = "";
            this.passwordTextEdit.Location = new System.Drawing.Point(6, 98);
            this.passwordTextEdit.Margin = new System.Windows.Forms.Padding(6);
            this.passwordTextEdit.Name = "passwordTextEdit";
            this.passwordTextEdit.Properties.Appearance.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.passwordTextEdit.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.passwordTextEdit.Properties.Appearance.Options.UseFont = true;
            this.passwordTextEdit.Properties.Appearance.Options.UseForeColor = true;
            this.passwordTextEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.passwordTextEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.passwordTextEdit.Properties.PasswordChar = '●';
            this.passwordTextEdit.Size = new System.Drawing.Size(208, 22);
            this.passwordTextEdit.TabIndex = 3;
            // 
            // loginModeLinkLabel
            // 
            this.loginModeLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.loginModeLinkLabel.AutoSize = true;
            this.loginModeLinkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loginModeLinkLabel.LinkColor = System.Drawing.Color.RoyalBlue;
            this.loginModeLinkLabel.Location = new System.Drawing.Point(34, 215);
            this.loginModeLinkLabel.Margin = new System.Windows.Forms.Padding(3);
            this.loginModeLinkLabel.Name = "loginModeLinkLabel";
            this.loginModeLinkLabel.Size = new System.Drawing.Size(152, 16);
            this.loginModeLinkLabel.TabIndex = 8;
            this.loginModeLinkLabel.TabStop = true;
            this.loginModeLinkLabel.Text = "";
            // 
            // passwordLabel
            // 
            this.passwordLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.passwordLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.passwordLabel.Location = new System.Drawing.Point(82, 73);
            this.passwordLabel.Margin = new System.Windows.Forms.Padding(3);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Size = new System.Drawing.Size(56, 16);
            this.passwordLabel.TabIndex = 1;
            this.passwordLabel.Text = "";
            this.passwordLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // demoLoginLinkLabel
            // 
            this.demoLoginLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.demoLoginLinkLabel.AutoSize = true;
            this.demoLoginLinkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.demoLoginLinkLabel.LinkColor = System.Drawing.Color.RoyalBlue;
            this.demoLoginLinkLabel.Location = new System.Drawing.Point(24, 237);
            this.demoLoginLinkLabel.Margin = new System.Windows.Forms.Padding(3);
            this.demoLoginLinkLabel.Name = "demoLoginLinkLabel";
            this.demoLoginLinkLabel.Size = new System.Drawing.Size(171, 16);
            this.demoLoginLinkLabel.TabIndex = 7;
            this.demoLoginLinkLabel.TabStop = true;
            this.demoLoginLinkLabel.Text = "";
            this.demoLoginLinkLabel.Visible = false;
            // 
            // authorizeButton
            // 
            this.authorizeButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.authorizeButton.Appearance.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.authorizeButton.Appearance.Options.UseFont = true;
            this.authorizeButton.Image = SupportLib.Properties.Resources.AuthorizeImage;
            this.authorizeButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.authorizeButton.Location = new System.Drawing.Point(53, 132);
            this.authorizeButton.Margin = new System.Windows.Forms.Padding(6);
            this.authorizeButton.Name = "authorizeButton";
            this.authorizeButton.Size = new System.Drawing.Size(114, 30);
            this.authorizeButton.TabIndex = 6;
            this.authorizeButton.Text = "";
            // 
            // loginTextEdit
            // 
            this.loginTextEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.loginTextEdit.EditValue = "";
            this.loginTextEdit.Location = new System.Drawing.Point(6, 42);
            this.loginTextEdit.Margin = new System.Windows.Forms.Padding(6);
            this.loginTextEdit.Name = "loginTextEdit";
            this.loginTextEdit.Properties.Appearance.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.loginTextEdit.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.loginTextEdit.Properties.Appearance.Options.UseFont = true;
            this.loginTextEdit.Properties.Appearance.Options.UseForeColor = true;
            this.loginTextEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.loginTextEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.loginTextEdit.Size = new System.Drawing.Size(208, 22);
            this.loginTextEdit.TabIndex = 2;
            // 
            // demoModeLinkLabel
            // 
            this.demoModeLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.demoModeLinkLabel.AutoSize = true;
            this.demoModeLinkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.demoModeLinkLabel.LinkColor = System.Drawing.Color.RoyalBlue;
            this.demoModeLinkLabel.Location = new System.Drawing.Point(4, 259);
            this.demoModeLinkLabel.Margin = new System.Windows.Forms.Padding(3);
            this.demoModeLinkLabel.Name = "demoModeLinkLabel";
            this.demoModeLinkLabel.Size = new System.Drawing.Size(211, 16);
            this.demoModeLinkLabel.TabIndex = 9;
            this.demoModeLinkLabel.TabStop = true;
            this.demoModeLinkLabel.Text = "";
            // 
            // registerLinkLabel
            // 
            this.registerLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.registerLinkLabel.AutoSize = true;
            this.registerLinkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.registerLinkLabel.LinkColor = System.Drawing.Color.RoyalBlue;
            this.registerLinkLabel.Location = new System.Drawing.Point(43, 193);
            this.registerLinkLabel.Margin = new System.Windows.Forms.Padding(3);
            this.registerLinkLabel.Name = "registerLinkLabel";
            this.registerLinkLabel.Size = new System.Drawing.Size(134, 16);
            this.registerLinkLabel.TabIndex = 10;
            this.registerLinkLabel.TabStop = true;
            this.registerLinkLabel.Text = "";
            // 
            // changeUserLinkLabel
            // 
            this.changeUserLinkLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.changeUserLinkLabel.AutoSize = true;
            this.changeUserLinkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.changeUserLinkLabel.LinkColor = System.Drawing.Color.RoyalBlue;
            this.changeUserLinkLabel.Location = new System.Drawing.Point(49, 171);
            this.changeUserLinkLabel.Margin = new System.Windows.Forms.Padding(3);
            this.changeUserLinkLabel.Name = "changeUserLinkLabel";
            this.changeUserLinkLabel.Size = new System.Drawing.Size(122, 16);
            this.changeUserLinkLabel.TabIndex = 10;
            this.changeUserLinkLabel.TabStop = true;
            this.changeUserLinkLabel.Text = "";
            // 
            // hintTableLayoutPanel
            // 
            this.hintTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.hintTableLayoutPanel.ColumnCount = 2;
            this.hintTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.hintTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.hintTableLayoutPanel.Controls.Add(this.hintLabel, 1, 0);
            this.hintTableLayoutPanel.Controls.Add(this.hintMarkLabel, 0, 0);
            this.hintTableLayoutPanel.Location = new System.Drawing.Point(0, 293);
            this.hintTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.hintTableLayoutPanel.Name = "hintTableLayoutPanel";
            this.hintTableLayoutPanel.RowCount = 1;
            this.hintTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.hintTableLayoutPanel.Size = new System.Drawing.Size(453, 33);
            this.hintTableLayoutPanel.TabIndex = 3;
            // 
            // hintLabel
            // 
            this.hintLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hintLabel.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.hintLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.hintLabel.Location = new System.Drawing.Point(22, 3);
            this.hintLabel.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.hintLabel.Name = "hintLabel";
            this.hintLabel.Size = new System.Drawing.Size(431, 27);
            this.hintLabel.TabIndex = 1;
            this.hintLabel.Text = "";
            // 
            // hintMarkLabel
            // 
            this.hintMarkLabel.AutoSize = true;
            this.hintMarkLabel.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.hintMarkLabel.ForeColor = System.Drawing.Color.Salmon;
            this.hintMarkLabel.Location = new System.Drawing.Point(0, 3);
            this.hintMarkLabel.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.hintMarkLabel.Name = "hintMarkLabel";
            this.hintMarkLabel.Size = new System.Drawing.Size(16, 16);
            this.hintMarkLabel.TabIndex = 2;
            this.hintMarkLabel.Text = "";
            this.hintMarkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // rootTableLayoutPanel
            // 
            this.rootTableLayoutPanel.ColumnCount = 1;
            this.rootTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootTableLayoutPanel.Controls.Add(this.centerTableLayoutPanel, 0, 0);
            this.rootTableLayoutPanel.Controls.Add(this.hintTableLayoutPanel, 0, 1);
            this.rootTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rootTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.rootTableLayoutPanel.Name = "rootTableLayoutPanel";
            this.rootTableLayoutPanel.RowCount = 2;
            this.rootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.rootTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.rootTableLayoutPanel.Size = new System.Drawing.Size(453, 326);
            this.rootTableLayoutPanel.TabIndex = 4;
            // 
            // centerTableLayoutPanel
            // 
            this.centerTableLayoutPanel.ColumnCount = 3;
            this.centerTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.centerTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.centerTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.centerTableLayoutPanel.Controls.Add(this.formTableLayoutPanel, 1, 0);
            this.centerTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.centerTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.centerTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.centerTableLayoutPanel.Name = "centerTableLayoutPanel";
            this.centerTableLayoutPanel.RowCount = 1;
            this.centerTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.centerTableLayoutPanel.Size = new System.Drawing.Size(453, 293);
            this.centerTableLayoutPanel.TabIndex = 5;
            // 
            // DemoAuthorizationControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rootTableLayoutPanel);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "DemoAuthorizationControl";
            this.Size = new System.Drawing.Size(453, 326);
            this.formTableLayoutPanel.ResumeLayout(false);
            this.formTableLayoutPanel.PerformLayout();
            this.loginCaptionTableLayoutPanel.ResumeLayout(false);
            this.loginCaptionTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.passwordTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.loginTextEdit.Properties)).EndInit();
            this.hintTableLayoutPanel.ResumeLayout(false);
            this.hintTableLayoutPanel.PerformLayout();
            this.rootTableLayoutPanel.ResumeLayout(false);
            this.centerTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
