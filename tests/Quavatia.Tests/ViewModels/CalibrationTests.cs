/*
 * Checks, without any radio, that CalibrationViewModel passes the chosen measurement type, point
 * index and value to CalibrationRequestAction when its send command runs.
 */
using System.Linq;
using Quavatia.Models;
using Quavatia.ViewModels;
using Quavatia.ViewModels.SystemSpecific.QE.QE2008;
using Xunit;

namespace Quavatia.Tests.ViewModels
{
    [Collection("App")]
    public class CalibrationTests
    {
        public CalibrationTests(AppFixture fixture)
        {
        }

        [Fact]
        public void CalibrationRequestCarriesTheChosenMeasurementPointAndValue()
        {
            (MeasurementType Type, int Index, float Value)? request = null;
            // The sensor built by QE2WSetModel supplies the Measurement options the test picks
            // Strain from.
            var calibration = new CalibrationViewModel
            {
                Sensor = new QE2008SensorViewModel(QE2WSetModel.CreateQE2WSensor()),
                CalibrationRequestAction = (type, index, value) => request = (type, index, value)
            };

            calibration.Measurement.SettingValue = calibration.Measurement.Options.First(m => m.Type == MeasurementType.Strain);
            calibration.CalibrationIndex.SettingValue = 2;
            calibration.CalibrationValue.SettingValue = 150.5f;
            calibration.SendCalibrationRequest.Execute(null);

            // The nullable tuple stays null if the action is never called, so this assertion then
            // fails.
            Assert.Equal((MeasurementType.Strain, 2, 150.5f), request);
        }
    }
}
