using System;
using System.Windows.Forms;

namespace SupportLib
{
    public partial class LoggedInControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Setting LoggedUser refreshes the login label; a null user leaves it empty.
        /// </summary>
        private InstGlobal.UserAuth.User _LoggedUser;
        
        /// <summary>
        /// Invoked by both the button and the service's WriteLicence command; may be null, in which
        /// case clicking does nothing.
        /// </summary>
        private DotNet4Replacement.Action _ClickGetLicense;

        private bool _ClickGetLicenseDone;
        public DotNet4Replacement.Action ClickGetLicense
        {
            get { return _ClickGetLicense; }
            set { _ClickGetLicense = value; }
        }

        public InstGlobal.UserAuth.User LoggedUser
        {
            get { return _LoggedUser; }
            set { _LoggedUser = value;
            UpdateData(); }
        }

        public bool ClickGetLicenseDone
        {
            get
            {
                return _ClickGetLicenseDone;
            }
            set
            {
                _ClickGetLicenseDone = value;
            }
        }
        
        /// <summary>
        /// Инициализация контрола, обработчик моментального соединения с сервисом (для записи ключа после активации и ошибок подключения)
        /// </summary>
        public LoggedInControl()
        {
            InitializeComponent();
            // Starts false so a WriteLicence command waits for the owner to report completion.
            this._ClickGetLicenseDone = false;
            
            //для сервиса
            SupportLib.Services.InstallerService.OnCommand += new EventHandler<SupportLib.Services.ServiceCommandArgs>(LoggedInControl_OnCommand);
    }

        /// <summary>
        /// Обработчик моментального соединения с сервисом (для записи ключа после активации и ошибок подключения). Не удалять.
        /// </summary>
        void LoggedInControl_OnCommand(object sender, SupportLib.Services.ServiceCommandArgs e)
        {
            try
            {
                switch (e.Command)
                {
                    // The service raises OnCommand off the UI thread; Invoke needs a window
                    // handle, so this waits until one exists. If the control is never shown, this
                    // loop never ends.
                    case SupportLib.Services.InstallerServiceCommand.WriteLicence:
                        while (!this.IsHandleCreated) System.Threading.Thread.Sleep(50);
                        // Invoke blocks until the click handler returns on the UI thread, so
                        // ClickGetLicense runs before the reset below is scheduled; an exception
                        // from it skips the reset and is logged instead.
                        this.Invoke(new MethodInvoker(delegate {
                            ClickGetLicense_Click(null, null); })); //надо вызывать событие здесь, поскольку в сдучае ошибки ее вызов не должен произойти
                        //в потоке чтобы не блокировать вызывающий поток
                        new System.Threading.Thread(delegate()
                            {
                                // Nothing in this file sets _ClickGetLicenseDone to true; the
                                // waiting thread ends only after another component sets
                                // ClickGetLicenseDone.
                                while (!_ClickGetLicenseDone)
                                {
                                    System.Threading.Thread.Sleep(200);
                                }
                                // Clearing the pending command lets the service accept the same
                                // command again.
                                SupportLib.Services.InstallerService.Instance.ExecutedCommand = SupportLib.Services.InstallerServiceCommand.None; //для возможности повторного клика в случае ошибки

                            }).Start();                        
                        break;
                }
            }
            catch (Exception ex)
            {
                InstInterface.Logger.WriteE(string.Format("EventHandler {0}", ex));
            }
        }


        /// <summary>
        /// обновление значений в элементы и обновление кнопок
        /// </summary>
        private void UpdateData()
        {
            lblLogin.Text = "";
            if (_LoggedUser == null)
            {
                return;
            }
            lblLogin.Text = _LoggedUser.VisibleLogin;
        }

        void ClickGetLicense_Click(object sender, EventArgs e)
        {
            if (ClickGetLicense != null)
            {
                ClickGetLicense();
            }
        }

        /// <summary>
        /// для устранения утечек памяти
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                SupportLib.Services.InstallerService.OnCommand -= new EventHandler<SupportLib.Services.ServiceCommandArgs>(LoggedInControl_OnCommand);
            }
            base.Dispose(disposing);
        }

    }
}
