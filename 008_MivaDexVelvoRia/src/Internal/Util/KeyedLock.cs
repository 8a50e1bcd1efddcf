/*
 * Gives each key its own semaphore of count one, so callers can serialize asynchronous work per
 * key. The semaphore is created on first use in a static map and dropped again when released with
 * nobody holding it. Creation and removal both run under a lock on the key itself, so callers of
 * the same key get the same semaphore.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    internal class KeyedLock
    {
        private static ConcurrentDictionary<object, SemaphoreSlim> Semaphores => semaphores;

        public static Task<bool> TryLockAsync(object key, int timeout)
        {
            Task<bool> task;
            lock (key)
            {
                task = GetSemaphore(key).WaitAsync(timeout);
            }

            return task;
        }

        public static Task LockAsync(object key)
        {
            Task task;
            lock (key)
            {
                task = GetSemaphore(key).WaitAsync();
            }

            return task;
        }

        public static void Unlock(object key)
        {
            if (Semaphores.ContainsKey(key))
            {
                var semaphore = Semaphores[key];
                semaphore.Release();
                lock (key)
                {
                    // The entry is removed only when the count is back at 1 and the map still
                    // holds this semaphore, so a semaphore that is in use, or one replaced under
                    // the same key, stays in place.
                    if (semaphore.CurrentCount == 1 && Semaphores.TryGetValue(key, out var current) && current == semaphore)
                    {
                        Semaphores.TryRemove(key, out semaphore);
                    }
                }
            }
        }

        private static SemaphoreSlim GetSemaphore(object key)
        {
            SemaphoreSlim semaphore;
            if (Semaphores.ContainsKey(key))
            {
                semaphore = Semaphores[key];
            }
            else
            {
                semaphore = new SemaphoreSlim(1, 1);
                Semaphores.TryAdd(key, semaphore);
            }

            return semaphore;
        }

        private static readonly ConcurrentDictionary<object, SemaphoreSlim> semaphores = new ConcurrentDictionary<object, SemaphoreSlim>();
    }
}
