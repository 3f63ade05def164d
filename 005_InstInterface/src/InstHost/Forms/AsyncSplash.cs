/*
 * Shows a splash window on its own STA thread, which runs the window's message loop so the
 * creating thread keeps working. The constructor waits until the window handle exists or the
 * thread has failed. Message reads the form's text directly and sends writes through Invoke to the
 * splash thread. Dispose closes the form on that thread and then releases it.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace InstHost.Forms {
    // Lightweight async splash implementation that avoids blocking the main thread
    public class AsyncSplash : IDisposable {
        private SplashForm _form;
        private readonly object _lock = new object();
        /// <summary>
        /// Volatile so the constructor's polling loop sees the flag written by the splash thread.
        /// </summary>
        private volatile bool _ready = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AsyncSplash(string text, bool centerScreen = true, Point position = default(Point)) {
            var thread = new Thread(delegate() {
                try {
                    var form = new SplashForm();
                    form.Message = text;
                    form.Location = position;
                    form.StartPosition = centerScreen ? FormStartPosition.CenterScreen : FormStartPosition.Manual;
                    this._form = form;

                    if (centerScreen) {
                        try {
                            var screen = Screen.FromControl(this._form);
                            var workingArea = screen.WorkingArea;
                            // Example: a working area at X 0 with width 1920 and a form 400 wide
                            // give X = 760; Math.Max keeps the corner inside the area when the
                            // form is larger.
                            this._form.Location = new Point(
                                Math.Max(workingArea.X, workingArea.X + (workingArea.Width - this._form.Width) / 2),
                                Math.Max(workingArea.Y, workingArea.Y + (workingArea.Height - this._form.Height) / 2));
                        } catch (Exception) { }
                    }

                    // Reading Handle creates the window before _ready is set, so Invoke in Message
                    // and Dispose has a handle once the constructor returns.
                    IntPtr handle = this._form.Handle;
                    _ready = true;
                    Application.Run(this._form);
                }
                catch (Exception) { }
                finally {
                    // Also set on failure, so the constructor's wait loop always ends.
                    _ready = true;
                }
            });
            thread.Name = "AsyncSplash";
            // Windows Forms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            while (!_ready)
                Thread.Sleep(15);
        }

        public string Message {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (null == this._form)
                    return string.Empty;
                if (this._form.IsDisposed)
                    return string.Empty;
                return this._form.Message;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                if (null == this._form)
                    return;
                if (this._form.IsDisposed)
                    return;
                // Invoke needs a created handle, so the write is dropped without one.
                if (!this._form.IsHandleCreated)
                    return;
                this._form.Invoke(new DotNet4Replacement.Action(delegate { this._form.Message = value; }));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            if (null == this._form)
                return;
            lock (_lock) {
                try {
                    // Close runs on the splash thread and ends its Application.Run; any exception
                    // leaves _form set.
                    this._form.Invoke(new DotNet4Replacement.Action(this._form.Close));
                    this._form.Dispose();
                    this._form = null;
                } catch (Exception) { }
            }
        }
    }
}
