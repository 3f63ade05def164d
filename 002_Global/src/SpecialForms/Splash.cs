using System;
using System.Drawing;

namespace Global.SpecialForms
{
    /// <summary>
    /// The "please wait" window of the main program: the installer's splash
    /// (InstHost.Forms.AsyncSplash with its SplashForm, built into this library), shown on its own
    /// thread while the caller works.
    /// </summary>
    public class AsyncSplash : InstHost.Forms.AsyncSplash
    {
        public AsyncSplash(string text, bool centerScreen = true, Point position = default(Point))
            : base(text, centerScreen, position)
        {
        }
    }

    /// <summary>
    /// A splash that stays reachable while it is on screen: LoadingForm / SplashForm give the one
    /// shown last, so code that did not create it can change its text or hide it.
    /// </summary>
    public class Splash : AsyncSplash, IDisposable
    {
        private static readonly object Sync = new object();
        private static Splash _current;
        private readonly Splash _previous;
        private bool _closed;

        public Splash(string text, bool centerScreen = true, Point position = default(Point))
            : base(text, centerScreen, position)
        {
            lock (Sync)
            {
                _previous = _current;
                _current = this;
            }
        }

        /// <summary>
        /// The splash on screen (the last one created and still open), or null.
        /// </summary>
        public static Splash LoadingForm => _current;

        public static Splash SplashForm => _current;

        /// <summary>
        /// The message shown.
        /// </summary>
        public string Text
        {
            get { return Message; }
            set { Message = value; }
        }

        /// <summary>
        /// Closes the window; later messages are ignored.
        /// </summary>
        public void Hide()
        {
            Dispose();
        }

        /// <summary>
        /// Closes the window; the splash shown before this one, if still open, becomes the current.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            lock (Sync)
            {
                _closed = true;
                if (_current != this)
                    return;
                Splash previous = _previous;
                while (previous != null && previous._closed)
                    previous = previous._previous;
                _current = previous;
            }
        }
    }
}
