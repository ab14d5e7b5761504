using Quavatia.Util;
using Quavatia.Resx;

namespace Quavatia.Models
{
    public class QEUnitsModel
    {
        public StrainUnitsConversion Microstrains { get; } = new StrainUnitsConversion { ShortLabel = AppResources.Microstrains };
        public StrainUnitsConversion Kilonewtons { get; } = new StrainUnitsConversion { ShortLabel = AppResources.Kilonewtons, IsForce = true };
        public StrainUnitsConversion Tons { get; } = new StrainUnitsConversion { ShortLabel = AppResources.Tons, IsForce = true };
        public StrainUnitsConversion TonsUS { get; } = new StrainUnitsConversion { ShortLabel = AppResources.TonsUS, IsForce = true };
        public StrainUnitsConversion TonsUK { get; } = new StrainUnitsConversion { ShortLabel = AppResources.TonsUK, IsForce = true };

        private QEUnitsModel(bool convert)
        {
            if (!convert) return;
            (Kilonewtons.Transformation as LinearTransformation).Factor = dtc;
            (Tons.Transformation as LinearTransformation).Factor = () => (float)(1 / 9.80665) * dtc();
            (TonsUS.Transformation as LinearTransformation).Factor = () => (float)(1 / (0.90718474 * 9.80665)) * dtc();
            (TonsUK.Transformation as LinearTransformation).Factor = () => (float)(1 / (1.0160469088 * 9.80665)) * dtc();
        }

        internal static double dtc()
        {
            double d = QEParametersModel.BarDiameter.Value;
            double dExt = QEParametersModel.BoreholeDiameter.IsEnabled ? QEParametersModel.BoreholeDiameter.Value : 0;
            double s = System.Math.PI * d * d / 4 - System.Math.PI * dExt * dExt / 4;
            double E = QEParametersModel.YoungsModulus.Value;
            return E * s / 1e6;
        }

        public static QEUnitsModel GetNonConversionHandlingModel() => new QEUnitsModel(false);
        public static QEUnitsModel GetConversionHandlingModel() => new QEUnitsModel(true);
    }
}
