/*
 * Runs a delegate while holding the per-key asynchronous lock from KeyedLock, then releases it.
 * The generic overload does the locking. The Func<Task> and Action overloads wrap their delegate
 * as a Task<int> that returns 0 and route through it, so all three share the same timeout and
 * release rules.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    using System;
    using System.Threading.Tasks;

    internal class AsyncLockHelpers
    {
        public static async Task<T> RunLockedAsync<T>(object key, Func<Task<T>> func, int timeout = -1)
        {
            try
            {
                // A timeout of zero or more waits at most that many milliseconds and throws
                // TimeoutException if the lock is not granted; any negative value waits without
                // limit.
                if (0 <= timeout)
                {
                    if (!await KeyedLock.TryLockAsync(key, timeout).ConfigureAwait(false))
                    {
                        throw new TimeoutException("LockAsync timed out.");
                    }
                }
                else
                {
                    await KeyedLock.LockAsync(key).ConfigureAwait(false);
                }

                // The inner try starts only once the lock is held, so Unlock runs once per
                // acquisition even when func throws, and never after a timed-out wait.
                try
                {
                    return await func().ConfigureAwait(false);
                }
                finally
                {
                    KeyedLock.Unlock(key);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task RunLockedAsync2(object key, Func<Task> func, int timeout = -1)
        {
            try
            {
                await RunLockedAsync(key, async () =>
                       {
                           await func().ConfigureAwait(false);
                           return 0;
                       }, timeout).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task RunLockedAsync(object key, Action action, int timeout = -1)
        {
            try
            {
                // Task.Run moves the synchronous action onto the thread pool, and the lock stays
                // held until the action finishes.
                await RunLockedAsync(key, () => Task.Run(() =>
                       {
                           action();
                           return 0;
                       }), timeout).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
