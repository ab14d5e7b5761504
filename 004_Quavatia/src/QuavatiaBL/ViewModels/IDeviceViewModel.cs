/*
 * Contract of a device view model that views bind to: its key, name and model, its stem, client
 * and advertisement data, the menu views it supplies, async start-up and shut-down calls and a
 * Disconnected event, with property change notification for bindings.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DalroVex;
using Quavatia.CustomControls;
using Quavatia.Models.Devices;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
	public interface IDeviceViewModel : INotifyPropertyChanged
	{
		string Key { get; }
		IStorageModel<string> Name { get; }
		string Model { get; set; }
		IDeviceStem Stem { get; }
		AdvertisementInfo AdditionalInfo { get; set; }
		IDeviceClient DeviceClient { get; }
		View MenuHeaderView { get; }
		MenuItemStack MenuView { get; }
		bool IsReallyOffline { get; }

		event EventHandler Disconnected;

		void UpdateDeviceStem(IDeviceStem stem);
		Task<bool> StartUpAsync();
		Task ShutDownAsync();
	}
}
