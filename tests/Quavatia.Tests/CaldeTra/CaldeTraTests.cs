/*
 * Checks that each static call on the CaldeTra wrapper, imported with using static, reaches the
 * SDK's XamarinAPI with the values passed to it. The single test makes every call first and then
 * reads the recorded state back from XamarinAPI.
 */
using System.Collections.Generic;
using CaldeTraSdk;
using Org.Json;
using Xunit;
using static Com.CaldeTra.CaldeTra;

namespace Quavatia.Tests.CaldeTra
{
    /// <summary>The CaldeTra wrapper (001) through its JNI bindings to the SDK's Java side.</summary>
    public class CaldeTraTests
    {
        [Fact]
        public void WrapperCallsReachTheSdkWithTheValuesGiven()
        {
            StartWithKey("qv-key-1");
            TagScreenName("BendingView");
            SetAutomaticScreenNameTagging(false);
            SetUserProperty("unit", "inch");
            SetSessionProperty("device", "QE2008-W");
            LogEvent("Measured", new JSONObject(new Dictionary<string, object> { ["points"] = 3 }));
            OptOutOfVideoRecording();

            // No call above passes this pair, so the wrapper must supply it on its own.
            Assert.Equal(("Xamarin", "3.3.0"), XamarinAPI.Plugin);
            Assert.Equal("qv-key-1", XamarinAPI.Key);
            Assert.True(XamarinAPI.IsRecording);
            Assert.Equal("BendingView", XamarinAPI.ScreenName);
            Assert.False(XamarinAPI.AutomaticScreenNameTagging);
            Assert.Equal("inch", XamarinAPI.UserProperties["unit"]);
            Assert.Equal("QE2008-W", XamarinAPI.SessionProperties["device"]);
            // Assert.Single also fails if any other event was logged, so this test expects to be
            // the only one logging into XamarinAPI.
            var logged = Assert.Single(XamarinAPI.Events);
            Assert.Equal("Measured", logged.Name);
            Assert.Equal(3, logged.Properties["points"]);
            Assert.True(XamarinAPI.OptedOutOfVideoRecording);
        }
    }
}
