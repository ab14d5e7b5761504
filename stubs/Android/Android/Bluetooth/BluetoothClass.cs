// Stand-in for Mono.Android's Android.Bluetooth.BluetoothClass: the device class, printed in hex as Android does.
namespace Android.Bluetooth
{
    public sealed class BluetoothClass : Java.Lang.Object
    {
        private readonly int value;

        internal BluetoothClass(int value) => this.value = value;

        public override string ToString() => value.ToString("x");
    }
}
