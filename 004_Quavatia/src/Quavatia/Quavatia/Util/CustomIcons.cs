
/*
 * Maps icon names to single characters in the Unicode Private Use Area, from U+F8F1 to U+F8FF,
 * whose glyphs come from whatever font defines those code points.
 */
namespace Quavatia.Util
{
    /// <summary>
    /// These are compile-time constants, so changing a value requires rebuilding every assembly
    /// that uses it.
    /// </summary>
    public static class CustomIcons
    {
        #region Icons

        public const string Bending = "\uF8F1";
        public const string StatsDots = "\uF8F2";
        public const string ClampUnit_Open = "\uF8F3";
        public const string ClampUnit_Close = "\uF8F4";
        /// <summary>
        /// Values do not follow name order; TonsUS is F8FB while Tons is F8F9, so check each code
        /// point individually rather than assuming a sequence.
        /// </summary>
        public const string TonsUS = "\uF8FB";
        public const string TonsUK = "\uF8FA";
        public const string Tons = "\uF8F9";
        public const string MicroStrain = "\uF8F8";
        public const string KN = "\uF8F7";
        public const string QE2Unmounted = "\uF8F6";
        public const string QE2Mounted = "\uF8F5";
        public const string ResetSensors = "\uF8FC";
        public const string QE1Sensor = "\uF8FD";
        public const string QE1Unmounted = "\uF8FE";
        public const string QE1Mounted = "\uF8FF";

        #endregion
    }
}
