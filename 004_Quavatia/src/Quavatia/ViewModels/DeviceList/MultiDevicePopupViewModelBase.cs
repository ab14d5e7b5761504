/*
 * Popup view model that mirrors a multi-device model's standalone devices into a
 * DeviceListViewModel and marks every list item Active while the multi-device connection is
 * Connected, Inactive otherwise. The constructor fills the list and attaches handlers; later,
 * IsVisible changes attach or detach them, and those handlers keep the list and the item states in
 * step with device additions and connection changes. Tapping the curtain closes the popup only in
 * the states OnCurtainTouched allows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using DalroVex;
using Syncfusion.DataSource;

namespace Quavatia.ViewModels.DeviceList
{
    public class MultiDevicePopupViewModelBase : PopupViewModelBase
    {
        protected IMultiDeviceViewModel DeviceModel;
        public DeviceListViewModel MultiDeviceListVM { get; set; } = new DeviceListViewModel();
        /// <summary>
        /// Sorts by the "Name.Value" binding path, ascending; virtual so subclasses can sort
        /// differently.
        /// </summary>
        public virtual SortDescriptor SortDescriptor { get; } = new SortDescriptor("Name.Value", ListSortDirection.Ascending);

        public MultiDevicePopupViewModelBase(IMultiDeviceViewModel deviceModel)
        {
            DeviceModel = deviceModel;
            CancelOnCurtainTouch = true;
            // Each item's state is set in a continuation once its AddDevice task completes, so
            // states arrive as adds finish rather than in loop order.
            foreach (var device in Devices)
                MultiDeviceListVM.AddDevice(device).ContinueWith(addItemTask =>
                {
                    addItemTask.Result.State = MultiDeviceConnection.Status == ConnectionStatus.Connected ? ActivityState.Active : ActivityState.Inactive;
                });
            // Handlers are attached here as well, since the IsVisible handling below only reacts
            // to later changes.
            AttachHandlersOnAppearing();
        }

        public IStorageModel<string> Name => DeviceModel.Name;
        public ObservableCollection<IDeviceViewModel> Devices => DeviceModel.StandaloneDevicesList;
        Connection MultiDeviceConnection => DeviceModel.DeviceClient.Connection;

        async void DeviceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled, and only the first item in NewItems.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var item = e.NewItems[0] as IDeviceViewModel;
                var listItem = await MultiDeviceListVM.AddDevice(item);
                listItem.State = MultiDeviceConnection.Status == ConnectionStatus.Connected ? ActivityState.Active : ActivityState.Inactive;
            }
        }

        void MultiDeviceConnectionStatusChanged(object sender, EventArgs e)
        {
            // Every item gets the same state, derived from the one shared connection.
            foreach (var item in MultiDeviceListVM.DisplayItems)
                item.State = MultiDeviceConnection.Status == ConnectionStatus.Connected ? ActivityState.Active : ActivityState.Inactive;
        }

        void OnDeviceListPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // While Connected, a change of SelectedItem is answered with ReselectAsync(null),
            // which is not awaited.
            if (e.PropertyName == "SelectedItem")
                if (MultiDeviceConnection.Status == ConnectionStatus.Connected)
                    MultiDeviceListVM.ReselectAsync(null);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The base is notified first, then handlers follow visibility: attached when shown,
            // detached when hidden.
            if (propertyName == nameof(IsVisible))
            {
                if (IsVisible) AttachHandlersOnAppearing();
                else DetachHandlersOnDisappearing();
            }
        }

        protected virtual void AttachHandlersOnAppearing()
        {
            // Removing before adding keeps exactly one subscription, since this runs from the
            // constructor and on every show.
            Devices.CollectionChanged -= DeviceItems_CollectionChanged;
            Devices.CollectionChanged += DeviceItems_CollectionChanged;
            MultiDeviceConnection.StatusChanged -= MultiDeviceConnectionStatusChanged;
            MultiDeviceConnection.StatusChanged += MultiDeviceConnectionStatusChanged;
            MultiDeviceListVM.PropertyChanged -= OnDeviceListPropertyChanged;
            MultiDeviceListVM.PropertyChanged += OnDeviceListPropertyChanged;
        }

        protected virtual void DetachHandlersOnDisappearing()
        {
            Devices.CollectionChanged -= DeviceItems_CollectionChanged;
            MultiDeviceConnection.StatusChanged -= MultiDeviceConnectionStatusChanged;
            MultiDeviceListVM.PropertyChanged -= OnDeviceListPropertyChanged;
        }

        protected override Task OnCurtainTouched()
        {
            // Closes when no item is non-Active (all Active, or the list is empty) or the
            // connection isn't Connected; connected with one Inactive item, the tap is ignored.
            if (!MultiDeviceListVM.DisplayItems.Any(item => item.State != ActivityState.Active)
                || DeviceModel.DeviceClient.Connection.Status != ConnectionStatus.Connected)
                base.OnCurtainTouched();
            return Task.CompletedTask;
        }
    }
}
