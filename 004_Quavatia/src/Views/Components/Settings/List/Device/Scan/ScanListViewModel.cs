/*
 * Runs a device list screen that scans for devices, offers an offline mode built from two fake
 * devices, and opens device popups. ScanCommand reinitializes the list, listens to each scanner
 * factory's DiscoveredDevice event only while Scanner.Scan runs, flags an empty result and then
 * checks for devices outside any network. Offline mode pushes its flag to App.AppModel and appends
 * the fake items instead of scanning. Leaving offline mode toggles the first active item and
 * rescans. IsDevicePopupOpen and LastOpenedDevicePopupItem are shared by the popup command, the
 * network dialog check and disconnect handling.
 */
using DalroVex;
using Quavatia.Models.Devices.FakeDevice;
using Quavatia.Resx;
using Quavatia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Quavatia.Devices.QE2008WBuilder;

namespace Quavatia.ViewModels
{
	class ScanListViewModel : DeviceListViewModel
	{
		/// <summary>
		/// Supplies the Factories whose events are hooked during a scan, and Scan itself.
		/// </summary>
		private DeviceScanner Scanner { get; }

		public Command ScanCommand { get; }
		public Command OfflineModeToggleCommand { get; }
		public Command<DeviceListItemViewModelBase> OpenDevicePopupCommand { get; }

		/// <summary>
		/// Remembered so OnDeviceDisconnected can hide this item's popup later.
		/// </summary>
		private DeviceListItemViewModelBase LastOpenedDevicePopupItem;
		private bool IsDevicePopupOpen { get; set; }

		private bool _IsScanning = false;
		/// <summary>
		/// ScanCommand's CanExecute reads this, so every change must be followed by
		/// ChangeCanExecute.
		/// </summary>
		public bool IsScanning { get => _IsScanning; set { if (value != _IsScanning) { _IsScanning = value; OnPropertyChanged(); } } }

		private bool _NoDeviceFound;
		public bool NoDeviceFound { get => _NoDeviceFound; set { if (value != _NoDeviceFound) { _NoDeviceFound = value; OnPropertyChanged(); } } }

		private bool _OfflineMode;
		/// <summary>
		/// Mirrors the value into App.AppModel.IsOfflineMode before raising the change
		/// notification.
		/// </summary>
		public bool OfflineMode { get => _OfflineMode; set { if (value != _OfflineMode) { _OfflineMode = value; App.AppModel.IsOfflineMode = _OfflineMode; OnPropertyChanged(); } } }

		public ScanListViewModel(DeviceScanner scanner)
		{
			Scanner = scanner;

			// Can run only when no scan is in progress and offline mode is off.
			ScanCommand = new Command(
				async () =>
				{
					// The flag is set before ChangeCanExecute so the re-query already sees true
					// and disables the command during the scan.
					IsScanning = true;
					ScanCommand.ChangeCanExecute();
					InitializeList();
					await Scan();
					IsScanning = false;
					ScanCommand.ChangeCanExecute();
				}, () => !IsScanning && !OfflineMode);

			OfflineModeToggleCommand = new Command(
				() =>
				{
					OfflineMode = !OfflineMode;
					// Toggling offline mode flips ScanCommand's CanExecute, so bound controls must
					// re-query it.
					ScanCommand.ChangeCanExecute();
					if (OfflineMode)
					{
						// OfflineDevices builds new instances on each read, so every switch into
						// offline mode adds fresh fake items.
						DisplayItems.AddRange(OfflineDevices);
						NoDeviceFound = false;
					}
					else
					{
						// Picks the first item for which IsNullOrInactive returns false.
						DeviceListItemViewModelBase first = DisplayItems.FirstOrDefault(item => !IsNullOrInactive(item));
						first?.ConnectionToggleCommand?.Execute(null); // drop the currently connected offline device
						ScanCommand.Execute(null);
					}
				});

			OpenDevicePopupCommand = new Command<DeviceListItemViewModelBase>(
				item =>
				{
					// Opens only for a non-null, selected, inactive item that has a popup view,
					// and only when no other device popup is open.
					if (item is { } && item.IsSelected && item.State == ActivityState.Inactive && !IsDevicePopupOpen && item.DeviceItemPopup is { })
					{
						LastOpenedDevicePopupItem = item;
						View deviceItemPopup = item.DeviceItemPopup;
						IsDevicePopupOpen = true;

						// Passed as the close callback; clearing the flag lets the next popup
						// open.
						void HideDevicePopup()
						{
							deviceItemPopup.IsVisible = false;
							IsDevicePopupOpen = false;
						}
						App.AppModel.SetPagePopupContentAction(deviceItemPopup, HideDevicePopup, false);
					}
				});
		}

