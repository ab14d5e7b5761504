// Stand-in for Xamarin.Essentials.FileSystem: the app's cache folder, under the app's data folder.
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>"&lt;app data folder&gt;/cache", created on use.</summary>
        public static string CacheDirectory => AppData.Folder("cache");
    }
}
