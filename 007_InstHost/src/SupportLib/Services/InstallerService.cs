/*
 * Listens on a local named pipe on a background thread, takes commands from an installer and
 * answers each one. Each message is split on null characters into a command name and an optional
 * argument. "CommandStatus" is answered with OK or Busy, depending on whether ExecutedCommand
 * holds a value other than None. Any other name goes to ExecuteCommand and is acknowledged with OK
 * at once; ExecuteCommand parses it on a new thread, stores it in ExecutedCommand and raises the
 * static OnCommand event. State is shared through the lazily created Instance and the static
 * stopNow flag, and Init must be called before anything is heard.
 */
using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;


using InstInterface;

namespace SupportLib.Services
{
    /// <summary>
    /// Сервис обработки запросов установщика к ZenvalorProxyChecker.
    /// </summary>
    public class InstallerService
    {
        /// <summary>
        /// Volatile so that the write made by Close on another thread is seen by the listener loop,
        /// which checks it only between connection attempts.
        /// </summary>
        private static volatile bool stopNow;
        /// <summary>
        /// Written by the worker thread in ExecuteCommand and read by the pipe thread for the
        /// CommandStatus reply.
        /// </summary>
        private InstallerServiceCommand _executedCommand;
        private bool _licenseReceived;
        private static InstallerService _instance;

        /// <summary>
        /// Выполенная команда.
        /// </summary>
        public InstallerServiceCommand ExecutedCommand
        {
            get { return _executedCommand; }
            set { _executedCommand = value; }
        }

        /// <summary>
        /// Указывает, что лицензионный ключ успешно получен от установщика.
        /// </summary>
        public bool LicenseReceived
        {
            get { return _licenseReceived; }
            set { _licenseReceived = value; }
        }

        /// <summary>
        /// Событие выполнения команды.
        /// </summary>
        public static event EventHandler<ServiceCommandArgs> OnCommand;

