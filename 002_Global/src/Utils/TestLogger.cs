using NLog;

namespace Global.Utils
{
    /// <summary>
    /// Trace lines of a test run (-TestSystem); written to the "TestLogger" log only then.
    /// </summary>
    public static class TestLogger
    {
        private static readonly Logger _log = LogManager.GetLogger("TestLogger");

        public static void WriteLine(string message)
        {
            if (Variables.IsTestSystem)
                _log.Info(message);
        }
    }
}
