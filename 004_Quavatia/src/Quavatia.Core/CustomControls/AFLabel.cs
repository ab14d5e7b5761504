/*
 * Label that, when AutoFit is on, shrinks its font so that text measured at MaxFontSize fits the
 * size it is given. OnMeasure asks for the size the text needs at MaxFontSize. After allocation,
 * AutoFitLabel scales MaxFontSize down by the ratio of needed to available space and publishes the
 * result as FittedFontSize; OnPropertyChanged then applies that value as the real font size.
 * Results are cached per allocated size and MaxFontSize, and the cache is cleared when a
 * layout-affecting property changes. A three-value history of fitted sizes detects back-and-forth
 * swings between layout passes and skips the next fit when one occurs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Quavatia.Util;
using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    public class AFLabel : Label
    {
        #region Fields

        public static readonly BindableProperty AutoFitProperty =
            BindableProperty.Create(nameof(AutoFit), typeof(bool), typeof(AFLabel), null,
                BindingMode.OneWay);

        /// <summary>
        /// Holds the MaxLines value saved while AutoFit forces a single line, so it can be restored
        /// when AutoFit is turned off.
        /// </summary>
        public static readonly BindableProperty MaxLinesCacheProperty =
            BindableProperty.Create(nameof(MaxLinesCache), typeof(int), typeof(AFLabel), null,
                BindingMode.OneWay);

        /// <summary>
        /// Font size used for measuring and the upper bound for fitting, 50 by default. When
        /// AutoFit is off it is applied directly as the font size.
        /// </summary>
        public static readonly BindableProperty MaxFontSizeProperty =
            BindableProperty.Create(nameof(MaxFontSize), typeof(double), typeof(AFLabel), 50.0,
                    BindingMode.OneWay, null, null, null, null);

        /// <summary>
        /// Output of AutoFitLabel. Its change notification is what actually applies the font size.
        /// </summary>
        public static readonly BindableProperty FittedFontSizeProperty =
            BindableProperty.Create(nameof(FittedFontSize), typeof(double), typeof(AFLabel), null,
                BindingMode.OneWay);

        /// <summary>
        /// Span texts joined into one string, used as the text key in place of Text when Text is
        /// null.
        /// </summary>
        private string _FormattedString;
        /// <summary>
        /// One-shot flag: when it is set, the next AutoFitLabel call only clears it and returns.
        /// </summary>
        private bool OscillationDetected = false;
        /// <summary>
        /// The last three fitted sizes, oldest first.
        /// </summary>
        private double[] LastSequence = new double[3];

        /// <summary>
        /// Size the text needs at a given MaxFontSize, margins included, filled by OnMeasure.
        /// </summary>
        private Dictionary<(double size, string text), Size> desiredMaxSize = new Dictionary<(double, string), Size>();
        /// <summary>
        /// Fitted font size for each pair of allocated size and MaxFontSize.
        /// </summary>
        private Dictionary<SizeFontSize, double> OptimalFontSizeCache = new Dictionary<SizeFontSize, double>();

        #endregion

        public AFLabel()
        {
        }

        #region Methods

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == FormattedTextProperty.PropertyName)
            {
                // Setting FormattedString raises its own change, which falls through to the
                // cache-clearing branch below and refits.
                FormattedString = string.Join("", FormattedText.Spans.Select(span => span.Text).ToArray());
            }

            if (propertyName == FittedFontSizeProperty.PropertyName && AutoFit)
            {
                // Records the new value before deciding, so a swing such as 12, 14, 12 is seen on
                // the third value.
                OscillationDetected = CheckOscillation(FittedFontSize);

                // Differences of 0.1 or less are ignored, which avoids re-applying almost the same
                // size.
                if (Math.Abs(FontSize - FittedFontSize) > 0.1)
                {
                    if (!OscillationDetected)
                        SetLabelFontSizeValue(FittedFontSize);
                    else
                    {
                        var _Length = LastSequence.Length;
                        var min = Math.Min(LastSequence[_Length - 1], LastSequence[_Length - 1]);
                        SetLabelFontSizeValue(min);
                    }
                }
            }
            else
            {
                if (propertyName == AutoFitProperty.PropertyName)
                {
                    if (AutoFit)
                    {
                        // Fitting assumes one line, so the current MaxLines is saved and one line
                        // is forced; turning AutoFit off restores the saved value.
                        MaxLinesCache = MaxLines;
                        MaxLines = 1;
                    }
                    else
                        MaxLines = MaxLinesCache;
                }
                else if (propertyName == MaxFontSizeProperty.PropertyName)
                {
                    // Without fitting, the maximum is used as-is.
                    if (!AutoFit)
                        SetLabelFontSizeValue(MaxFontSize);
                }
                else if (propertyName == PaddingProperty.PropertyName ||
                         propertyName == MarginProperty.PropertyName ||
                         propertyName == TextDecorationsProperty.PropertyName ||
                         propertyName == CharacterSpacingProperty.PropertyName ||
                         propertyName == FlowDirectionProperty.PropertyName ||
                         propertyName == FontAttributesProperty.PropertyName ||
                         propertyName == FontFamilyProperty.PropertyName ||
                         propertyName == nameof(FormattedString) ||
                         propertyName == TextProperty.PropertyName ||
                         propertyName == LineHeightProperty.PropertyName ||
                         propertyName == LineBreakModeProperty.PropertyName ||
                         propertyName == MinimumHeightRequestProperty.PropertyName ||
                         propertyName == MinimumWidthRequestProperty.PropertyName ||
                         propertyName == RotationProperty.PropertyName ||
                         propertyName == RotationXProperty.PropertyName ||
                         propertyName == RotationYProperty.PropertyName ||
                         propertyName == ScaleProperty.PropertyName ||
                         propertyName == ScaleXProperty.PropertyName ||
                         propertyName == ScaleYProperty.PropertyName ||
                         propertyName == StyleProperty.PropertyName ||
                         propertyName == TextTransformProperty.PropertyName ||
                         propertyName == TextTypeProperty.PropertyName ||
                         propertyName == TranslationXProperty.PropertyName ||
                         propertyName == TranslationYProperty.PropertyName ||
                         propertyName == VisualProperty.PropertyName)
                {
                    // Every property listed can change how large the text measures, so cached
                    // results no longer hold and the fit is recalculated.
                    OptimalFontSizeCache.Clear();
                    AutoFitLabel();
                }

                base.OnPropertyChanged(propertyName);

                // Runs after base notification so that AutoFit and the MaxLines change are in
                // place before fitting.
                if (propertyName == AutoFitProperty.PropertyName || propertyName == nameof(Text))
                {
                    AutoFitLabel();
                }
            }
        }

        /// <summary>
        /// Slides the window left by one and appends the new value. It reports a swing when the
        /// oldest and newest match, e.g. 20, 18, 20.
        /// </summary>
        private bool CheckOscillation(double newValue)
        {
            var new_Sequence = new double[LastSequence.Length];
            Array.Copy(LastSequence, 1, new_Sequence, 0, LastSequence.Length - 1);
            new_Sequence[LastSequence.Length - 1] = newValue;
            LastSequence = new_Sequence;

            if (new_Sequence[0] == new_Sequence[2])
                return true;

            return false;
        }

        /// <summary>
        /// The allocated Width and Height are the available space AutoFitLabel fits into, so a new
        /// allocation triggers a refit.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            AutoFitLabel();
        }

        /// <summary>
        /// Private, but its change still goes through the overridden OnPropertyChanged by name.
        /// </summary>
        private string FormattedString
        {
            get => _FormattedString;
            set
            {
                if (value != _FormattedString)
                {
                    _FormattedString = value;
                    OnPropertyChanged(nameof(FormattedString));
                }
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // When fitting is on, the requested size is the text's natural size at MaxFontSize.
            // The layout then decides how much space is actually available.
            if (!AutoFit) return base.OnMeasure(widthConstraint, heightConstraint);

            Size fontSize = new Size();
            // A copy is measured so this label's own FontSize is left alone. The result is cached
            // per MaxFontSize and text.
            if (!desiredMaxSize.ContainsKey((MaxFontSize, Text ?? FormattedString)))
            {
                var label = this.Copy();
                label.FontSize = MaxFontSize;
                fontSize = label.MeasureText();
                fontSize.Width += label.Margin.HorizontalThickness;
                fontSize.Height += label.Margin.VerticalThickness;
                desiredMaxSize.Add((MaxFontSize, Text ?? FormattedString), fontSize);
            }
            else
                fontSize = desiredMaxSize[(MaxFontSize, Text ?? FormattedString)];

            return new SizeRequest(fontSize);
        }

        public void AutoFitLabel()
        {
            // Width and Height stay below 0.1 until the label has been laid out, so nothing is
            // fitted before then.
            if (!AutoFit || Height < 0.1 || Width < 0.1) return;
            if (OscillationDetected)
            {
                OscillationDetected = false;
                return;
            }

            var _FontSize = MaxFontSize;
            var _FittedFontSize = MaxFontSize;
            var currentSizeFont = new SizeFontSize
            {
                Size = new Size(Width, Height),
                FontSize = MaxFontSize
            };

            // If already calculated for this size, return
            if (OptimalFontSizeCache.ContainsKey(currentSizeFont))
            {
                _FittedFontSize = OptimalFontSizeCache[currentSizeFont];
                FittedFontSize = _FittedFontSize;
                return;
            }

            var horizontalMargin = this.Margin.HorizontalThickness;
            var verticalMargin = this.Margin.VerticalThickness;
            double desireHeight, desireWidth;
            // Uses the measurement cached by OnMeasure when there is one. Otherwise a copy is
            // measured here, and that result is not stored.
            if (!desiredMaxSize.ContainsKey((MaxFontSize, Text ?? FormattedString)))
            {
                var label = this.Copy();
                label.FontSize = _FontSize;
                var fontSize = label.MeasureText();
                // A zero measurement leaves FittedFontSize unchanged and caches nothing.
                if (fontSize.Equals(Size.Zero)) return;
                desireHeight = fontSize.Height + verticalMargin;
                desireWidth = fontSize.Width + horizontalMargin;
            }
            else
            {
                var measure = desiredMaxSize[(MaxFontSize, Text ?? FormattedString)];
                desireHeight = measure.Height + verticalMargin;
                desireWidth = measure.Width + horizontalMargin;
            }

            // The font shrinks in proportion to the overflow, with margins removed from both sides
            // of the ratio. Needed 60, available 30, margins 0 and MaxFontSize 50 give a relation
            // of 2 and a font of 25.
            if (Height != -1 && Height < desireHeight)
            {
                var relation = (desireHeight - verticalMargin) / (Height - verticalMargin);
                _FittedFontSize = Math.Min(_FittedFontSize, _FontSize / relation);
            }

            // The same rule applies to width, and the smaller of the two results is kept.
            if (Width != -1 && Width < desireWidth)
            {
                var relation = (desireWidth - horizontalMargin) / (Width - horizontalMargin);
                _FittedFontSize = Math.Min(_FittedFontSize, _FontSize / relation);
            }

            //Add font's size to cache
            OptimalFontSizeCache.Add(currentSizeFont, _FittedFontSize);
            // The setter ignores changes of 0.01 or less; a real change goes to OnPropertyChanged,
            // which applies it.
            FittedFontSize = _FittedFontSize;
        }

        #endregion

        #region Properties

        public bool AutoFit
        {
            get { return (bool)GetValue(AutoFitProperty); }
            set { SetValue(AutoFitProperty, value); }
        }

        public int MaxLinesCache
        {
            get { return (int)GetValue(MaxLinesCacheProperty); }
            set { SetValue(MaxLinesCacheProperty, value); }
        }

        /// <summary>
        /// Reading returns the applied size, but writing sets MaxFontSize, so assigned sizes go
        /// through the fitting logic. SetLabelFontSizeValue is the only place here that writes the
        /// base font size.
        /// </summary>
        public new double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }

        private void SetLabelFontSizeValue(double value) => SetValue(FontSizeProperty, value);

        public double MaxFontSize
        {
            get { return (double)GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }

        public double FittedFontSize
        {
            get { return (double)GetValue(FittedFontSizeProperty); }
            // The 0.01 threshold stops tiny rounding differences from starting another
            // apply-and-refit round.
            internal set { if (Math.Abs(value - FittedFontSize) > 0.01)SetValue(FittedFontSizeProperty, value); }
        }

        #endregion
    }
}
