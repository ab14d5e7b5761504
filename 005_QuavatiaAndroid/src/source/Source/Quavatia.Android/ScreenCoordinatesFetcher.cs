using System.Drawing;
using Quavatia.Util;
using Xamarin.Forms;

[assembly: Dependency(typeof(Quavatia.Droid.ScreenCoordinatesFetcher))]

namespace Quavatia.Droid
{
    /// <summary>Reads where a view stands on the screen, from the bounds that it and its parents were laid out at.</summary>
    public class ScreenCoordinatesFetcher : IScreenCoordinatesFetcher
    {
        public PointF GetCoordinates(View view)
        {
            (double x, double y) = ScreenCoordinates.GetOriginalCoordinates(view);
            return new PointF((float)x, (float)y);
        }

        public Rect GetAbsoluteBounds(View view, View relativeTo)
        {
            PointF origin = GetCoordinates(view);
            PointF reference = relativeTo == null ? PointF.Empty : GetCoordinates(relativeTo);
            return new Rect(origin.X - reference.X, origin.Y - reference.Y, view.Width, view.Height);
        }
    }
}
