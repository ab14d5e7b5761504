/*
 * Gives the connect button its localized label from an ActivityState. The label shows the action
 * that fits the current state.
 */
using System;
using System.Globalization;
using Quavatia.Resx;
using Quavatia.ViewModels;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class ConnectButtonTextConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ActivityState or the cast throws.
            var state = (ActivityState)value;

            switch (state)
            {
                // While activating or inactive the button offers Connect, and while active or
                // deactivating it offers Disconnect.
                case ActivityState.Activating:
                    return AppResources.Connect;
                case ActivityState.Active:
                    return AppResources.Disconnect;
                case ActivityState.Deactivating:
                    return AppResources.Disconnect;
                case ActivityState.Inactive:
                    return AppResources.Connect;
                default:
                    // An enum value with no case here throws, so any newly added state needs its
                    // own label.
                    throw new ArgumentException("Unknown DeviceListItemViewModel.ActivityState");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
