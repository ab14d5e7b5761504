/*
 * One-way converter from an arrow direction to the icon font glyph drawn for it, so a label in
 * that font shows an up or down arrow.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using static Quavatia.CustomControls.BendingBeamAnimation;

namespace Quavatia.Converters
{
    internal class FontArrowDirectionConverter : IValueConverter
    {
        #region Public methods

        // Arrow glyphs of the GoogleIcons fonts.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cases match boxed Direction values only. None, null and anything else give an
            // empty string, so no glyph is shown.
            switch (value)
            {
                case Direction.Up:
                    return "\uE5D8";
                case Direction.Down:
                    return "\uE5DB";
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
