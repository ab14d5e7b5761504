/*
 * Tests whether a bound value fits the Type given as the converter parameter and returns a bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class IsOfTypeConverter : IValueConverter
    {
        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Type type)
            {
                if (value != null)
                {
                    // The value's runtime type is checked, so a string tested against
                    // typeof(object) gives true.
                    return type.IsAssignableFrom(value.GetType());
                }
                else
                {
                    // A null value counts as a match only when the parameter is a Nullable<T>
                    // type. Null tested against a reference type gives false.
                    if (Nullable.GetUnderlyingType(type) != null) return true;

                    return false;
                }
            }

            // A parameter that is not a Type gives null instead of a bool.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
