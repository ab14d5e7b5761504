// Stand-in for Xamarin.Essentials.FilePicker: no one is here to choose in a picker. The choice the user makes is the
// path in FilePicker.NextPick (null: the user cancels), which the next pick takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
            FileTypes = fileTypes;
        }

        internal IDictionary<DevicePlatform, IEnumerable<string>> FileTypes { get; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        internal FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        internal string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class FilePicker
    {
        /// <summary>The file the user picks next (taken by that pick), or null when the user cancels it.</summary>
        public static string NextPick { get; set; }

        /// <summary>The file the user picked, or null when the user cancelled.</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            string path = NextPick;
            NextPick = null;
            if (path == null)
                return Task.FromResult<FileResult>(null);

            string fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath))
                throw new FileNotFoundException("The picked file does not exist.", fullPath);

            return Task.FromResult(new FileResult(fullPath));
        }
    }
}
