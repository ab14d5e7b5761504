/*
 * Adds startup handling for QE2008 multi-devices. If discovered network devices of the same model
 * hold sensors still named with the virgin identifier, startup waits for a popup where those
 * sensors get unused names. Assigned sensors are added before the base startup runs. The class
 * also supplies the device list popup when a standalone UI exists.
 */
using Quavatia.Devices;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Models.Sensors;
using Quavatia.Resx;
using Quavatia.ViewModels.DeviceList;
using Quavatia.Views;
using Quavatia.Views.SystemSpecific.QE.QE2008;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    class MultiDeviceViewModel : MultiDeviceViewModelBase
    {
        View? _DeviceListPopup;

        public MultiDeviceViewModel(MultiDeviceConstructorArgs deviceConstructorArgs, string model) : base(deviceConstructorArgs, model)
        {
        }

        /// <summary>
        /// Rebuilt on every read. It collects sensors from discovered devices of this Model whose
        /// stem name equals the virgin identifier.
        /// </summary>
        public IList<IMultiDeviceViewModel> AppealingUnassignedDevices
        {
            get
            {
                var unassignedDevices = new List<IMultiDeviceViewModel>();

                foreach (var networkDevice in ExternalDiscoveredMultiDevices.Where(device => device.Model.Equals(Model)))
                {
                    foreach (var networkSensor in networkDevice.NetworkMultiDevices)
                    {
                        if (networkSensor.StandaloneDevice.Stem.Name == QE2008WBuilder.VirginDeviceIdentifier)
                            unassignedDevices.Add(networkSensor); 
                    }
                }

                return unassignedDevices;
            }
        }

        /// <summary>
        /// Each read rebuilds the list above.
        /// </summary>
        public bool DiscoveredUnassignedDevice => AppealingUnassignedDevices?.Count > 0;

        /// <summary>
        /// The mapping popup is awaited, so base startup only runs after the user closes it.
        /// </summary>
        public override async Task<bool> StartUpAsync()
        {
            if (DiscoveredUnassignedDevice)
                await UnassignedSensorMappingToolFireAsync();

            return await base.StartUpAsync();
        }

        async Task UnassignedSensorMappingToolFireAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            // Offers only names that no current network device uses, leaving out the virgin
            // identifier itself.
            var addSensorViewModel = new AddSensorToMultiDevicePopupViewModel (
                                            GroupKey,
                                            AppealingUnassignedDevices, 
                                            new ObservableCollection <string>(QE2008WBuilder.NameIndexPairs.Keys.Where (key => NetworkMultiDevices.Any (sensor => sensor.StandaloneDevice.Name.Value == key) == false && key != QE2008WBuilder.VirginDeviceIdentifier)));


            var addDevicePopup = new AddDevicePopupContent { BindingContext = addSensorViewModel };

            // The close callback adds each assigned device and then completes the task awaited
            // below. TrySetResult makes a second call harmless.
            App.AppModel.SetAppPopupContentAction(addDevicePopup,
                () =>
                {
                    foreach (var sensor in addSensorViewModel.AssignedDevices)
                    {
                        AddDevice(sensor);
                    }

                    tcs.TrySetResult(true);
                }, false);

            await tcs.Task;
        }

        /// <summary>
        /// With a standalone UI, a new popup is built when none exists or the last one is hidden,
        /// and a visible one is reused. Without it, whatever is cached is returned unchanged.
        /// </summary>
        public override View? DeviceListPopup
        {
            get
            {
                if (HasStandAloneUI)
                {
                    if (_DeviceListPopup == null || _DeviceListPopup.IsVisible == false)
                        _DeviceListPopup = new MultiDevicePopup { BindingContext = new MultiDevicePopupViewModelBase(this) };
                }

                return _DeviceListPopup;
            }
        }
    }
}
