/*
 * Picks the text color by whether the bound value is present: Colors.Text for anything non-null,
 * even an empty string, and Colors.Disabled for null.
 */
using System;
using System.Globalization;
using Quavatia.Styles;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class NotNullToTextColorConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? Colors.Text : Colors.Disabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
