/*
 * Forwards Rebex log entries to NLog at Info level, recording the Rebex level, area, message and
 * current managed thread id, whatever the incoming level.
 */
using System;
using System.Threading;
using NLog;
using Rebex;
using LogLevel = Rebex.LogLevel;

namespace CyneRex.FTP.Helpers
{
	public class FtpLogger : ILogWriter
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		public LogLevel Level { get; set; }

		public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
		{
			Log.Info("ThreadId {3}, LogLevel {0}, Area {1}, Message {2}", level, area, message, Thread.CurrentThread.ManagedThreadId);
		}

		/// <summary>
		/// Ignores buffer, offset and length, so this overload writes the same line as the one
		/// without binary data.
		/// </summary>
		public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
		{
			Log.Info("ThreadId {3}, LogLevel {0}, Area {1}, Message {2}", level, area, message, Thread.CurrentThread.ManagedThreadId);
		}
	}
}
