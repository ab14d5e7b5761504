// Stand-in for Xamarin.Essentials.VersionTracking: the versions of the app that have been launched are remembered across
// runs in "versions.txt" (one a line, oldest first) in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        const string FileName = "versions.txt";

        static readonly object trackLock = new object();
        static bool tracked;
        static string currentVersion;
        static bool isFirstLaunchForCurrentVersion;

        /// <summary>Records this launch of the current version (once a run).</summary>
        public static void Track()
        {
            lock (trackLock)
            {
                if (tracked)
                    return;

                currentVersion = AppData.Version;
                string path = Path.Combine(AppData.Root, FileName);
                List<string> versions = File.Exists(path)
                    ? File.ReadAllLines(path).Where(line => line.Length > 0).ToList()
                    : new List<string>();

                isFirstLaunchForCurrentVersion = !versions.Contains(currentVersion);
                if (isFirstLaunchForCurrentVersion)
                {
                    versions.Add(currentVersion);
                    Directory.CreateDirectory(AppData.Root);
                    File.WriteAllLines(path, versions);
                }

                tracked = true;
            }
        }

        /// <summary>True when this run is the first one of the current version.</summary>
        public static bool IsFirstLaunchForCurrentVersion
        {
            get
            {
                Track();
                return isFirstLaunchForCurrentVersion;
            }
        }

        public static string CurrentVersion
        {
            get
            {
                Track();
                return currentVersion;
            }
        }
    }
}
