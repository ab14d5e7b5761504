/*
 * Turns a comma-separated string into an SKConfettiColorCollection by trimming it, splitting on
 * commas and converting each piece with ColorTypeConverter; null input returns null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.CustomControls
{
	[TypeConversion(typeof(SKConfettiColorCollection))]
	public class SKConfettiColorCollectionTypeConverter : TypeConverter
	{
        public override object ConvertFromInvariantString(string value)
		{
			if (value == null)
				return null;

			value = value?.Trim();

			string[] color_array = value?.Split(',');

			if (color_array == null)
				return null;

			SKConfettiColorCollection collection = new SKConfettiColorCollection();
			ColorTypeConverter colorTypeConverter = new ColorTypeConverter();

			foreach (string s in color_array)
			{
				// A piece that ColorTypeConverter can't parse ends the whole conversion instead of
				// being skipped.
				var color = (Color)colorTypeConverter.ConvertFromInvariantString(s);
				collection.Add(color);
			}

			return collection;
		}
	}
}
