/*
 * Wraps a MeasurementModel for display. Update snapshots the model's ticks and significant figures
 * into ConsumedTicks, formats ValueString through Formatter and copies the timestamp.
 * GetValueString converts ticks with the formatter's unit transformation and rounds the result to
 * significant figures, returning null when the transformation is not well defined. Formatter must
 * be set before Update is called, because GetValueString reads its Units.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Quavatia.Util;
using Quavatia.Models;

namespace Quavatia.ViewModels
{

    public class MeasurementViewModel : ViewModelBase
    {
        public MeasurementViewModel(MeasurementModel measurement)
        {
            Measurement = measurement;
        }
        public MeasurementModel Measurement {get;}

        public MeasurementType Type
        {
            get => Measurement.Type;
            set => Measurement.Type = value;
        }

        private string _ValueString;

        public string ValueString
        {
            get => _ValueString;
            set
            {
                if (value != _ValueString)
                {
                    _ValueString = value;
                    OnPropertyChanged(nameof(ValueString));
                }
            }
        }

        private float? _Timestamp;

        public float? Timestamp
        {
            get => _Timestamp;
            set 
            {
                if (value != _Timestamp)
                {
                    _Timestamp = value;
                    OnPropertyChanged(nameof(Timestamp));
                }
            }
        }


        public MeasurementFormatter Formatter { get; set; }

        protected TicksInstance ConsumedTicks;

        public void Update()
        {
            // The snapshot keeps the tick value and figure count consistent for formatting even if
            // the model changes later.
            ConsumedTicks = new TicksInstance(Measurement.Ticks, Measurement.SignificantFigures);            
            ValueString = GetValueString(Formatter);
            Timestamp = Measurement.Timestamp;
        }

        protected double ConvertToUnits(double value, UnitsConversion units) => units.Transformation.Transform(value);

        /// <summary>
        /// argTicks replaces the snapshot's ticks, and argSignificantFigures fixes the figure count
        /// exactly, with no extra digit added.
        /// </summary>
        public virtual string GetValueString(MeasurementFormatter formatter, double? argTicks = null, int? argSignificantFigures = null)
        {
            UnitsConversion unitsInfo = formatter.Units;
            if (!unitsInfo.Transformation.IsWellDefined)
            {
                return null;
            }
            double ticks = argTicks ?? ConsumedTicks.Ticks;
            double value = ConvertToUnits(ticks, unitsInfo);
            int sigFigs;
            if (argSignificantFigures.HasValue)
            {
                sigFigs = argSignificantFigures.Value;
            }
            else
            {
                sigFigs = ConsumedTicks.SignificantFigures;
                // An extra figure is added only when conversion changed the value; for example,
                // with 3 figures, ticks 1234 converted to 12.34 are shown with 4 figures, while an
                // identity conversion keeps 3.
                if (!formatter.ShowSignificantFiguresOnly && value != ticks)
                {
                    ++sigFigs;
                }
            }
            double roundedValue = NumFormatter.SigFigsRound(value, sigFigs);
            return NumFormatter.ToSignificantFiguresString(roundedValue, sigFigs);
        }
    }
}
