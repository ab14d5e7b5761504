/*
 * Wraps one device view model as a list entry with a toggle command that connects or disconnects
 * it. Activation makes it the app's last active device, loads and opens its menu, listens for the
 * device's property changes and starts it up. A failed start-up, or a later report that the device
 * is really offline, leads to deactivation: shutdown, unsubscribing and clearing the menu. State
 * moves from Inactive through Activating to Active and back through Deactivating. The toggle is
 * disabled during both transitional states and whenever ButtonIsEnabled is false.
 */
using System;
using System.Threading.Tasks;
using Quavatia.Models;
using Xamarin.Forms;

namespace Quavatia.ViewModels
{
  public class DeviceListItemViewModelBase : ViewModelBase
  {
    public DeviceListItemViewModelBase(IDeviceViewModel deviceModel)
    {
      DeviceModel = deviceModel;

      ConnectionToggleCommand = new Command(
        async () =>
        {
          // Only Inactive and Active trigger an action. Transitional states do nothing, and the
          // command is disabled in them anyway.
          if (State == ActivityState.Inactive) { await ActivateAsync(); }
          else if (State == ActivityState.Active) { await DeactivateAsync(); }
        },
        () => ToggleCanExecute);
    }

    public IDeviceViewModel DeviceModel { get; private set; }

    public string Key => DeviceModel.Key;

    public IStorageModel<string> Name => DeviceModel.Name;

    public Command ConnectionToggleCommand { get; private set; }

    /// <summary>
    /// Returns a popup only for multi-device models, otherwise null.
    /// </summary>
    public View DeviceItemPopup => (DeviceModel as IMultiDeviceViewModel)?.DeviceListPopup;

    bool ToggleCanExecute => ButtonIsEnabled && !IsBusy;

    bool IsBusy => State == ActivityState.Activating || State == ActivityState.Deactivating;

    ActivityState _State = ActivityState.Inactive;
    /// <summary>
    /// Each change re-evaluates the toggle command, which disables it during Activating and
    /// Deactivating.
    /// </summary>
    public ActivityState State
    {
      get => _State;
      set
      {
        if (value == _State) { return; }

        _State = value;

        OnPropertyChanged(nameof(State));
        ConnectionToggleCommand.ChangeCanExecute();
      }
    }

    bool _IsVisible = true;
    public bool IsVisible
    {
      get => _IsVisible;
      set
      {
        if (value == _IsVisible) { return; }

        _IsVisible = value;

        OnPropertyChanged(nameof(IsVisible));
      }
    }

    bool _ButtonIsEnabled = true;
    public bool ButtonIsEnabled
    {
      get => _ButtonIsEnabled;
      set
      {
        if (value == _ButtonIsEnabled) { return; }

        _ButtonIsEnabled = value;

        OnPropertyChanged(nameof(ButtonIsEnabled));
        ConnectionToggleCommand.ChangeCanExecute();
      }
    }

    bool _IsSelected = false;
    public bool IsSelected
    {
      get
      {
        return _IsSelected;
      }
      set
      {
        if (value == _IsSelected) { return; }

        _IsSelected = value;

        OnPropertyChanged(nameof(IsSelected));
      }
    }

    /// <summary>
    /// Subscribes before start-up, so offline reports raised during start-up are handled. A failed
    /// start goes through DeactivateAsync, which removes the subscription again.
    /// </summary>
    public virtual async Task ActivateAsync()
    {
      State = ActivityState.Activating;
      App.AppModel.LastActiveDevice = DeviceModel;
      App.AppModel.LoadMenu(DeviceModel);
      App.AppModel.MenuIsOpen = true;

      DeviceModel.PropertyChanged += OnDeviceModelChanged;

      if (await DeviceModel.StartUpAsync()) { State = ActivityState.Active; }
      else { await DeactivateAsync(); }
    }

    public virtual async Task DeactivateAsync()
    {
      State = ActivityState.Deactivating;
      await DeviceModel.ShutDownAsync();
      DeviceModel.PropertyChanged -= OnDeviceModelChanged;
      App.AppModel.LoadMenu(null);
      App.AppModel.LastActiveDevice = null;
      State = ActivityState.Inactive;
    }

    /// <summary>
    /// When IsOnline changes and the device is really offline, this deactivates on the main thread
    /// and then reopens the menu. It does nothing if a deactivation is already in progress.
    /// </summary>
    void OnDeviceModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("IsOnline"))
      {
        if (DeviceModel.IsReallyOffline && State != ActivityState.Deactivating)
        {
          Device.BeginInvokeOnMainThread(async () =>
          {
            await DeactivateAsync();
            App.AppModel.MenuIsOpen = true;
          });
        }
      }
    }
  }
}
