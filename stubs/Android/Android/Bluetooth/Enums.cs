// Stand-in for Mono.Android's Android.Bluetooth enums (values as Android's constants).
namespace Android.Bluetooth
{
    public enum BluetoothTransports
    {
        Le = 2,
    }

    public enum GattStatus
    {
        Success = 0,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connected = 2,
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2,
    }
}
