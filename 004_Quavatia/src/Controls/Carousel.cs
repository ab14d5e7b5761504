/*
 * Extends the carousel so that its built-in SelectedIndex and a two-way bindable SelectedItem
 * update each other. Each index change also sets IsSwiping, and a Countdown of Duration
 * milliseconds clears it again. A lock on a private object guards every IsSwiping update made from
 * a selection change or from the countdown callback.
 */
using System;
using System.Linq;
using Quavatia.Util;
using Xamarin.Forms;
using Syncfusion.SfCarousel.XForms;
using Quavatia.Views;

namespace Quavatia.CustomControls
{
    internal class Carousel : SfCarousel
    {
        public static readonly BindableProperty IsSwipingProperty =
            BindableProperty.Create(nameof(IsSwiping), typeof(bool), typeof(Carousel), default(bool), BindingMode.OneWay);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(Carousel), default(object), BindingMode.TwoWay);
        private object _lockingObject = new object();

        Countdown AnimationCountdown = new Countdown();

        public Carousel()
        {
            
            // Duration here is the value it has at construction. Later changes reach the countdown
            // through the Duration branch of OnPropertyChanged.
            AnimationCountdown.CountdownTarget = TimeSpan.FromMilliseconds(Duration);
            AnimationCountdown.OnCountdownElapsedAction = () =>
            {
                lock (_lockingObject)
                {
                   IsSwiping = false;
                }
            };
            
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals(nameof(SelectedIndex)))
            {
                lock (_lockingObject)
                {
                    IsSwiping = true;
                    // The countdown restarts on every index change, so IsSwiping stays true until
                    // Duration has passed since the most recent change.
                    AnimationCountdown.Restart();
                    
                    SelectedItem = ItemsSource?.ElementAt(SelectedIndex);
                }
            }
            else if (propertyName.Equals(nameof(SelectedItem)))
            {
                // Yields -1 when ItemsSource is null or does not contain the item, and in that
                // case SelectedIndex is left unchanged.
                var index = ItemsSource?.Cast<object>().ToList().IndexOf(SelectedItem) ?? -1;
                if (index >= 0)
                    SelectedIndex = index;
            }
            else if (propertyName.Equals(nameof(ItemsSource)))
            {
                IsSwiping = false;
                // ElementAtOrDefault gives null when the current index is past the end of the new
                // source, and a new source also ends any swipe in progress.
                SelectedItem = ItemsSource?.ElementAtOrDefault(SelectedIndex);
            }
            else if(propertyName.Equals(nameof(Duration)))
            {
                AnimationCountdown.CountdownTarget = TimeSpan.FromMilliseconds(Duration);
            }
        }


        public bool IsSwiping
        {
            get => (bool)GetValue(IsSwipingProperty);
            set => SetValue(IsSwipingProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }
}
