using NLog;

namespace CyneRex.LogLibrary
{
    /// <summary>
    /// The program's log of internal errors: each report goes to the NLog log at the level of its
    /// severity, with its caption, text and source.
    /// </summary>
    public static class InternalError
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static void PutError(InternalErrorStruct.ErrorType type, string caption, string text, string source)
        {
            LogLevel level;
            switch (type)
            {
                case InternalErrorStruct.ErrorType.Critical:
                    level = LogLevel.Fatal;
                    break;
                case InternalErrorStruct.ErrorType.Error:
                    level = LogLevel.Error;
                    break;
                case InternalErrorStruct.ErrorType.Warning:
                    level = LogLevel.Warn;
                    break;
                default:
                    level = LogLevel.Info;
                    break;
            }
            Log.Log(level, "[{0}] {1}: {2}", source, caption, text);
        }
    }
}
