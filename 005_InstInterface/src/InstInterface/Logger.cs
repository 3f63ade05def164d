using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace InstInterface
{
    /// <summary>
    /// Вспомогательный класс логирования нарезан на события
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Тип сообщения
        /// </summary>
        /// <remarks>
        /// None - тоже самое что и Debug, оставлено для совместимости с предущими продуктами
        /// </remarks>
        public enum MessageStatus
        {
            /// <summary>
            /// Простое сообщение
            /// </summary>
            None = 0,
            /// <summary>
            /// Отладочная информация
            /// </summary>
            Debug = 1,
            /// <summary>
            /// Важное сообщение
            /// </summary>
            Warning = 2,
            /// <summary>
            /// Ошибка
            /// </summary>
            Error = 3,
            /// <summary>
            /// The outcome of a step; the installer wizard writes it
            /// </summary>
            Info = 4
        }

        /// <summary>
        /// Fixed en-US culture keeps the timestamp and process id digits and separators the same
        /// whatever the machine's regional settings are.
        /// </summary>
        private static CultureInfo _ci = new CultureInfo("en-US");
        /// <summary>
        /// Default target under the roaming application data folder; it is used whenever LogPath is
        /// null or empty.
        /// </summary>
        private static string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"00_Install/logfile0x81.log");
        /// <summary>
        /// Shared lock so concurrent writers from several threads never interleave lines or contend
        /// for the file handle.
        /// </summary>
        private static readonly object padlock = new object();
        private static int _processId = 0;
        private static string _logPath;

        /// <summary>
        /// Идентификатор породившего процесса
        /// </summary>
        public static int ProcessId
        {
            // Process id of the spawning process; it defaults to zero until set, and zero is then
            // written in every line.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _processId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _processId = value; }
        }

        /// <summary>
        /// Путь к файлу лога
        /// </summary>
        public static string LogPath
        {
            // Overrides the default log location when set to a non-empty value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _logPath; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _logPath = value; }
        }



        /// <summary>
        /// Записывает событие в файл лога
        /// </summary>
        /// <param name="message">Текст события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(string message)
        {
            Write(message, MessageStatus.None);
        }

        /// <summary>
        /// Записывает событие в файл лога
        /// </summary>
        /// <param name="message">Текст события</param>
        /// <param name="status">Статус события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(string message, MessageStatus status)
        {
            // The whole open, format and append sequence runs under one lock, so each call
            // produces exactly one complete line.
            lock (padlock)
            {
                // An empty string is treated like null, so clearing LogPath returns logging to the
                // default file.
                string strLogPath = String.IsNullOrEmpty(LogPath) ? _path : LogPath;
                try
                {
                    // The file is opened in append mode and closed after every line, so the text
                    // reaches disk even if the process later dies.
                    using (StreamWriter sw = new StreamWriter(strLogPath, true))
                    {
                        DateTime dt = DateTime.Now;
                        // Example line start: "03/07/2024- 14:05:09.27- 1234- DEBUG! - text"; the
                        // two-digit fraction is hundredths of a second.
                        string strDate = dt.ToString(@"MM/dd/yyyy- HH:mm:ss.ff", _ci);
                        string sLog = strDate + "- " + ProcessId.ToString(_ci) + "- ";

                        switch (status)
                        {
                            case MessageStatus.Warning:
                                sLog += "WARNING! ";
                                break;
                            case MessageStatus.Error:
                                sLog += "ERROR! ";
                                break;
                            case MessageStatus.Debug:
                                sLog += "DEBUG! ";
                                break;
                            // None and any undefined value are tagged DEBUG as well, matching the
                            // statement that None equals Debug.
                            default:
                                sLog += "DEBUG! ";
                                break;
                        }
                        // Line breaks are folded to " | " so one event always occupies one log
                        // line; "\r\n" is replaced first, or it would yield two separators.
                        sLog += "- " + message.Replace("\r\n", " | ").Replace("\n", " | ");

                        // Any failure (bad path, locked file, missing folder) is swallowed, so
                        // logging can never abort the caller.
                        sw.WriteLine(sLog);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Добавляет предупреждение в лог
        /// </summary>
        /// <param name="message">Текст события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteW(string message)
        {
            Write(message, MessageStatus.Warning);
        }

        /// <summary>
        /// Добавляет ошибку в лог
        /// </summary>
        /// <param name="message">Текст события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteE(string message)
        {
            Write(message, MessageStatus.Error);
        }

        #region ToLog

        /// <summary>
        /// Записывает событие в файл лога
        /// </summary>
        /// <param name="message">Текст события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToLog(string message)
        {
            Write(message, MessageStatus.None);
        }

        /// <summary>
        /// Записывает событие в файл лога
        /// </summary>
        /// <param name="message">Текст события</param>
        /// <param name="status">Статус события</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToLog(string message, MessageStatus status)
        {
            Write(message, status);
        }

        #endregion

    }




}
