/*
 * Hands out one semaphore per string key with a single slot. Lock blocks and LockAsync awaits
 * until the key is free, and disposing the returned object releases it. The semaphores live in a
 * static dictionary shared by all instances, and entries are never removed.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GALVAFEN.Common
{
    public class CacheLock : IDisposable
    {
        private CacheLock(string uniqueKey)
        {
            // TryAdd keeps the first semaphore for a key, so concurrent callers with the same key
            // share one.
            _locks.TryAdd(uniqueKey, new SemaphoreSlim(1, 1));
            _lock = _locks[uniqueKey];
        }

        public static CacheLock Lock(string uniqueKey)
        {
            var l = new CacheLock(uniqueKey);
            l.Wait();
            return l;
        }

        public static async Task<CacheLock> LockAsync(string uniqueKey)
        {
            var l = new CacheLock(uniqueKey);
            await l.WaitAsync();
            return l;
        }

        private void Wait()
        {
            _lock.Wait();
        }

        private async Task WaitAsync()
        {
            await _lock.WaitAsync();
        }

        private void Dispose(bool disposing)
        {
            // Releases at most once per instance, so a repeated Dispose cannot free another
            // holder's slot.
            if (_disposed) return;
            if (disposing)
            {
                if(_lock!=null)
                _lock.Release();
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private static readonly ConcurrentDictionary<string, SemaphoreSlim>
            _locks = new ConcurrentDictionary<string,SemaphoreSlim>();
        private readonly SemaphoreSlim _lock;
        private bool _disposed;
    }
}
