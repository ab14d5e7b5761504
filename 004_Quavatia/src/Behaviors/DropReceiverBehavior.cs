/*
 * Turns a layout into a drop target that listens for the drag and drop broadcasts sent by dragged
 * views. On each drag update it checks whether the dragged view's screen bounds contain the centre
 * of the container's untranslated bounds. It adds a view to ListenedDrops only while the list is
 * empty and raises DragOverChanged when hover starts or ends. When a drop broadcast comes from a
 * tracked view, the view is removed and Drop is raised with the container bounds from the last
 * hover check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Quavatia.Util;

using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    /// <summary>
    /// This is the received behaviour, it is attached to a view which acts like
    /// a drop container
    /// </summary>
    class DropReceiverBehavior : Behavior
    {
        public event EventHandler<DraggedViewEventArgs> DragOverChanged;
        public event EventHandler<DroppedEventArgs> Drop;

        public List<View> ListenedDrops { get; set; } = new List<View>();

        Layout Container;
        Rect ScreenBounds;

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            // The behavior expects a Layout; IsHovered reads Container, so a bindable that is not
            // a Layout leaves it null.
            Container = bindable as Layout;
            // Unsubscribing before subscribing keeps a re-attached behavior from handling each
            // message twice.
            MessagingCenter.Unsubscribe<View, DraggedViewEventArgs>(this, "InternalDragBroadcast");
            MessagingCenter.Unsubscribe<View>(this, "InternalDropBroadcast");
            MessagingCenter.Subscribe<View, DraggedViewEventArgs>(this, "InternalDragBroadcast", (sender, args) => IsHovered(args, sender));
            MessagingCenter.Subscribe<View>(this, "InternalDropBroadcast", view => OnViewDropped(view));
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            Container = null;
            // Clearing the events drops every handler, so a detached container no longer notifies
            // anyone.
            Drop = null;
            DragOverChanged = null;
            MessagingCenter.Unsubscribe<View, DraggedViewEventArgs>(this, "InternalDragBroadcast");
            MessagingCenter.Unsubscribe<View>(this, "InternalDropBroadcast");
        }

        internal bool IsHovered(DraggedViewEventArgs args, View sender)
        {
            // Bounds are recomputed on each broadcast, so a container that moved is measured where
            // it is now.
            ScreenBounds = ScreenCoordinates.GetAbsoluteBounds(Container);
            // Removing the container's own translation measures it at its layout position; bounds
            // at X 100 with TranslationX 20 become X 80.
            ScreenBounds = ScreenBounds.Offset(-Container.TranslationX, -Container.TranslationY);
            // Hover means the dragged view's rectangle covers the container's centre, not merely
            // overlaps the container.
            if (args.ScreenBounds.Contains(ScreenBounds.Center))
            {
                // A second dragged view over a container that is already tracking one returns true
                // without raising an event.
                if (ListenedDrops.Count == 0)
                {
                    ListenedDrops.Add(sender);
                    DragOverChanged?.Invoke(Container, args);
                }
                return true;
            }
            else
            {
                if (ListenedDrops.Contains(sender))
                {
                    // The leave is reported with null args, and IsReceived is cleared on the
                    // sender's broadcast args.
                    args.IsReceived = false;
                    ListenedDrops.Remove(sender);
                    DragOverChanged?.Invoke(Container, null);
                }
                return false;
            }
        }

        void OnHovered(View view, DraggedViewEventArgs hoverEventArgs)
        {
            if (ListenedDrops.Count == 0)
            {
                DragOverChanged?.Invoke(Container, hoverEventArgs);
                ListenedDrops.Add(view);
            }
        }

        /// <summary>
        /// Lets only one drop message be handled at a time.
        /// </summary>
        SemaphoreSlim Semaphor = new SemaphoreSlim(1);

        void OnViewDropped(View view)
        {
            Semaphor.Wait();
            if (ListenedDrops.Contains(view))
            {
                ListenedDrops.Remove(view);
                // ScreenBounds holds the value from the last IsHovered call.
                Drop?.Invoke(Container, new DroppedEventArgs(view, ScreenBounds));
            }
            Semaphor.Release();
        }
    }
    public class DroppedEventArgs : EventArgs
    {
        public DroppedEventArgs(View view, Rect screenBounds)
        {
            DroppedView = view;
            // Translation is read when the args are created, so it records where the dropped view
            // sat at drop time.
            Translation = (DroppedView.TranslationX, DroppedView.TranslationY);
            ContainerBounds = screenBounds;
        }
        public View DroppedView { get; }
        public Rect ContainerBounds { get; }
        public (double,double) Translation { get; }
    }
}
