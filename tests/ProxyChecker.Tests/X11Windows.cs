using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ProxyChecker.Tests
{
    /// <summary>
    /// Reads and drives the windows of another program on the X display (Mono gives every
    /// control an X window named after its text): what a user sees and clicks.
    /// </summary>
    internal sealed class X11Windows : IDisposable
    {
        private const string Lib = "libX11.so.6";
        private readonly IntPtr _display;

        public X11Windows()
        {
            _display = XOpenDisplay(null);
            if (_display == IntPtr.Zero)
                throw new InvalidOperationException("No X display (run the tests under xvfb-run).");
        }

        public void Dispose() => XCloseDisplay(_display);

        /// <summary>The viewable windows whose name satisfies <paramref name="isName"/>.</summary>
        public List<IntPtr> FindViewable(Func<string, bool> isName)
        {
            var found = new List<IntPtr>();
            Walk(XDefaultRootWindow(_display), isName, found);
            return found;
        }

        /// <summary>A left click in the middle of the window, through the X test extension.</summary>
        public void Click(IntPtr window)
        {
            var attributes = new byte[136];
            XGetWindowAttributes(_display, window, attributes);
            XTranslateCoordinates(_display, window, XDefaultRootWindow(_display), BitConverter.ToInt32(attributes, 8) / 2,
                BitConverter.ToInt32(attributes, 12) / 2, out int x, out int y, out _);
            XTestFakeMotionEvent(_display, -1, x, y, IntPtr.Zero);
            XTestFakeButtonEvent(_display, 1, true, IntPtr.Zero);
            XTestFakeButtonEvent(_display, 1, false, IntPtr.Zero);
            XFlush(_display);
        }

        /// <summary>Asks the window to close, as a window manager's close button does.</summary>
        public void Close(IntPtr window)
        {
            var ev = new byte[192];
            BitConverter.GetBytes(33).CopyTo(ev, 0); // ClientMessage
            BitConverter.GetBytes((long)window).CopyTo(ev, 32);
            BitConverter.GetBytes((long)XInternAtom(_display, "WM_PROTOCOLS", false)).CopyTo(ev, 40);
            BitConverter.GetBytes(32).CopyTo(ev, 48);
            BitConverter.GetBytes((long)XInternAtom(_display, "WM_DELETE_WINDOW", false)).CopyTo(ev, 56);
            XSendEvent(_display, window, false, IntPtr.Zero, ev);
            XFlush(_display);
        }

        private void Walk(IntPtr window, Func<string, bool> isName, List<IntPtr> found)
        {
            var attributes = new byte[136];
            if (XGetWindowAttributes(_display, window, attributes) == 0 || BitConverter.ToInt32(attributes, 92) != 2)
                return; // not viewable
            string name = Name(window);
            if (name != null && isName(name))
                found.Add(window);
            if (XQueryTree(_display, window, out _, out _, out IntPtr children, out int count) == 0)
                return;
            for (int i = 0; i < count; i++)
                Walk(Marshal.ReadIntPtr(children, i * IntPtr.Size), isName, found);
            if (children != IntPtr.Zero)
                XFree(children);
        }

        private string Name(IntPtr window)
        {
            if (XGetWindowProperty(_display, window, XInternAtom(_display, "WM_NAME", false), IntPtr.Zero, (IntPtr)1024, false, IntPtr.Zero,
                    out _, out _, out IntPtr count, out _, out IntPtr data) != 0 || data == IntPtr.Zero)
                return null;
            var bytes = new byte[(long)count];
            Marshal.Copy(data, bytes, 0, bytes.Length);
            XFree(data);
            return Encoding.UTF8.GetString(bytes);
        }

        [DllImport(Lib)] private static extern IntPtr XOpenDisplay(string name);
        [DllImport(Lib)] private static extern int XCloseDisplay(IntPtr display);
        [DllImport(Lib)] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport(Lib)] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport(Lib)] private static extern int XFree(IntPtr data);
        [DllImport(Lib)] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport(Lib)] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, byte[] attributes);
        [DllImport(Lib)] private static extern int XGetWindowProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr offset, IntPtr length, bool delete,
            IntPtr requestedType, out IntPtr actualType, out int actualFormat, out IntPtr count, out IntPtr bytesAfter, out IntPtr data);
        [DllImport(Lib)] private static extern bool XTranslateCoordinates(IntPtr display, IntPtr source, IntPtr destination, int x, int y, out int destinationX, out int destinationY, out IntPtr child);
        [DllImport(Lib)] private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr eventMask, byte[] ev);
        [DllImport(Lib)] private static extern int XFlush(IntPtr display);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
        [DllImport("libXtst.so.6")] private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, IntPtr delay);
    }
}
