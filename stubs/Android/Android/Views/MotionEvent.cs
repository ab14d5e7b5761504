// Stand-in for Mono.Android's Android.Views.MotionEvent: one touch event (what happened and where).
namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            X = x;
            Y = y;
        }

        public long DownTime { get; }
        public long EventTime { get; }
        public MotionEventActions Action { get; }
        public float X { get; }
        public float Y { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // metaState is dropped in this stub, unlike Android, whose event keeps it as its meta
            // state.
            return new MotionEvent(downTime, eventTime, action, x, y);
        }
    }
}
