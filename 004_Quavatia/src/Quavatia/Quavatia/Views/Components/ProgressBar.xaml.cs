/*
 * A Xamarin.Forms grid control that shows a main percentage bar with a message, plus an optional
 * segmented secondary bar, and exposes each setting as a bindable property. Its OnPropertyChanged
 * override shows the secondary bar once a positive segment count arrives. When the platform
 * renderer is attached, it swaps any elastic-view behavior for a fresh one. Resize copies sizes
 * from the shared Parameters values onto elements named in the XAML, so InitializeComponent must
 * have run before it is called. Rearrange does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavatia.Behaviors;
using Quavatia.Styles;
using Quavatia.Util;
using static Quavatia.ViewModels.ProgressTracker;

namespace Quavatia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomProgressBar : Grid, IElasticView
    {
        /// <summary>
        /// Main bar value. It is one-way bound, so the control only reads it from its binding
        /// source and never pushes changes back.
        /// </summary>
        public static readonly BindableProperty PercentageProperty = BindableProperty.Create(propertyName: "Percentage", returnType: typeof(int), declaringType: typeof(CustomProgressBar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(propertyName: "Message", returnType: typeof(string), declaringType: typeof(CustomProgressBar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ShowProgressValueProperty = BindableProperty.Create(propertyName: "ShowProgressValue", returnType: typeof(bool), declaringType: typeof(CustomProgressBar), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ShowSecondaryBarProperty = BindableProperty.Create(propertyName: "ShowSecondaryBar", returnType: typeof(bool), declaringType: typeof(CustomProgressBar), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SecondaryBarPercentageProperty = BindableProperty.Create(propertyName: "SecondaryBarPercentage", returnType: typeof(double), declaringType: typeof(CustomProgressBar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty SecondaryBarMessageProperty = BindableProperty.Create(propertyName: "SecondaryBarMessage", returnType: typeof(string), declaringType: typeof(CustomProgressBar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Starts at 0, which leaves the secondary bar hidden until a positive count is set and
        /// OnPropertyChanged reacts to it.
        /// </summary>
        public static readonly BindableProperty SecondaryBarSegmentCountProperty = BindableProperty.Create(propertyName: "SecondaryBarSegmentCount", returnType: typeof(int), declaringType: typeof(CustomProgressBar), defaultValue: 0, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Per-segment statuses for the secondary bar. No binding mode is given, so the
        /// BindableProperty default applies. While this collection is non-null, OnPropertyChanged
        /// treats SecondaryBarPercentage changes as needing no further handling.
        /// </summary>
        public static readonly BindableProperty SecondaryBarSegmentsStatusProperty = BindableProperty.Create(propertyName: "SecondaryBarSegmentsStatus", returnType: typeof(ObservableCollection<ProgressStatus>), declaringType: typeof(ProgressBar), defaultValue: null);


        public int Percentage
        {
            get { return (int)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }
        public string Message
        {
            set { SetValue(MessageProperty, value); }
            get { return (string)GetValue(MessageProperty); }
        }

        public bool ShowProgressValue
        {
            set { SetValue(ShowProgressValueProperty, value); }
            get { return (bool)GetValue(ShowProgressValueProperty); }
        }

        public bool ShowSecondaryBar
        {
            set { SetValue(ShowSecondaryBarProperty, value); }
            get { return (bool)GetValue(ShowSecondaryBarProperty); }
        }

        public double SecondaryBarPercentage
        {
            set { SetValue(SecondaryBarPercentageProperty, value); }
            get { return (double)GetValue(SecondaryBarPercentageProperty); }
        }

        public string SecondaryBarMessage
        {
            set { SetValue(SecondaryBarMessageProperty, value); }
            get { return (string)GetValue(SecondaryBarMessageProperty); }
        }

        public int SecondaryBarSegmentCount
        {
            set { SetValue(SecondaryBarSegmentCountProperty, value); }
            get { return (int)GetValue(SecondaryBarSegmentCountProperty); }
        }

        public ObservableCollection<ProgressStatus> SecondaryBarSegmentsStatus
        {
            set { SetValue(SecondaryBarSegmentsStatusProperty, value); }
            get { return (ObservableCollection<ProgressStatus>)GetValue(SecondaryBarSegmentsStatusProperty); }
        }


        public CustomProgressBar() : base()
        {
            // Builds the XAML tree, which creates the named elements (ProgressBar,
            // PercentageLabel, Stage, SecondaryBarStage, ProgressInfo) that Resize writes to.
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Each branch matches on the registered property name string. A positive segment count
            // only ever sets ShowSecondaryBar to true; a later count of 0 does not hide the bar
            // again.
            if (propertyName.Equals(SecondaryBarSegmentCountProperty.PropertyName))
            {
                // Shows automatic Secondary tracker
                if (SecondaryBarSegmentCount > 0)
                    ShowSecondaryBar = true;
            }
            else if (propertyName.Equals(SecondaryBarPercentageProperty.PropertyName) && SecondaryBarSegmentsStatus != null)
            {
                // When segment statuses exist, a secondary percentage change stops here. The chain
                // is else-if, so the renderer branch below is skipped either way.
                return;
            }

            else if (propertyName.Equals("Renderer", StringComparison.OrdinalIgnoreCase))
            {
                // Looks up the shared resolver instance. The behavior reset runs only once this
                // view actually has a renderer.
                var renderer = DependencyService.Get<IRendererResolver>(DependencyFetchTarget.GlobalInstance);
                if (!renderer.HasRenderer(this)) return;

                // ToList copies the matching behaviors first, so removing them does not change
                // Behaviors while it is being enumerated. Exactly one new ElasticViewBehavior is
                // then added, so repeated renderer changes never stack behaviors.
                var behaviors = Behaviors.Where(bh => bh is ElasticViewBehavior).ToList();
                foreach (var behavior in behaviors) Behaviors.Remove(behavior);
                Behaviors.Add(new ElasticViewBehavior());
            }
        }

        public void Resize()
        {
            // Sizes come from the shared Parameters values, so every bar that is resized picks up
            // the same dimensions.
            ProgressBar.HeightRequest = Parameters.ProgressBarHeight;
            ProgressBar.WidthRequest = Parameters.ProgressBarWidth;
            PercentageLabel.FontSize = Parameters.FontSizeLarge;
            Stage.FontSize = Parameters.FontSizeSmall;
            SecondaryBarStage.FontSize = Parameters.FontSizeSmall;
            // The info area gets half the bar width; for example, a bar width of 300 gives 150.
            ProgressInfo.WidthRequest = (Parameters.ProgressBarWidth / 2);
        }

        /// <summary>
        /// Empty body. Calling it leaves the layout unchanged.
        /// </summary>
        public void Rearrange()
        {
        }
    }
}
