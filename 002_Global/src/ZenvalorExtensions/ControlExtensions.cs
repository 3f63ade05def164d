using System;
using System.Windows.Forms;

namespace Global.ZenvalorExtensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's own thread, waiting for it; nothing runs for a
        /// disposed control.
        /// </summary>
        public static void InvokeSelf(this Control control, Action action)
        {
            if (control == null || control.IsDisposed)
                return;
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}
