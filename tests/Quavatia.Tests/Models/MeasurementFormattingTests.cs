/*
 * Checks how MeasurementViewModel turns ticks into ValueString: rounding to the sensor's
 * resolution, scaling by a linear unit factor, an extra figure when significant-figures-only is
 * off, and null when the factor is 0.
 */
using System.Globalization;
using Quavatia.Models;
using Quavatia.ViewModels;
using Xunit;

namespace Quavatia.Tests.Models
{
    public class MeasurementFormattingTests
    {
        public MeasurementFormattingTests()
        {
            // xUnit builds a new instance for each test, so every test runs in en-US, where "." is
            // the decimal point the expected strings use.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        static MeasurementViewModel Measured(double ticks, double resolution)
        {
            var measurement = new MeasurementModel { Resolution = resolution };
            measurement.Ticks = ticks;
            return new MeasurementViewModel(measurement);
        }

        static string Shown(MeasurementViewModel measurement, double unitsFactor, bool significantFiguresOnly)
        {
            // A new formatter is built on each call, so one view model can be shown with different
            // factors and flags in turn.
            measurement.Formatter = new MeasurementFormatter(
                new StrainUnitsConversion { Transformation = new LinearTransformation(() => unitsFactor) },
                new StorageModelSync<bool>(significantFiguresOnly));
            // Update recomputes ValueString from the measurement with the new formatter.
            measurement.Update();
            return measurement.ValueString;
        }

        [Fact]
        public void ValueIsRoundedToTheSensorResolutionAndConvertedToTheUnits()
        {
            // 123.4 ticks at resolution 1 round to 123; a factor of 0.01 then gives 1.23.
            var strain = Measured(123.4, 1);

            Assert.Equal("123", Shown(strain, 1, true));
            Assert.Equal("1.23", Shown(strain, 0.01, true));
        }

        [Fact]
        public void ConvertedValueGainsAFigureUnlessOnlySignificantFiguresAreShown()
        {
            var strain = Measured(123.4, 1);

            // With significant-figures-only off, 123 × 0.01 shows as "1.230", one figure more,
            // while a factor of 1 still shows "123".
            Assert.Equal("1.230", Shown(strain, 0.01, false));
            Assert.Equal("123", Shown(strain, 1, false));
        }

        [Fact]
        public void UnitsThatCannotConvertGiveNoValue()
        {
            // A factor of 0 gives no value string at all instead of "0".
            Assert.Null(Shown(Measured(123.4, 1), 0, false));
        }
    }
}
