// Stand-in for Mono.Android's Android.OS.Build: the version of Android the stand-in phone runs (API level 31).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always S (31) here, so checks for older versions never pass.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }
}
