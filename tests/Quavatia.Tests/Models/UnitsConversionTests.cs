/*
 * Checks the strain-to-force conversions that QEUnitsModel builds from the static bar diameter,
 * Young's modulus and borehole settings, with and without the borehole.
 */
using Quavatia.Models;
using Xunit;

namespace Quavatia.Tests.Models
{
    [Collection("App")]
    public class UnitsConversionTests
    {
        public UnitsConversionTests(AppFixture fixture)
        {
        }

        [Fact]
        public void StrainIsConvertedToForceThroughTheTieBarSection()
        {
            QEParametersModel.BarDiameter.Value = 100;     // mm
            QEParametersModel.YoungsModulus.Value = 210;   // GPa
            // The borehole is switched off first so a state left by another test does not shrink
            // the section.
            QEParametersModel.EnableBorehole.SettingValue = false;
            var units = QEUnitsModel.GetConversionHandlingModel();

            // 1000 µε on a 100 mm steel bar: 210 GPa x 7854 mm² x 0.001 = 1649 kN
            Assert.Equal(1649.3, units.Kilonewtons.Transformation.Transform(1000), 1);
            // 1649.3 kN divided by standard gravity, 9.80665, is about 168.2 tons.
            Assert.Equal(168.2, units.Tons.Transformation.Transform(1000), 1);
            // Microstrains convert to themselves unchanged.
            Assert.Equal(1000, units.Microstrains.Transformation.Transform(1000));

            // Full section π/4 × 100² ≈ 7854 mm² minus the borehole π/4 × 50² ≈ 1963.5 mm² leaves
            // 5890.5 mm², and 210 GPa × 5890.5 mm² × 0.001 ≈ 1237.0 kN.
            QEParametersModel.BoreholeDiameter.Value = 50;
            QEParametersModel.EnableBorehole.SettingValue = true;
            // the borehole takes a quarter of the section
            Assert.Equal(1237.0, units.Kilonewtons.Transformation.Transform(1000), 1);
            // Switched back off so later tests see the full section; the diameters and modulus are
            // left as set here.
            QEParametersModel.EnableBorehole.SettingValue = false;
        }
    }
}
