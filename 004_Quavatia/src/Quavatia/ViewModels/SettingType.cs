/*
 * Kinds of setting input: text, number, picker or switch.
 */
namespace Quavatia.ViewModels
{
    public enum SettingType
    {
        TextEntry,
        NumericEntry,
        Picker,
        Switch
    }
}
