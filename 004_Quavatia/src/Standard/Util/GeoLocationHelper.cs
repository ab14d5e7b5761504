/*
 * Tests whether a latitude and longitude fall inside a fixed rectangle chosen by region, with
 * every bound inclusive.
 */
namespace Quavatia.Util
{
    public static partial class GeoLocationHelper
    {
        public enum Region
        {
            SouthAmerica,
            Asia,
            Quavatia_Aadorf
        }

        /// <summary>Whether a position lies in the region's bounding box (latitude, then longitude, in degrees).</summary>
        public static bool IsWithinAllowedRegion(double latitude, double longitude, Region region)
        {
            // Each case compares against its own box; for example, latitude 47.5 and longitude 8.9
            // lie inside the Quavatia_Aadorf box. A region without a case yields false.
            switch (region)
            {
                case Region.SouthAmerica:
                    return latitude >= -56 && latitude <= 13 && longitude >= -82 && longitude <= -34;
                case Region.Asia:
                    return latitude >= -11 && latitude <= 82 && longitude >= 26 && longitude <= 180;
                case Region.Quavatia_Aadorf:
                    return latitude >= 47.46 && latitude <= 47.52 && longitude >= 8.85 && longitude <= 8.95;
                default:
                    return false;
            }
        }
    }
}
