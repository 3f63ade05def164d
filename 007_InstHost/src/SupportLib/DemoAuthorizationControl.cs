/*
 * A login panel for the installer: the user types an email and password, or has them filled in
 * from a User object, and the control reports the attempt through the ClickAuthorize callback.
 * IsLoginMode switches between two layouts. In one, the email and password fields are shown. In
 * the other, the password is hidden and the partner and forgot-email links appear. EnableControls
 * locks the fields once a login is present, and the User getter copies the typed values back only
 * while the fields are unlocked. Commands raised by the static InstallerService can fill in the
 * fields or trigger authorization.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstGlobal.UserAuth;
using SupportLib.Properties;
using SupportLib.Services;

namespace SupportLib
{
  public class DemoAuthorizationControl : XtraUserControl
  {
    /// <summary>
    /// Shared generator used only to seed a fresh Random on each forgot-email click.
    /// </summary>
    private readonly Random _random;
    private User _user;
    private string _locale;
    /// <summary>
    /// True when the password box holds a hash rather than plain text. Any edit to the password box
    /// clears it.
    /// </summary>
    private bool _isPasswordHash;
    private bool _isLogin;
    private string _productTypeId; 
    /// <summary>
    /// Invoked after validation passes, or right after a demo login is generated. It may be null,
    /// so each call site checks it first.
    /// </summary>
    public DotNet4Replacement.Action ClickAuthorize;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TableLayoutPanel _tableAuth;
    private System.Windows.Forms.Label _labelLoginFlag;
    private DevExpress.XtraEditors.SimpleButton _button_authorize;
    private System.Windows.Forms.LinkLabel _linkLabelForgotEmail;
    private System.Windows.Forms.LinkLabel _linkLabelPartner;
    private DevExpress.XtraEditors.TextEdit _textPassword;
    private System.Windows.Forms.Label _labelLogin;
    private DevExpress.XtraEditors.TextEdit _textLogin;
    private System.Windows.Forms.TableLayoutPanel _panelLanguage;
    private System.Windows.Forms.Label _loginFlag;
    private System.Windows.Forms.TableLayoutPanel _panelMessage;
    private System.Windows.Forms.Label _labelMessage;
    private System.Windows.Forms.Label _messageFlag;
    private System.Windows.Forms.TableLayoutPanel _tableMain;
    private System.Windows.Forms.TableLayoutPanel _panelAuth;
    private System.Windows.Forms.LinkLabel _linkLabelForgotPassword;
    private System.Windows.Forms.LinkLabel _linkLabelRegister;
    private System.Windows.Forms.LinkLabel _linkLabelClear;

    protected string Login
    {
      get { return _textLogin.Text.Trim().ToLower(); }
      set { _textLogin.Text = value; }
    }

    protected string Password
    {
      get { return _textPassword.Text; }
      set { _textPassword.Text = value; }
    }

    public User User
    {
      get
      {
        // Fields are unlocked only when they were empty or forced open, so a prefilled User is
        // returned unchanged.
        if (EnteredLogin)
        {
          _user.Login = Login;
          if (!IsHash) _user.Password = Password;
          else _user.PasswordHash = Password;
        }
        return _user;
      }

      set
      {
        // Order matters: setting Password fires TextChanged, which resets IsHash, so IsHash must
        // be restored afterwards. EnableControls must run after Login is set so it sees the new
        // value.
        _user = value;
        Login = _user.VisibleLogin;
        Password = _user.IsPasswordHash ? _user.PasswordHash : _user.Password;
        IsHash    = _user.IsPasswordHash;
        EnableControls();
      }
    }

    public string Locale
    {
      get { return _locale; }
      set { _locale = value; }
    }

    protected bool IsHash
    {
      get { return _isPasswordHash; }
      set { _isPasswordHash = value; }
    }

    /// <summary>
    /// Setting false also empties both fields and force-unlocks them. Clearing the password box
    /// resets IsHash through TextChanged.
    /// </summary>
    public bool IsLoginMode
    {
      get { return _isLogin; }
      set
      {
        _isLogin = value;
        if (_isLogin)
        {
          _loginFlag.Visible = false;
          _labelLogin.Visible = true;
          _textPassword.Visible = true;
          _linkLabelForgotPassword.Visible = true;
          _linkLabelPartner.Visible = false;
          _linkLabelForgotEmail.Visible = false;
          _linkLabelRegister.Visible = true;
          _panelMessage.Visible = false;
        }
        else
        {
          _loginFlag.Visible = true;
          _labelLogin.Visible = false;
          _textPassword.Visible = false;
          _linkLabelForgotPassword.Visible = false;
          _linkLabelPartner.Visible = true;
          _linkLabelForgotEmail.Visible = true;
          _linkLabelRegister.Visible = false;
          _panelMessage.Visible = true;
          _textLogin.Text = "";
          _textPassword.Text = "";
          EnableControls(true);
        }
      }
    }

    public string ProductTypeId
    {
      get { return _productTypeId; }
      set { _productTypeId = value; }
    }

    public DemoAuthorizationControl()
    {
      InitializeComponent();
      _button_authorize.Click += __Authorize_Click;
      _linkLabelForgotPassword.Click += __ForgotPassword_Click;
      _linkLabelPartner.Click += __Partner_Click;
      _linkLabelRegister.Click += __Register_Click;
      _linkLabelForgotEmail.Click += __ForgotEmail_Click;
      // Subscribes to a static event, so the handler can be called for commands raised anywhere.
      InstallerService.OnCommand += __InstallerService_OnCommand;
      _random = new Random();
      _textPassword.TextChanged += __TextPassword_TextChanged;
      _linkLabelClear.Click += __Clear_Click;
    }

    #region event methods
    private void __ForgotEmail_Click(object sender, EventArgs e)
    {
      // The new generator is seeded from the shared one, and the next number becomes the login,
      // for example "demo" followed by 123456.
      var random = new Random(_random.Next());
      _textLogin.Text = "demo" + random.Next() + "@demo.example";
      if (ClickAuthorize != null)
      {
        ClickAuthorize();
      }
    }

    private void __Register_Click(object sender, EventArgs e)
    {
      var locale = Locale.ToLowerInvariant() == "ru" ? "ru" : "ru";
      // Process.Start hands the URL to the shell, which opens it with the default handler.
      Process.Start("http://registration.example/" + locale + "/?a=proxychecker_demo");
    }

    private void __Authorize_Click(object sender, EventArgs e)
    {
      // On failure an error box is shown and ClickAuthorize is not called.
      if (!ValidateControls())
      {
        InfoMessage.Show("Ошибка", "", MessageBoxIcon.Error);
        return;
      }

      if (ClickAuthorize != null)
      {
        ClickAuthorize();
      }
    }

    private bool ValidateControls()
    {
      // Locked fields were filled from a User, so they skip the format check.
      if (!_textLogin.Enabled) return true;
      return new Regex("^[a-z0-9\\.-]+@[a-z0-9-]+(\\.[a-z0-9-]+){1,3}$").IsMatch(_textLogin.Text);
    }

    private void __ForgotPassword_Click(object sender, EventArgs e)
    {
      IsLoginMode = false;
    }

    private void __Partner_Click(object sender, EventArgs e)
    {
      IsLoginMode = true;
    }

    private void __Clear_Click(object sender, EventArgs e)
    {
      _textLogin.Text = "";
      _textPassword.Text = "";
      EnableControls(true);
    }

    private void __TextPassword_TextChanged(object sender, EventArgs e)
    {
      IsHash = false;
    }

    private void EnableControls(bool force = false)
    {
      var enableButton = string.IsNullOrEmpty(Login) || force;
      _textLogin.Enabled = enableButton;
      _textPassword.Enabled = enableButton;
      _linkLabelClear.Visible = !enableButton;
    }

    private bool EnteredLogin
    {
      get { return _textLogin.Enabled && _textPassword.Enabled; }
    }

    private void __InstallerService_OnCommand(object sender, ServiceCommandArgs e)
    {
      if (e.Command == InstallerServiceCommand.InsertPassword)
      {
        try
        {
          // Invoke fails without a window handle, so the handler returns and ExecutedCommand is
          // left untouched.
          if (!IsHandleCreated) return;
          // Invoke runs the lambda on the thread that owns the handle and waits for it. Switching
          // to login mode first makes the password box visible before it is filled.
          Invoke((MethodInvoker)(() =>
          {
            __Partner_Click(null, null);
            Password = e.Argument;
          }));
          // Resetting ExecutedCommand happens only after the UI work has finished without
          // throwing.
          InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }
        catch (Exception)
        {
          InstInterface.Logger.WriteE("DemoAuthorizationControl.InsertPassword");
        }
        return;
      }
      if (e.Command == InstallerServiceCommand.Authorize)
      {
        try
        {
          if (!IsHandleCreated) return;
          Invoke((MethodInvoker)(() =>
          {
            // Runs the same validation and callback path as a real button click.
            __Authorize_Click(null, null);
          }));
          InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }
        catch (Exception)
        {
          InstInterface.Logger.WriteE("DemoAuthorizationControl.Authorize");
        }
        return;
      }
      if (e.Command == InstallerServiceCommand.InsertEmail)
      {
        try
        {
          if (!IsHandleCreated) return;
          Invoke((MethodInvoker)(() =>
          {
            Login = e.Argument;
          }));
          InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
        }
        catch (Exception ex)
        {
          InstInterface.Logger.WriteE(string.Format("DemoAuthorizationControl.InsertEmail: {0}", ex));
        }
      }
    }
    #endregion

    /// <summary>
    /// Frees the designer's component container before the base class releases the child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary> 
    /// Метод поддержки конструктора - не изменяйте 
    /// содержимое этого метода с помощью редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
      this._tableAuth = new System.Windows.Forms.TableLayoutPanel();
      this._panelLanguage = new System.Windows.Forms.TableLayoutPanel();
      this._loginFlag = new System.Windows.Forms.Label();
      this._labelLoginFlag = new System.Windows.Forms.Label();
      this._textPassword = new DevExpress.XtraEditors.TextEdit();
      this._linkLabelPartner = new System.Windows.Forms.LinkLabel();
      this._labelLogin = new System.Windows.Forms.Label();
      this._linkLabelForgotEmail = new System.Windows.Forms.LinkLabel();
      this._button_authorize = new DevExpress.XtraEditors.SimpleButton();
      this._textLogin = new DevExpress.XtraEditors.TextEdit();
      this._linkLabelForgotPassword = new System.Windows.Forms.LinkLabel();
      this._linkLabelRegister = new System.Windows.Forms.LinkLabel();
      this._linkLabelClear = new System.Windows.Forms.LinkLabel();
      this._panelMessage = new System.Windows.Forms.TableLayoutPanel();
      this._labelMessage = new System.Windows.Forms.Label();
      this._messageFlag = new System.Windows.Forms.Label();
      this._tableMain = new System.Windows.Forms.TableLayoutPanel();
      this._panelAuth = new System.Windows.Forms.TableLayoutPanel();
      this._tableAuth.SuspendLayout();
      this._panelLanguage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._textPassword.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._textLogin.Properties)).BeginInit();
      this._panelMessage.SuspendLayout();
      this._tableMain.SuspendLayout();
      this._panelAuth.SuspendLayout();
      this.SuspendLayout();
      // 
      // _tableAuth
      // 
      this._tableAuth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this._tableAuth.ColumnCount = 1;
      this._tableAuth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._tableAuth.Controls.Add(this._panelLanguage, 0, 1);
      this._tableAuth.Controls.Add(this._textPassword, 0, 4);
      this._tableAuth.Controls.Add(this._linkLabelPartner, 0, 8);
      this._tableAuth.Controls.Add(this._labelLogin, 0, 3);
      this._tableAuth.Controls.Add(this._linkLabelForgotEmail, 0, 9);
      this._tableAuth.Controls.Add(this._button_authorize, 0, 5);
      this._tableAuth.Controls.Add(this._textLogin, 0, 2);
      this._tableAuth.Controls.Add(this._linkLabelForgotPassword, 0, 10);
      this._tableAuth.Controls.Add(this._linkLabelRegister, 0, 7);
      this._tableAuth.Controls.Add(this._linkLabelClear, 0, 6);
      this._tableAuth.Location = new System.Drawing.Point(116, 0);
      this._tableAuth.Margin = new System.Windows.Forms.Padding(0);
      this._tableAuth.Name = "_tableAuth";
      this._tableAuth.RowCount = 12;
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableAuth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._tableAuth.Size = new System.Drawing.Size(220, 293);
      this._tableAuth.TabIndex = 0;
      // 
      // _panelLanguage
      // 
      this._panelLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._panelLanguage.ColumnCount = 4;
      this._panelLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._panelLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._panelLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._panelLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._panelLanguage.Controls.Add(this._loginFlag, 2, 0);
      this._panelLanguage.Controls.Add(this._labelLoginFlag, 1, 0);
      this._panelLanguage.Location = new System.Drawing.Point(0, 15);
      this._panelLanguage.Margin = new System.Windows.Forms.Padding(0);
      this._panelLanguage.Name = "_panelLanguage";
      this._panelLanguage.RowCount = 1;
      this._panelLanguage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._panelLanguage.Size = new System.Drawing.Size(220, 21);
      this._panelLanguage.TabIndex = 1;
      // 
      // _loginFlag
      // 
      this._loginFlag.AutoSize = true;
      this._loginFlag.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._loginFlag.ForeColor = System.Drawing.Color.Salmon;
      this._loginFlag.Location = new System.Drawing.Point(165, 3);
      this._loginFlag.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this._loginFlag.Name = "_loginFlag";
      this._loginFlag.Size = new System.Drawing.Size(16, 15);
      this._loginFlag.TabIndex = 2;
      this._loginFlag.Text = "  ";
      this._loginFlag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _labelLoginFlag
      // 
      this._labelLoginFlag.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this._labelLoginFlag.AutoSize = true;
      this._labelLoginFlag.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._labelLoginFlag.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
      this._labelLoginFlag.Location = new System.Drawing.Point(39, 3);
      this._labelLoginFlag.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
      this._labelLoginFlag.Name = "_labelLoginFlag";
      this._labelLoginFlag.Size = new System.Drawing.Size(126, 15);
      this._labelLoginFlag.TabIndex = 1;
      this._labelLoginFlag.Text = "Вход для Партнеров";
      this._labelLoginFlag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _textPassword
      // 
      this._textPassword.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this._textPassword.EditValue = "";
      this._textPassword.Location = new System.Drawing.Point(6, 98);
      this._textPassword.Margin = new System.Windows.Forms.Padding(6);
      this._textPassword.Name = "_textPassword";
      this._textPassword.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._textPassword.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
      this._textPassword.Properties.Appearance.Options.UseFont = true;
      this._textPassword.Properties.Appearance.Options.UseForeColor = true;
      this._textPassword.Properties.Appearance.Options.UseTextOptions = true;
      this._textPassword.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this._textPassword.Properties.PasswordChar = '●';
      this._textPassword.Size = new System.Drawing.Size(208, 22);
      this._textPassword.TabIndex = 3;
      // 
      // _linkLabelPartner
      // 
      this._linkLabelPartner.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._linkLabelPartner.AutoSize = true;
      this._linkLabelPartner.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._linkLabelPartner.LinkColor = System.Drawing.Color.RoyalBlue;
      this._linkLabelPartner.Location = new System.Drawing.Point(34, 215);
      this._linkLabelPartner.Margin = new System.Windows.Forms.Padding(3);
      this._linkLabelPartner.Name = "_linkLabelPartner";
      this._linkLabelPartner.Size = new System.Drawing.Size(152, 16);
      this._linkLabelPartner.TabIndex = 8;
      this._linkLabelPartner.TabStop = true;
      this._linkLabelPartner.Text = "Я хочу стать партнёром";
      // 
      // _labelLogin
      // 
      this._labelLogin.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._labelLogin.AutoSize = true;
      this._labelLogin.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._labelLogin.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
      this._labelLogin.Location = new System.Drawing.Point(82, 73);
      this._labelLogin.Margin = new System.Windows.Forms.Padding(3);
      this._labelLogin.Name = "_labelLogin";
      this._labelLogin.Size = new System.Drawing.Size(56, 16);
      this._labelLogin.TabIndex = 1;
      this._labelLogin.Text = "Email адрес";
      this._labelLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // _linkLabelForgotEmail
      // 
      this._linkLabelForgotEmail.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._linkLabelForgotEmail.AutoSize = true;
      this._linkLabelForgotEmail.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._linkLabelForgotEmail.LinkColor = System.Drawing.Color.RoyalBlue;
      this._linkLabelForgotEmail.Location = new System.Drawing.Point(24, 237);
      this._linkLabelForgotEmail.Margin = new System.Windows.Forms.Padding(3);
      this._linkLabelForgotEmail.Name = "_linkLabelForgotEmail";
      this._linkLabelForgotEmail.Size = new System.Drawing.Size(171, 16);
      this._linkLabelForgotEmail.TabIndex = 7;
      this._linkLabelForgotEmail.TabStop = true;
      this._linkLabelForgotEmail.Text = "Я забыл свой Email адрес";
      this._linkLabelForgotEmail.Visible = false;
      // 
      // _button_authorize
      // 
      this._button_authorize.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._button_authorize.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._button_authorize.Appearance.Options.UseFont = true;
      this._button_authorize.Image = global::SupportLib.Properties.Resources._222176935;
      this._button_authorize.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
      this._button_authorize.Location = new System.Drawing.Point(53, 132);
      this._button_authorize.Margin = new System.Windows.Forms.Padding(6);
      this._button_authorize.Name = "_button_authorize";
      this._button_authorize.Size = new System.Drawing.Size(114, 30);
      this._button_authorize.TabIndex = 6;
      this._button_authorize.Text = "Войти";
      // 
      // _textLogin
      // 
      this._textLogin.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this._textLogin.EditValue = "";
      this._textLogin.Location = new System.Drawing.Point(6, 42);
      this._textLogin.Margin = new System.Windows.Forms.Padding(6);
      this._textLogin.Name = "_textLogin";
      this._textLogin.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._textLogin.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
      this._textLogin.Properties.Appearance.Options.UseFont = true;
      this._textLogin.Properties.Appearance.Options.UseForeColor = true;
      this._textLogin.Properties.Appearance.Options.UseTextOptions = true;
      this._textLogin.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this._textLogin.Size = new System.Drawing.Size(208, 22);
      this._textLogin.TabIndex = 2;
      // 
      // _linkLabelForgotPassword
      // 
      this._linkLabelForgotPassword.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._linkLabelForgotPassword.AutoSize = true;
      this._linkLabelForgotPassword.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._linkLabelForgotPassword.LinkColor = System.Drawing.Color.RoyalBlue;
      this._linkLabelForgotPassword.Location = new System.Drawing.Point(4, 259);
      this._linkLabelForgotPassword.Margin = new System.Windows.Forms.Padding(3);
      this._linkLabelForgotPassword.Name = "_linkLabelForgotPassword";
      this._linkLabelForgotPassword.Size = new System.Drawing.Size(211, 16);
      this._linkLabelForgotPassword.TabIndex = 9;
      this._linkLabelForgotPassword.TabStop = true;
      this._linkLabelForgotPassword.Text = "Я забыл свой пароль";
      // 
      // _linkLabelRegister
      // 
      this._linkLabelRegister.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._linkLabelRegister.AutoSize = true;
      this._linkLabelRegister.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._linkLabelRegister.LinkColor = System.Drawing.Color.RoyalBlue;
      this._linkLabelRegister.Location = new System.Drawing.Point(43, 193);
      this._linkLabelRegister.Margin = new System.Windows.Forms.Padding(3);
      this._linkLabelRegister.Name = "_linkLabelRegister";
      this._linkLabelRegister.Size = new System.Drawing.Size(134, 16);
      this._linkLabelRegister.TabIndex = 10;
      this._linkLabelRegister.TabStop = true;
      this._linkLabelRegister.Text = "Зарегистрироваться";
      // 
      // _linkLabelClear
      // 
      this._linkLabelClear.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this._linkLabelClear.AutoSize = true;
      this._linkLabelClear.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._linkLabelClear.LinkColor = System.Drawing.Color.RoyalBlue;
      this._linkLabelClear.Location = new System.Drawing.Point(49, 171);
      this._linkLabelClear.Margin = new System.Windows.Forms.Padding(3);
      this._linkLabelClear.Name = "_linkLabelClear";
      this._linkLabelClear.Size = new System.Drawing.Size(122, 16);
      this._linkLabelClear.TabIndex = 10;
      this._linkLabelClear.TabStop = true;
      this._linkLabelClear.Text = "Очистить поля";
      // 
      // _panelMessage
      // 
      this._panelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._panelMessage.ColumnCount = 2;
      this._panelMessage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._panelMessage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._panelMessage.Controls.Add(this._labelMessage, 1, 0);
      this._panelMessage.Controls.Add(this._messageFlag, 0, 0);
      this._panelMessage.Location = new System.Drawing.Point(0, 293);
      this._panelMessage.Margin = new System.Windows.Forms.Padding(0);
      this._panelMessage.Name = "_panelMessage";
      this._panelMessage.RowCount = 1;
      this._panelMessage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._panelMessage.Size = new System.Drawing.Size(453, 33);
      this._panelMessage.TabIndex = 3;
      // 
      // _labelMessage
      // 
      this._labelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      this._labelMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._labelMessage.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
      this._labelMessage.Location = new System.Drawing.Point(22, 3);
      this._labelMessage.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
      this._labelMessage.Name = "_labelMessage";
      this._labelMessage.Size = new System.Drawing.Size(431, 27);
      this._labelMessage.TabIndex = 1;
      this._labelMessage.Text = "Установка рабочего места для партнёра.";
      // 
      // _messageFlag
      // 
      this._messageFlag.AutoSize = true;
      this._messageFlag.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._messageFlag.ForeColor = System.Drawing.Color.Salmon;
      this._messageFlag.Location = new System.Drawing.Point(0, 3);
      this._messageFlag.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this._messageFlag.Name = "_messageFlag";
      this._messageFlag.Size = new System.Drawing.Size(16, 16);
      this._messageFlag.TabIndex = 2;
      this._messageFlag.Text = "  ";
      this._messageFlag.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _tableMain
      // 
      this._tableMain.ColumnCount = 1;
      this._tableMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._tableMain.Controls.Add(this._panelAuth, 0, 0);
      this._tableMain.Controls.Add(this._panelMessage, 0, 1);
      this._tableMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this._tableMain.Location = new System.Drawing.Point(0, 0);
      this._tableMain.Name = "_tableMain";
      this._tableMain.RowCount = 2;
      this._tableMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._tableMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this._tableMain.Size = new System.Drawing.Size(453, 326);
      this._tableMain.TabIndex = 4;
      // 
      // _panelAuth
      // 
      this._panelAuth.ColumnCount = 3;
      this._panelAuth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._panelAuth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this._panelAuth.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this._panelAuth.Controls.Add(this._tableAuth, 1, 0);
      this._panelAuth.Dock = System.Windows.Forms.DockStyle.Fill;
      this._panelAuth.Location = new System.Drawing.Point(0, 0);
      this._panelAuth.Margin = new System.Windows.Forms.Padding(0);
      this._panelAuth.Name = "_panelAuth";
      this._panelAuth.RowCount = 1;
      this._panelAuth.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this._panelAuth.Size = new System.Drawing.Size(453, 293);
      this._panelAuth.TabIndex = 5;
      // 
      // DemoAuthorizationControl
      // 
      this.Appearance.BackColor = System.Drawing.Color.White;
      this.Appearance.Options.UseBackColor = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._tableMain);
      this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
      this.LookAndFeel.UseDefaultLookAndFeel = false;
      this.Name = "DemoAuthorizationControl";
      this.Size = new System.Drawing.Size(453, 326);
      this._tableAuth.ResumeLayout(false);
      this._tableAuth.PerformLayout();
      this._panelLanguage.ResumeLayout(false);
      this._panelLanguage.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._textPassword.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._textLogin.Properties)).EndInit();
      this._panelMessage.ResumeLayout(false);
      this._panelMessage.PerformLayout();
      this._tableMain.ResumeLayout(false);
      this._panelAuth.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
  }
}
