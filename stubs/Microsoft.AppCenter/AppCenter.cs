// Stand-in for Microsoft.AppCenter (AppCenter, Analytics, Crashes), which no registry here serves.
// An analytics service is not rebuilt: it keeps what it is sent, in memory, and sends nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static IReadOnlyList<Type> Services { get; private set; } = Array.Empty<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static readonly List<(string Name, IDictionary<string, string> Properties)> events = new();

        /// <summary>The events tracked so far, oldest first.</summary>
        public static IReadOnlyList<(string Name, IDictionary<string, string> Properties)> TrackedEvents
        {
            get { lock (events) return events.ToArray(); }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (events) events.Add((name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        static readonly List<Exception> errors = new();

        /// <summary>The errors tracked so far, oldest first.</summary>
        public static IReadOnlyList<Exception> TrackedErrors
        {
            get { lock (errors) return errors.ToArray(); }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (errors) errors.Add(exception);
        }
    }
}
