// Stand-in for Mono.Android's Android.Bluetooth.LE.ScanCallbackType (values as Android's constants).
namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1,
    }
}
