/*
 * Extends CarouselView to report whether it rests on the first or last item and how far the user
 * has scrolled, as a percentage from 0 to 100. TotalItems is counted from ItemsSource whenever
 * that property is replaced. The position flags and the progress calculation both depend on that
 * count.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class CarouselView : Xamarin.Forms.CarouselView
    {

        public static readonly BindableProperty ProgressProperty = 
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(CarouselView), default(double), BindingMode.OneWay);

        public static readonly BindableProperty TotalItemsProperty =
            BindableProperty.Create(nameof(TotalItems), typeof(int), typeof(CarouselView), default(int), BindingMode.OneWay);

        /// <summary>
        /// IsAtStart and IsAtEnd are plain properties, not bindable ones, and raise a change
        /// notification only when their value actually changes.
        /// </summary>
        private bool _IsAtStart = true;
        public bool IsAtStart
        {
            get => _IsAtStart;
            set
            {
                if(value != _IsAtStart)
                {
                    _IsAtStart = value;
                    OnPropertyChanged(nameof(IsAtStart));
                }
            }
        }
        private bool _IsAtEnd = false;
        public bool IsAtEnd
        {
            get => _IsAtEnd;
            set
            {
                if (value != _IsAtEnd)
                {
                    _IsAtEnd = value;
                    OnPropertyChanged(nameof(IsAtEnd));
                }
            }
        }
       
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public int TotalItems
        {
            get { return (int)GetValue(TotalItemsProperty); }
            set { SetValue(TotalItemsProperty, value); }
        }

    

        public CarouselView()
        {
         
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName.Equals(nameof(ItemsSource)))
            {
               
                // The count is taken only when the ItemsSource property is assigned, so items
                // later added to or removed from the same collection are not counted.
                if (ItemsSource != null) TotalItems = ItemsSource.Cast<object>().Count();
                
            } else if(propertyName.Equals(nameof(IsDragging)))
            {
            }
            
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
        }

        protected override void OnPositionChanged(PositionChangedEventArgs args)
        {
            base.OnPositionChanged(args);
            IsAtStart = (Position == 0);
            // With 5 items, position 4 sets IsAtEnd to true.
            IsAtEnd = (Position == TotalItems - 1);
        }

        protected override void OnScrolled(ItemsViewScrolledEventArgs e)
        {
            base.OnScrolled(e);
            // The scrollable width is Width multiplied by (TotalItems - 1). On iOS the absolute
            // offset is divided by it: with a width of 300 and 4 items that is 900, so an offset
            // of 450 gives 50. Other platforms add each HorizontalDelta to the previous Progress
            // instead.
            if (Device.RuntimePlatform == Device.iOS) Progress = 100 * e.HorizontalOffset / (Width * (TotalItems - 1));
            else Progress += 100 * e.HorizontalDelta / (Width * (TotalItems - 1));

            // Clamping keeps the result between 0 and 100, including after overscroll or when
            // accumulated deltas drift.
            if (Progress > 100) Progress = 100;
            else if (Progress < 0) Progress = 0;

        }
    }
}
