using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Quavatia
{
	public static class NumFormatter
	{
		/// <summary>
		/// Captures from the first non-zero digit to the end, or a lone trailing 0. Its length,
		/// minus one for a separator, is the significant-figure count.
		/// </summary>
		static Regex SigFigsFilter = new Regex($@"((?(?=0$)(?:0)|(?:[1-9]\d*[.,]?\d*$)))");

		/// <summary>
		/// Round a double to a given number of significant figures.
		/// </summary>
		public static double SigFigsRound(this double value, int significantFigures)
		{
			//Do nothing
			if (double.IsNaN(value))
				return double.NaN;
			if (significantFigures == 0)
				return 0;

			//How many digits there are left of the decimal point
			decimal scale = (decimal)Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1);

			// A value of 0 makes Log10 negative infinity and Pow zero, so zero returns 0 here.
			if (scale == decimal.Zero) return 0;

			//Round to scale - using MidpointRoudning.AwayFromZero 
			return (double)(scale * Math.Round((decimal)value / scale, significantFigures, MidpointRounding.AwayFromZero));
		}
        /// <summary>
        /// A zero factor returns the value unchanged. Example: 7.3 by 0.5 gives 14.6, rounded to
        /// 15, giving 7.5.
        /// </summary>
        public static double RoundToMultiplesOf(this double value, double factor) => factor != 0 ? (int)Math.Round(value / factor, MidpointRounding.AwayFromZero) * factor : value;

        /// <summary>
        /// Example: 1234 with 2 figures gives 10^(3 - 2 + 1) = 100.
        /// </summary>
        public static double MinimumSignificantStep(this double number, int significantFigures)
			=> Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(number))) - significantFigures + 1);

		#region NumberFormat

		/// <summary>
		///     Returns the Number of significant figures for a given measurement and its resolution.
		/// </summary>
		public static int GetSignificantFigures(this double value, double resolution)
		{
			int result;

			// Without a usable resolution, the figures are counted from the round-trip string of
			// the value itself.
			if (resolution == 0 || resolution < 1e-15)
			{
				string valueString = value.ToString("R");
				Match match = SigFigsFilter.Match(valueString);
				string matchString = match.Value;
				int significantFigureCount = matchString.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? matchString.Length - 1 : matchString.Length;
				return significantFigureCount;
			}
			else
			{
				//A value with a smaller delta than the sensors resolution is not readable
				if (resolution - Math.Abs(value) > 1e-15) return 0;

				//Round a given value to a certain resolution. Makes it possible to neglect floating point inaccuracies
				result = (int)Math.Abs(Math.Round(value / Math.Pow(10, (int)Math.Floor(Math.Log10(Math.Abs(resolution))))));

				// A value that rounds to zero still shows one figure.
				return result != 0 ? result.ToString().Length : 1;
			}
		}

		/// <summary>
		/// Removes all decimals in excess of a user-specified number.
		/// </summary>
		/// <param name="value">the value to be converted to a string</param>
		/// <param name="SignificantFigures">maximum number of significant figures to be provided</param>
		public static string ToSignificantFiguresString(this double value, int SignificantFigures)
		{
			string result = string.Empty;
			string valueString = value.ToString("R");
			Match match = SigFigsFilter.Match(valueString);

			//basically our code is counting the number of sig.figs the input number has
			string matchString = match.Value;
			int significantFigureCount = matchString.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) ? matchString.Length - 1 : matchString.Length;

            if (significantFigureCount != SignificantFigures)
			{
				string[] valueStrings = valueString.Replace("-", "").Split(new string[] { CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator }, StringSplitOptions.None);
				int numDecimalsAfter = valueStrings.Length > 1 ? valueStrings[1].Length : 0;

				// Example: "12.5" has 3 figures, so asking for 5 shows 1 + 2 = 3 decimals, giving
				// "12.500".
				int numDecimalsToShow = numDecimalsAfter + (SignificantFigures - significantFigureCount);

				// A negative count means fewer figures than integer digits, so the value is
				// rounded to a whole number instead.
				if (numDecimalsToShow >= 0) result = value.ToString("F" + numDecimalsToShow.ToString());
				else
				{
					// It doesn't make much sense to show a number with a precision up to the decimal
					// point if the delta between 2 measurements is lower than the measurement value. F.e.
					// for a measurement of 11.653 with a resolution of 1, the number to show without 
					// any decimal after the comma, the number will be 12.
					result = Convert.ToInt64(value).ToString("D");
				}
			}
			else result = value.ToString("R");

			return result;
		}
		#endregion

		/// <summary>
		/// Rounds mapped to the digit at 10^(v - e). Example: mapped 123.4 with raw 1.5 gives
		/// magnitude 2, so the result is 100. A zero raw or mapped counts as exponent 0.
		/// </summary>
		public static float MFSigFigsRound(float mapped, float raw = 0)
		{
			double e = 0;

			if (raw != 0) e = Math.Floor(Math.Log10(Math.Abs(raw)));

			double v = 0;

			if (mapped != 0) v = Math.Floor(Math.Log10(Math.Abs(mapped)));

			double magnitude = v - e;

			double rounded = Math.Round(mapped * Math.Pow(10.0, -magnitude)) * Math.Pow(10.0, magnitude);

			return (float) rounded;
		}
	}
}
