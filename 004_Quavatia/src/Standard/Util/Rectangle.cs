/*
 * Holds a width and a height and classifies the shape they form.
 */
using Quavatia.Styles;
using System;

namespace Quavatia.Util
{
    public class Rectangle
    {
        public enum Orientation { Portrait, Landscape, Wide }
        public float Width { get; set; }
        public float Height { get; set; }
        public bool Equals(Rectangle other) => (object.Equals(this.Width, other.Width) && object.Equals(this.Height, other.Height));
        public Rectangle.Orientation Shape
        {
            get
            {
                var result = Orientation.Landscape;
                // Taller than wide is Portrait. Otherwise a width-to-height ratio above
                // Parameters.WidenessThreshold is Wide; for example, 300 by 100 gives a ratio of
                // 3. Anything else is Landscape.
                if (Height > Width) result = Orientation.Portrait;
                else if ((Width / Height) > Parameters.WidenessThreshold) result = Orientation.Wide;
                return result;
            }
        }
    }
}
