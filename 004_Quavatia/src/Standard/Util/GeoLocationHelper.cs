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
    }
}
