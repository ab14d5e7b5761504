/*
 * Represents a device that can also act as the hub of a network of devices. It holds itself and
 * every added member as IMultiDeviceViewModel entries, with their standalone view models kept in a
 * parallel observable list. Its own device, client and views are built lazily from the network
 * constructors in the constructor arguments, while the standalone view model comes from a separate
 * constructor. Stem, and through it Device, comes from whichever standalone view model
 * GetConnectingDevice picks. StartUpAsync hands the client the members' clients ordered by name,
 * starts it and then takes the connected sensor count; members can only be added while offline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalroVex;
using Quavatia.CustomControls;
using Quavatia.Models;
using Quavatia.Models.Devices;
using Quavatia.ViewModels;
using Xamarin.Forms;
using static Quavatia.DeviceFactory;

namespace Quavatia {
    public class MultiDeviceViewModelBase : ViewModelBase, IMultiDeviceViewModel {
        /// <summary>
        /// Kept so the standalone view model can be built from the same arguments on first access.
        /// </summary>
        MultiDeviceConstructorArgs DeviceConstructorArgs;
        IDeviceViewModel _StandaloneDevice;
        AdvertisementInfo _AdditionalInfo;
        IDevice _Device;
        IDeviceClient _DeviceClient;
        View _MenuHeaderView;
        MenuItemStack _MenuView;

        /// <summary>
        /// Filled in step with StandaloneDevicesList by AddDevice; this instance is the first entry
        /// in both.
        /// </summary>
        public IList<IMultiDeviceViewModel> NetworkMultiDevices { get; } = new List<IMultiDeviceViewModel>();
        public ObservableCollection<IDeviceViewModel> StandaloneDevicesList { get; } = new ObservableCollection<IDeviceViewModel> ();
        public ObservableCollection<IMultiDeviceViewModel> ExternalDiscoveredMultiDevices { get; } = new ObservableCollection<IMultiDeviceViewModel> ();

        public int MaxAmountOfDevices { get; set; } = -1;
        public StorageModelAsync<string> NameAsync { get; } = new StorageModelAsync<string>();

        /// <summary>
        /// AddDevice reads StandaloneDevice, so the standalone constructor has to be assigned
        /// before the AddDevice call at the end; NetworkDevicesCount starts at 1 as a result.
        /// </summary>
        public MultiDeviceViewModelBase (MultiDeviceConstructorArgs deviceConstructorArgs, string model) {
            DeviceConstructorArgs = deviceConstructorArgs;
            DeviceConstructor = deviceConstructorArgs.DeviceConstructor;
            ClientConstructor = deviceConstructorArgs.NetworkClientConstructor;
            MenuHeaderConstructor = deviceConstructorArgs.NetworkMenuHeaderConstructor;
            GuiConstructor = deviceConstructorArgs.NetworkGuiConstructor;
            StandAloneDeviceViewModelConstructor = deviceConstructorArgs.StandAloneDeviceViewModelConstructor;
            Model = model;
            // This vm is already a standalone device of its own, AND a multidevice overall
            AddDevice (this);
        }

        public string Model { get; set; }
        /// <summary>
        /// Built once from the stored constructor arguments on first access and then cached.
        /// </summary>
        public IDeviceViewModel StandaloneDevice => _StandaloneDevice ?? (_StandaloneDevice = StandAloneDeviceViewModelConstructor (DeviceConstructorArgs));
        public bool BelongsToANetwork { get; set; } = false;
        public bool HasStandAloneUI { get; set; } = false;
        /// <summary>
        /// Null when GetConnectingDevice is unset or returns null.
        /// </summary>
        public IDeviceStem Stem => ConnectingDevice?.Stem;

        public IDeviceViewModel ConnectingDevice {
            get => GetConnectingDevice?.Invoke (StandaloneDevicesList);
        }

        /// <summary>
        /// Receives the standalone list and picks the member whose stem is used to build Device.
        /// </summary>
        public Func<IList<IDeviceViewModel>, IDeviceViewModel> GetConnectingDevice { get; set; }

        /// <summary>
        /// Calls made while online are skipped without notice, and nothing checks for duplicates,
        /// so adding one item twice lists and counts it twice. Each member's Disconnected is
        /// re-raised as this view model's Disconnected.
        /// </summary>
        public void AddDevice (IMultiDeviceViewModel deviceItem) {
            if (IsOnline == false) // Only allow the adding of new devices BEFORE the multidevice client is connected
            {
                NetworkMultiDevices.Add (deviceItem);
                StandaloneDevicesList.Add (deviceItem.StandaloneDevice);
                NetworkDevicesCount++;
                deviceItem.StandaloneDevice.Disconnected += OnDeviceDisconnected;
            }
        }

        public virtual async Task<bool> JoinNetworkAs (string networkID, string name) {
            // Resolves to false when the standalone client does not implement INetworkCapable.
            return await ((StandaloneDevice.DeviceClient as INetworkCapable)?.JoinNetwork (networkID, name) ?? Task.FromResult (false));
        }

        /// <summary>
        /// Has no equality check: the stem is always passed on to the standalone view model and
        /// AdditionalInfo is always notified.
        /// </summary>
        public void UpdateDeviceStem (IDeviceStem stem) {
            AdditionalInfo?.Update (stem);

            StandaloneDevice.UpdateDeviceStem (stem);

            OnPropertyChanged ("AdditionalInfo");
        }
        public AdvertisementInfo AdditionalInfo {
            get => _AdditionalInfo;
            set {
                if (value != _AdditionalInfo) {
                    _AdditionalInfo = value;
                    OnPropertyChanged ("AdditionalInfo");
                }
            }
        }

        public ComImplConstructor DeviceConstructor { get; set; }
        public DeviceClientConstructor ClientConstructor { get; set; }
        public MenuHeaderConstructor MenuHeaderConstructor { get; set; }
        public UIConstructor GuiConstructor { get; set; }
        public VMConstructor StandAloneDeviceViewModelConstructor { get; set; }
        /// <summary>
        /// Null when AdditionalInfo is null or the stored entry is not a string.
        /// </summary>
        public string GroupKey => AdditionalInfo?.Info["GroupKey"] as string;
        public string Key => StandaloneDevice.Key;

        /// <summary>
        /// Shows the standalone device's name until BelongsToANetwork is set, then the network name
        /// that the network client also receives.
        /// </summary>
        public IStorageModel<string> Name => BelongsToANetwork == false ? StandaloneDevice.Name : NameAsync;

        public IDevice Device {
            get {
                // Built once from the connecting device's stem at first access; a later change of
                // connecting device does not rebuild it.
                if (_Device == null) _Device = DeviceConstructor (Stem);
                return _Device;
            }
        }


        /// <summary>
        /// The network client gets NameAsync as its device name, not the standalone device's name.
        /// </summary>
        public IDeviceClient DeviceClient {
            get {
                if (_DeviceClient == null) {
                    _DeviceClient = ClientConstructor (Device);
                    _DeviceClient.DeviceName = NameAsync;
                }
                return _DeviceClient;
            }
        }

        public View MenuHeaderView {
            get {
                if (_MenuHeaderView == null) {
                    _MenuHeaderView = MenuHeaderConstructor ();
                    // The header binds to this view model, so it follows notifications such as
                    // NetworkConnectionStatus and NetworkDevicesCount.
                    _MenuHeaderView.BindingContext = this;
                }
                return _MenuHeaderView;
            }
        }
        public MenuItemStack MenuView {
            get {
                if (_MenuView == null) _MenuView = GuiConstructor (DeviceClient);
                return _MenuView;
            }
        }
        public virtual View DeviceListPopup => null;

        public BatteryViewModel BatteryViewModel => (DeviceClient as DeviceClientBase)?.BatteryViewModel;
        public ConnectionStatus ConnectionStatus => DeviceClient?.Connection.Status ?? ConnectionStatus.Unreachable;
        /// <summary>
        /// The client from ClientConstructor is expected to implement IMultiDeviceClient, since
        /// this property and StartUpAsync cast it directly.
        /// </summary>
        public NetworkConnectionStatus NetworkConnectionStatus => ((IMultiDeviceClient)DeviceClient)?.NetworkConnection.Status ?? NetworkConnectionStatus.Offline;

        public bool IsReallyOffline {
            get {
                if (DeviceClient == null) return false;
                return !IsOnline && !IsLoadingFirmware;
            }
        }
        public bool IsLoadingFirmware => DeviceClient.IsLoadingFirmware;

        public event EventHandler Disconnected;
        void OnDeviceDisconnected (object sender = null, EventArgs args = null) {
            Disconnected?.Invoke (this, EventArgs.Empty);
        }

        /// <summary>
        /// Both status handlers are attached before the client starts, so no status change during
        /// startup is missed.
        /// </summary>
        public virtual async Task<bool> StartUpAsync () {
            DeviceClient.Connection.StatusChanged += Connection_StatusChanged;
            ((IMultiDeviceClient)DeviceClient).NetworkConnection.StatusChanged += NetworkConnection_StatusChanged;

            // Add all the standalone devices, to see if they can connect to the multidevice client, even
            // if they did not know about it at the time of their own creation
            StandaloneDevicesList.CollectionChanged += OnStandaloneDevicesListCollectionChanged;
            ((IMultiDeviceClient)DeviceClient).StandaloneDevicesClients = StandaloneDevicesList.OrderBy((sd) => sd.Name.Value).Select ((device) => device.DeviceClient).ToList ();

            // On success the count is replaced by the client's ConnectedSensors, which can differ
            // from the number of members added.
            bool startOK = await DeviceClient.StartAsync ();
            if (startOK) NetworkDevicesCount = (DeviceClient as IMultiDeviceClient).ConnectedSensors;

            // Resulting connections ... disabled until after the network connection is made
            StandaloneDevicesList.CollectionChanged -= OnStandaloneDevicesListCollectionChanged;

            return startOK;
        }

        /// <summary>
        /// Rebuilds the whole client list ordered by each member's current name; reading a member's
        /// DeviceClient builds that client if it does not exist yet.
        /// </summary>
        void OnStandaloneDevicesListCollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            ((IMultiDeviceClient)DeviceClient).StandaloneDevicesClients = StandaloneDevicesList.OrderBy ((sd) => sd.Name.Value).Select ((device) => device.DeviceClient).ToList ();
        }

        /// <summary>
        /// Undoes the subscriptions made by StartUpAsync after the client has stopped, then raises
        /// Disconnected.
        /// </summary>
        public virtual async Task ShutDownAsync () {
            await DeviceClient.StopAsync ();
            DeviceClient.Connection.StatusChanged -= Connection_StatusChanged;
            ((IMultiDeviceClient)DeviceClient).NetworkConnection.StatusChanged -= NetworkConnection_StatusChanged;

            OnDeviceDisconnected ();
        }

        bool _IsOnline = false;
        /// <summary>
        /// Connected sets IsOnline and Unreachable clears it; any other status keeps the previous
        /// value.
        /// </summary>
        void Connection_StatusChanged (object sender, EventArgs e) {
            if (!IsLoadingFirmware) // don't bother if the firmware is loading
            {
                OnPropertyChanged ("ConnectionStatus");

                if (DeviceClient.Connection.Status == ConnectionStatus.Connected) IsOnline = true;
                else if (DeviceClient.Connection.Status == ConnectionStatus.Unreachable) IsOnline = false;
            }
        }

        void NetworkConnection_StatusChanged (object sender, EventArgs e) {
            OnPropertyChanged ("NetworkConnectionStatus");
        }
        void OnIsLoadingFirmwareChanged (object sender, EventArgs e) {
            OnPropertyChanged ("IsOnline");
        }

        /// <summary>
        /// Once true, AddDevice stops accepting members; unlike the single-device view model, this
        /// setter does not touch battery visibility.
        /// </summary>
        public bool IsOnline {
            get => _IsOnline;
            set {
                if (value != _IsOnline) {
                    _IsOnline = value;
                    OnPropertyChanged ("IsOnline");
                }
            }
        }

        int _NetworkDevicesCount = 0;
        /// <summary>
        /// Counts AddDevice calls until a successful start overwrites it with the client's count.
        /// </summary>
        public int NetworkDevicesCount {
            get => _NetworkDevicesCount;
            set {
                if (value != _NetworkDevicesCount) {
                    _NetworkDevicesCount = value;
                    OnPropertyChanged ("NetworkDevicesCount");
                }
            }
        }
    }
}
