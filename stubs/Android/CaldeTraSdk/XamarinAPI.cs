// Stand-in for the Java side of the CaldeTra analytics SDK (the jar that 001_Jars binds, which no registry serves):
// the class com.caldetra.xamarin.XamarinAPI, reached through JNI by its Java method names and signatures. The analytics
// service is not rebuilt: the class keeps, in memory, what the app sets (the plugin and key a session started with,
// whether it records, the screen tagged, user and session properties, the events logged, the opt-out of video
// recording) and sends nothing.
using System.Collections.Generic;
using Android.Runtime;
using Org.Json;

namespace CaldeTraSdk
{
    [Register("com/caldetra/xamarin/XamarinAPI")]
    public static class XamarinAPI
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> sessionProperties = new Dictionary<string, string>();
        private static readonly List<(string Name, IReadOnlyDictionary<string, object> Properties)> events =
            new List<(string Name, IReadOnlyDictionary<string, object> Properties)>();

        public static (string Type, string Version) Plugin { get; private set; }

        /// <summary>The key the session started with.</summary>
        public static string Key { get; private set; }

        public static bool IsRecording { get; private set; }

        public static bool AutomaticScreenNameTagging { get; private set; } = true;

        /// <summary>The screen tagged last.</summary>
        public static string ScreenName { get; private set; }

        public static bool OptedOutOfVideoRecording { get; private set; }

        public static IReadOnlyDictionary<string, string> UserProperties
        {
            get { lock (gate) return new Dictionary<string, string>(userProperties); }
        }

        public static IReadOnlyDictionary<string, string> SessionProperties
        {
            get { lock (gate) return new Dictionary<string, string>(sessionProperties); }
        }

        /// <summary>The events logged so far, oldest first, each with its properties (none when it had none).</summary>
        public static IReadOnlyList<(string Name, IReadOnlyDictionary<string, object> Properties)> Events
        {
            get { lock (gate) return events.ToArray(); }
        }

        [Register("pluginType", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        private static void PluginType(string type, string version) => Plugin = (type, version);

        [Register("startWithKey", "(Ljava/lang/String;)V", "")]
        private static void StartWithKey(string key)
        {
            Key = key;
            IsRecording = true;
        }

        [Register("tagScreenName", "(Ljava/lang/String;)V", "")]
        private static void TagScreenName(string screenName) => ScreenName = screenName;

        [Register("setAutomaticScreenNameTagging", "(Z)V", "")]
        private static void SetAutomaticScreenNameTagging(bool enable) => AutomaticScreenNameTagging = enable;

        [Register("setUserProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        private static void SetUserProperty(string name, string value)
        {
            lock (gate) userProperties[name] = value;
        }

        [Register("setSessionProperty", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
        private static void SetSessionProperty(string name, string value)
        {
            lock (gate) sessionProperties[name] = value;
        }

        [Register("logEvent", "(Ljava/lang/String;Lorg/json/JSONObject;)V", "")]
        private static void LogEvent(string name, JSONObject properties)
        {
            var copy = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties.Values);
            lock (gate) events.Add((name, copy));
        }

        [Register("optOutOfVideoRecording", "()V", "")]
        private static void OptOutOfVideoRecording() => OptedOutOfVideoRecording = true;
    }
}
