using System;
using System.Threading;
using System.Threading.Tasks;

namespace MIROVIA.AsyncHelpers
{
    /// <summary>
    /// A mutex that can be awaited: <c>using (await l.LockAsync())</c> holds it until the Releaser is disposed.
    /// </summary>
    public sealed class AsyncLock
    {
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<Releaser> LockAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            return new Releaser(this);
        }

        /// <summary>Releases the lock once, however often it is disposed.</summary>
        public sealed class Releaser : IDisposable
        {
            private AsyncLock _toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                _toRelease = toRelease;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref _toRelease, null)?._semaphore.Release();
            }
        }
    }
}
