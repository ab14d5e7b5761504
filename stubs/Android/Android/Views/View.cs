// Stand-in for Mono.Android's Android.Views.View: a native view as far as touches go. A touch delivered with
// DispatchTouchEvent goes to the Touch handlers, as Android's input dispatch does.
using System;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Delivers a touch to this view; true when a handler took it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var handlers = Touch;
            if (handlers == null)
                return false;
            var args = new TouchEventArgs(true, e);
            handlers(this, args);
            return args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
    }
}
