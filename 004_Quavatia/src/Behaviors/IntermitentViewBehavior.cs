/*
 * Makes a label blink while it is visible. When IsVisible turns true, a loop fades the label in
 * over one second and out over two, then pauses one second. When IsVisible turns false or the
 * behavior detaches, the loop is cancelled. The behavior also copies the label's binding context
 * onto itself.
 */
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    class IntermitentViewBehavior : Behavior
    {
        Label Label { get; set; }
        CancellationTokenSource AnimationStop { get; set; }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);

            Label = bindable as Label;
            // For a bindable that is not a Label, Label stays null and no handlers are attached.
            if (Label != null)
            {
                Label.PropertyChanged += OnNotificationVisible;
                Label.BindingContextChanged += OnLabelBindingContextChanged;
            }
        }

        async void OnNotificationVisible(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsVisible changes matter; other property changes are ignored.
            if (e.PropertyName == nameof(Label.IsVisible))
                if (Label.IsVisible) await StartAnimation();
                else if (AnimationStop != null)
                    StopAnimation();
        }

        void StopAnimation()
        {
            // Cancellation is checked only at the top of the loop, so the current fade in, fade
            // out and pause finish first.
            AnimationStop.Cancel();
        }

        async Task StartAnimation()
        {
            // Each start creates a new token source; a loop started earlier keeps the token of its
            // own source.
            AnimationStop = new CancellationTokenSource();
            var token = AnimationStop.Token;
            await Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    await Label.FadeTo(1, 1000);
                    await Label.FadeTo(0, 2000);
                    await Task.Delay(1000);
                }
            });
        }

        void OnLabelBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = Label.BindingContext;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            if (AnimationStop != null)
                StopAnimation();
            if (Label != null)
            {
                Label.PropertyChanged -= OnNotificationVisible;
                Label.BindingContextChanged -= OnLabelBindingContextChanged;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }
    }
}
