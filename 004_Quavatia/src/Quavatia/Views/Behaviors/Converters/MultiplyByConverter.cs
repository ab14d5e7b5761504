using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class MultiplyByConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double input = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

            // A size that is not known yet (-1 before layout) gives no value: the target keeps its default.
            if (input < 0)
                return BindableProperty.UnsetValue;

            return input * System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
