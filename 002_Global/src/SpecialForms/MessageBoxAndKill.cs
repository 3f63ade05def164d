/*
 * Shows a modal error box and then ends the whole process, either once the box is closed or fails,
 * or sooner when an optional one-shot timer fires.
 */
using System;
using System.Diagnostics;
using System.Threading;
using DevExpress.XtraEditors;
using NLog;
using Timer = System.Threading.Timer;

namespace Global.SpecialForms
{
    public abstract class MessageBoxAndKill
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private static readonly object Blocker = new object();

        public static void ShowError(System.Windows.Forms.Form parent, string caption, string message, int time = 30000)
        {
            // A second caller blocks here until the first finishes, and the first always ends in
            // Kill.
            lock (Blocker)
            {
                try
                {
                    // With the default 30000 ms, the process dies after 30 seconds even while the
                    // box is open; zero or a negative value waits for the user.
                    if (time > 0)
                    {
                        var timer = new Timer(state => Kill());
                        timer.Change(time, -1);
                    }

                    if (parent != null && parent.InvokeRequired)
                        parent.Invoke(new System.Windows.Forms.MethodInvoker(() =>
                            XtraMessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Error)));
                    else
                        XtraMessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                }
                catch (Exception exception)
                {
                    Log.Debug(exception);
                }
                finally
                {
                    Kill();
                }
            }
        }

        private static void Kill()
        {
            Log.Debug("Kill program");
            // Writes out buffered log entries, including the one above, before the abrupt kill
            // discards them.
            NLog.LogManager.Flush();
            Process.GetCurrentProcess().Kill();
        }
    }
}
