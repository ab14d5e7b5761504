/*
 * Checks two app preferences against the Clamping application of the fake set. The inches setting
 * switches the bar diameter's displayed unit while its stored value stays in millimetres. The
 * significant-figures setting shortens the tie bar's force text in kilonewtons. Both settings and
 * the units picker are put back in finally, since App.AppSettings is static and every test sees
 * it.
 */
using System.Threading.Tasks;
using Quavatia.Models;
using Quavatia.Resx;
using Quavatia.ViewModels.SystemSpecific.QE;
using Xunit;
using static Quavatia.Tests.AppFixture;
using static Quavatia.Tests.Offline.FakeQE2008W;

namespace Quavatia.Tests.Offline
{
    [Collection("App")]
    public class PreferencesTests
    {
        readonly AppFixture fixture;

        public PreferencesTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task PreferencesChangeTheLengthUnitAndTheFiguresOfTheForcesPicked()
        {
            // Original values, restored in finally.
            bool inches = App.AppSettings.UseInches.SettingValue, significantOnly = App.AppSettings.ShowSignificantFiguresOnly.SettingValue;
            await using var set = await OpenAsync(fixture, 0);
            var measurement = set.Page<QEMeasurementViewModel>(0);
            var clamping = measurement.ClampingModel;
            var tieBar = clamping.TieBars[0];
            try
            {
                App.AppSettings.UseInches.SettingValue = true;
                Assert.Contains(AppResources.Inches, QEParametersModel.BarDiameter.Hint);
                // Worked: a stored 50.8 mm shows as 2 in, compared to 6 decimal places.
                Assert.Equal(QEParametersModel.BarDiameter.Value / 25.4, QEParametersModel.BarDiameter.SettingValue, 6);   // kept in mm

                measurement.OpenUnitPickerCommand.Execute(null);
                // The popup the command just opened is the newest of its type on the main page.
                var unitPicker = (UnitPickerViewModel)AppFixture.Newest<Quavatia.Views.SystemSpecific.QE.UnitPickerPopup>(fixture.App.MainPage).BindingContext;
                unitPicker.UnitPicker.SettingValue = measurement.UnitsModel.Units.Kilonewtons;
                Assert.True(measurement.UnitsModel.ForceIsVisible);
                // ValueString is checked for null first because Value parses it; a positive
                // reading gives a real tie bar force to format.
                await Until(() => tieBar.GetMeasurement[MeasurementType.Strain].ValueString != null && Value(tieBar) > 0);
                // From here the test calls Update itself for each setting, so each string comes
                // from its own call.
                clamping.UnsubscribeFromNotifications();
                string significant, all;
                double ticks;
                do   // both read from the same replayed value
                {
                    // Tick value before both updates; if it moved meanwhile, the loop runs again.
                    ticks = tieBar.GetMeasurement[MeasurementType.Strain].Measurement.Ticks;
                    App.AppSettings.ShowSignificantFiguresOnly.SettingValue = true;
                    await clamping.Update(MeasurementType.Strain);
                    significant = tieBar.GetMeasurement[MeasurementType.Strain].ValueString;
                    App.AppSettings.ShowSignificantFiguresOnly.SettingValue = false;
                    await clamping.Update(MeasurementType.Strain);
                    all = tieBar.GetMeasurement[MeasurementType.Strain].ValueString;
                }
                while (ticks != tieBar.GetMeasurement[MeasurementType.Strain].Measurement.Ticks);
                Assert.True(all.Length > significant.Length, $"{all} shows no more figures than {significant}");
                // Rounding only drops figures, so the two readings stay within 1 unit, as 12.3456
                // does against 12.3.
                Assert.Equal(double.Parse(significant), double.Parse(all), tolerance: 1);
            }
            finally
            {
                App.AppSettings.UseInches.SettingValue = inches;
                App.AppSettings.ShowSignificantFiguresOnly.SettingValue = significantOnly;
                // Set back to microstrains, not to a captured value.
                measurement.UnitsModel.UnitsPicker.SettingValue = measurement.UnitsModel.Units.Microstrains;
            }
        }
    }
}
