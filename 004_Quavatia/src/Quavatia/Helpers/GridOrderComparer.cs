/*
 * Orders coordinate pairs top-to-bottom, then left-to-right, treating differences of 30 or less on
 * an axis as equal.
 */
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavatia.Views
{
    public class GridOrderComparer : Comparer<(double X, double Y)>
    {
        public override int Compare((double X, double Y) A, (double X, double Y) B)
        {
            if (A.Y.CompareTo(B.Y) != 0
                && Math.Abs(A.Y - B.Y) > 30)
                return A.Y.CompareTo(B.Y);

            // Example: (10,100) against (50,120) differs by only 20 in Y, so X decides and the
            // result is -1.
            if (A.X.CompareTo(B.X) != 0
                && Math.Abs(A.X - B.X) > 30)
                return A.X.CompareTo(B.X);

            return 0;
        }
    }
}
