using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.ViewModels;
using Quavatia.ViewModels.Sensor.Interfaces;
using static Quavatia.Tests.AppFixture;

namespace Quavatia.Tests.Offline
{
    /// <summary>The device list's fake QE2008-W set, connected and one of its applications opened as a user does.</summary>
    sealed class FakeQE2008W : IAsyncDisposable
    {
        readonly DeviceListItemViewModelBase item;

        FakeQE2008W(DeviceListItemViewModelBase item) => this.item = item;

        public MenuItemViewModel Application { get; private set; }

        /// <summary>Connects the set and opens the application at <paramref name="index"/> (Clamping, Bending, CPP).</summary>
        public static async Task<FakeQE2008W> OpenAsync(AppFixture fixture, int index)
        {
            // The set is the scan list's offline QE2008-W item, so every test that opens it works
            // on that same item.
            var set = new FakeQE2008W(((ScanListViewModel)fixture.DeviceList.BindingContext).OfflineQE2008W);
            await Toggle(set.item, ActivityState.Active);
            // The menu is read only after the set is toggled active; index 0 of the first menu's
            // children is Clamping.
            set.Application = set.item.DeviceModel.MenuView.First().Children[index];
            set.Application.OnClickCommand.Execute(null);
            return set;
        }

        public T Page<T>(int page) => (T)((Quavatia.Views.ApplicationView)Application.View).Pages[page].View.BindingContext;

        public async ValueTask DisposeAsync()
        {
            // Deactivating lets the next test open the set from a disconnected state.
            await item.DeactivateAsync();
        }

        /// <summary>
        /// The value string is formatted for display, so it is parsed with the current culture; a
        /// null string throws.
        /// </summary>
        public static double Value(ISensorViewModel sensor) =>
            double.Parse(sensor.GetMeasurement[MeasurementType.Strain].ValueString, CultureInfo.CurrentCulture);
    }
}
