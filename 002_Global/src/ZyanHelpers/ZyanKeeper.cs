/*
 * Holds a Zyan connection and a typed proxy for service T, recreating both on demand when the
 * session is lost. The constructor builds them eagerly through the two factory delegates and
 * rethrows any failure after logging it. Afterwards the Service getter checks the session under a
 * lock, disposes a dead connection, and asks the factories for new ones using the stored URL and
 * protocol setup. Dispose releases the current connection once.
 */
using System;
using Zyan.Communication;
using Zyan.Communication.Protocols;

namespace Global.ZyanHelpers
{
    public class ZyanKeeper<T> : IDisposable where T : class
    {
        public delegate void ActionAfterConnect(ZyanKeeper<T> service);

        public delegate void ActionBeforeConnect(ZyanKeeper<T> service);

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// The factories are kept so the same creation logic used in the constructor runs again on
        /// every reconnect.
        /// </summary>
        private readonly Func<string, IClientProtocolSetup, ZyanConnection> _createConnection;
        private readonly Func<ZyanConnection, T> _createProxy;

        private T _service;
        private string _url;
        private IClientProtocolSetup _setup;

        private ZyanConnection _connection;

        public ZyanKeeper(string url, IClientProtocolSetup setup,
            Func<string, IClientProtocolSetup, ZyanConnection> createConnection, 
            Func<ZyanConnection, T> createProxy)
        {
            try
            {
                _url = url;
                _setup = setup;
                _createConnection = createConnection;
                _createProxy = createProxy;
                _connection = _createConnection(_url, _setup);
                _service = _createProxy(_connection);
            }
            catch (Exception e)
            {
                Log.Error(e, $"Error in {nameof(ZyanKeeper<T>)}.ctor of {typeof(T)}");
                throw;
            }
        }

        public T Service
        {
            get
            {
                lock (this)
                {
                    try
                    {
                        // Reconnects when no connection exists or the session is no longer valid;
                        // a live session returns the cached proxy without any factory call.
                        if (_connection == null || !_connection.IsSessionValid)
                        {
                            Log.Debug($"Reconnect {typeof(T)} service in");

                            _connection?.Dispose();
                            _connection = _createConnection(_url, _setup);

                            // A factory that returns null leaves Service returning null until a
                            // later access succeeds in reconnecting.
                            if (_connection == null)
                            {
                                Log.Trace($"Reconnect {typeof(T)} connection is null");
                                _service = null;
                            }
                            else
                            {
                                _service = _createProxy(_connection);
                            }

                            Log.Debug($"Reconnect {typeof(T)} service out");
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures during reconnect are swallowed, so the getter then returns
                        // whatever proxy was held before.
                        Log.Debug(e, $"Error in {nameof(ZyanKeeper<T>)}.Service");
                    }

                    return _service;
                }
            }
        }

        /// <summary>
        /// Returns the current connection as it is, without the validity check and reconnect done
        /// by Service.
        /// </summary>
        public ZyanConnection Connection => _connection;

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Уничтожение контента
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _connection?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Уничтожение контента
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
