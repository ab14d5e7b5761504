// Stand-in for Mono.Android's Android.App.Application: the process-wide application context and the main thread's
// SynchronizationContext. Until the process start (the host) installs the main thread's context, Post runs the callback
// later on the thread pool, off the caller's stack.
using System.Threading;

namespace Android.App
{
    public class Application
    {
        private static readonly Content.Context context = new Content.Context();
        private static SynchronizationContext synchronizationContext = new SynchronizationContext();

        public static Content.Context Context => context;

        /// <summary>The main thread's context; set by the process start once it runs the main message loop.</summary>
        public static SynchronizationContext SynchronizationContext
        {
            get { return synchronizationContext; }
            // Read-only in Mono.Android; here, assigning null restores the thread-pool context.
            set { synchronizationContext = value ?? new SynchronizationContext(); }
        }
    }
}
