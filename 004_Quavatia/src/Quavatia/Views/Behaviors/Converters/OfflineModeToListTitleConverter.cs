/*
 * Chooses the device list title from the offline flag, as a localized resource string, for one-way
 * bindings only.
 */
using System;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class OfflineModeToListTitleConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives the simulated-devices title; false, null or any non-bool
            // value falls through to the plain devices title.
            if (value is bool offlineMode && offlineMode)
                return AppResources.SimulatedDevices;
            return AppResources.Devices;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
