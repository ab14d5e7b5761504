/*
 * Formats a list measurement's value with its unit transformation and significant figures. It
 * returns null for a list with no children. When full precision is shown it always adds one
 * figure, even to an explicitly passed count.
 */
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Quavatia.Util;
using Quavatia.Models;

namespace Quavatia.ViewModels
{
    class MeasurementListViewModel : MeasurementViewModel
    {
        public MeasurementListViewModel(MeasurementModel measurement)
            : base(measurement)
        {

        }
        /// <summary>
        /// The as-cast yields null when Measurement is not a MeasurementListModel.
        /// </summary>
        private MeasurementListModel MeasurementList => Measurement as MeasurementListModel;

        public override string GetValueString(MeasurementFormatter formatter, double? argTicks = null, int? argSignificantFigures = null)
        {
            if (MeasurementList.Children.Count == 0)
            {
                return null;
            }
            UnitsConversion unitsInfo = formatter.Units;
            if (!unitsInfo.Transformation.IsWellDefined)
            {
                return null;
            }
            double ticks = argTicks ?? ConsumedTicks.Ticks;
            int sigFigs;
            if (formatter.ShowSignificantFiguresOnly)
            {
                sigFigs = argSignificantFigures ?? ConsumedTicks.SignificantFigures;
            }
            else
            {
                // For example, 3 stored figures, or an argument of 3, become 4 shown figures
                // whenever ShowSignificantFiguresOnly is false.
                sigFigs = (argSignificantFigures ?? ConsumedTicks.SignificantFigures) + 1;
            }
            double value = unitsInfo.Transformation.Transform(ticks);
            double roundedValue = NumFormatter.SigFigsRound(value, sigFigs);

            return NumFormatter.ToSignificantFiguresString(roundedValue, sigFigs);
        }
    }
}
