// Stand-in for Syncfusion.SfCarousel.XForms: SfCarousel.
// The carousel keeps its items, the index of the item in front and the duration of its swipe animation.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfCarousel.XForms
{
    public class SfCarousel : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>),
            typeof(SfCarousel), null);

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int),
            typeof(SfCarousel), 0, BindingMode.TwoWay);

        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(int),
            typeof(SfCarousel), 500);

        public SfCarousel()
        {
            LicenseCheck.OnControlCreated(this);
        }

        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>The duration of the move to another item, in milliseconds.</summary>
        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
    }
}
