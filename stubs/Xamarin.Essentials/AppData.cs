// Stand-in for Xamarin.Essentials: the app's own data folder, which FileSystem, VersionTracking, Share and Launcher keep
// their files in. Its root is the one the Xamarin.Forms stand-in keeps its Properties file in.
using System;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials
{
    internal static class AppData
    {
        static readonly object logLock = new object();

        /// <summary>The app's name: the entry assembly's name, or "app".</summary>
        public static string Name => Assembly.GetEntryAssembly()?.GetName().Name ?? "app";

        /// <summary>The app's data folder (not created here).</summary>
        public static string Root =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Name);

        /// <summary>
        /// The app's version: the entry assembly's informational version without its build metadata ("+..."),
        /// else its assembly version, else "1.0".
        /// </summary>
        public static string Version
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                string version = entry?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrWhiteSpace(version))
                {
                    int metadata = version.IndexOf('+');
                    return metadata > 0 ? version.Substring(0, metadata) : version;
                }

                return entry?.GetName().Version?.ToString() ?? "1.0";
            }
        }

        /// <summary>The path of a folder under the app's data folder, created if it is missing.</summary>
        public static string Folder(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Leaves a file where the user finds it: a file under the app's data folder stays where it is, any other one is
        /// copied into "shared/" there. Returns the path where it is kept.
        /// </summary>
        public static string Keep(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            string fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
                throw new FileNotFoundException("The file does not exist.", fullPath);

            string root = Path.GetFullPath(Root) + Path.DirectorySeparatorChar;
            if (fullPath.StartsWith(root, StringComparison.Ordinal))
                return fullPath;

            string kept = Path.Combine(Folder("shared"), Path.GetFileName(fullPath));
            File.Copy(fullPath, kept, true);
            return kept;
        }

        /// <summary>Appends a line to a log file in the app's data folder.</summary>
        public static void Log(string fileName, string line)
        {
            lock (logLock)
            {
                Directory.CreateDirectory(Root);
                File.AppendAllText(Path.Combine(Root, fileName), line + Environment.NewLine);
            }
        }
    }
}
