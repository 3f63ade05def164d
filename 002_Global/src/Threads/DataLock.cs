using System.Threading;

namespace Global.Threads
{
    /// <summary>
    /// Reader/writer lock of an in-memory store. A thread may take a lock it already holds again,
    /// and an Exit for a lock the thread does not hold (as after a failed TryEnterWriteLock) is
    /// ignored.
    /// </summary>
    public class DataLock
    {
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public void EnterReadLock()
        {
            _lock.EnterReadLock();
        }

        public void ExitReadLock()
        {
            if (_lock.IsReadLockHeld)
                _lock.ExitReadLock();
        }

        public void EnterWriteLock()
        {
            _lock.EnterWriteLock();
        }

        /// <summary>
        /// Takes the write lock only if it is free now.
        /// </summary>
        public bool TryEnterWriteLock()
        {
            return _lock.TryEnterWriteLock(0);
        }

        public void ExitWriteLock()
        {
            if (_lock.IsWriteLockHeld)
                _lock.ExitWriteLock();
        }
    }
}
