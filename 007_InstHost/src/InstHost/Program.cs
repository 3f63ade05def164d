/*
 * Starts the installer host. Main first compares a per-user registry marker with the machine's
 * boot time and exits if a restart is still pending. It then reads command-line flags into the
 * static properties. One flag hands off to RunActivation, which passes segments of the startup
 * path to HelperActions and launches a file named by the second argument. In uninstall mode, a
 * process whose base directory differs from a fixed temp folder copies its files there, starts the
 * copy and returns. Otherwise it runs the main form, saves settings when uninstalling, optionally
 * starts a hidden helper and kills its own process.
 */
namespace InstHost
{
    using GR50EODVpTkJtmc5mc;
    using InstHost.Forms;
    using InstInterface;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using SupportLib.Services;
    
    public static partial class Program
    {
        /// <summary>
        /// Reset to false at startup, then set from a flag or forced true in uninstall mode; it is
        /// read only through the public property.
        /// </summary>
        private static bool extInstallInstruction;
        private static bool testSystem;
        private static bool noAddSoftware;
        /// <summary>
        /// Set only by a command-line flag and never reset in Main, so it keeps its initial false
        /// unless that flag is given.
        /// </summary>
        private static bool needTraceRequests;

        /// <summary>
        /// Created by Main after argument parsing, so the restart and activation paths never show
        /// it.
        /// </summary>
        private static AsyncSplash splash;
        
