/*
 * Tracks a page's size as a rectangle and derives an orientation from it, raising SizeChanged only
 * when the rectangle differs and ShapeChanged only when the orientation actually changes.
 * OnMainSizeChanged expects its sender to be a Page and feeds its width and height into Rect.
 */
using Quavatia.Util;
using System;
using static Quavatia.Util.Rectangle;
using Xamarin.Forms;
using Rectangle = Quavatia.Util.Rectangle;

namespace Quavatia
{
	public class ViewPort
	{
		Orientation _Shape;
		public void OnMainSizeChanged(object sender, EventArgs e)
		{
			var rect = new Rectangle();
			rect.Width = (float)(sender as Page).Width;
			rect.Height= (float)(sender as Page).Height;
			Rect = rect;
		}
		public event EventHandler SizeChanged;
		public event EventHandler ShapeChanged;

		Rectangle _Rect = new Rectangle();
		public Rectangle Rect
		{
			get => _Rect;

			set
			{
				// Null or equal rectangles are ignored; Shape is updated before SizeChanged fires,
				// so size listeners already see the new orientation.
				if (value != null && !value.Equals(Rect))
				{
					_Rect = value;
					Shape = Rect.Shape;
					SizeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public Orientation Shape
		{
			get => _Shape;
			set
			{
				if (_Shape != value)
				{
					_Shape = value;
					ShapeChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool IsPortrait => Shape == Orientation.Portrait;
		public bool IsWide => Shape == Orientation.Wide;
	}
}