        #region Private

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateNamedPipe(String
             pipeName, uint dwOpenMode, uint dwPipeMode,
             uint maxInstances, uint outBufferSize, uint
             inBufferSize, uint defaultTimeout, IntPtr
             securityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ConnectNamedPipe(IntPtr
           hNamedPipe, IntPtr lpOverlapped);


        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ReadFile(IntPtr handle, byte[]
            buffer, uint bytesToRead, ref uint
            bytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool WriteFile(IntPtr handle,
            byte[] buffer, uint numBytesToWrite, ref
             uint numBytesWritten, IntPtr
             overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FlushFileBuffers(IntPtr
            handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DisconnectNamedPipe(IntPtr
            handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint GetLastError();

        /// <summary>
        /// Runs on the thread started by Init and serves one client at a time over a single pipe
        /// instance; any exception ends the loop and is only logged.
        /// </summary>
        private static void thread_proc()
        {
            string pipeName;
            string reply;
            string message;
            string[] toks;
            string cmdText;
            string arg;
            uint bytesRead;

            try
            {
                pipeName = @"\\.\pipe\" + "zpc_install_pipe_1";
                byte[] bufferRead = new byte[1024];
                // One instance with 16384-byte in and out buffers; if creation fails, the handle
                // is zero or -1 and the loop below never runs.
                IntPtr handle = CreateNamedPipe(pipeName, 0x00000003, 0x00000000, 1, 16384 * 1,
                    16384 * 1, 0, IntPtr.Zero);
                stopNow = false;
                while (handle != IntPtr.Zero && handle != new IntPtr(-1) && !stopNow)
                {
                    // Error 535 from ConnectNamedPipe is accepted as a connection too; on any
                    // other failure the pipe is disconnected and the loop tries again.
                    if (ConnectNamedPipe(handle, IntPtr.Zero) || GetLastError() == 535)
                    {
                        bytesRead = 0;
                        // Reads repeat until ReadFile fails, for example when the client closes
                        // its end; each read of at most 1024 bytes is parsed on its own.
                        while (ReadFile(handle, bufferRead, (uint)bufferRead.Length, ref bytesRead, IntPtr.Zero))
                        {
                            message = Encoding.Default.GetString(bufferRead, 0, (int)bytesRead);
                            // Example: "Next\0abc\0" gives toks ["Next", "abc"], so cmdText is
                            // "Next" and arg is "abc"; a message made only of null characters
                            // gives no tokens and is just logged.
                            toks = message.Split(new[] { "\0" }, StringSplitOptions.RemoveEmptyEntries);

                            if (toks.Length > 0)
                            {
                                cmdText = toks[0];
                                // An argument is passed only when there are exactly two tokens;
                                // with three or more, arg is null.
                                arg = toks.Length == 2 ? toks[1] : null;

                                Logger.Write(String.Format("C#: Полученная команда: {0}.", cmdText), Logger.MessageStatus.Debug);

                                if (cmdText == "CommandStatus")
                                {
                                    reply = "OK";
                                    if (Instance.ExecutedCommand != InstallerServiceCommand.None)
                                    {
                                        reply = "Busy";
                                        Logger.Write(String.Format("C#: Выполняемая команда: {0}.", Instance.ExecutedCommand), Logger.MessageStatus.Debug);
                                    }
                                    WriteWritePipe(handle, reply);
                                }
                                else
                                {
                                    // ExecuteCommand returns as soon as its thread starts, so OK
                                    // confirms receipt only, even for a name that later fails to
                                    // parse.
                                    Instance.ExecuteCommand(cmdText, arg);
                                    Logger.Write(String.Format("C#: Команда передана на выполнение: {0}.", cmdText), Logger.MessageStatus.Debug);
                                    WriteWritePipe(handle, "OK");
                                }
                            }
                            else
                            {
                                Logger.WriteW(String.Format("C#: Message read: {0}", message));
                            }
                        }
                    }
                    else
                    {
                        DisconnectNamedPipe(handle);
                    }
                }
                // Reached once stopNow is seen after a client session, or when the handle was
                // invalid from the start.
                if (handle != IntPtr.Zero && handle != new IntPtr(-1))
                {
                    DisconnectNamedPipe(handle);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteE("C#: SearchThreadProc: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends the reply as Encoding.Default bytes ending in a null character, the same separator
        /// the reader splits on, then flushes so the client can read it; failures are logged, not
        /// thrown, and error 997 is not logged.
        /// </summary>
        private static void WriteWritePipe(IntPtr handle, string command)
        {
            uint uiTemp = 0;
            byte[] bufferWrite = (Encoding.Default.GetBytes((command + "\0" + "").ToCharArray()));

            if (!WriteFile(handle, bufferWrite, (uint)bufferWrite.Length, ref uiTemp, IntPtr.Zero))
            {
                uint error = GetLastError();
                if (error != 997)
                {
                    Logger.WriteW(String.Format("WriteFile has error {0}.", error));
                }
            }

            if (!FlushFileBuffers(handle))
            {
                uint error = GetLastError();
                if (error != 997)
                {
                    Logger.WriteW(String.Format("C#: [3] FlushPipeError {0}", error));
                }
            }
        }

        private void RaiseOnCommand(ServiceCommandArgs e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null reference.
            EventHandler<ServiceCommandArgs> handler = OnCommand;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
        #region Public

        /// <summary>
        /// Возвращает экземпляр класса <see cref="InstallerService"/> для доступа к его функиям.
        /// </summary>
        public static InstallerService Instance
        {
            // Created on first access; the pipe thread and outside callers then share this one
            // object and its ExecutedCommand.
            get { return _instance ?? (_instance = new InstallerService()); }
        }

        /// <summary>
        /// Инициализирует рабочий поток.
        /// </summary>
        public void Init()
        {
            // A background thread, so a blocked pipe call does not keep the process alive.
            new Thread(thread_proc) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Останавливает обработку запросов установщика.
        /// </summary>
        public void Close()
        {
            // Only sets the flag; the listener notices it after its current connect or read calls
            // return.
            stopNow = true;
        }

        /// <summary>
        /// Выполняет команду с заданным параметром.
        /// </summary>
        public void ExecuteCommand(string command,  string argument = null)
        {

            try
            {
                // Each command runs on its own thread, so OnCommand handlers never block the pipe
                // thread; the catch below covers only creating and starting the thread.
                new Thread(() =>
                {
                    InstallerServiceCommand cmd;
                    // Parsing ignores case, so "next" yields Next.
                    if (TryParseCommand(command, true, out cmd))
                    {
                        ExecutedCommand = cmd;
                        ServiceCommandArgs e = new ServiceCommandArgs(cmd, argument);
                        RaiseOnCommand(e);
                    }
                    else
                    {
                        Logger.WriteE(String.Format("C#: InstallServiceCommand save = \"{0}\".", command));
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                Logger.WriteE(String.Format("C#: ExecuteCommand: Command = {0}, Exception = {1}", command, ex));
            }

        }

        private bool TryParseCommand(string value, bool ignoreCase, out InstallerServiceCommand command)
        {
            // The out value must be set before the try; it is meaningless when false is returned.
            command = InstallerServiceCommand.Next;

            try
            {
                // Enum.Parse throws on a null, empty or unknown name, and every such exception
                // becomes false.
                command = (InstallerServiceCommand)Enum.Parse(typeof(InstallerServiceCommand), value, ignoreCase);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
