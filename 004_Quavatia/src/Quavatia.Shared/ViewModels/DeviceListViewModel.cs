/*
 * Keeps the observable list of device entries and tracks which entry is selected. AddDevice runs
 * off the caller's thread under a lock and takes one of three paths. It reuses the entry with the
 * same key, attaches a networked multi-device to a visible group master with the same model and
 * group key, or creates a new entry while cross-linking multi-devices discovered alongside each
 * other. New entries reach DisplayItems through the caller's synchronization context. Selection
 * reverts whenever another device is not inactive, and InitializeList prunes entries that are
 * inactive or deactivating.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quavatia.Models;

namespace Quavatia.ViewModels
{
  public class DeviceListViewModel : ViewModelBase
  {
    /// <summary>
    /// Walks backwards so RemoveAt doesn't shift unvisited items. Removed entries also lose the
    /// selection and the Disconnected handler.
    /// </summary>
    protected void InitializeList()
    {
      for (int i = DisplayItems.Count - 1; i >= 0; i--)
      {
        if (DisplayItems[i].State == ActivityState.Inactive || DisplayItems[i].State == ActivityState.Deactivating)
        {
          if (SelectedItem == DisplayItems[i]) { SelectedItem = null; }

          DisplayItems[i].DeviceModel.Disconnected -= OnDeviceDisconnected;
          DisplayItems.RemoveAt(i);
        }
      }
    }

    public ObservableCollection<DeviceListItemViewModelBase> DisplayItems { get; set; } = new ObservableCollection<DeviceListItemViewModelBase>();

    DeviceListItemViewModelBase _SelectedItem;
    /// <summary>
    /// A new selection's button is enabled only if the previous item was none or Inactive.
    /// Otherwise the selection reverts to the previous item after 100 ms. For example, tapping
    /// another device while one is Active snaps back.
    /// </summary>
    public DeviceListItemViewModelBase SelectedItem
    {
      get
      {
        return _SelectedItem;
      }
      set
      {
        if (value == SelectedItem) { return; }

        DeviceListItemViewModelBase lastItem = _SelectedItem;
        if (lastItem != null) { lastItem.IsSelected = false; }

        _SelectedItem = value;
        OnPropertyChanged(nameof(SelectedItem));

        if (_SelectedItem != null)
        {
          _SelectedItem.IsSelected = true;
          _SelectedItem.ButtonIsEnabled = IsNullOrInactive(lastItem);
          if (!_SelectedItem.ButtonIsEnabled) { ReselectAsync(lastItem); }
        }
      }
    }

    /// <summary>
    /// Not awaited by the setter. After the delay it assigns the previous item, which passes
    /// through the SelectedItem setter again.
    /// </summary>
    public async void ReselectAsync(DeviceListItemViewModelBase last)
    {
      await Task.Delay(100);
      SelectedItem = last;
    }

    protected bool IsNullOrInactive(DeviceListItemViewModelBase item) => item == null || item.State == ActivityState.Inactive;

    public DeviceListItemViewModelBase LastActiveItem { get; protected set; }

    /// <summary>
    /// Iterates a copy of DisplayItems, so changes to the collection during the loop don't affect
    /// the enumeration.
    /// </summary>
    protected DeviceListItemViewModelBase GetDisplayItem(string key)
    {
      foreach (DeviceListItemViewModelBase listItem in DisplayItems.ToList())
      {
        if (listItem.Key.Equals(key)) { return listItem; }
      }

      return null;
    }

    /// <summary>
    /// Returns the first visible multi-device entry with the same model and group key. Returns null
    /// when either argument is null.
    /// </summary>
    protected DeviceListItemViewModelBase GetGroupDisplayItem(string groupKey, string model)
    {
      if (groupKey != null && model != null)
      {
        foreach (DeviceListItemViewModelBase listItem in DisplayItems.ToList())
        {
          if (listItem.IsVisible && listItem.DeviceModel is IMultiDeviceViewModel device
              && device.Model == model && device.GroupKey.Equals(groupKey))
          {
            return listItem;
          }
        }
      }

      return null;
    }

    public async Task<DeviceListItemViewModelBase> AddDevice(IDeviceViewModel deviceViewModel)
    {
      DeviceListItemViewModelBase listItem = null;
      // Captured before Task.Run, because inside the task Current would not be the caller's
      // context.
      SynchronizationContext uiContext = SynchronizationContext.Current;
      await Task.Run(() =>
      {
        lock (_lockingObject)
        {
          DeviceListItemViewModelBase deviceItem = GetDisplayItem(deviceViewModel.Key);

          if (deviceItem == null)
          {
            IMultiDeviceViewModel asMultiDeviceViewModel = deviceViewModel as IMultiDeviceViewModel;
            DeviceListItemViewModelBase displayGroupMaster = GetGroupDisplayItem(asMultiDeviceViewModel?.GroupKey, asMultiDeviceViewModel?.Model);
            // A device with no group master, or a multi-device outside a network, gets its own
            // entry.
            if (displayGroupMaster == null || (asMultiDeviceViewModel?.BelongsToANetwork == false))
            {
              // Links the new multi-device with every displayed multi-device in both directions,
              // skipping any key already listed.
              foreach (DeviceListItemViewModelBase displayedItem in DisplayItems.ToList())
              {
                IMultiDeviceViewModel displayedMultiDevice = displayedItem.DeviceModel as IMultiDeviceViewModel;
                if (asMultiDeviceViewModel != null && displayedMultiDevice != null)
                {
                  if (!displayedMultiDevice.ExternalDiscoveredMultiDevices.Any(multi => asMultiDeviceViewModel.Key == multi.Key))
                  {
                    displayedMultiDevice.ExternalDiscoveredMultiDevices.Add(asMultiDeviceViewModel);
                  }
                  if (!asMultiDeviceViewModel.ExternalDiscoveredMultiDevices.Any(multi => displayedMultiDevice.Key == multi.Key))
                  {
                    asMultiDeviceViewModel.ExternalDiscoveredMultiDevices.Add(displayedMultiDevice);
                  }
                }
              }

              // Networked or plain devices get a visible entry and a Disconnected handler. A
              // multi-device outside a network gets a hidden entry and no handler.
              if (asMultiDeviceViewModel == null || asMultiDeviceViewModel.BelongsToANetwork)
              {
                deviceViewModel.Disconnected += OnDeviceDisconnected;
                listItem = new DeviceListItemViewModelBase(deviceViewModel);
                AddDisplayItem(uiContext, listItem);
              }
              else if(!asMultiDeviceViewModel.BelongsToANetwork)
              {
                listItem = new DeviceListItemViewModelBase(deviceViewModel) { IsVisible = false };
                AddDisplayItem(uiContext, listItem);
              }
            }
            else
            {
              // A networked device joining an existing group is added to the master's network
              // list. If a member with the same standalone key already exists, only that member's
              // stem is updated. Either way the master entry is returned.
              IMultiDeviceViewModel displayGroupMasterAsMulti = displayGroupMaster.DeviceModel as IMultiDeviceViewModel;
              if (displayGroupMasterAsMulti != null)
              {
                IMultiDeviceViewModel networkDevice = displayGroupMasterAsMulti.NetworkMultiDevices.ToList().FirstOrDefault(dev => dev.StandaloneDevice.Key.Equals(asMultiDeviceViewModel.StandaloneDevice.Key));
                if (networkDevice == null)
                {
                  displayGroupMasterAsMulti.AddDevice(asMultiDeviceViewModel);
                }
                else
                {
                  networkDevice.UpdateDeviceStem(deviceViewModel.Stem);
                }
              }

              listItem = displayGroupMaster;
            }
          }
          else
          {
            // Known key: the existing entry is reused and its stem refreshed.
            listItem = deviceItem;
            listItem.DeviceModel.UpdateDeviceStem(deviceViewModel.Stem);
          }
        }
      });

      return listItem;
    }

    /// <summary>
    /// Send runs the add synchronously on the captured context, so the entry is in DisplayItems
    /// before the lock is released. Without a context the entry is added directly on the current
    /// thread.
    /// </summary>
    private void AddDisplayItem(SynchronizationContext context, DeviceListItemViewModelBase item)
    {
      if (context == null) { DisplayItems.Add(item); }
      else { context.Send(_ => DisplayItems.Add(item), null); }
    }

    /// <summary>
    /// Forwards a device's Disconnected event to OnDeviceDisconnectedAction. Virtual, so subclasses
    /// can override it.
    /// </summary>
    protected virtual void OnDeviceDisconnected(object sender, EventArgs e)
    {
      OnDeviceDisconnectedAction?.Invoke();
    }

    public Action OnDeviceDisconnectedAction { get; set; }
    /// <summary>
    /// Lock held by AddDevice, so concurrent calls with the same key cannot both add an entry.
    /// </summary>
    object _lockingObject = new object();
  }
}
