/*
 * Lets a view be dragged with a pan gesture and announces its position to drop containers through
 * MessagingCenter. A pan start records the view's translation and raises DragStarting, where
 * handlers may fill DataPackage. Each running update moves the view by the pan total and
 * broadcasts its screen bounds with the package and the received flag. Any other status ends the
 * drag, broadcasts a drop message and raises DropCompleted. The received flag lives on the last
 * broadcast args, so a receiver that changes it there changes IsElementReceived.
 */
using System;

using Quavatia.Util;

using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    /// <summary>
    /// This is the dragged behaviour, it is attached to a view which can be
    /// dragged and dropped onto a drop container
    /// </summary>
    public class DragBehavior : Behavior
    {
        public event EventHandler<DragStartingEventArgs> DragStarting;

        public event EventHandler<DropViewEventArgs> DropCompleted;

        /// <summary>
        /// One recognizer per behavior, added to the view on attach.
        /// </summary>
        readonly PanGestureRecognizer PanGesture = new PanGestureRecognizer();
        Rect ScreenBounds;
        (double, double) InitialDraggedViewTranslation;
        /// <summary>
        /// Guards Running updates so a move is applied only after a Started status has been seen.
        /// </summary>
        bool IsBeingDragged;

        /// <summary>
        /// One instance is reused for every drag; OnDragStarted clears its package first so nothing
        /// carries over from the previous drag.
        /// </summary>
        public DragStartingEventArgs DragStartingEventArgs { get; } = new DragStartingEventArgs();

        /// <summary>
        /// Replaced on each move; it starts with an empty rectangle and IsReceived false.
        /// </summary>
        public DraggedViewEventArgs DraggedEventArgs { get; private set; } = new DraggedViewEventArgs(default(Rect));

        /// <summary>
        /// Datapackage we want to transport.
        /// </summary>
        public object DataPackage => DragStartingEventArgs.DataPackage;

        /// <summary>
        /// Whether the dragged element has been received by a drop container.
        /// </summary>
        public bool IsElementReceived => DraggedEventArgs.IsReceived;

        public View DraggedElement { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            DraggedElement = bindable as View;
            DraggedElement.GestureRecognizers.Add(PanGesture);
            PanGesture.PanUpdated += OnPanUpdated;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            PanGesture.PanUpdated -= OnPanUpdated;
            DraggedElement.GestureRecognizers.Clear();
        }

        /// <summary>
        /// Triggers once when updated (each next call will be the Running state)
        /// </summary>
        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    IsBeingDragged = true;
                    ScreenBounds = ScreenCoordinates.GetAbsoluteBounds(DraggedElement);
                    InitialDraggedViewTranslation = (DraggedElement.TranslationX, DraggedElement.TranslationY);
                    OnDragStarted();
                    break;

                case GestureStatus.Running:
                    if (IsBeingDragged)
                    {
                        // On Android the pan total is added to the current translation; elsewhere
                        // it is added to the translation saved at start. Example: starting at X 10
                        // with TotalX 30 gives X 40 outside Android.
                        DraggedElement.TranslationX = (Device.RuntimePlatform == Device.Android ? DraggedElement.TranslationX : InitialDraggedViewTranslation.Item1) + e.TotalX;
                        DraggedElement.TranslationY = (Device.RuntimePlatform == Device.Android ? DraggedElement.TranslationY : InitialDraggedViewTranslation.Item2) + e.TotalY;
                        OnDragStatusUpdated();
                    }
                    break;

                // Completed, Canceled and any other status that is neither Started nor Running
                // count as a drop.
                default:
                    IsBeingDragged = false;
                    OnDropPerformed();
                    break;
            }
        }

        void OnDragStarted()
        {
            DragStartingEventArgs.DataPackage = null;
            DragStarting?.Invoke(DraggedElement, DragStartingEventArgs);
        }

        /// <summary>
        /// Broadcasts the current bounds of the dragged element on each move call
        /// </summary>
        void OnDragStatusUpdated()
        {
            var bounds = ScreenCoordinates.GetAbsoluteBounds(DraggedElement);
            // IsReceived and DataPackage are copied forward from the previous args, so each new
            // broadcast keeps them.
            DraggedEventArgs = new DraggedViewEventArgs(bounds) { IsReceived = IsElementReceived, DataPackage = DataPackage };
            MessagingCenter.Send(DraggedElement, "InternalDragBroadcast", DraggedEventArgs);
        }

        void OnDropPerformed()
        {
            // Sent without args; receivers decide by which sender they were tracking.
            MessagingCenter.Send(DraggedElement, "InternalDropBroadcast");
            // The outcome comes from the received flag of the last broadcast args.
            DropCompleted?.Invoke(DraggedElement, new DropViewEventArgs(IsElementReceived));
        }
    }

    public class DragStartingEventArgs : EventArgs
    {
        public object DataPackage { get; set; }
    }

    public class DraggedViewEventArgs : EventArgs
    {
        public DraggedViewEventArgs(Rect screenBounds = default(Rect)) => ScreenBounds = screenBounds;
        public Rect ScreenBounds { get; }
        public bool IsReceived { get; set; }
        public object DataPackage { get; set; }
    }

    public class DropViewEventArgs : EventArgs
    {
        public DropViewEventArgs(bool isWellReceived) => CanBeReceived = isWellReceived;
        public bool CanBeReceived { get; }
    }
}
