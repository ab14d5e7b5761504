using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    internal class IntCollectionToStringCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Turns an ObservableCollection of ints into a List of their strings in Convert, and
            // does the reverse in ConvertBack. Any other input type gives null.
            var callibrationValueCollection = value as ObservableCollection<int>;
            // For example, [3, 10] becomes ["3", "10"]. The result is a new List, not an
            // ObservableCollection.
            var intsList = callibrationValueCollection?.Select(x => x.ToString()).ToList();
            return intsList;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var callibrationValueCollection = value as ObservableCollection<string>;
            // int.Parse uses the current culture and throws on any entry that is not a whole
            // number.
            var intsList = callibrationValueCollection?.Select(x => int.Parse(x)).ToList();
            return intsList;
        }
    }
}
