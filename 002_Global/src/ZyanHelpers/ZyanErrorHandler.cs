/*
 * Decides when repeated remote-call errors should be reported, using a decaying counter per remote
 * member name and thread. CheckError bumps the counter and returns true once it exceeds the
 * configured maximum. A background loop started by the constructor lowers every counter by one
 * every three seconds and drops it when it would reach zero. No error is reported once the parent
 * process is known to have exited.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zyan.Communication;

namespace Global.ZyanHelpers
{
    public class ZyanErrorHandler
    {
        protected static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private readonly int _maxErrorCount;
        private readonly Process _parentProcess;
        private readonly ConcurrentDictionary<string, int> _errors = new ConcurrentDictionary<string, int>();

        public ZyanErrorHandler(int parentPid)
        {
            // The last argument, 10, is passed as the default for the maximum.
            _maxErrorCount = GlobalSettings.Settings.ReadSetting<int>("ZenviRex","Zyan", "MaxErrorCount", 10);

            try
            {
                _parentProcess = Process.GetProcessById(parentPid);
            }
            catch
            {
                _parentProcess = null;
            }

            Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        foreach (var key in _errors.Keys.ToList())
                        {
                            if (_errors.TryGetValue(key, out var val))
                            {
                                // TryUpdate succeeds only if the count is still val, so an
                                // increment made by CheckError between the read and the update is
                                // not lost; that key is simply handled again on the next pass.
                                if (val <= 1)
                                    _errors.TryRemove(key, out _);
                                else
                                    _errors.TryUpdate(key, val - 1, val);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Trace(ex, "Error in ZyanErrorHandler");
                    }

                    await Task.Delay(3 * 1000);
                }
            });
        }

        public bool IgnoreError()
        {
            try
            {
                _parentProcess.Refresh();
                if (_parentProcess != null && _parentProcess.HasExited)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public bool CheckError(ZyanErrorEventArgs e)
        {
            if (IgnoreError())
            {
                return false;
            }

            var id = Thread.CurrentThread.ManagedThreadId;
            var key = $"{e.RemoteMemberName}_{id}";
            
            // With a maximum of 10, the eleventh error for the same member on the same thread,
            // with no decay in between, returns true.
            return _errors.AddOrUpdate(key, 1, (s, i) => ++i) > _maxErrorCount;
        }
    }
}
