// Stand-in for Mono.Android's Android.Content.PM.PackageManager: the installed app packages. Here the one app is
// installed by hand (sideloaded), so no installer (store) is recorded for it. A package is named after its assembly in
// lower case; its version code comes from the assembly version (major * 10000 + minor * 100 + build).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        private readonly Dictionary<string, Assembly> packages = new Dictionary<string, Assembly>();

        internal static PackageManager Instance { get; } = new PackageManager();

        private PackageManager()
        {
        }

        internal static string PackageNameOf(Assembly assembly) => assembly.GetName().Name.ToLowerInvariant();

        internal void Install(Assembly assembly)
        {
            lock (packages)
                packages[PackageNameOf(assembly)] = assembly;
        }

        public InstallSourceInfo GetInstallSourceInfo(string packageName)
        {
            Find(packageName);
            return new InstallSourceInfo(null);
        }

        public string GetInstallerPackageName(string packageName)
        {
            // An unknown or null package throws NameNotFoundException here, while Android's
            // getInstallerPackageName throws IllegalArgumentException instead.
            Find(packageName);
            return null;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var version = Find(packageName).GetName().Version ?? new Version(0, 0);
            long code = version.Major * 10000L + version.Minor * 100L + Math.Max(version.Build, 0);
            return new PackageInfo(code);
        }

        private Assembly Find(string packageName)
        {
            lock (packages)
            {
                if (packageName != null && packages.TryGetValue(packageName, out var assembly))
                    return assembly;
            }
            throw new NameNotFoundException(packageName);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class InstallSourceInfo : Java.Lang.Object
    {
        internal InstallSourceInfo(string installingPackageName)
        {
            InstallingPackageName = installingPackageName;
        }

        public string InstallingPackageName { get; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(long longVersionCode)
        {
            LongVersionCode = longVersionCode;
        }

        internal long LongVersionCode { get; }
    }
}