		protected async Task Scan()
		{
			NoDeviceFound = false;
			// Handlers are attached only for the duration of Scanner.Scan and removed afterwards,
			// so repeated scans do not stack subscriptions.
			foreach (var factory in Scanner.Factories)
				factory.DiscoveredDevice += OnFactoryDiscoveredDevice;
			await Scanner.Scan();
			foreach (var factory in Scanner.Factories)
				factory.DiscoveredDevice -= OnFactoryDiscoveredDevice;
			// Only visible items count; a list holding only hidden items still sets NoDeviceFound.
			if (DisplayItems.Count(items => items.IsVisible).Equals(0))
				NoDeviceFound = true;

			CheckForVirginSensors();
		}

		private void CheckForVirginSensors()
		{
			// Requires no open device popup, every item inactive, and at least one multi-device
			// item that does not belong to a network.
			bool showPopup = !IsDevicePopupOpen && DisplayItems.All(item => item.State == ActivityState.Inactive) && DisplayItems.Any(item => item.DeviceModel is IMultiDeviceViewModel multi && !multi.BelongsToANetwork);

			if (showPopup)
			{
				// Adds the HasStandAloneUI condition. It is evaluated separately for the message,
				// the cancel text and the cancel command.
				bool canCreateNetwork() => DisplayItems.Any(item => item.DeviceModel is IMultiDeviceViewModel multi && !multi.BelongsToANetwork && multi.HasStandAloneUI);

				// The cancel button doubles as "create network". Its text is null when no item
				// qualifies.
				DialogPopupViewModel dialogViewModel = new DialogPopupViewModel() { TitleText = AppResources.VirginDevicesFoundAlarm, MessageText = canCreateNetwork() ? AppResources.ConnectToSystemToAddDeviceOrCreateNetwork : AppResources.ConnectToSystemToAddDevice, CancelOnCurtainTouch = false, YesText = AppResources.ShowExistingNetworks, CancelText = canCreateNetwork() ? AppResources.CreateNetwork : null, YesTextColor = Styles.Colors.Accent, CancelTextColor = Styles.Colors.Accent };
				dialogViewModel.YesCommand = new Command(() => dialogViewModel.IsVisible = false);
				dialogViewModel.CancelCommand = canCreateNetwork() ? new Command(() =>
				{
					dialogViewModel.IsVisible = false;

					MultiDeviceViewModelBase sensor = DisplayItems.First(item => item.DeviceModel is IMultiDeviceViewModel multi && !multi.BelongsToANetwork && multi.HasStandAloneUI).DeviceModel as MultiDeviceViewModelBase;

					// Declared before the setting so its OnValueUpdated lambda can refer to the
					// dialog. The null-conditional calls cover updates made before assignment.
					DialogPopupViewModel netIDDialogVM = null;

					TextEntrySetting networkID = new TextEntrySetting() { Hint = AppResources.NetworkID, Tip = AppResources.NetworkIDTip, TipGetter = value => AppResources.NetworkIDTip, IsEnabled = true, OnValueUpdated = value => netIDDialogVM?.YesCommand?.ChangeCanExecute() };
					// Next is enabled only when the entered ID has exactly 10 characters, e.g.
					// "ABCDEFGHIJ". A null value compares unequal to 10, so Next stays disabled.
					netIDDialogVM = new DialogPopupViewModel() { TitleText = AppResources.NetworkID, MessageText = AppResources.NetIDPromptMessage, YesText = AppResources.Next, CancelText = AppResources.Cancel, YesCommand = new Command(() =>
					{
						// Receives the entered network ID, every qualifying unassigned
						// multi-device model, and the NameIndexPairs keys except
						// VirginDeviceIdentifier.
						AddSensorToMultiDevicePopupViewModel addSensorViewModel = new AddSensorToMultiDevicePopupViewModel(networkID.SettingValue, DisplayItems.Where(item => item.DeviceModel is IMultiDeviceViewModel multi && !multi.BelongsToANetwork && multi.HasStandAloneUI).Select(item => item.DeviceModel as IMultiDeviceViewModel), NameIndexPairs.Keys.Where(key => key != VirginDeviceIdentifier));
						addSensorViewModel.LoopThroughUnassignedDevicesCommand?.Execute(null);
						netIDDialogVM.IsVisible = false;

						// Runs when the add-device popup closes. It rescans on the main thread
						// only if that view model is no longer visible.
						void onComplete()
						{
							if (!addSensorViewModel.IsVisible)
								Device.BeginInvokeOnMainThread(() =>
								{
									ScanCommand?.Execute(null);
								});
						}

						App.AppModel.SetAppPopupContentAction(new Quavatia.Views.SystemSpecific.QE.QE2008.AddDevicePopupContent() { BindingContext = addSensorViewModel }, onComplete, false);
					}, () => networkID.SettingValue?.Count() == 10),
					CancelCommand = new Command(() => netIDDialogVM.IsVisible = false) };

					// Hosts a TextEntrySettingView bound to networkID inside the dialog.
					App.AppModel.SetAppPopupContentAction(new Quavatia.Views.DialogPopupContent() { CustomContent = new Quavatia.Views.Components.Settings.TextEntrySettingView() { BindingContext = networkID }, BindingContext = netIDDialogVM }, null, false);
				}) : null;

				App.AppModel.SetPagePopupContentAction(new Quavatia.Views.DialogPopupContent() { BindingContext = dialogViewModel }, null, false);
			}
		}

