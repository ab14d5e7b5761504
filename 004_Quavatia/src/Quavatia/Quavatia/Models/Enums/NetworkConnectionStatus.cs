/*
 * Lists network connection states; Unknown comes first, so it is the default value.
 */
namespace Quavatia.Models
{
    public enum NetworkConnectionStatus
    {
        Unknown,
        Online,
        Offline,
        Provisioning
    }
}
