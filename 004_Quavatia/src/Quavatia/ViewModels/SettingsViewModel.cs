/*
 * Settings page view model that holds a title and two separately bindable collections of settings,
 * basic and advanced. The title starts from the localized settings menu text. Each property raises
 * a change notification only when a different value or collection instance is assigned. Changes to
 * items inside a collection are reported by the ObservableCollection itself. Both collections
 * start as null until they are assigned.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Quavatia.Resx;
using Quavatia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Quavatia.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        public SettingsViewModel()
        { }

        private string _Title = AppResources.SettingsMenuItem;
        public string Title
        {
            get => _Title;
            set
            {
                if (value != _Title)
                {
                    _Title = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableCollection<ISettingViewModelBase> _BasicSettings;
        public ObservableCollection<ISettingViewModelBase> BasicSettings
        {
            get => _BasicSettings;
            set
            {
                if (value != _BasicSettings)
                {
                    _BasicSettings = value;
                    OnPropertyChanged();
                }
            }
        }

        private ObservableCollection<ISettingViewModelBase> _AdvancedSettings;
        public ObservableCollection<ISettingViewModelBase> AdvancedSettings
        {
            get => _AdvancedSettings;
            set
            {
                if (value != _AdvancedSettings)
                {
                    _AdvancedSettings = value;
                    OnPropertyChanged();
                }
            }
        }
        
    }
}
