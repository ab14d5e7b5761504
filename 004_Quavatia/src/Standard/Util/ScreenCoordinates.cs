namespace Quavatia.Util
{
    using System.Drawing;
    using Xamarin.Forms;

    /// <summary>
    /// Facility for fetching coordinates, bounds and sizes of arbitrary Forms elements. Useful for relating
    /// the placement of some hidden element to that of some button.
    /// </summary>
    public static class ScreenCoordinates
    {
        /// <summary>
        /// Fetches the width and height of the present screen in (logical) points.
        /// </summary>
        /// <returns>Width and height, respectively.</returns>
        public static (double Width, double Height) GetScreenSize()
        {
            return (App.ViewPort.Rect.Width, App.ViewPort.Rect.Height);
        }

        /// <summary>
        /// Fetches the original top left coordinates of a given view as if the view is laid out
        /// on its own, i.e. as if its parent does not exist.
        /// </summary>
        /// <param name="view">View whose coordinates are of interest.</param>
        /// <returns>Absolute top left coordinates of the view if it were the only view displayed.</returns>
        public static (double X, double Y) GetOriginalCoordinates(View view)
        {
            // Starts from the view's offset within its parent, then adds each ancestor's offset up
            // to the element whose parent is the App.
            double x = view.X;
            double y = view.Y;

            // A view whose parent is the App is already top level, so its own X and Y are
            // returned.
            if (view.Parent != null && view.Parent.GetType() != typeof(App))
            {
                // Every ancestor below the App must be a VisualElement; any other parent type
                // makes the cast throw.
                var parent = (VisualElement)view.Parent;
                while (parent != null)
                {
                    // Only layout X and Y are summed. Translation, scale and rotation are ignored.
                    x += parent.X;
                    y += parent.Y;

                    // The ancestor directly under the App is added and then the walk stops, so the
                    // App adds no offset. An ancestor with no parent also ends the walk, because
                    // the cast yields null.
                    if (parent.Parent?.GetType() == typeof(App))
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = (VisualElement)parent.Parent;
                    }
                }
            }

            return (x, y);
        }

        /// <summary>
        /// Fetches the position, on the top level of the native screen, of a view <paramref name="view"/>.
        /// </summary>
        /// <param name="view">View whose screen coordinates are desired.</param>
        /// <returns>The coordinates of the top left corner of the first pixel of <paramref name="view" />.</returns>
        public static (double x, double y) GetCoordinates(View view)
        {
            // Needs a platform implementation registered with DependencyService. If none is
            // registered, Get returns null and the next line throws.
            var target = DependencyService.Get<IScreenCoordinatesFetcher>();
            PointF absolute = target.GetCoordinates(view);
            return (absolute.X, absolute.Y);
        }

        /// <summary>
        /// Computes the host-level rectangle that represents the position and size of <paramref name="view"/>,
        /// possibly relative to <paramref name="relativeTo"/>.
        /// </summary>
        /// <param name="view">View whose rectangle is sought.</param>
        /// <param name="relativeTo">Optional view relative to which coordinates are computed; if not provided,
        /// returned coordinates are absolute; note that this means <i>physically absolute</i> as in these
        /// things: https://www.w3schools.com/cssref/pr_class_position.asp .</param>
        /// <returns>The rectangle of <paramref name="view" />, possibly placed relative to
        /// <paramref name="relativeTo" /> as an origin rather than absolutely.</returns>
        /// <remarks><see cref="GetOriginalCoordinates(View)" /> gets the <i>logical</i> coordinates only of the
        /// top left corner of a view whereas the results of this function offer coverage on all points of the
        /// rectangle defining the view's area, top left corner and bottom right corner included.</remarks>
        public static Rect GetAbsoluteBounds(this View view, View relativeTo = null)
        {
            var target = DependencyService.Get<IScreenCoordinatesFetcher>();
            var bounds = target.GetAbsoluteBounds(view, relativeTo);

            // Rebuilds the platform fetcher's bounds as a Forms Rect.
            return new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }
}
