/*
 * Maps a number to factor times number plus offset, reading both from delegates on every call; the
 * defaults give the identity.
 */
using Quavatia.Util;
using System;

namespace Quavatia
{
    public class LinearTransformation : ITransformation
    {
        public Func<double> Factor { get; set; } = () => 1;
        public Func<double> Offset { get; set; } = () => 0;

        public LinearTransformation(Func<double> factor = null, Func<double> offset = null)
        {
            if (factor != null) Factor = factor;
            if (offset != null) Offset = offset;
        }

        public bool IsWellDefined => Factor() != 0;

        public double Transform(double num) => Factor() * num + Offset();

        /// <summary>
        /// Example: factor 0.01 and offset 0 give -round(log10 0.01) = 2 places, while any sum of 1
        /// or more gives 0.
        /// </summary>
        public int NumDecimalPlaces => (int)Math.Max(0, -Math.Round(Math.Log10(Factor() + Offset())));
    }
}
