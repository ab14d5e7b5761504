/*
 * Central sizing rules derived from App.ViewPort. Most values multiply a factor by MinDimension,
 * the smaller screen side, or by the height, then cap the result with a fixed maximum through
 * Math.Min. Expression-bodied members recompute on every read, so they follow rotation and
 * resizing, while the get-only values stay fixed. Sizes chain: for a 400 by 800 view,
 * FontSizeMedium is min(24, 30) = 24, DeviceListItemSize is 48 and DeviceListSize is 240.
 */
using System;
using Xamarin.Forms;

namespace Quavatia.Styles
{
    public static class Parameters
    {
        //min of the width and height
        public static float MinDimension => Math.Min(App.ViewPort.Rect.Width, App.ViewPort.Rect.Height);

        //max dimensions
        public static float MaxListWidth { get; } = 600;
        public static float MaxListHeight { get; } = 500;
        public static float MaxPBarWidth { get; } = 500;
        public static float MaxPBarHeight { get; } = 500;
        public static float MaxPopupWidth { get; } = 480;
        public static float MaxFontSizeTiny { get; } = 20;
        public static float MaxFontSizeSmall { get; } = 25;
        public static float MaxFontSizeMedium { get; } = 30;
        public static float MaxFontSizeLarge { get; } = 50;
        public static float MaxMargin { get; } = 20;


        //Max Sizes
        public static float ListWidth => Math.Min(App.ViewPort.Rect.Width, MaxListWidth);
        public static float ListHeight => Math.Min(0.6f * App.ViewPort.Rect.Height, MaxListHeight);
        /// <summary>
        /// Same formula as FontSizeTiny: with MinDimension 400 it gives min(14, 20) = 14.
        /// </summary>
        public static float LegendFont => Math.Min(TinyFontFactor * MinDimension, MaxFontSizeTiny);


        public static float ProgressBarWidth => Math.Min(0.9f * MinDimension, MaxPBarWidth);
        public static float ProgressBarHeight => Math.Min(0.9f * MinDimension, MaxPBarHeight);

        /// <summary>
        /// This returns a double with no cap, for example 400 / 3 ≈ 133.3.
        /// </summary>
        public static double DialogPopupMinimumDimension => MinDimension / 3;

        public static float TinyFontFactor { get; } = 0.035f;
        public static float SmallFontFactor { get; } = 0.05f;
        public static float MediumFontFactor { get; } = 0.06f;
        public static float LargeFontFactor { get; } = 0.09f;
        public static float WidenessThreshold { get; } = 1.8f;
        /// <summary>
        /// These sizes scale with the height alone and have no cap. With a height of 800,
        /// MeasurementFontSizeLarge is 72, while FontSizeLarge on a 400-wide view is min(36, 50) =
        /// 36.
        /// </summary>
        public static float MeasurementFontSizeTiny => TinyFontFactor * App.ViewPort.Rect.Height;
        public static float MeasurementFontSizeSmall => SmallFontFactor * App.ViewPort.Rect.Height;
        public static float MeasurementFontSizeMedium => MediumFontFactor * App.ViewPort.Rect.Height;
        public static float MeasurementFontSizeLarge => LargeFontFactor * App.ViewPort.Rect.Height;

        //Keep all font sizes within sensible bounds
        public static float FontSizeTiny => Math.Min(TinyFontFactor * MinDimension, MaxFontSizeTiny);
        public static float FontSizeSmall => Math.Min(SmallFontFactor * MinDimension, MaxFontSizeSmall);
        public static float FontSizeMedium => Math.Min(MediumFontFactor * MinDimension, MaxFontSizeMedium);
        public static float FontSizeLarge => Math.Min(LargeFontFactor * MinDimension, MaxFontSizeLarge);


        /// <summary>
        /// In portrait the value is scaled to 70 percent, for example 30 becomes 21; in landscape
        /// it passes through unchanged.
        /// </summary>
        public static float ConvertForOrientation(float num)
        {
            return (App.ViewPort.IsPortrait) ? 0.7f * num : num;
        }

         
        public static float FontSizeToIconHeight(float num) => 0.7f * num;



        public static Thickness HighlightingMargin { get; } = new Thickness(2);

        public static double Opacity { get; } = 0.7;
        public static double ButtonBorderWidth { get; } = 2;
        public static double DeviceListItemSpacing { get; } = 3;
        public static float CornerRadius { get; } = 5;


        /// <summary>
        /// Allows 6 units per character, capped at 480: 50 characters give 300, and 100 characters
        /// give 480. The int product is compared through the float overload of Math.Min.
        /// </summary>
        public static float PopupWidth(int TextLength)
        {
            return Math.Min(6 * TextLength, MaxPopupWidth);
        }
        public static float DeviceListItemSize => 2 * FontSizeMedium;
        public static float DeviceListSize => 5 * DeviceListItemSize;

        /// <summary>
        /// With MinDimension 400 these give 4 and 8; the cap of 20 only applies once the smaller
        /// side passes 1000 for thick margins or 2000 for thin ones.
        /// </summary>
        public static float ThinMarginValue => Math.Min(0.01f * MinDimension, MaxMargin);
        public static float ThickMarginValue => Math.Min(0.02f * MinDimension, MaxMargin);

        public static Thickness ThickMargin => new Thickness(ThickMarginValue);

        public static Thickness ThinMargin => new Thickness(ThinMarginValue);

        /// <summary>
        /// The two-argument Thickness is horizontal then vertical, so the sides get the thick
        /// margin and the top and bottom get the thin one.
        /// </summary>
        public static Thickness BurgerMargin => new Thickness(ThickMarginValue, ThinMarginValue);

        public static Thickness ThinMarginLR => new Thickness(ThinMarginValue, 0.0);
        public static Thickness ThickMarginLR => new Thickness(ThickMarginValue, 0.0);
        /// <summary>
        /// The four-argument Thickness order is left, top, right, bottom, so the LRB variants leave
        /// the top at zero and the LRT variants leave the bottom at zero.
        /// </summary>
        public static Thickness ThinMarginLRB => new Thickness(ThinMarginValue, 0.0, ThinMarginValue, ThinMarginValue);

        public static Thickness ThickMarginLRB => new Thickness(ThickMarginValue, 0.0, ThickMarginValue, ThickMarginValue);
        public static Thickness ThinMarginLRT => new Thickness(ThinMarginValue, ThinMarginValue, ThinMarginValue, 0.0);
        public static Thickness ThickMarginLRT => new Thickness(ThickMarginValue, ThickMarginValue, ThickMarginValue, 0.0);
        
        public static Thickness ChartLegendMargin => new Thickness(10, 0, 0, 5);

        /// <summary>
        /// The large width uses the uncapped height-based size, for example 2 × 72 + 25 = 169 at a
        /// height of 800, while the small and tiny widths use the capped font sizes.
        /// </summary>
        public static float PickerWidthLarge => 2 * MeasurementFontSizeLarge + 25;
        public static float PickerWidthSmall => 2 * FontSizeSmall + 40;
        public static float PickerWidthTiny => 2 * FontSizeTiny + 20;

        /// <summary>
        /// Portrait uses 2.5 times the large measurement font and landscape uses 3 times it, for
        /// example 180 or 216 when that font is 72.
        /// </summary>
        public static float SensorListWidth => App.ViewPort.IsPortrait ? 2.5f * MeasurementFontSizeLarge : 3 * MeasurementFontSizeLarge;
    }

}
