// Stand-in for AndroidX.Core's AndroidX.Core.Content.PM.PackageInfoCompat: the version code of a package.
using Android.Content.PM;

namespace AndroidX.Core.Content.PM
{
    public static class PackageInfoCompat
    {
        /// <summary>
        /// Always reads LongVersionCode; AndroidX falls back to VersionCode below API 28.
        /// </summary>
        public static long GetLongVersionCode(PackageInfo info) => info.LongVersionCode;
    }
}
