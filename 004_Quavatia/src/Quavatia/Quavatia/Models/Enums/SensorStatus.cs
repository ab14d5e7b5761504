/*
 * Lists sensor states; Disconnected comes first and is therefore the enum's default value zero.
 */
namespace Quavatia.Models
{
    public enum SensorStatus
    {
        Disconnected,
        Connected,
        Synchronized,
        LowBatt,
        Damaged,
        DamagedAndLowBatt,
        Disabled,
        Updating,
        NotPresent,
        NotAvailable
    }
}
