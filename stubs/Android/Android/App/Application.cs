// Stand-in for Mono.Android's Android.App.Application: the process-wide application context and the main thread's
// SynchronizationContext (Post runs the callback later, off the caller's stack).
using System.Threading;

namespace Android.App
{
    public class Application
    {
        private static readonly Content.Context context = new Content.Context();
        private static readonly SynchronizationContext synchronizationContext = new SynchronizationContext();

        public static Content.Context Context => context;

        public static SynchronizationContext SynchronizationContext => synchronizationContext;
    }
}
