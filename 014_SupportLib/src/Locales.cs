namespace SupportLib
{
    /// <summary>
    /// Texts of the account operations: the login format and the log lines of the hardware
    /// fingerprint run.
    /// </summary>
    internal static class Locales
    {
        /// <summary>
        /// The login the server resolved ({0}) as the account's login.
        /// </summary>
        public const string NewUserString = "{0}";
        public const string StartedLogString = "Запущен ";
        public const string WaitingForHardwareFile = "Ожидание файла оборудования в ";
        public const string HidGenKillLogString = "Утилита HidGen не успела создать файл и остановлена";
        public const string HidgenDidntCompileError = "Не удалось остановить утилиту HidGen: ";
        public const string TimeOutErrorString = "Файл оборудования не создан за отведённое время";
        public const string HardwareFileErrorString = "Ошибка создания файла оборудования: ";
    }
}
