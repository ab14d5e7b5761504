// Stand-in for Mono.Android's Android.OS.Bundle: the saved state handed to OnCreate (none is kept here).
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
