/*
 * Holds shared Bluetooth settings, currently only a default scan interval of 15000.
 */
namespace DalroVex.Bluetooth
{
    public static class Config
    {
        public static int DefaultBLEScanInterval { get; } = 15000;

    }
}
