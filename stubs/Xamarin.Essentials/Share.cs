// Stand-in for Xamarin.Essentials.Share: the phone's share sheet is not rebuilt. A shared file stays in the app's data
// folder, where the user finds it (a file from elsewhere is copied into "shared/" there), and the request completes.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        internal string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        internal ShareFile File { get; }

        /// <summary>Where an iPad's share popover points; there is no popover here.</summary>
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("A file to share is needed.", nameof(request));

            return Task.Run(() => AppData.Keep(request.File.FullPath));
        }
    }
}
