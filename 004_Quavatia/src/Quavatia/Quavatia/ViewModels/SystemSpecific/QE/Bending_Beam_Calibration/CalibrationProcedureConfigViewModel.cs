/*
 * Runs a two-step popup: the user picks one of three QE sensor kinds, then connects the chosen
 * sensor. Picking QE1008C only switches pages. Picking QE1008W starts mapping through the
 * MapQE1008WirelessSensor delegate and finishes by itself on success. Picking QE2008W runs a
 * device scan, then waits for the user to choose a discovered device before Finish is enabled. The
 * host must set MapQE1008WirelessSensor, SetTargetSensor and SetQE2008Client before use, because
 * they are invoked without null checks; CancelMapWirelessSensor is optional.
 */
using Newtonsoft.Json;
using Quavatia.Models.Devices;
using Quavatia.Resx;
using Quavatia.Styles;
using Quavatia.Util;
using Quavatia.ViewModels.Sensor;
using Syncfusion.SfListView.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration
{
	internal class CalibrationProcedureConfigViewModel : PopupViewModelBase
	{
		private SensorViewModelBase _SelectedSensor;
		private QESensor _SelectedSensorType;
		private bool _IsMappingSensor;
		private IList<Tuple<string, IDeviceViewModel>> _QE2008WDiscoveredDevices;
		private Tuple<string, IDeviceViewModel> _SelectedQE2008W;
		private bool _IsScanning;
		/// <summary>
		/// Starts true so the popup opens on the sensor choice page, with TitleLabel showing the
		/// question.
		/// </summary>
		private bool _IsSelectingSensor = true;

		public Command MapQE1008WSensorCommand { get; }
		/// <summary>
		/// Awaited by MapQE1008WSensorCommand with the selected sensor's model; a true result lets
		/// the command run Finish automatically.
		/// </summary>
		public Func<Quavatia.Models.SensorModelBase, Task<bool>>  MapQE1008WirelessSensor { get; set; }
		public Action CancelMapWirelessSensor { get; set; }
		public Command ScanForQE2008WSensorsCommand { get; }
		public Action<Models.Devices.IDeviceClient> SetQE2008Client { get; set; }
		/// <summary>
		/// Called by the SelectedSensor setter whenever the value changes, so the host learns the
		/// target sensor before mapping or scanning starts.
		/// </summary>
		public Action<SensorViewModelBase> SetTargetSensor { get; set; }
		public Command<QESensor> SelectSensorCommand { get; }
		public Command BackToSelectSensorCommand { get; }
		public Command FinishCommand { get; }

		public SensorViewModelBase SelectedSensor
		{
			get => _SelectedSensor;
			set
			{
				// Only a different instance reaches SetTargetSensor, so choosing the same sensor
				// type again after going back does not call it a second time.
				if (value != _SelectedSensor)
				{
					_SelectedSensor = value;
					SetTargetSensor(SelectedSensor);
					OnPropertyChanged();
				}
			}
		}

		public string TitleLabel => IsSelectingSensor
			? "Which sensor do you want to check?"
			: "Connect sensor";

		public bool IsSelectingSensor
		{
			get => _IsSelectingSensor;
			set
			{
				if (value != _IsSelectingSensor)
				{
					_IsSelectingSensor = value;
					OnPropertyChanged();
					// TitleLabel is computed from this flag and has no setter of its own, so its
					// change must be raised here.
					OnPropertyChanged(nameof(TitleLabel));
				}
			}
		}
		public QESensor SelectedSensorType
		{
			get => _SelectedSensorType;
			set
			{
				if (value != _SelectedSensorType)
				{
					_SelectedSensorType = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsMappingSensor
		{
			get => _IsMappingSensor;
			set
			{
				if (value != _IsMappingSensor)
				{
					_IsMappingSensor = value;
					OnPropertyChanged();
				}
			}
		}
		public IList<Tuple<string, IDeviceViewModel>> QE2008WDiscoveredDevices
		{
			get => _QE2008WDiscoveredDevices;
			set
			{
				if (value != _QE2008WDiscoveredDevices)
				{
					_QE2008WDiscoveredDevices = value;
					OnPropertyChanged();
				}
				// Refreshes Finish even when the list is unchanged, because for QE2008W its
				// enabled state depends on the scan results and the selection.
				FinishCommand?.ChangeCanExecute();
			}
		}
		public Tuple<string, IDeviceViewModel> SelectedQE2008W
		{
			get => _SelectedQE2008W;
			set
			{
				if (value != _SelectedQE2008W)
				{
					_SelectedQE2008W = value;
					OnPropertyChanged();
				}
				FinishCommand?.ChangeCanExecute();
			}
		}
		public bool IsScanning
		{
			get => _IsScanning;
			set
			{
				if (value != _IsScanning)
				{
					_IsScanning = value;
					OnPropertyChanged();
				}
			}
		}

		public CalibrationProcedureConfigViewModel
		(
			SensorViewModelBase qe1008C,
			SensorViewModelBase qe1008W,
			SensorViewModelBase qe2008W
			
		)
		{
			// Shared between the map and back commands. Back sets it while a mapping is in flight,
			// so when the awaited map call returns, Finish is skipped even if mapping reported
			// success.
			bool mapWasCanceled = false;
			CancelOnCurtainTouch = false;

			MapQE1008WSensorCommand = new Command
			(
				async () =>
				{
					IsMappingSensor = true;
					var mappingSuccess = await MapQE1008WirelessSensor(SelectedSensor.Sensor);

					// Example: the user taps Back during mapping, the map call then returns true,
					// and the else branch runs. The flag is reset so the next attempt starts
					// clean. A failed mapping without a cancel also lands here and leaves the user
					// on the connect page.
					if (!mapWasCanceled && mappingSuccess)
						FinishCommand?.Execute(null);
					else
						mapWasCanceled = false;

					IsMappingSensor = false;
				}
			);

			ScanForQE2008WSensorsCommand = new Command
			(
				async () =>
				{
					IsScanning = true;
					// Clearing the list and the selection first keeps Finish disabled while a
					// fresh scan runs.
					QE2008WDiscoveredDevices = new List<Tuple<string, IDeviceViewModel>>();
					SelectedQE2008W = null;

					// A separate scanner reuses the app's BLE manager but registers only these
					// QE2008W builder factories, so only those device variants are listed.
					var scanner = new DeviceScanner()
					{
						BLEManager = App.DeviceScanner.BLEManager,
						Factories =
						{
							Quavatia.Devices.QE2008WBuilder.Factory,
							Quavatia.Devices.QE2008W_S_Builder.Factory,
							Quavatia.Devices.QE2008W_D_Builder.Factory,
							Quavatia.Devices.QE2008W_S_GPS_Builder.Factory,
							Quavatia.Devices.QE2008W_A_Builder.Factory,
						}
					};
					var multiDeviceScanList = new ScanListViewModel(scanner);
					multiDeviceScanList.ScanCommand.Execute(null);

					// Polls every 500 ms with no timeout, so this command completes only when
					// ScanListViewModel ends its scan.
					while (multiDeviceScanList.IsScanning)
						await Task.Delay(500);

					var foundDevices = new List<Tuple<string, IDeviceViewModel>> { };
					// Flattens the groups: each standalone device inside a display item becomes
					// one entry paired with that item's GroupKey. For example, a group keyed "A"
					// with two devices yields two tuples, both keyed "A".
					foreach (var listItem in multiDeviceScanList.DisplayItems)
					{
						
						foreach (var deviceStandAlone in ((listItem.DeviceModel as IMultiDeviceViewModel)
							.StandaloneDevicesList))
						{
							foundDevices
								.Add(new Tuple<string, IDeviceViewModel>((listItem.DeviceModel as IMultiDeviceViewModel).GroupKey, deviceStandAlone));
						}
							
						
					}
					QE2008WDiscoveredDevices = foundDevices;

					IsScanning = false;
				}
			);

			SelectSensorCommand = new Command<QESensor>
			(
				(sensorType) =>
				{
					SelectedSensorType = sensorType;

					// Each case sets SelectedSensor before leaving the choice page and before
					// starting mapping or scanning, so SetTargetSensor has run and the map command
					// reads the right SelectedSensor.Sensor. Any other enum value only records the
					// type.
					switch (sensorType)
					{
						case QESensor.QE1008C:
							SelectedSensor = qe1008C;
							IsSelectingSensor = false;
							break;

						case QESensor.QE1008W:
							SelectedSensor = qe1008W;
							IsSelectingSensor = false;
							MapQE1008WSensorCommand.Execute(null);
							break;

						case QESensor.QE2008W:
							SelectedSensor = qe2008W;
							IsSelectingSensor = false;
							ScanForQE2008WSensorsCommand.Execute(null);
							break;
					}
				}
			);
			BackToSelectSensorCommand = new Command
			(
				() =>
				{
					// Only an in-flight mapping is cancelled; a running QE2008W scan continues
					// after going back.
					if (IsMappingSensor)
					{
						mapWasCanceled = true;
						CancelMapWirelessSensor?.Invoke();
					}
					IsSelectingSensor = true;
				}
			);
			FinishCommand = new Command
			(
				async () =>
				{
					// Only QE2008W needs a live connection before closing; the other types just
					// hide the popup.
					if (SelectedSensorType == QESensor.QE2008W)
					{
						var qe2Device = SelectedQE2008W.Item2;
						// The client receives the QE2008W sensor model passed to the constructor
						// before the device starts up.
						var qe2Client = qe2Device.DeviceClient;
						(qe2Client as Models.Devices.QEStandAloneClient).Sensor = qe2008W.Sensor;

						View isBusyView = new StackLayout
						{
							Children =
							{
								new CustomControls.IsBusySLogo
								{
									Color = Colors.Accent,
									HorizontalOptions = LayoutOptions.FillAndExpand,
									VerticalOptions = LayoutOptions.FillAndExpand,
								},
							},
							BindingContext = new PopupViewModelBase
							{
								CancelOnCurtainTouch = false
							},
							WidthRequest = Parameters.DialogPopupMinimumDimension,
							HeightRequest = Parameters.DialogPopupMinimumDimension,
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Center,
						};

						// Startup begins before the busy popup is shown and is awaited afterwards,
						// so the popup covers the whole connection time and is then hidden through
						// its own binding context.
						var connectionTask = qe2Device.StartUpAsync();
						App.AppModel.SetAppPopupContentAction(isBusyView);
						await connectionTask;
						(isBusyView.BindingContext as PopupViewModelBase).IsVisible = false;

						SetQE2008Client(qe2Client);
					}
					IsVisible = false;
				},
				() => SelectedSensorType == QESensor.QE2008W ? (SelectedQE2008W != null) : true
			);
		}
	}

}
