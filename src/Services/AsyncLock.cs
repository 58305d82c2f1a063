/*
 * Lets one async caller in at a time: LockAsync awaits the single semaphore slot and returns this
 * object, whose Dispose frees the slot at the end of a using block.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fiddler.WebUi.Services
{
    public class AsyncLock : IDisposable
    {
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async Task<AsyncLock> LockAsync()
        {
            await _semaphoreSlim.WaitAsync();
            return this;
        }

        public void Dispose()
        {
            _semaphoreSlim.Release();
        }
    }
}
