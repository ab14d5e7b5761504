// Stand-in for Xamarin.Essentials.Geolocation: this machine has no GPS, so there is no fix unless one is set in
// SimulatedLocation (as a test or a mock location provider would).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        High
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Accuracy = accuracy;
            Timeout = timeout;
        }

        internal GeolocationAccuracy Accuracy { get; }

        internal TimeSpan Timeout { get; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool IsFromMockProvider { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The position the device is at, or null when it has no fix.</summary>
        public static Location SimulatedLocation { get; set; }

        /// <summary>The current position, or null when there is no fix.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            Location fix = SimulatedLocation;
            if (fix == null)
                return Task.FromResult<Location>(null);

            return Task.FromResult(new Location(fix.Latitude, fix.Longitude) { IsFromMockProvider = fix.IsFromMockProvider });
        }
    }
}
