// Stand-in for Xamarin.Essentials.Permissions: the app only imports it (`using static`); none of its permission types
// is used.
namespace Xamarin.Essentials
{
    public static class Permissions
    {
    }
}
