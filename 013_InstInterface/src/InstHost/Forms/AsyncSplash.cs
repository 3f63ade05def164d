using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace InstHost.Forms
{
    /// <summary>
    /// Асинхронный Splash-экран для показа во время инициализации
    /// Не использует ThreadPool или Timer — только явный поток
    /// </summary>
    public class AsyncSplash : IDisposable
    {
        private SplashForm _form;
        private readonly object _lock = new object();
        private volatile bool _isReady;

        /// <summary>
        /// Создать и открыть Splash-экран в фоне
        /// </summary>
        public AsyncSplash(string text, bool centerScreen = true, Point position = default(Point))
        {
            // The form is created, run and owned by this dedicated thread; every later access from
            // other threads must go through Invoke on it.
            var thread = new Thread(() =>
            {
                try
                {
                    _form = new SplashForm { Message = text };
                    // Set once the window exists: Message and Dispose reach the form through
                    // Invoke, which fails before that, and a splash closed earlier would stay on
                    // screen. Attached first, as Screen.FromControl below may already make it.
                    _form.HandleCreated += delegate { _isReady = true; };
                    _form.Location = position;
                    _form.StartPosition = centerScreen ? FormStartPosition.CenterScreen : FormStartPosition.Manual;

                    if (centerScreen)
                    {
                        try
                        {
                            var screen = Screen.FromControl(_form).WorkingArea;
                            // Math.Max keeps the top-left corner inside the working area when the
                            // form is larger than the screen.
                            _form.Location = new Point(Math.Max(screen.X, screen.X + (screen.Width - _form.Width) / 2),
                                                     Math.Max(screen.Y, screen.Y + (screen.Height - _form.Height) / 2));
                        }
                        catch { }
                    }

                    Application.Run(_form);
                }
                catch
                {
                }
                finally
                {
                    // Убедимся, что _isReady = true даже при ошибке
                    _isReady = true;
                }
            });

            thread.Name = "__async_splash";
            // WinForms requires a single-threaded apartment for a thread that runs a message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Ждём пока форма будет готова
            while (!_isReady)
                Thread.Sleep(15);
        }

        /// <summary>
        /// Обновить текст на экране
        /// </summary>
        public string Message
        {
            get
            {
                if (_form == null)
                    return string.Empty;

                if (_form.IsDisposed)
                    return string.Empty;

                return (string)_form.Message;
            }
            set
            {
                if (_form == null || _form.IsDisposed)
                    return;

                // The handle can still be missing just after _isReady is set, since Run has not
                // created it yet; an update in that window is dropped.
                if (!_form.IsHandleCreated)
                    return;

                // Copied so the marshalled lambda captures this value.
                string val = value;

                _form.Invoke((Action)(() =>
                {
                    _form.Message = val;
                }));
            }
        }

        /// <summary>
        /// Закрыть Splash-экран
        /// </summary>
        public void Dispose()
        {
            if (_form == null)
                return;

            // The lock keeps two Dispose calls from closing and disposing the form at the same
            // time; the null check before it is not under the lock.
            object local = _lock;
            Monitor.Enter(local);
            try
            {
                // Close runs on the splash thread, which ends Application.Run and lets that thread
                // exit.
                _form.Invoke((Action)_form.Close);
                _form.Dispose();
                _form = null;
            }
            catch { }
            finally
            {
                Monitor.Exit(local);
            }
        }
    }
}
