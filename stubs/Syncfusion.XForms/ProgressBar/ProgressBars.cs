// Stand-in for Syncfusion.XForms.ProgressBar (Syncfusion.SfProgressBar.XForms): SfCircularProgressBar and
// SfLinearProgressBar. Each keeps its progress, held within 0..100.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public abstract class ProgressBarBase : View
    {
        /// <summary>
        /// The range is fixed at 0..100 here, while the Syncfusion bars take it from their Minimum
        /// and Maximum properties, which default to 0 and 100.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double),
            typeof(ProgressBarBase), 0d, coerceValue: (bindable, value) => Math.Min(Math.Max((double)value, 0d), 100d));

        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color),
            typeof(ProgressBarBase), Color.Default);

        protected ProgressBarBase()
        {
            LicenseCheck.OnControlCreated(this);
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }
    }

    public class SfCircularProgressBar : ProgressBarBase
    {
        public static readonly BindableProperty ShowProgressValueProperty = BindableProperty.Create(nameof(ShowProgressValue), typeof(bool),
            typeof(SfCircularProgressBar), true);

        public bool ShowProgressValue
        {
            get { return (bool)GetValue(ShowProgressValueProperty); }
            set { SetValue(ShowProgressValueProperty, value); }
        }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
    }
}
