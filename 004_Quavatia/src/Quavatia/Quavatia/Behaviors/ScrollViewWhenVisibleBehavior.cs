/*
 * Scrolls the nearest enclosing ScrollView to an element each time that element becomes visible.
 * The behavior watches the element's property changes. When IsVisible turns true, it finds the
 * ScrollView ancestor, waits briefly, then animates to the element at Position, which is centered
 * unless set.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quavatia.Behaviors
{
    class ScrollViewWhenVisibleBehavior : Behavior
    {
        VisualElement ViewElement { get; set; }

        public ScrollToPosition Position { get; set; } = ScrollToPosition.Center;

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            ViewElement = bindable as VisualElement;

            ViewElement.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            base.OnDetachingFrom(bindable);
            ViewElement.PropertyChanged -= OnPropertyChanged;
        }

        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This raises the behavior's own PropertyChanged, named "OnPropertyChanged", for every
            // change on the element.
            OnPropertyChanged("OnPropertyChanged");
            if (e.PropertyName.Equals("IsVisible") && ViewElement.IsVisible)
            {
                Element parent = ViewElement.Parent;
                // Elements with no ScrollView ancestor end with parent null and are not scrolled.
                while (parent != null && !(parent is ScrollView))
                {
                    parent = parent.Parent;
                }

                if (parent == null)
                    return;

                // The scroll starts 100 ms after the element turns visible.
                await Task.Delay(100);

                await (parent as ScrollView).ScrollToAsync(ViewElement, Position, true);
            }
        }
    }
}
