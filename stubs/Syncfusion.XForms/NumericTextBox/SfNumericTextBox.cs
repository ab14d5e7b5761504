// Stand-in for Syncfusion.SfNumericTextBox.XForms: SfNumericTextBox and Parsers.
// The box keeps a numeric Value (a double): whatever is set (a number or text) is parsed, clamped to
// Minimum..Maximum and rounded to MaximumNumberDecimalDigits, as the box does on entry; null stays null (an empty
// box). Text that is no number leaves the value as it was.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    /// <summary>
    /// Every value set on the box passes through CoerceNumber, the coerce callback of
    /// ValueProperty, so Value holds null or a double. A change to Minimum, Maximum or
    /// MaximumNumberDecimalDigits sets the held value again, so it is coerced under the new rule.
    /// With Minimum 0, Maximum 10 and 2 digits, the text "12.345" becomes 10 and the number 3.14159
    /// becomes 3.14; NaN or text that cannot be parsed keeps the value held before.
    /// </summary>
    public enum Parsers
    {
        Numeric,
        Decimal,
    }

    public class SfNumericTextBox : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object),
            typeof(SfNumericTextBox), null, BindingMode.TwoWay, coerceValue: (bindable, value) => ((SfNumericTextBox)bindable).CoerceNumber(value));

        public static readonly BindableProperty ParserModeProperty = BindableProperty.Create(nameof(ParserMode), typeof(Parsers),
            typeof(SfNumericTextBox), Parsers.Numeric);

        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double),
            typeof(SfNumericTextBox), double.MinValue, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double),
            typeof(SfNumericTextBox), double.MaxValue, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty = BindableProperty.Create(nameof(MaximumNumberDecimalDigits),
            typeof(int), typeof(SfNumericTextBox), 2, propertyChanged: OnRuleChanged);

        public static readonly BindableProperty FormatStringProperty = BindableProperty.Create(nameof(FormatString), typeof(string),
            typeof(SfNumericTextBox), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color),
            typeof(SfNumericTextBox), Color.Default);

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(SfNumericTextBox), ReturnType.Default);

        public SfNumericTextBox()
        {
            LicenseCheck.OnControlCreated(this);
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Parsers ParserMode
        {
            get { return (Parsers)GetValue(ParserModeProperty); }
            set { SetValue(ParserModeProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int MaximumNumberDecimalDigits
        {
            get { return (int)GetValue(MaximumNumberDecimalDigitsProperty); }
            set { SetValue(MaximumNumberDecimalDigitsProperty, value); }
        }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        static void OnRuleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (SfNumericTextBox)bindable;
            // Apply the new rule to the value held: it is coerced again on the way in.
            if (box.Value != null)
                box.SetValue(ValueProperty, box.Value);
        }

        object CoerceNumber(object value)
        {
            if (value == null)
                return null;

            double number;
            if (value is string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return null;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
                    && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return Value;
            }
            else
            {
                try
                {
                    number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
                {
                    return Value;
                }
            }

            if (double.IsNaN(number))
                return Value;

            double minimum = Minimum;
            double maximum = Maximum;
            if (minimum <= maximum)
                number = Math.Min(Math.Max(number, minimum), maximum);

            int digits = Math.Min(Math.Max(MaximumNumberDecimalDigits, 0), 15);
            if (!double.IsInfinity(number) && Math.Abs(number) < 1e15)
                number = Math.Round(number, digits, MidpointRounding.AwayFromZero);
            return number;
        }
    }
}
