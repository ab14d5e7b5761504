using System;
using System.Collections.Generic;
using System.Globalization;
using Quavatia.Resx;
using Xamarin.Forms;

namespace Quavatia.Converters
{
    public class UnitLabelToIconConverter : IValueConverter
    {
        #region Private fields
        
        private static Dictionary<string, string> UnitToIconString = new Dictionary<string, string>()
        {
            {AppResources.Microstrains    , "\uF8F8"},
            {AppResources.Kilonewtons     , "\uF8F7"},
            {AppResources.Tons            , "\uF8F9"},
            {AppResources.TonsUS          , "\uF8FB"},
            {AppResources.TonsUK          , "\uF8FA"}
        };

        #endregion

        #region Public methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unitName = value as string;
            if (unitName != null && UnitToIconString.ContainsKey(unitName))
                return UnitToIconString[unitName];
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