		/// <summary>
		/// Subscribed only while Scan runs. Each discovered view model goes through AddDevice.
		/// </summary>
		public async void OnFactoryDiscoveredDevice(object sender, IDeviceViewModel deviceViewModel)
		{
			await AddDevice(deviceViewModel);
		}

		// stop popup dialog from showing up after a device is deselected
		protected override void OnDeviceDisconnected(object sender, EventArgs e)
		{
			// Hides the last opened popup through its binding context before clearing the
			// selection and rescanning.
			if (LastOpenedDevicePopupItem is { })
			{
				(LastOpenedDevicePopupItem.DeviceItemPopup.BindingContext as PopupViewModelBase).IsVisible = false;
			}
			SelectedItem = null;

			ScanCommand.Execute(null);
		}

		/// <summary>
		/// Rebuilt on every read, so each call yields new fake devices.
		/// </summary>
		public List<DeviceListItemViewModelBase> OfflineDevices => new List<DeviceListItemViewModelBase>() { OfflineQEBooster, OfflineQE2008W };

		public DeviceListItemViewModelBase OfflineQEBooster => new DeviceListItemViewModelBase(new DeviceViewModel(new DeviceConstructorArgs() { Stem = new FakeStem("Fake QE Booster", "QE1008-W Set", "Fake QE Booster"), DeviceConstructor = FakeQEBuilder.DeviceConstructor, ClientConstructor = FakeQEBuilder.ClientConstructor, GuiConstructor = FakeQEBuilder.GuiConstructor, HeaderConstructor = FakeQEBuilder.HeaderConstructor}, FakeQEBuilder.DeviceModelID));

		public DeviceListItemViewModelBase OfflineQE2008W
		{
			get
			{
				// The trailing bytes serve as the fake advertisement payload.
				FakeStem stem = new FakeStem("Fake QE2008-W", "QE2008-W System", "Fake QE2008-W", Encoding.ASCII.GetBytes("FakeQE2Net"));
				MultiDeviceConstructorArgs args = new MultiDeviceConstructorArgs() { Stem = stem, DeviceConstructor = FakeQE2Builder.DeviceConstructor, NetworkClientConstructor = FakeQE2Builder.ClientConstructor, NetworkGuiConstructor = FakeQE2Builder.GuiConstructor, NetworkMenuHeaderConstructor = FakeQE2Builder.HeaderConstructor, StandAloneClientConstructor = FakeQEBuilder.ClientConstructor, StandAloneMenuHeaderConstructor = FakeQEBuilder.HeaderConstructor, StandAloneGuiConstructor = FakeQEBuilder.GuiConstructor
				};
				// Stand-alone view models are created with the "QE2" identifier.
				args.StandAloneDeviceViewModelConstructor = deviceConstructorArgs => new DeviceViewModel(deviceConstructorArgs, "QE2");
				// ParseBinaryInfo takes the first 10 bytes as GroupKey; "FakeQE2Net" is 10
				// characters, so the whole payload becomes the key. BelongsToANetwork is true, so
				// this item never triggers the unassigned-device dialog.
				MultiDeviceViewModelBase ModelInstance = new MultiDeviceViewModelBase(args, FakeQE2Builder.DeviceModelID) { BelongsToANetwork = true, MaxAmountOfDevices = 8, AdditionalInfo = new AdvertisementInfo(stem) { ParseBinaryInfo = binary => new Dictionary<string, object>() { { "GroupKey", Encoding.ASCII.GetString(binary.Take(10).ToArray()) } } }, NetworkDevicesCount = 8 };
				ModelInstance.Name.Value = "QE2008-W Set";
				return new DeviceListItemViewModelBase(ModelInstance);
			}
		}

		/// <summary>
		/// Null-conditional wrapper around ScanCommand.
		/// </summary>
		private void OnScanCommand()
		{
			ScanCommand?.Execute(null);
		}
	}
}
