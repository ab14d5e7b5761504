/*
 * Extends the device view model with grouping: a multi-device can hold a stand-alone device, other
 * multi-devices of its network and externally discovered ones, exposes observable lists of them,
 * and can add a device or join a network by ID and name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
	public interface IMultiDeviceViewModel : IDeviceViewModel
	{
		IDeviceViewModel StandaloneDevice { get; }
		IList<IMultiDeviceViewModel> NetworkMultiDevices { get; }
		ObservableCollection<IDeviceViewModel> StandaloneDevicesList { get; }
		ObservableCollection<IMultiDeviceViewModel> ExternalDiscoveredMultiDevices { get; }
		string GroupKey { get; }
		bool BelongsToANetwork { get; set; }
		bool HasStandAloneUI { get; set; }
		View DeviceListPopup { get; }

		void AddDevice(IMultiDeviceViewModel deviceItem);
		Task<bool> JoinNetworkAs(string networkID, string name);
	}
}
