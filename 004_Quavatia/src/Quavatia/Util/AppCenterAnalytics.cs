/*
 * Forwards app events to App Center Analytics, starting the Analytics and Crashes services each
 * time an instance is constructed.
 */
using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Quavatia.Util
{
    class AppCenterAnalytics : IAnalytics
    {
        public AppCenterAnalytics()
        {
            AppCenter.Start("android=<android-app-secret>;uwp=<uwp-app-secret>;ios=<ios-app-secret>",
                   typeof(Analytics), typeof(Crashes));
        }

        public void EventTrack(string eventName, Dictionary<string, string> properties = null) => Analytics.TrackEvent(eventName, properties);
        /// <summary>
        /// Every page view is logged under the single event name "PageView", with the page carried
        /// in its "Page" property, so all pages group under one event.
        /// </summary>
        public void TagPage(string pageName) => Analytics.TrackEvent("PageView", new Dictionary<string, string> { { "Page", pageName } });
        public void SetUserProperty(string propertyName, string value) { }
        public void SetSessionProperty(string propertyName, string value) { }
    }
}
