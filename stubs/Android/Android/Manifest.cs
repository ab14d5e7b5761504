// Stand-in for Mono.Android's Android.Manifest (the namespace Android itself, which 003 imports). Its permission
// names come with the Android head's needs.
namespace Android
{
    public static class Manifest
    {
    }
}
