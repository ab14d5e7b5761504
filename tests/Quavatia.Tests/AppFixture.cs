using Xamarin.Forms;
using Xunit;

namespace Quavatia.Tests
{
    /// <summary>The app as its Android head starts it: the platform culture hook set, then App created.</summary>
    public class AppFixture
    {
        public AppFixture()
        {
            Localizer.GetCurrentPlatformCulture = () => new PlatformCulture("en_US");
            App = new App();
        }

        public App App { get; }

        /// <summary>The first element of type T in the element tree under the root.</summary>
        public static T Find<T>(Element root) where T : Element
        {
            if (root is T found) return found;
            foreach (var child in root.LogicalChildren)
                if (Find<T>(child) is T inChild) return inChild;
            return null;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
