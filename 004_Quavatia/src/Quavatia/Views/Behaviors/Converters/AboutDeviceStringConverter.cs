/*
 * One-way converter that puts the localized About text and a space before the bound value,
 * formatted with its ToString; a null value leaves only the prefix and the space.
 */
using System;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class AboutDeviceStringConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return $"{AppResources.About} {value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so binding back throws.
            throw new NotImplementedException();
        }

        #endregion
    }
}
