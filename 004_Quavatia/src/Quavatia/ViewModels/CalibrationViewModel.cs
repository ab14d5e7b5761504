/*
 * Lets the user pick one of a sensor's measurements, a calibration point index and a numeric
 * value, and passes all three to CalibrationRequestAction; a reset command forwards to
 * SendResetAction. Assigning Sensor appends that sensor's measurements to the picker options.
 * While subscribed, strain and motion update messages from any device client refresh the selected
 * measurement on the main thread if its type matches, using a formatter that applies no unit
 * conversion. Choosing a measurement re-queries the send command and sets how many decimal digits
 * the value entry accepts, based on the measurement's resolution.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.Styles;
using Quavatia.Util;
using Quavatia.ViewModels.Sensor.Interfaces;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
    public class CalibrationViewModel : ViewModelBase
    {
		/// <summary>
		/// Write-only, and options are appended rather than replaced, so assigning two sensors in
		/// turn leaves the measurements of both in the picker.
		/// </summary>
		public ISensorViewModel Sensor
        {
			set
            {
				Measurement.Options.AddRange(value.Measurements);
            }
        }

		public Command SendCalibrationRequest { get; }
        public Command SendReset { get; }
        public Action<MeasurementType, int, float> CalibrationRequestAction { get; set; }
        public Action SendResetAction { get; set; }

        public PickerSetting<MeasurementViewModel> Measurement { get; set; }
        public PickerSetting<int> CalibrationIndex { get; set; }
        public NummericEntrySetting<float> CalibrationValue { get; set; }



        public CalibrationViewModel()
        {
            // The send command is enabled only once a measurement has been picked.
            SendCalibrationRequest = new Command(OnCalibrationRequestAction, () => Measurement.Value != null);
            Measurement = new PickerSetting<MeasurementViewModel>(null)
            {
                Options = new ObservableCollection<MeasurementViewModel>(),
                IsEnabled = true,
                OnValueUpdated = OnMeasurementUpdated
            };
            // Five calibration points for each measurement (the motion client's axes are five indices apart).
            CalibrationIndex = new PickerSetting<int>(0) { Options = new ObservableCollection<int> { 0, 1, 2, 3, 4 }, IsEnabled = true };
            CalibrationValue = new NummericEntrySetting<float>(0) { IsEnabled = true };
            SendReset = new Command(OnResetCommand);
            SubscribeToNotifications();
        }

        public void SubscribeToNotifications()
        {
            // Unsubscribing first keeps a repeated call from registering each handler twice.
            UnsubscribeFromNotifications();

            MessagingCenter.Subscribe<DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnStrainValuesUpdated",
                async (s, args) => await OnDeviceClientMeasurement(MeasurementType.Strain));

            MessagingCenter.Subscribe<DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnMotionValuesUpdated",
                async (s, args) => await OnDeviceClientMeasurement(MeasurementType.Angle));
        }

        public void UnsubscribeFromNotifications()
        {
            MessagingCenter.Unsubscribe<DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnStrainValuesUpdated");
            MessagingCenter.Unsubscribe<DeviceClientBase, Models.Devices.BLEClients.MeasurementArgs>(this, "OnMotionValuesUpdated");
        }

		async Task OnDeviceClientMeasurement(MeasurementType type)
        {
            // With nothing selected, incoming device updates are ignored.
            if (Measurement.SettingValue == null) return;
            if (type == Measurement.SettingValue.Type)
            {
                await Device.InvokeOnMainThreadAsync(() => {
                    MeasurementViewModel mvm = Measurement.SettingValue;
                    // A fresh unconverted formatter is assigned on every update, replacing
                    // whatever formatter the measurement had before.
                    mvm.Formatter = new MeasurementFormatter(new NoUnitsConversion(), new StorageModelSync<bool>(true, null));
                    mvm.Update();
                });
            }
        }

        void OnCalibrationRequestAction()
        {
            // Sends the picked measurement type, the point index (0–4) and the entered value.
            CalibrationRequestAction?.Invoke(Measurement.Value.Type, CalibrationIndex.Value, CalibrationValue.Value);
        }

        void OnResetCommand()
        {
            SendResetAction?.Invoke();
        }

        void OnMeasurementUpdated(MeasurementViewModel meas)
        {
            SendCalibrationRequest.ChangeCanExecute();
            if (meas == null) return;
            if (meas.Measurement.Resolution != 0)
            {
                // Index 3 of decimal.GetBits is the flags word, whose third byte is the scale,
                // i.e. the digits after the decimal point; a resolution of 0.01f converts to
                // decimal 0.01 with scale 2, allowing two digits.
                byte digits = System.BitConverter.GetBytes(decimal.GetBits((decimal)meas.Measurement.Resolution)[3])[2];
                CalibrationValue.MaxNumDecimalDigits = digits;
            }
            else
                CalibrationValue.MaxNumDecimalDigits = 3;
        }
    }
}
