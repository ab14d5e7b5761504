/*
 * Sends analytics to every registered IAnalytics sink and runs callbacks when watched properties
 * change. Each reporting method loops over Analytics and skips null entries. It sends a page tag,
 * a user property, or a named event with a string dictionary of parameters. TrackedProperty
 * objects are gathered into the device or app list through AddPropertyTracker. They are then
 * attached or detached as a group by StartTracking and StopTracking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Quavatia
{
    /// <summary>
    /// Ties one callback to changes of one named property on one notifier; nothing is subscribed
    /// until StartTracking is called.
    /// </summary>
    public class TrackedProperty
    {
        INotifyPropertyChanged PropertyParent;
        string PropertyName;
        Action TrackingAction;

        public TrackedProperty(INotifyPropertyChanged parent, string propertyName, Action action)
        {
            PropertyParent = parent;
            PropertyName = propertyName;
            TrackingAction = action;
        }

        public void StartTracking()
        {
            // Calling this twice adds the handler twice, so the action would then run twice for
            // each change.
            this.PropertyParent.PropertyChanged += PropertyChanged;
        }

        public void StopTracking()
        {
            this.PropertyParent.PropertyChanged -= PropertyChanged;
        }

        /// <summary>
        /// The name comparison is ordinal and case-sensitive, so "Volume" does not match "volume";
        /// a null action is skipped.
        /// </summary>
        void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, PropertyName))
                TrackingAction?.Invoke();
        }
    }

    public class AnalyticsManager
    {
        public List<IAnalytics> Analytics { get; set; } = new List<IAnalytics>();

        /// <summary>
        /// Both lists hold the same kind of tracker; keeping them apart lets callers start or stop
        /// each group on its own.
        /// </summary>
        public List<TrackedProperty> DeviceTrackedProperties = new List<TrackedProperty>();

        public List<TrackedProperty> AppTrackedProperties = new List<TrackedProperty>();

        public void AddPropertyTracker(List<TrackedProperty> list, INotifyPropertyChanged sender, string propertyName, Action action)
        {
            list.Add(new TrackedProperty(sender, propertyName, action));
        }

        /// <summary>
        /// The list is passed in, so this works on DeviceTrackedProperties, AppTrackedProperties or
        /// any other list.
        /// </summary>
        public void StartTracking(List<TrackedProperty> list)
        {
            foreach (TrackedProperty prop in list)
                prop.StartTracking();
        }

        public void StopTracking(List<TrackedProperty> list)
        {
            foreach (TrackedProperty prop in list)
                prop.StopTracking();
        }

        public void PageView(string pageName)
        {
            foreach (var Analytic in Analytics)
                Analytic?.TagPage(pageName);
        }

        public void ButtonPressed(string buttonName)
        {
            foreach (var Analytic in Analytics)
                Analytic?.EventTrack("ButtonPressed",
                                      new Dictionary<string, string>
                                          {
                                                { "Button", buttonName }
                                          });
        }

        /// <summary>
        /// The caller's type becomes the parameter key, so UserSelection("Theme", "Dark") sends
        /// {"Theme": "Dark"}; a null type makes the dictionary initializer throw.
        /// </summary>
        public void UserSelection(string type, string value)
        {
            foreach (var Analytic in Analytics)
                Analytic?.EventTrack("UserSelection",
                                      new Dictionary<string, string>
                                          {
                                                { type, value }
                                          });
        }

        /// <summary>
        /// result.ToString() yields "True" or "False" as the Result value.
        /// </summary>
        public void APIResult(string apiName, bool result)
        {
            foreach (var Analytic in Analytics)
                Analytic?.EventTrack("APIResult",
                                      new Dictionary<string, string>
                                          {
                                                { "Name", apiName },
                                                { "Result", result.ToString() }
                                          });
        }

        public void SetUserProperty(string propertyName, string value)
        {
            foreach (var Analytic in Analytics)
                Analytic?.SetUserProperty(propertyName, value);
        }

        public void DeviceConnected(string deviceType)
        {
            foreach (var Analytic in Analytics)
                Analytic?.EventTrack("DeviceConnected",
                                      new Dictionary<string, string>
                                          {
                                                { "Type", deviceType }
                                          });
        }
    }
}
