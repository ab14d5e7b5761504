// Stand-in for Mono.Android's Android.Content.PM enums: the configuration changes an activity handles itself, the
// answer to a permission request, and the flags of GetPackageInfo.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }
}
