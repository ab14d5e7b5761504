/*
 * Drives the cavity pressure profile screen on top of the burst-capable chart. The constructor
 * builds the settings list, a non-dismissable warning dialog, one sensor view model per set
 * sensor, and the strain units. SubscribeToNotifications routes MessagingCenter strain updates to
 * Update, which refreshes each sensor view model and then plots a snapshot. It routes burst
 * updates to PopulateBurstMeasurements. Subscriptions are keyed to this instance, so
 * UnsubscribeFromNotifications has to be called to stop them.
 */
using Quavatia.Models;
using Quavatia.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Quavatia.ViewModels.Sensor.Interfaces;
using Xamarin.Forms;
using Quavatia.Models.Devices.BLEClients;
using Quavatia.Styles;
using Quavatia.Models.Devices;

#nullable enable
namespace Quavatia.ViewModels.SystemSpecific.QE.QE2008
{
    class CPPViewModel : BurstCapableChartViewModel
    {
        public CPPViewModel (QE2WSetModel model) : base(model)
        {
            Settings = new ()
            {
                BasicSettings = new ObservableCollection<ISettingViewModelBase>
                {
                    QEParametersModel.OperatorName,
                    QEParametersModel.MachineName
                }
            };

            WarningDialog = new ()
            {
                CancelOnCurtainTouch = false, 
                CurtainStyle = BoxViewStyles.LightWhiteCurtain,
                TitleText = AppResources.CavityPressureProfile,
                MessageText = AppResources.CPPWarning,
                CancelText = AppResources.Ok,
                CancelTextColor = Colors.Accent,
            };

            Sensors = GetSensorsViewModels(QESetModel.Sensors);

            // Hands the base class the same list built above, not a copy.
            GetSensors = () => Sensors;

            UnitsViewModel = QEStrainUnitsViewModel.Default();
        }

        public SettingsViewModel Settings { get; }

        public DialogPopupViewModel WarningDialog { get; }

        public List<QE2008SensorViewModel> Sensors { get; }

        public void SubscribeToNotifications()
        {
            // Removes earlier subscriptions first, so calling this twice doesn't register each
            // handler twice.
            UnsubscribeFromNotifications();

            foreach (var sensor in Sensors)
            {
                sensor.RefreshEnable();
            }

            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated", async (DeviceClientBase s, MeasurementArgs args) =>
            {
                await Update(MeasurementType.Strain);
            });

            MessagingCenter.Subscribe<DeviceClientBase, MeasurementArgs>(this, "OnBurstMeasurementsUpdated", async (DeviceClientBase s, MeasurementArgs args) =>
            {
                // Only the burst pairs whose type matches the message are plotted.
                await PopulateBurstMeasurements(args.Type);
            });
        }

        public void UnsubscribeFromNotifications()
        {
            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnStrainValuesUpdated");

            MessagingCenter.Unsubscribe<DeviceClientBase, MeasurementArgs>(this, "OnBurstMeasurementsUpdated");
        }

        public async Task Update(MeasurementType type)
        {
            // Built once per update from the units selected at that moment, and shared by all
            // sensors.
            MeasurementFormatter formatter = new (UnitsViewModel.SelectedUnits, App.AppSettings.ShowSignificantFiguresOnly);

            foreach (var sensor in Sensors)
            {
                sensor.MeasurementsUpdated(type, formatter);
            }

            // Plotted after every sensor view model has taken the new values.
            await PlotSnapshot(type);
        }

        /// <summary>
        /// Labels pair sensors two by two from their list position: index 0 gives 1.1, 1 gives 1.2,
        /// 2 gives 2.1 and 3 gives 2.2.
        /// </summary>
        List<QE2008SensorViewModel> GetSensorsViewModels(List<SensorModelBase> sensors)
        {
            List<QE2008SensorViewModel> viewModels = new();

            foreach (var sensor in sensors)
            {
                var i = sensors.IndexOf(sensor);

                viewModels.Add(new QE2008SensorViewModel(sensor) { Label = $"{Math.Floor((double)i / 2) + 1}.{(i % 2) + 1}" });
            }

            return viewModels;
        }
    }
}
