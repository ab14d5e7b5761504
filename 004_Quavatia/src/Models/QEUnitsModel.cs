/*
 * Offers strain and force units for display, where the force units scale microstrain by a linear
 * factor built from bar geometry and Young's modulus. Only the converting instance wires those
 * factors. The factors are functions, so every conversion reads the current parameter values.
 */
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

        /// <summary>
        /// Tonne-force divides kilonewtons by standard gravity, 9.80665. The US and UK variants
        /// also divide by the short and long ton expressed in tonnes.
        /// </summary>
        private QEUnitsModel(bool convert)
        {
            if (!convert) return;
            (Kilonewtons.Transformation as LinearTransformation).Factor = KilonewtonsPerMicrostrain;
            (Tons.Transformation as LinearTransformation).Factor = () => (float)(1 / 9.80665) * KilonewtonsPerMicrostrain();
            (TonsUS.Transformation as LinearTransformation).Factor = () => (float)(1 / (0.90718474 * 9.80665)) * KilonewtonsPerMicrostrain();
            (TonsUK.Transformation as LinearTransformation).Factor = () => (float)(1 / (1.0160469088 * 9.80665)) * KilonewtonsPerMicrostrain();
        }

        /// <summary>
        /// Computes E times the net cross-section divided by 1e6, subtracting the borehole area
        /// only when that parameter is enabled. For example, d = 20, borehole off and E = 200 give
        /// an area of about 314.16 and a factor of about 0.0628.
        /// </summary>
        internal static double KilonewtonsPerMicrostrain()
        {
            double d = QEParametersModel.BarDiameter.Value;
            double boreholeDiameter = QEParametersModel.BoreholeDiameter.IsEnabled ? QEParametersModel.BoreholeDiameter.Value : 0;
            double crossSectionArea = System.Math.PI * d * d / 4 - System.Math.PI * boreholeDiameter * boreholeDiameter / 4;
            double E = QEParametersModel.YoungsModulus.Value;
            return E * crossSectionArea / 1e6;
        }

        public static QEUnitsModel GetNonConversionHandlingModel() => new QEUnitsModel(false);
        public static QEUnitsModel GetConversionHandlingModel() => new QEUnitsModel(true);
    }
}
