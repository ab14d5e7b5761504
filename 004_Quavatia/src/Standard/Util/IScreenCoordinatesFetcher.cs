using System.Drawing;
using Xamarin.Forms;

namespace Quavatia.Util
{
    /// <summary>Reads where a view stands on the native screen (implemented by the platform head).</summary>
    public interface IScreenCoordinatesFetcher
    {
        PointF GetCoordinates(View view);

        Rect GetAbsoluteBounds(View view, View relativeTo);
    }
}
