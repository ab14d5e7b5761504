// Stand-in for Xamarin.Essentials.Launcher: no other app is here to open things. A URI that is opened is recorded, one
// a line, in "launched.txt" in the app's data folder; a file that is opened stays in the app's data folder (as Share
// keeps it) and its kept path is recorded there too.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        internal string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public OpenFileRequest(string title, ReadOnlyFile file)
        {
            Title = title;
            File = file;
        }

        internal string Title { get; }

        internal ReadOnlyFile File { get; }
    }

    public static class Launcher
    {
        const string LogName = "launched.txt";

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
                throw new ArgumentNullException(nameof(uri));

            Uri parsed = new Uri(uri, UriKind.Absolute);
            return Task.Run(() => Record(parsed.OriginalString));
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("A file to open is needed.", nameof(request));

            return Task.Run(() => Record(new Uri(AppData.Keep(request.File.FullPath)).AbsoluteUri));
        }

        internal static void Record(string uri)
        {
            AppData.Log(LogName, uri);
        }
    }
}
