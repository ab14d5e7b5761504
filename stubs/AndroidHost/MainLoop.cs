// The start's main thread: a single-threaded message loop, installed as the SynchronizationContext of the thread that
// runs it, as Android's main looper is. Posted callbacks run one after another, in order, on that thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidHost
{
    sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue =
            new BlockingCollection<(SendOrPostCallback, object)>();
        int threadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
                if (!queue.IsAddingCompleted)
                    queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == threadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
                if (error != null)
                    throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs posted callbacks on the calling thread until Quit. An exception that escapes a callback is
        /// reported on standard error and the loop goes on.</summary>
        public void Run()
        {
            threadId = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
                }
            }
        }

        /// <summary>Ends Run once the callbacks posted so far have run; later posts are dropped, as by Android's quit looper.</summary>
        public void Quit()
        {
            // Callbacks already queued still run, as with Looper.quitSafely; Looper.quit would
            // drop them.
            lock (queue)
                queue.CompleteAdding();
        }
    }
}
