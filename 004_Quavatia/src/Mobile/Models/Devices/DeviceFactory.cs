/*
 * Turns raw device discoveries into device view models and runs the scans that produce those
 * discoveries. A DeviceFactory subscribes to its filter's DiscoveredDevice event. On each found
 * stem it bundles its constructor delegates into a DeviceConstructorArgs. It hands that bundle to
 * DeviceVMConstructor and raises its own DiscoveredDevice event with the result.
 * MultiDeviceFactory carries a second, stand-alone set of delegates alongside the network set.
 * DeviceScanner gathers the filters of all registered factories and passes them to the BLE scan
 * and, if present, the serial scan.
 */
using DalroVex;
using Quavatia.CustomControls;
using Quavatia.Models.Devices;
using Quavatia.ViewModels;
using System;
using System.Collections.Generic;
using static Quavatia.DeviceFactory;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Quavatia
{
    /// <summary>
    /// Carries the discovered stem and the factory's delegates into a view-model constructor, so
    /// the view model can build its own client, menu and header later.
    /// </summary>
    public class DeviceConstructorArgs
    {
        public IDeviceStem Stem { get; set; }
        public ComImplConstructor DeviceConstructor { get; set; }
        public DeviceClientConstructor ClientConstructor { get; set; }
        public UIConstructor GuiConstructor { get; set; }
        public MenuHeaderConstructor HeaderConstructor { get; set; }
    }

    public class DeviceFactory
    {
        public delegate View MenuHeaderConstructor();
        public delegate MenuItemStack UIConstructor(IDeviceClient client);
        public delegate IDeviceClient DeviceClientConstructor(IDevice device);

        DeviceFilterBase _Filter = null;

        public MenuHeaderConstructor DeviceMenuHeaderConstructor { get; set; }
        public UIConstructor GuiConstructor { get; set; }
        public DeviceClientConstructor ClientConstructor { get; set; }
        public ComImplConstructor ComDeviceConstructor { get; set; }

        public delegate IDeviceViewModel VMConstructor(DeviceConstructorArgs args);
        public VMConstructor DeviceVMConstructor { get; set; }


        /// <summary>
        /// Moving the handler in the setter means only the current filter feeds this factory;
        /// assigning null detaches it.
        /// </summary>
        public DeviceFilterBase Filter
        {
            get => _Filter;
            set
            {
                if (_Filter != null)
                    _Filter.DiscoveredDevice -= OnFoundDevice;
                _Filter = value;
                if (_Filter != null)
                    _Filter.DiscoveredDevice += OnFoundDevice;
            }
        }

        protected void OnFoundDevice(object sender, DeviceStemArgs e) => OnFoundDevice(e.Stem);

        /// <summary>
        /// Copies the delegates at discovery time, so reassigning a factory property later does not
        /// change args already handed out.
        /// </summary>
        protected virtual void OnFoundDevice(IDeviceStem stem)
        {
            DeviceConstructorArgs args = new DeviceConstructorArgs
            {
                Stem = stem,
                DeviceConstructor = ComDeviceConstructor,
                ClientConstructor = ClientConstructor,
                GuiConstructor = GuiConstructor,
                HeaderConstructor = DeviceMenuHeaderConstructor,
            };

            // If DeviceVMConstructor is unset, subscribers still get the event, with a null view
            // model.
            OnDiscoveredDevice(this, DeviceVMConstructor?.Invoke(args));
        }

        public event EventHandler<IDeviceViewModel> DiscoveredDevice;

        protected void OnDiscoveredDevice(object sender, IDeviceViewModel device)
        {
            DiscoveredDevice?.Invoke(sender, device);
        }
    }

    /// <summary>
    /// The stand-alone properties are aliases onto the base HeaderConstructor, GuiConstructor and
    /// ClientConstructor. In args built by MultiDeviceFactory, those base fields therefore hold the
    /// stand-alone delegates, while the network delegates sit in the separate Network properties.
    /// </summary>
    public class MultiDeviceConstructorArgs : DeviceConstructorArgs
    {
        public DeviceClientConstructor NetworkClientConstructor { get; set; }
        public MenuHeaderConstructor NetworkMenuHeaderConstructor { get; set; }
        public UIConstructor NetworkGuiConstructor { get; set; }


        public MenuHeaderConstructor StandAloneMenuHeaderConstructor { get => HeaderConstructor; set => HeaderConstructor = value; }
        public UIConstructor StandAloneGuiConstructor { get => GuiConstructor; set => GuiConstructor = value; }
        public DeviceClientConstructor StandAloneClientConstructor { get => ClientConstructor; set => ClientConstructor = value; }
        public VMConstructor StandAloneDeviceViewModelConstructor { get; set; }
    }

    public class MultiDeviceFactory : DeviceFactory
    {
        /// <summary>
        /// The network properties alias the base factory properties, so code that only knows
        /// DeviceFactory configures the network variant.
        /// </summary>
        public MenuHeaderConstructor NetworkMenuHeaderConstructor
        { get => DeviceMenuHeaderConstructor; set => DeviceMenuHeaderConstructor = value; }
        public UIConstructor NetworkGuiConstructor { get => GuiConstructor; set => GuiConstructor = value; }
        public DeviceClientConstructor NetworkClientConstructor { get => ClientConstructor; set => ClientConstructor = value; }
        public VMConstructor NetworkDeviceViewModelConstructor { get => DeviceVMConstructor; set => DeviceVMConstructor = value; }


        public MenuHeaderConstructor StandAloneMenuHeaderConstructor { get; set; }
        public UIConstructor StandAloneGuiConstructor { get; set; }
        public DeviceClientConstructor StandAloneClientConstructor { get; set; }
        public VMConstructor StandAloneDeviceViewModelConstructor { get; set; }

        /// <summary>
        /// Replaces the base args with the multi-device form. Only
        /// NetworkDeviceViewModelConstructor is invoked here; the stand-alone view-model
        /// constructor is only passed along for the view model to use.
        /// </summary>
        protected override void OnFoundDevice(IDeviceStem stem)
        {
            MultiDeviceConstructorArgs args = new MultiDeviceConstructorArgs
            {
                Stem = stem,
                DeviceConstructor = ComDeviceConstructor,
                NetworkMenuHeaderConstructor = NetworkMenuHeaderConstructor,
                NetworkGuiConstructor = NetworkGuiConstructor,
                NetworkClientConstructor = NetworkClientConstructor,

                StandAloneMenuHeaderConstructor = StandAloneMenuHeaderConstructor,
                StandAloneGuiConstructor = StandAloneGuiConstructor,
                StandAloneClientConstructor = StandAloneClientConstructor,
                StandAloneDeviceViewModelConstructor = StandAloneDeviceViewModelConstructor,
            };

            OnDiscoveredDevice(this, NetworkDeviceViewModelConstructor?.Invoke(args));
        }

    }

    public class DeviceScanner
    {
        public IBLEManager BLEManager { get; set; }
        public IDeviceScanner SerialScanner { get; set; }

        /// <summary>
        /// The Select is lazy, so each scanner enumerates Factories at the time it reads the
        /// filters, and a factory without a filter yields a null entry.
        /// </summary>
        private IEnumerable<DeviceFilterBase> GetFilters() => Factories.Select(e => e.Filter);

        /// <summary>
        /// Both scans are started before anything is awaited, so they run concurrently. WhenAll
        /// finishes when both are done and faults if either faults. BLEManager has no null check
        /// and must be set; SerialScanner is optional.
        /// </summary>
        public async Task Scan()
        {
            var filters = GetFilters();
            var tasks = new List<Task> { BLEManager.ScanAsync(filters) };
            if (SerialScanner != null)
                tasks.Add(SerialScanner.ScanAsync(filters));
            await Task.WhenAll(tasks);
        }

        public IList<DeviceFactory> Factories { get; } = new List<DeviceFactory>();
    }
}
