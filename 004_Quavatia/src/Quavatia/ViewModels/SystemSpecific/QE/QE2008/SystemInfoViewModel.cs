/*
 * Adds bindable system-level fields to the info view model: per-device info entries, network ID,
 * model name and a DFU progress tracker. Each setter raises its change notice only when the new
 * value differs.
 */
using Quavatia.Models.Devices;
using Quavatia.Resx;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    class SystemInfoViewModel : InfoViewModelBase
    {
        ObservableCollection<StandAloneDeviceInfoViewModel> _DevicesInfo;
        string _NetworkID;
        string _ModelName;
        ProgressTracker _SystemDFUProgress;

        public SystemInfoViewModel(DeviceClientBase client) : base(client)
        {
        }

        /// <summary>
        /// Compared by reference. Changing items inside the same collection raises no notice here;
        /// the collection raises its own.
        /// </summary>
        public ObservableCollection<StandAloneDeviceInfoViewModel> DevicesInfo
        {
            get => _DevicesInfo;
            set
            {
                if (value != _DevicesInfo)
                {
                    _DevicesInfo = value;
                    OnPropertyChanged(nameof(DevicesInfo));
                }
            }
        }

        public string NetworkID
        {
            get => _NetworkID;
            set
            {
                if (value != _NetworkID)
                {
                    _NetworkID = value;
                    OnPropertyChanged(nameof(NetworkID));
                }
            }
        }

        public string ModelName
        {
            get => _ModelName;
            set
            {
                if (value != _ModelName)
                {
                    _ModelName = value;
                    OnPropertyChanged(nameof(ModelName));
                }
            }
        }

        /// <summary>
        /// Also compared by reference, so the notice fires only when a different tracker is
        /// assigned, not when its progress moves.
        /// </summary>
        public ProgressTracker SystemDFUProgress
        {
            get => _SystemDFUProgress;
            set
            {
                if (value != _SystemDFUProgress)
                {
                    _SystemDFUProgress = value;
                    OnPropertyChanged(nameof(SystemDFUProgress));
                }
            }
        }
    }
}
