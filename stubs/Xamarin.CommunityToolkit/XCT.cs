// Stand-in for Xamarin.CommunityToolkit.Helpers: XCT.Init, and the namespaces that the app imports without using
// anything from them (Effects, Extensions, ObjectModel, UI.Behaviors). The root namespace Xamarin.CommunityToolkit
// exists through the ones below it.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>
        /// Called by the app at start so that the toolkit's assembly is loaded before its views are used from XAML
        /// (the platform's linker would otherwise drop it). Calling it loads this assembly; nothing else is needed.
        /// </summary>
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Xamarin.CommunityToolkit.UI.Behaviors
{
    // Imported by the app but nothing of it is used: this keeps the namespace.
    internal static class NamespacePlaceholder
    {
    }
}
