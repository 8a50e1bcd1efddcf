/*
 * Base for an operation that runs one at a time and can be cancelled or time out. Start works
 * under a lock: it waits for a previous cancelled run to clear, refuses if a run is still active,
 * calls OnStart, and then launches RunAsync. RunAsync gets a token that fires when Cancel2 is
 * called or when Timeout expires. The token source doubles as the running flag, since it exists
 * only between launch and the end of RunAsync.
 */
namespace MivaDex.VelvoRia.Internal.Util
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;

    internal abstract class CancellableOperation
    {
        private readonly object syncRoot = new object();

        /// <summary>
        /// Milliseconds, where any negative value means no timeout; it is read at each Start, so a
        /// change applies to the next run.
        /// </summary>
        private int timeout = -1;

        private CancellationTokenSource tokenSource;

        protected abstract void OnStart();

        protected abstract Task RunAsync(CancellationToken cancellationToken);

        protected int Timeout
        {
            get
            {
                return this.timeout;
            }

            set
            {
                this.timeout = value;
            }
        }

        /// <summary>
        /// True from the moment RunWithTimeoutAsync assigns the token source until its finally
        /// clears it.
        /// </summary>
        protected bool IsRunning
        {
            get
            {
                return this.TokenSource != null;
            }
        }

        protected bool IsCancelled
        {
            get
            {
                var cancelled = false;
                try
                {
                    cancelled = this.TokenSource != null && this.TokenSource.IsCancellationRequested;
                }
                catch (Exception)
                {
                    // Ignore it! We are perfectly aware that we can't do anything with it.
                }

                return cancelled;
            }
        }

        private object SyncRoot => this.syncRoot;

        private CancellationTokenSource TokenSource
        {
            get
            {
                return this.tokenSource;
            }

            set
            {
                this.tokenSource = value;
            }
        }

        protected void Start()
        {
            lock (this.SyncRoot)
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();

                // A run that was cancelled but has not yet reached its finally still counts as
                // running; waiting up to 10 seconds lets it wind down instead of failing the new
                // Start at once.
                this.WaitForCancellation(10000);
                if (this.IsRunning)
                {
                    var exception = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.AlreadyStarted));
                    LogHelper.Create(typeof(CancellableOperation), 61).Log(() => LogHelper.Error(exception));

                    throw exception;
                }

                this.OnStart();

                // Time spent waiting and in OnStart is taken off the timeout. With Timeout 5000
                // and 120 ms elapsed this gives 4880, and 6000 ms elapsed is clamped to 0 so the
                // token cancels at once. With a negative Timeout the value goes unused.
                var remaining = this.Timeout - (int)stopwatch.ElapsedMilliseconds;
                if (0 <= this.Timeout)
                {
                    remaining = remaining < 0 ? 0 : remaining;
                }

                // The returned task is not awaited, so Start returns once RunAsync reaches its
                // first incomplete await. By then, unless RunAsync already finished, the token
                // source is set and IsRunning is true for later callers.
                this.RunWithTimeoutAsync(remaining);
            }
        }

        protected void Cancel2()
        {
            lock (this.SyncRoot)
            {
                try
                {
                    // The finally in RunWithTimeoutAsync disposes the source before clearing it,
                    // so a Cancel2 landing between those two steps reaches a disposed source.
                    this.TokenSource?.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // Ignore it! We are perfectly aware that we can't do anything with it.
                }
            }
        }

        private async Task RunWithTimeoutAsync(int timeoutMs)
        {
            try
            {
                this.TokenSource = new CancellationTokenSource();
                if (0 <= this.Timeout)
                {
                    this.TokenSource.CancelAfter(timeoutMs);
                }

                // The token source is cleared whether RunAsync completes, is cancelled or throws,
                // so a later Start can run again.
                await this.RunAsync(this.TokenSource.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.TokenSource?.Dispose();
                this.TokenSource = null;
            }
        }

        private void WaitForCancellation(int timeoutMs)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            while (this.IsCancelled)
            {
                if (timeoutMs <= stopwatch.ElapsedMilliseconds)
                {
                    var exception = new VelvoRiaUnknownException("Unknown error.");
                    LogHelper.Create(typeof(CancellableOperation), 122).Log(() => LogHelper.Error(exception));

                    throw exception;
                }
                else
                {
                    // Polls every 10 ms and blocks the calling thread, which in Start is holding
                    // the lock.
                    Task.Delay(10).WaitSync();
                }
            }
        }
    }
}
