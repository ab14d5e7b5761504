/*
 * The four steps of an activity cycle: off, turning on, on and turning off.
 */
namespace Quavatia.ViewModels
{
    public enum ActivityState
    {
        Inactive,
        Activating,
        Active,
        Deactivating
    }
}
