// Stand-in for Xamarin.Forms.Platform.Android: PlatformEffect, the base of an Android effect. Its Container is the native
// view of the element it is attached to (touches delivered to that view reach the effect's handlers).
namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : Effect
    {
        public global::Android.Views.ViewGroup Container => Element == null ? null : Platform.NativeViewOf(Element);
    }
}
