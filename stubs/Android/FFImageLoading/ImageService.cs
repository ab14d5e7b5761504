// Stand-in for FFImageLoading (Android): the image service and its configuration. Images are loaded by the image
// views of FFImageLoading.Forms; here the service only keeps the configuration it was started with.
using System;

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly Lazy<ImageService> instance = new Lazy<ImageService>(() => new ImageService());

        public static ImageService Instance => instance.Value;

        internal Config.Configuration Config { get; private set; } = new Config.Configuration();

        public void Initialize(Config.Configuration configuration)
        {
            Config = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool FadeAnimationEnabled { get; set; } = true;

        public int DelayInMs { get; set; } = 10;
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>The Android renderer of CachedImage: Init registers it (here, notes that it is), as the app's start must.</summary>
    public static class CachedImageRenderer
    {
        internal static bool IsInitialized { get; private set; }

        internal static bool IsImageViewHandlerInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            IsInitialized = true;
        }

        public static void InitImageViewHandler()
        {
            IsImageViewHandlerInitialized = true;
        }
    }
}
