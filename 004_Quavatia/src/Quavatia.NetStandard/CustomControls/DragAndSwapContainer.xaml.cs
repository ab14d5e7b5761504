/*
 * A Grid that can be dragged onto another DragAndSwapContainer to swap binding contexts with it.
 * Turning IsDragEnabled on raises the container above its siblings and attaches a DragBehavior,
 * guarded by Mutex. Starting a drag marks the container as dragged and sends the container itself
 * as the data package. Each container also attaches a DropReceiverBehavior once it has a renderer.
 * While another container hovers over it, it shifts itself to that container's original position.
 * On drop, it animates the dragged container onto its own bounds, swaps the two binding contexts
 * and resets both translations.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quavatia.Behaviors;
using Xamarin.Forms;

using System.Runtime.CompilerServices;
using Quavatia.Util;
using Quavatia.Styles;
using Xamarin.Forms.Xaml;

namespace Quavatia.CustomControls
{
    [ContentProperty("CustomContent")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DragAndSwapContainer : Grid
    {
        /// <summary>
        /// Set when this container starts a drag and cleared on release or when its drag behavior
        /// is removed, so it ignores drag-over and drop events caused by itself.
        /// </summary>
        private bool IsBeingDragged;
        #region Properties

        #region Bindable Properties

        /// <summary>
        /// Only drives the visibility of the XAML element named Placeholder.
        /// </summary>
        public static readonly BindableProperty HasPlaceholderProperty = BindableProperty.Create("HasPlaceholder", typeof(bool), typeof(DragAndSwapContainer), false, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            (bindable as DragAndSwapContainer).Placeholder.IsVisible = (bool)newValue;

        });

        /// <summary>
        /// The handler is async because it waits on Mutex before changing Behaviors.
        /// </summary>
        public static readonly BindableProperty IsDragEnabledProperty = BindableProperty.Create("IsDragEnabled", typeof(bool), typeof(DragAndSwapContainer), false, BindingMode.OneWay, propertyChanged: async (bindable, oldValue, newValue) =>
        {
            if (oldValue == newValue)
                return;

            var container = bindable as DragAndSwapContainer;

            // Enabling first moves the container to the top of its parent layout's children, so it
            // draws above its siblings while dragged.
            if ((bool)newValue)
            {
                (container?.Parent as Layout)?.RaiseChild(container);
                // The one-slot semaphore keeps overlapping enable and disable changes from adding
                // and removing behaviors at the same time.
                await container.Mutex.WaitAsync();
                container.AddDragBehavior();
                container.Mutex.Release();
            }
            else
            {
                await container.Mutex.WaitAsync();
                container.RemoveDragBehavior();
                container.Mutex.Release();
            }
        });

        public static readonly BindableProperty CustomContentProperty = BindableProperty.Create("CustomContent", typeof(View), typeof(DragAndSwapContainer));

        #endregion Bindable Properties

        #region Public Properties

        public bool HasPlaceholder
        {
            get => (bool)GetValue(HasPlaceholderProperty);
            set => SetValue(HasPlaceholderProperty, value);
        }

        public bool IsDragEnabled
        {
            get => (bool)GetValue(IsDragEnabledProperty);
            set => SetValue(IsDragEnabledProperty, value);
        }

        public View CustomContent
        {
            get => (View)GetValue(CustomContentProperty);
            set => SetValue(CustomContentProperty, value);
        }

        /// <summary>
        /// Initial count 1, so only one holder at a time.
        /// </summary>
        public SemaphoreSlim Mutex { get; } = new SemaphoreSlim(1);

        #endregion
        #endregion

        public DragAndSwapContainer()
        {     
            
            InitializeComponent();
            // The property-changed callback does not run for the default value, so the placeholder
            // is synced here.
            Placeholder.IsVisible = HasPlaceholder;
        }

        /// <summary>
        /// One receiver instance per container, attached and detached as the renderer comes and
        /// goes.
        /// </summary>
        private DropReceiverBehavior DropReceiverBehavior = new DropReceiverBehavior();

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                var rendererResolver = DependencyService.Get<IRendererResolver>();

                // Handlers are unsubscribed before subscribing, so a repeated Renderer change does
                // not leave them attached twice.
                if (rendererResolver.HasRenderer(this))
                {
                    DropReceiverBehavior.DragOverChanged -= OnViewDraggedOver;
                    DropReceiverBehavior.Drop -= OnViewDroppedInside;

                    DropReceiverBehavior.DragOverChanged += OnViewDraggedOver;
                    DropReceiverBehavior.Drop += OnViewDroppedInside;

                    Behaviors.Add(DropReceiverBehavior);
                }
                else
                {
                    // Without a renderer, the receiver is unhooked and taken out of Behaviors.
                    DropReceiverBehavior.DragOverChanged -= OnViewDraggedOver;
                    DropReceiverBehavior.Drop -= OnViewDroppedInside;

                    Behaviors.Remove(DropReceiverBehavior);
                }
            }
        }

        void OnDragStarted(object sender, DragStartingEventArgs e)
        {
            IsBeingDragged = true;
            // Receivers identify the dragged container through this package in OnViewDraggedOver
            // and OnViewDroppedInside.
            e.DataPackage = this;
        }

        private void OnReleased(object sender, DropViewEventArgs e)
        {
            // Runs only when no receiver took the drop: the view snaps back to its origin.
            if (!e.CanBeReceived &&
                sender is View container)
            {
                // Dragging turns off when the view moved more than 10% of its size, e.g. Width 200
                // and TranslationX 25 exceed 20; at 15 it stays enabled.
                if (Math.Abs(container.TranslationX) > container.Width * 0.1f ||
                    Math.Abs(container.TranslationY) > container.Height * 0.1f)
                    IsDragEnabled = false;
                container.TranslationX = 0;
                container.TranslationY = 0;
            }
            IsBeingDragged = false;
        }

        private void OnViewDraggedOver(object sender, DraggedViewEventArgs e)
        {
            // The dragged container also gets these events and ignores them.
            if(IsBeingDragged)
                return;

            // Null arguments mean the drag left this container, so it returns to its layout
            // position.
            if (e is null)
            {
                TranslationX = 0;
                TranslationY = 0;
                return;
            }

            // Only another container is accepted; marking IsReceived keeps OnReleased on the
            // source from snapping back.
            if(e.DataPackage is DragAndSwapContainer draggedViewContainer)
            {
                e.IsReceived = true;

                var (originalX, originalY) = ScreenCoordinates.GetOriginalCoordinates(draggedViewContainer);
                var (xCoord, yCoord) = ScreenCoordinates.GetOriginalCoordinates(this);

                // Previews the swap by moving into the dragged container's original spot, e.g.
                // dragged at Y 300 and this at Y 500 gives TranslationY -200.
                TranslationX = originalX - xCoord;
                TranslationY = originalY - yCoord;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();          
        }

        async private void OnViewDroppedInside(object sender, DroppedEventArgs e)
        {
            if (IsBeingDragged)
                return;

            var draggedViewContainer = e.DroppedView as DragAndSwapContainer;

            if (draggedViewContainer is null)
                return;

            // Disabling drag on the dropped container removes its drag behavior through the
            // IsDragEnabled property-changed handler.
            draggedViewContainer.IsDragEnabled = false;

            var draggedViewContainerCoords = draggedViewContainer.GetAbsoluteBounds();
            // Removing the current translation gives the untranslated position to animate from.
            draggedViewContainerCoords = draggedViewContainerCoords.Offset(-draggedViewContainer.TranslationX, -draggedViewContainer.TranslationY); //raw coordinates

            var containerCoords = e.ContainerBounds;

            // Animates over 250 ms so that the dropped view ends on this container's bounds, e.g.
            // bounds X 40 and untranslated X 200 gives TranslationX -160.
            await draggedViewContainer.TranslateTo(containerCoords.X - draggedViewContainerCoords.X, containerCoords.Y - draggedViewContainerCoords.Y, 250, Easing.Linear);

            await Task.Delay(50);

            // The dropped view's context is captured before it is overwritten, then the two
            // contexts are exchanged.
            var dc = e.DroppedView.BindingContext;
            draggedViewContainer.BindingContext = BindingContext;
            BindingContext = dc;

            // After the swap both views return to their layout positions, now showing each other's
            // data.
            draggedViewContainer.TranslationX = 0;
            draggedViewContainer.TranslationY = 0;
            TranslationX = 0;
            TranslationY = 0;
        }

        private void AddDragBehavior()
        {
            // A new behavior is created on each enable; RemoveDragBehavior takes out the first
            // DragBehavior found.
            var dragBehavior = new DragBehavior();
            dragBehavior.DragStarting += OnDragStarted;
            dragBehavior.DropCompleted += OnReleased;

            Behaviors.Add(dragBehavior);
        }

        private void RemoveDragBehavior()
        {
            if (IsBeingDragged)
                IsBeingDragged = false;

            var dragBehavior = Behaviors.FirstOrDefault(bh => bh is DragBehavior) as DragBehavior;

            if (dragBehavior != null)
            {
                dragBehavior.DragStarting -= OnDragStarted;
                dragBehavior.DropCompleted -= OnReleased;

                Behaviors.Remove(dragBehavior);
            }
        }
    }
}
