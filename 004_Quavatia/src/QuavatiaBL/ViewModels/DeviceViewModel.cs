/*
 * Wraps one discovered device for the UI. It keeps the advertised stem and a stored name, and
 * builds the device, its client, the header view and the menu view lazily from constructor
 * delegates supplied at creation. Each lazy piece builds on the one before: the client is made
 * from Device and the menu from DeviceClient. StartUpAsync subscribes to connection status changes
 * before starting the client, and ShutDownAsync stops the client, unsubscribes and raises
 * Disconnected. Status changes drive IsOnline, which in turn sets ShowBatteryStatus.
 */
using DalroVex;
using Quavatia.Models;
using Quavatia.Models.Devices;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Quavatia.DeviceFactory;
using Quavatia.ViewModels;
using Quavatia.CustomControls;

namespace Quavatia
{
	public class DeviceViewModel : ViewModelBase, IDeviceViewModel
	{
		DeviceFactory.MenuHeaderConstructor _MenuHeaderConstructor;
		DeviceFactory.UIConstructor _GuiConstructor;
		IDevice _Device;
		IDeviceClient _DeviceClient;
		View _MenuHeaderView;
		MenuItemStack _MenuView;

		public StorageModelAsync<string> NameAsync { get; } = new StorageModelAsync<string>();

		/// <summary>
		/// The stem's name is written into NameAsync, the same object the client later receives as
		/// DeviceName.
		/// </summary>
		public DeviceViewModel(DeviceConstructorArgs constructorArgs, string model)
		{
			Stem = constructorArgs.Stem;
			Name.Value = Stem.Name;
			DeviceConstructor = constructorArgs.DeviceConstructor;
			ClientConstructor = constructorArgs.ClientConstructor;
			MenuHeaderConstructor = constructorArgs.HeaderConstructor;
			GuiConstructor = constructorArgs.GuiConstructor;
			Model = model;
		}

		public string Model { get; set; }

		public IDeviceStem Stem { get; set; }

		/// <summary>
		/// Compares by reference; for a new stem it refreshes AdditionalInfo and notifies bindings
		/// of AdditionalInfo, Key and Stem, since Key is read from Stem.
		/// </summary>
		public void UpdateDeviceStem(IDeviceStem stem)
		{
			if (stem != Stem)
			{
				Stem = stem;
				AdditionalInfo?.Update(stem);
				OnPropertyChanged("AdditionalInfo");
				OnPropertyChanged("Key");
				OnPropertyChanged("Stem");
			}
		}

		public AdvertisementInfo AdditionalInfo { get; set; }

		public ComImplConstructor DeviceConstructor { get; set; }
		public DeviceClientConstructor ClientConstructor { get; set; }
		/// <summary>
		/// Replacing either UI constructor drops the cached client and menu so both are rebuilt on
		/// next access; the cached Device and header view are kept.
		/// </summary>
		public MenuHeaderConstructor MenuHeaderConstructor { get => _MenuHeaderConstructor; set { _MenuHeaderConstructor = value; _DeviceClient = null; _MenuView = null; } }
		public UIConstructor GuiConstructor { get => _GuiConstructor; set { _GuiConstructor = value; _DeviceClient = null; _MenuView = null; } }
		public string Key => Stem.Key;
		public IStorageModel<string> Name => NameAsync;
		public IDevice Device
		{
			get
			{
				if (_Device == null) _Device = DeviceConstructor(Stem);
				return _Device;
			}
		}
		public IDeviceClient DeviceClient
		{
			get
			{
				if (_DeviceClient == null)
				{
					// Reading DeviceClient forces Device to be built first; the client shares
					// NameAsync, so renames made here reach it.
					_DeviceClient = ClientConstructor(Device);
					_DeviceClient.DeviceName = NameAsync;
				}
				return _DeviceClient;
			}
		}
		public View MenuHeaderView
		{
			get
			{
				if (_MenuHeaderView == null)
				{
					_MenuHeaderView = MenuHeaderConstructor();
					// The header binds to this view model, so its bindings follow the property
					// notifications raised here.
					_MenuHeaderView.BindingContext = this;
				}
				return _MenuHeaderView;
			}
		}
		public MenuItemStack MenuView
		{
			get
			{
				if (_MenuView == null) _MenuView = GuiConstructor(DeviceClient);
				return _MenuView;
			}
		}
		public BatteryViewModel BatteryViewModel => (DeviceClient as DeviceClientBase)?.BatteryViewModel;
		public ConnectionStatus ConnectionStatus => DeviceClient?.Connection.Status ?? ConnectionStatus.Unreachable;

		/// <summary>
		/// Reports offline only when the device is neither online nor loading firmware.
		/// </summary>
		public bool IsReallyOffline
		{
			get
			{
				if (DeviceClient == null) return false;
				return !IsOnline && !IsLoadingFirmware;
			}
		}
		public bool IsLoadingFirmware => DeviceClient.IsLoadingFirmware;

		public event EventHandler Disconnected;
		protected void OnDeviceDisconnected()
		{
			Disconnected?.Invoke(this, EventArgs.Empty);
		}

		public virtual async Task<bool> StartUpAsync()
		{
			DeviceClient.Connection.StatusChanged += Connection_StatusChanged;
			return await DeviceClient.StartAsync();
		}

		public virtual async Task ShutDownAsync()
		{
			await DeviceClient.StopAsync();
			DeviceClient.Connection.StatusChanged -= Connection_StatusChanged;
			OnDeviceDisconnected();
		}

		bool _IsOnline = false;
		private void Connection_StatusChanged(object sender, EventArgs e)
		{
			// Ignored while firmware loads; Connected sets IsOnline, Unreachable clears it, and
			// any other status leaves it unchanged.
			if (!IsLoadingFirmware)
			{
				OnPropertyChanged("ConnectionStatus");
				if (DeviceClient.Connection.Status == ConnectionStatus.Connected) IsOnline = true;
				else if (DeviceClient.Connection.Status == ConnectionStatus.Unreachable) IsOnline = false;
			}
		}
		public bool IsOnline
		{
			get => _IsOnline;
			set
			{
				if (value != _IsOnline)
				{
					_IsOnline = value;
					// The battery is shown only while online and only when the client is a
					// DeviceClientBase that has a battery view model.
					ShowBatteryStatus = BatteryViewModel != null && IsOnline;
					OnPropertyChanged("IsOnline");
				}
			}
		}
		bool _ShowBatteryStatus = false;
		public bool ShowBatteryStatus
		{
			get => _ShowBatteryStatus;
			protected set
			{
				if (value != _ShowBatteryStatus)
				{
					_ShowBatteryStatus = value;
					OnPropertyChanged("ShowBatteryStatus");
				}
			}
		}
	}
}
