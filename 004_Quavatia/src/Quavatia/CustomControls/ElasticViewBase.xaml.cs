/*
 * Base for views that follow the shared App.ViewPort: on appearing, each view runs Rearrange and
 * then Resize, raises the matching event after each, and listens for viewport changes until it
 * disappears. Subclasses override Rearrange and Resize, which do nothing here.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public abstract class ElasticViewBase : PopupCapableContentView, IElasticView
    {
        protected ElasticViewBase()
        {

        }

        public event EventHandler ViewPortSizeChanged;
        public event EventHandler ViewPortShapeChanged;

        /// <summary>
        /// Runs both passes once up front so the view fits the current viewport before any change
        /// arrives. Calling it twice without OnDisappearing attaches each handler twice.
        /// </summary>
        public virtual void OnAppearing()
        {
            Rearrange();
            ViewPortShapeChanged?.Invoke(this, EventArgs.Empty);
            Resize();
            ViewPortSizeChanged?.Invoke(this, EventArgs.Empty);
            App.ViewPort.ShapeChanged += ViewPort_ShapeChanged;
            App.ViewPort.SizeChanged += ViewPort_SizeChanged;
        }

        /// <summary>
        /// Detaching here stops App.ViewPort from calling into this view once it is off screen.
        /// </summary>
        public virtual void OnDisappearing()
        {
            App.ViewPort.ShapeChanged -= ViewPort_ShapeChanged;
            App.ViewPort.SizeChanged -= ViewPort_SizeChanged;
        }

        protected virtual void ViewPort_SizeChanged(object sender, EventArgs e)
        {
            Resize();
            ViewPortSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void ViewPort_ShapeChanged(object sender, EventArgs e)
        {
            Rearrange();
            ViewPortShapeChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Rearrange()
        {
        }

        public virtual void Resize()
        {
        }
    }
}
