/*
 * A plain list of Xamarin.Forms colors whose type converter lets XAML supply the whole list as one
 * comma-separated string.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
	[TypeConverter(typeof(SKConfettiColorCollectionTypeConverter))]
	public class SKConfettiColorCollection : List<Color>
	{
		public SKConfettiColorCollection() : base()
		{
		}

		public SKConfettiColorCollection(IEnumerable<Color> collection) : base(collection)
		{
		}

		public SKConfettiColorCollection(int capacity) : base(capacity)
		{
		}
	}
}
