/*
 * Wraps a SemaphoreSlim so that waiters are released in the order they called WaitAsync, rather
 * than in whatever order the semaphore grants slots.
 */
namespace Quavatia.Util
{
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;

    internal class SemaphoreQueue
    {
        public SemaphoreQueue(int initialCount)
        {
            this.semaphore = new SemaphoreSlim(initialCount);
        }

        public SemaphoreQueue(int initialCount, int maxCount)
        {
            this.semaphore = new SemaphoreSlim(initialCount, maxCount);
        }

        private readonly SemaphoreSlim semaphore;

        private readonly ConcurrentQueue<TaskCompletionSource<bool>> queue =
            new ConcurrentQueue<TaskCompletionSource<bool>>();

        public void Wait()
        {
            // Blocks the calling thread until this caller's turn comes.
            this.WaitAsync().Wait();
        }

        public Task WaitAsync()
        {
            var promise = new TaskCompletionSource<bool>();
            this.queue.Enqueue(promise);
            // The continuation completes the oldest queued promise, not necessarily the one
            // created here. That hand-off is what gives first-in, first-out order.
            this.semaphore.WaitAsync().ContinueWith(
                t =>
                {
                    if (this.queue.TryDequeue(out var released))
                    {
                        released.SetResult(true);
                    }
                });
            return promise.Task;
        }

        public void Release()
        {
            this.semaphore.Release();
        }
    }
}