        public static bool ExtInstallInstruction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return extInstallInstruction;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                extInstallInstruction = value;
            }
        }
        
        public static bool TestSystem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return testSystem;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                testSystem = value;
            }
        }
        
        public static bool NoAddSoftware
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return noAddSoftware;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                noAddSoftware = value;
            }
        }
        
        public static bool NeedTraceRequests
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return needTraceRequests;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                needTraceRequests = value;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseSplash()
        {
            // The field is cleared after disposal, so a second call does nothing.
            if (splash != null)
            {
                splash.Dispose();
                splash = null;
            }
        }
        
        /// <summary>
        /// The registry value holds a DateTime in ToBinary form, and a restart counts as pending
        /// while that mark is newer than the last boot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsRestartPending()
        {
            bool pending = false;
            try
            {
                // The key is opened writable because a stale mark is deleted below.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6216), true);
                if (key == null)
                {
                    return false;
                }

                if (key.GetValue(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6254)) == null)
                {
                    return false;
                }

                DateTime markedAt = DateTime.FromBinary(Convert.ToInt64(key.GetValue(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6254))));
                DateTime now = DateTime.Now;
                // Boot time is the current time minus the milliseconds since system start. For
                // example, at 12:00:00 with TickCount 3,600,000 the boot time is 11:00:00.
                DateTime bootTime = now.AddMilliseconds((double)(-Environment.TickCount));
                InstInterface.Logger.Write(string.Concat(new object[]
                {
                    xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6278), bootTime, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6354), DateTime.Now
                }));
                // With boot at 11:00, a mark at 11:30 means no reboot since it was written, so the
                // user is told and startup stops. A mark at 10:30 falls to the else branch.
                if (bootTime < markedAt)
                {
                    MessageBox.Show(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6392), xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6510), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    pending = true;
                }
                else
                {
                    // A mark older than the boot has been satisfied by a restart, so it is removed
                    // and later launches skip the message.
                    key.DeleteValue(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6254));
                }

                key.Close();
            }
            catch (Exception)
            {
            }

            // Any failure, such as a value that Convert.ToInt64 rejects, is swallowed and returns
            // whatever pending held at that moment, so startup normally goes on.
            return pending;
        }
        
        /// <summary>
        /// Main returns right after this call, before its own handler setup, so the exception
        /// handlers and process id are registered here as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunActivation()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
            InstInterface.Logger.ProcessId = Process.GetCurrentProcess().Id;
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6558) + InstInterface.Logger.ProcessId + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6642));
            try
            {
                // Index 0 of GetCommandLineArgs is the executable path, so index 2 is the second
                // user argument. If it is missing the exception leaves this method after the
                // finally block logs.
                string fileName = Environment.GetCommandLineArgs()[2];
                // Empty entries are dropped, so doubled separators don't create segments. The same
                // separator joins ProductDir and fileName below.
                string[] pathParts = Application.StartupPath.Split(new string[]
                {
                    xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(800)
                }, StringSplitOptions.RemoveEmptyEntries);
                // At least five segments are needed. With segments a, b, c, d, e the call receives
                // b, c and d, and the last segment is not used.
                if (pathParts.Length > 4)
                {
                    string thirdValue = pathParts[pathParts.Length - 2];
                    string secondValue = pathParts[pathParts.Length - 3];
                    if (HelperActions.ActivateHardwareAndReloadLicenses(pathParts[pathParts.Length - 4], secondValue, thirdValue))
                    {
                        // ProductDir is read only after the call returned true.
                        string filePath = HelperActions.ProductDir + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(800) + fileName;
                        // A failed launch is logged but not rethrown, so the closing log line
                        // still follows.
                        try
                        {
                            if (File.Exists(filePath))
                            {
                                Process.Start(filePath);
                            }
                            else
                            {
                                InstInterface.Logger.Write(string.Format(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6712), filePath));
                            }
                        }
                        catch
                        {
                            InstInterface.Logger.Write(string.Format(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6800), filePath));
                        }
                    }
                }
                else
                {
                    // Four or fewer segments skip activation entirely and only log.
                    InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6864));
                }
            }
            finally
            {
                // The finally block writes the closing line even when argument parsing throws.
                InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6938) + InstInterface.Logger.ProcessId + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6642));
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        private static void Main(string[] args)
        {
            // This check runs before any handler or splash setup, so a pending restart ends the
            // process after just the message box.
            if (IsRestartPending())
            {
                return;
            }

            // The resolve handler is registered before the rest of startup, so later failed loads
            // reach it.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            // WinForms requires this call before any window is created; a later call throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            GR50EODVpTkJtmc5mc.QrerKrWjYQIwlBCSRJ.FwtDF6qzE5bBW();
            Application.EnableVisualStyles();
            // Flags start false and any matching argument turns one on, in any order. The
            // activation flag returns at once, so arguments after it are never read.
            ExtInstallInstruction = false;
            TestSystem = false;
            NoAddSoftware = false;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7024))
                {
                    ExtInstallInstruction = true;
                }
                else if (arg == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7072))
                {
                    TestSystem = true;
                }
                else if (arg == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7098))
                {
                    NoAddSoftware = true;
                }
                else if (arg == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7130))
                {
                    // Activation runs without the splash, settings load or the main form.
                    RunActivation();
                    return;
                }
                else if (arg == xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7162))
                {
                    NeedTraceRequests = true;
                }
            }

            splash = new AsyncSplash(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(1518), true, default(Point));
            // These handlers only log. The same pair is registered in RunActivation for the path
            // that returns early.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
            InstInterface.Logger.ProcessId = Process.GetCurrentProcess().Id;
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7194) + InstInterface.Logger.ProcessId + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(6642));
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7268) + Environment.OSVersion.Version);
            // Settings must be loaded before the Uninstall property is read below.
            AppSettings.Instance.Load();
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7296));
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (AppSettings.Instance.Uninstall)
            {
                ExtInstallInstruction = true;
                InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7338));
                InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7384) + baseDirectory);
                string tempDirectory = Path.Combine(Path.GetTempPath(), xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7426));
                // This is an exact string comparison. Only a process whose base directory differs
                // copies itself and returns; otherwise it falls through to the normal run.
                if (baseDirectory != tempDirectory)
                {
                    try
                    {
                        if (Directory.Exists(tempDirectory))
                        {
                            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7466) + tempDirectory);
                            // Clearing the folder first keeps stale files from an earlier copy out
                            // of the relaunched set.
                            Directory.Delete(tempDirectory, true);
                        }

                        InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7508) + tempDirectory);
                        Directory.CreateDirectory(tempDirectory);
                        InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7550) + tempDirectory);
                        string[] files = Directory.GetFiles(baseDirectory);
                        for (int i = 0; i < files.Length; i++)
                        {
                            string file = files[i];
                            // A file already ending in the target name is skipped, and a file
                            // ending in the other suffix is copied under that target name instead.
                            // The file started below therefore comes from that source file.
                            if (file.EndsWith(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7588)))
                            {
                                continue;
                            }

                            if (file.EndsWith(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7618)))
                            {
                                File.Copy(file, Path.Combine(tempDirectory, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7588)), true);
                            }
                            else
                            {
                                // Overwrite is true, though the folder was just recreated, so
                                // names should not collide.
                                File.Copy(file, Path.Combine(tempDirectory, Path.GetFileName(file)), true);
                            }
                        }

                        InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7656) + Path.Combine(tempDirectory, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7588)));
                        Process.Start(Path.Combine(tempDirectory, xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7588)));
                    }
                    catch (Exception u)
                    {
                        // A copy or start failure is logged and reported, and the process still
                        // closes the splash and returns without running the form.
                        InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7698) + u, InstInterface.Logger.MessageStatus.Error);
                        BDAF3ik6nmMsbZbens.anR20mam2gqudeSkpi.ODaWPFu3f(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7718) + u.Message);
                    }

                    CloseSplash();
                    return;
                }
            }

            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7776));
            try
            {
                // An unknown culture name leaves the thread culture unchanged rather than stopping
                // startup.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7810));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7824));
            }
            catch (CultureNotFoundException)
            {
                // The culture names are hidden strings; a name this runtime doesn't know (the
                // decryptor stand-in gives ids, not names) leaves the thread's culture as it is.
            }
            BDAF3ik6nmMsbZbens.anR20mam2gqudeSkpi.TelDvwyQs();
            if (TestSystem)
            {
                // Init here is paired with Close after the form ends, both only when TestSystem is
                // set.
                InstallerService.Instance.Init();
            }

            // Blocks until the returned form closes, and the shutdown steps below run after that.
            Application.Run(BDAF3ik6nmMsbZbens.anR20mam2gqudeSkpi.Q82hxTAfH());
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7832));
            // Settings are saved only in uninstall mode and only after the form has closed.
            if (AppSettings.Instance.Uninstall)
            {
                InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7862));
                AppSettings.Instance.Save();
            }

            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7904));
            try
            {
                // The helper path is built by plain concatenation with baseDirectory. A missing
                // file is skipped, and start errors are ignored.
                string d = baseDirectory + xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7942);
                if (File.Exists(d))
                {
                    new Process()
                    {
                        StartInfo = new ProcessStartInfo()
                        {
                            FileName = d,
                            WindowStyle = ProcessWindowStyle.Hidden
                        }
                    }.Start();
                }
            }
            catch (Exception)
            {
            }

            if (TestSystem)
            {
                InstallerService.Instance.Close();
            }

            // Kill ends the process at once, so lingering threads or open windows can't keep it
            // alive after shutdown.
            Process.GetCurrentProcess().Kill();
        }
        
        /// <summary>
        /// Because a handler is attached, WinForms does not show its default error dialog for
        /// UI-thread exceptions. It logs them and the message loop continues.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(7968));
            InstInterface.Logger.Write(e.Exception.Message);
            InstInterface.Logger.Write(e.Exception.StackTrace);
        }
        
        /// <summary>
        /// This handler only logs and does not stop the runtime from ending the process.
        /// ExceptionObject may not be an Exception, so its ToString is logged first and Message and
        /// StackTrace only after a successful cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            InstInterface.Logger.Write(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(8026));
            InstInterface.Logger.Write(e.ExceptionObject.ToString());
            Exception exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                InstInterface.Logger.Write(exception.Message);
                InstInterface.Logger.Write(exception.StackTrace);
            }
        }

        /// <summary>
        /// The requested full name is split on two separator strings, and its first piece is looked
        /// up. The returned object is converted to bytes and loaded as an assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                string[] nameParts = args.Name.Split(new string[]
                {
                    xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(8094),
                    xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(8102)
                }, StringSplitOptions.RemoveEmptyEntries);
                // A name made only of separators yields an empty array and falls through to the
                // null return.
                if (nameParts.Length != 0)
                {
                    byte[] data = (byte[])TOI00bgbUAYwuMxnn3.D7L2Ld3OTDKSYLlAaT.gbhEMBHQRm((byte[])zD0pIOHT4iJMLX1DfU.dQ1qspERsEmRhqpJr7.V2qdZN8Bd(nameParts[0]));
                    // An empty result means no match, and returning null lets the runtime report
                    // the normal load failure.
                    if (data.Length != 0)
                    {
                        return Assembly.Load(data);
                    }
                }
            }
            catch (Exception e)
            {
                // Lookup or load errors, including a failed cast of the lookup result, are logged
                // with the requested name and not rethrown.
                InstInterface.Logger.Write(string.Format(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(8108), args.Name, e));
            }

            InstInterface.Logger.Write(string.Format(xnpcBAZIEhNgwn85qU.cwTEJL43sJZhfKxbu8.HoEO8fFZwp(8212), args.Name));
            return null;
        }
    }
}
