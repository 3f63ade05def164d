// Stand-in for the commercial Rebex library (README, "Stand-ins"): the log writer contract that the
// FTP library implements, and the transfer options its batch calls take.
using System;

namespace Rebex
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error
    }

    /// <summary>
    /// Receives the messages of a client; only those at Level or above are written.
    /// </summary>
    public interface ILogWriter
    {
        LogLevel Level { get; set; }

        void Write(LogLevel level, Type objectType, int objectId, string area, string message);

        void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length);
    }

    internal static class LogWriterExtensions
    {
        internal static void Emit(this ILogWriter writer, LogLevel level, object source, string area, string message)
        {
            if (writer != null && level >= writer.Level)
            {
                writer.Write(level, source.GetType(), source.GetHashCode(), area, message);
            }
        }
    }
}

namespace Rebex.IO
{
    /// <summary>
    /// Recursive: a folder is handled with everything under it.
    /// </summary>
    public enum TraversalMode
    {
        Recursive
    }

    public enum TransferMethod
    {
        Copy
    }

    public enum ActionOnExistingFiles
    {
        OverwriteAll
    }
}
