/*
 * Chooses the data template for a setting item from its SettingType, and returns SwitchTemplate
 * for any type it does not list.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    class SettingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextEntryTemplate { get; set; }
        public DataTemplate NumericEntryTemplate { get; set; }
        public DataTemplate PickerTemplate { get; set; }
        public DataTemplate SwitchTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must implement ISettingViewModelBase; otherwise the as-cast yields null and
            // reading Type throws a NullReferenceException.
            switch ((item as ISettingViewModelBase).Type)
            {
                case SettingType.TextEntry:
                    return TextEntryTemplate;
                case SettingType.NumericEntry:
                    return NumericEntryTemplate;
                case SettingType.Picker:
                    return PickerTemplate;
                case SettingType.Switch:
                    return SwitchTemplate;
                // Any unlisted setting type falls back to the switch template.
                default:
                    return SwitchTemplate;

            }
        }
    }
}
