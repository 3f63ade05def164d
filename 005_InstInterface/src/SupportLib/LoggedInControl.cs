/*
 * A white panel that shows the logged-in user's visible login next to a caption, with a button
 * that calls the ClickGetLicense delegate. Setting LoggedUser refreshes the label at once. The
 * control also listens to a static installer-service event: on a WriteLicence command it runs the
 * same button path on the UI thread. A separate thread then waits for the ClickGetLicenseDone flag
 * and resets the service's executed command to None.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using InstInterface;
using InstGlobal.UserAuth;
using SupportLib.Services;

namespace SupportLib
{
    /// <summary>
    /// Панель для отображения информации о залогиненом пользователе.
    /// </summary>
    public class LoggedInControl
        : XtraUserControl
    {
        #region Поля

        /// <summary>
        /// Backing field for LoggedUser; write it through the property so the label stays in step
        /// with it.
        /// </summary>
        private User loggedUser;
        private IContainer components = null;
        private SimpleButton btnGetLicense;
        private TableLayoutPanel tlpMain;
        private LabelControl lblLoggedUserLogin;
        private LabelControl lblPasckalkaTitle;

        #endregion

        #region Свойства

        /// <summary>
        /// Обработчик нажатия кнопки получения лицензий.
        /// </summary>
        public DotNet4Replacement.Action ClickGetLicense { get; set; }

        /// <summary>
        /// Залогиненый в личном кабинете пользователь.
        /// </summary>
        public User LoggedUser
        {
            get { return loggedUser; }
            set
            {
                // The field is assigned before UpdateView because UpdateView reads the field; a
                // null user blanks the label.
                loggedUser = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Флаг, сигнализирующий об окончании обработки нажатия кнопки получения лицензий.
        /// </summary>
        public bool ClickGetLicenseDone { get; set; }

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор объекта панели.
        /// </summary>
        public LoggedInControl()
        {
            InitializeComponent();
            // The flag starts false, so the waiting thread started in OnInstallerCommand keeps
            // polling until something sets it to true.
            ClickGetLicenseDone = false;
            // Subscribes to a static service event; Dispose unsubscribes.
            Services.InstallerService.OnCommand += OnInstallerCommand;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Обработчик команд службы установщика.
        /// </summary>
        private void OnInstallerCommand(
            object sender,
            ServiceCommandArgs args
        )
        {
            // если установлена команда "запись лицензии"
            if
            (
                args.Command
                == InstallerServiceCommand.WriteLicence
            )
            {
                // Invoke needs a window handle, so the loop polls every 50 ms until one exists;
                // with no timeout it blocks the thread raising the event until the handle is
                // created.
                try
                {
                    // ожидаем создания дескриптора элемента управления
                    while (!IsHandleCreated)
                    {
                        Thread.Sleep(50);
                    }
                    // подготовить окно к отображению запроса лицензий
                    Invoke(new MethodInvoker(delegate
                    {
                        // Invoke runs this on the control's thread and returns only after the
                        // ClickGetLicense delegate finishes; the click handler ignores sender and
                        // args, so nulls are passed.
                        btnGetLicense_Click(null, null);
                    }));
                    // The wait for ClickGetLicenseDone runs on its own thread, so the event
                    // handler returns without waiting for licence processing to end.
                    ThreadStart tsStart = new ThreadStart(delegate
                    {
                        // ожидаем получения информации о лицензиях, чтобы не ломать запрос
                        while (!ClickGetLicenseDone)
                        {
                            // Polls every 200 ms; the command is reset to None only after the flag
                            // turns true.
                            Thread.Sleep(200);
                        }
                        // обнуляем команду записи лицензии
                        InstallerService.Instance.ExecutedCommand = InstallerServiceCommand.None;
                        return;
                    });
                    // создаем и стартуем поток
                    Thread thread = new Thread(tsStart);
                    // A new Thread is a foreground thread by default, so while it polls it keeps
                    // the process running.
                    thread.Start();
                }
                catch (Exception ex)
                {
                    // Failures while waiting, invoking or starting the thread are logged and not
                    // rethrown; exceptions inside the started thread are not caught here.
                    Logger.WriteE(String.Format("OnInstallerCommand():\r\n{0}", ex));
                }
            }
            return;
        }

        /// <summary>
        /// Обработчик обновления вида панели.
        /// </summary>
        private void UpdateView()
        {
            // если есть данные о залогиненом пользователе
            if (loggedUser != null)
            {
                // отображаем личную информацию о пользователе
                lblLoggedUserLogin.Text = loggedUser.VisibleLogin;
            }
            else
            {
                // очищаем отображение личной информации о пользователе
                lblLoggedUserLogin.Text = "";
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки получения лицензий.
        /// </summary>
        private void btnGetLicense_Click(
            object sender,
            EventArgs e
        )
        {
            // With no delegate assigned, both a real click and the WriteLicence command do
            // nothing.
            if (ClickGetLicense != null)
            {
                ClickGetLicense();
            }
        }

        /// <summary>
        /// Освобождает все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">
        /// Значение <b>true</b> если управляемые ресурсы должны быть удалены; иначе, <b>false</b>.
        /// </param>
        protected override void Dispose(
            Boolean disposing
        )
        {
            if
            (
                disposing
                && (components != null)
            )
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The event is static, so without this unsubscription it would keep referencing
                // the disposed control and could still call Invoke on it.
                Services.InstallerService.OnCommand -= OnInstallerCommand;
            }
            base.Dispose(disposing);
            return;
        }

        /// <summary>
        /// Восстанавливает внешний вид панели.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnGetLicense = new SimpleButton();
            this.tlpMain = new TableLayoutPanel();
            this.lblLoggedUserLogin = new LabelControl();
            this.lblPasckalkaTitle = new LabelControl();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnGetLicense
            // 
            this.btnGetLicense.Anchor =
                  AnchorStyles.Left
                | AnchorStyles.Right;
            this.btnGetLicense.Appearance.Options.UseTextOptions = true;
            this.btnGetLicense.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            this.btnGetLicense.Location = new Point(187, 70);
            this.btnGetLicense.Name = "btnGetLicense";
            this.btnGetLicense.Size = new Size(150, 25);
            this.btnGetLicense.TabIndex = 0;
            this.btnGetLicense.Text = Strings.GetLicenseButtonText;
            this.btnGetLicense.Click += new EventHandler(this.btnGetLicense_Click);
            // 
            // tlpMain
            // 
            this.tlpMain.Anchor =
                  AnchorStyles.Top
                | AnchorStyles.Left
                | AnchorStyles.Right;
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new ColumnStyle());
            this.tlpMain.Controls.Add(this.lblLoggedUserLogin, 1, 0);
            this.tlpMain.Controls.Add(this.lblPasckalkaTitle, 0, 0);
            this.tlpMain.Location = new Point(3, 3);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 1;
            this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMain.Size = new Size(520, 24);
            this.tlpMain.TabIndex = 1;
            // 
            // lblLoggedUserLogin
            //
            this.lblLoggedUserLogin.Location = new Point(106, 3);
            this.lblLoggedUserLogin.Name = "lblLoggedUserLogin";
            this.lblLoggedUserLogin.Size = new Size(12, 13);
            this.lblLoggedUserLogin.TabIndex = 1;
            this.lblLoggedUserLogin.Text = "";
            // 
            // lblPasckalkaTitle
            // 
            this.lblPasckalkaTitle.Location = new Point(3, 3);
            this.lblPasckalkaTitle.Name = "lblPasckalkaTitle";
            this.lblPasckalkaTitle.Size = new Size(97, 13);
            this.lblPasckalkaTitle.TabIndex = 0;
            this.lblPasckalkaTitle.Text = Strings.GetLicenseFailText;
            // 
            // LoggedIn
            // 
            this.Appearance.BackColor = Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpMain);
            this.Controls.Add(this.btnGetLicense);
            this.LookAndFeel.Style = LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "LoggedIn";
            this.Size = new Size(523, 219);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
