/*
 * Holds a plain two-coordinate point and the base type for unit conversions, each of which pairs a
 * label with a transformation; NoUnitsConversion supplies an identity transformation and an empty
 * label.
 */
using Quavatia.Util;

namespace Quavatia
{
    public class Point2D
    {
		public double X { get; set; }
		public double Y { get; set; }
	}

    public abstract class UnitsConversion
    {
        public string ShortLabel { get; set; } = "";
        public abstract ITransformation Transformation { get; set; }
        public abstract string Label { get; }
    }

    public class NoUnitsConversion : UnitsConversion
    {
        public override ITransformation Transformation { get; set; } = new LinearTransformation(() => 1, () => 0);
        public override string Label { get; } = "";
    }
}
