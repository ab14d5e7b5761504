/*
 * Declares an analytics contract for tracking named events with optional string properties,
 * tagging pages, and setting user or session properties by name.
 */
using System.Collections.Generic;

namespace Quavatia
{
    public interface IAnalytics
    {
        #region Methods

        void EventTrack(string eventName, Dictionary<string, string> properties = null);

        void TagPage(string pageName);

        void SetUserProperty(string propertyName, string value);

        void SetSessionProperty(string propertyName, string value);

        #endregion
    }
}
