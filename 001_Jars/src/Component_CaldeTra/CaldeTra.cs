/*
 * Static pass-through layer. Each public method hands its arguments unchanged to the UXXam method
 * of the same name and returns nothing, so this class keeps no state of its own. StartWithKey is
 * the one method that makes an extra call first.
 */
using Android.Runtime;
using Com.internals.CaldeTra;
using Org.Json;

namespace Com.CaldeTra
{
    public class CaldeTra
    {
        public static void StartWithKey(string key)
        {
            // The plugin type and version string go to UXXam before the start call, so they are
            // already set when StartWithKey runs.
            UXXam.PluginType("Xamarin", "3.3.0");
            UXXam.StartWithKey(key);

        }

        public static void TagScreenName(string screenName)
        {
            UXXam.TagScreenName(screenName);
        }

        public static void SetAutomaticScreenNameTagging(bool enable)
        {
            UXXam.SetAutomaticScreenNameTagging(enable);
        }

        public static void SetUserProperty(string propertyName, string value)
        {
            UXXam.SetUserProperty(propertyName, value);
        }
        public static void SetSessionProperty(string propertyName, string value)
        {
            UXXam.SetSessionProperty(propertyName, value);
        }

        /// <summary>
        /// The JSONObject is forwarded as is, so the caller builds the whole event payload.
        /// </summary>
        public static void LogEvent(string eventName, JSONObject obj)
        {
            UXXam.LogEvent(eventName, obj);
        }

        public static void OptOutOfVideoRecording()
        {
            UXXam.OptOutOfVideoRecording();
        }
    }
}
