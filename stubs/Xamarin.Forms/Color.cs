// Stand-in for Xamarin.Forms: Color (doubles R, G, B, A; Default is the "unset" color) and ColorTypeConverter.
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    /// <summary>
    /// This stub has none of the HSL members of the Color in Xamarin.Forms: no Hue, Saturation or
    /// Luminosity, and no With... or AddLuminosity methods.
    /// </summary>
    [TypeConverter(typeof(ColorTypeConverter))]
    public readonly struct Color : IEquatable<Color>
    {
        readonly bool isSet;
        readonly double r;
        readonly double g;
        readonly double b;
        readonly double a;

        public Color(double r, double g, double b, double a)
        {
            isSet = true;
            this.r = Clamp(r);
            this.g = Clamp(g);
            this.b = Clamp(b);
            this.a = Clamp(a);
        }

        /// <summary>The color that means "not set" (all components -1).</summary>
        public static Color Default => default(Color);

        public bool IsDefault => !isSet;
        public double R => isSet ? r : -1;
        public double G => isSet ? g : -1;
        public double B => isSet ? b : -1;
        public double A => isSet ? a : -1;

        /// <summary>
        /// Only these ten named colors exist as fields here, while Xamarin.Forms defines the full
        /// named set. Code that uses any other Color field will not compile against this stub.
        /// </summary>
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color LightGreen = FromRgb(144, 238, 144);
        public static readonly Color GreenYellow = FromRgb(173, 255, 47);
        public static readonly Color CadetBlue = FromRgb(95, 158, 160);

        public Color MultiplyAlpha(double alpha)
        {
            return new Color(R, G, B, A * alpha);
        }

        public static Color FromRgb(double r, double g, double b)
        {
            return new Color(r, g, b, 1);
        }

        public static Color FromRgb(int r, int g, int b)
        {
            return FromRgba(r, g, b, 255);
        }

        public static Color FromRgba(double r, double g, double b, double a)
        {
            return new Color(r, g, b, a);
        }

        public static Color FromRgba(int r, int g, int b, int a)
        {
            return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        }

        /// <summary>Reads "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" (the '#' may be left out); anything else gives Default.</summary>
        public static Color FromHex(string hex)
        {
            if (!TryParseHex(hex, out var color))
                return Default;
            return color;
        }

        internal static bool TryParseHex(string hex, out Color color)
        {
            color = Default;
            if (hex == null)
                return false;
            hex = hex.Trim();
            if (hex.StartsWith("#", StringComparison.Ordinal))
                hex = hex.Substring(1);
            foreach (char c in hex)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }

            int Digit(int index) => Convert.ToInt32(hex.Substring(index, 1), 16) * 17;
            int Pair(int index) => Convert.ToInt32(hex.Substring(index, 2), 16);
            switch (hex.Length)
            {
                case 3:
                    color = FromRgba(Digit(0), Digit(1), Digit(2), 255);
                    return true;
                case 4:
                    color = FromRgba(Digit(1), Digit(2), Digit(3), Digit(0));
                    return true;
                case 6:
                    color = FromRgba(Pair(0), Pair(2), Pair(4), 255);
                    return true;
                case 8:
                    color = FromRgba(Pair(2), Pair(4), Pair(6), Pair(0));
                    return true;
                default:
                    return false;
            }
        }

        public static implicit operator Color(System.Drawing.Color color)
        {
            if (color.IsEmpty)
                return Default;
            return FromRgba(color.R, color.G, color.B, color.A);
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public bool Equals(Color other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(R, G, B, A);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);
        }

        static double Clamp(double value)
        {
            return Math.Min(1, Math.Max(0, value));
        }
    }

    /// <summary>Reads colors written in XAML: hex forms, "Default", named colors ("Red", "Color.Red").</summary>
    public class ColorTypeConverter : TypeConverter
    {
        /// <summary>
        /// This converter does not read the rgb(), rgba(), hsl() or hsla() forms that Xamarin.Forms
        /// accepts. Such strings are neither hex nor a known name, so they reach the throw at the
        /// end.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
                throw new InvalidOperationException($"Cannot convert null into {typeof(Color)}");
            value = value.Trim();
            if (Color.TryParseHex(value, out var color) && value.StartsWith("#", StringComparison.Ordinal))
                return color;

            var name = value.StartsWith("Color.", StringComparison.OrdinalIgnoreCase) ? value.Substring(6) : value;
            if (string.Equals(name, "Default", StringComparison.OrdinalIgnoreCase))
                return Color.Default;
            if (string.Equals(name, "Transparent", StringComparison.OrdinalIgnoreCase))
                return Color.Transparent;
            var known = System.Drawing.Color.FromName(name);
            if (known.IsKnownColor && !known.IsSystemColor)
                return (Color)known;
            if (Color.TryParseHex(value, out color))
                return color;
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(Color)}");
        }
    }
}
