/*
 * Takes a snapshot of a clamping view model as plain serializable values for IPC replies. Each
 * sensor, tie bar and summary entry is copied into a SensorMeasurement holding its label, a
 * measurement type name, its strain value as text and its status. The constructor reads the model
 * once, so later changes to the model do not show up in the snapshot.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Quavatia.Models;
using Quavatia.Util;
using Quavatia.ViewModels.SystemSpecific.QE;
using System.Collections.Generic;
using System.Linq;

namespace Quavatia.IPC
{
    public struct SensorMeasurement
    {
        public string Label;

        /// <summary>
        /// Serializes the status as its enum name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SensorStatus Status;

        public string MeasurementType;
        public string Value;


        public SensorMeasurement(string label, string measType, string value, SensorStatus status)
        {
            Label = label;
            MeasurementType = measType;
            Value = value;
            Status = status;
        }
    }

    public class ClampingMeasurementsStatus
    {
        public ClampingMeasurementsStatus(ClampingViewModel clampingModel)
        {
            SelectedUnits = clampingModel.UnitsViewModel.SelectedUnits.Label;


            // Every sensor reports its strain reading, tagged with the Strain enum name as its
            // measurement type.
            Sensors = clampingModel.Sensors.Select(s => new SensorMeasurement
                                        (
                                            label: s.Label,
                                            measType: MeasurementType.Strain.ToString(),
                                            value: s.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                                            status: s.Status
                                        )).ToList();


            TieBars = clampingModel.TieBars.Select(s => new SensorMeasurement
                                        (
                                            label: s.Label,
                                            measType: MeasurementType.Strain.ToString(),
                                            value: s.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                                            status: s.Status
                                        )).ToList();

            // Exactly one of Average and Total is filled, depending on whether strain is shown;
            // the other keeps the struct default, with null label, type and value.
            if (clampingModel.UnitsViewModel.StrainIsVisible)
                Average = new SensorMeasurement
                (
                    label: clampingModel.Average.Label,
                    measType: MeasurementType.Strain.ToString(),
                    value: clampingModel.Average.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                    status: clampingModel.Average.Status
                );
            else
                Total = new SensorMeasurement
                (
                    label: clampingModel.Sum.Label,
                    measType: MeasurementType.Strain.ToString(),
                    value: clampingModel.Sum.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                    status: clampingModel.Sum.Status
                );

            // The type is given as "%", while the value is read from the deviation's Strain
            // measurement entry.
            Deviation = new SensorMeasurement
            (
                label: clampingModel.Deviation.Label,
                measType: "%",
                value: clampingModel.Deviation.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                status: clampingModel.Deviation.Status
            );

            IsDeviationOutOfTolerance = clampingModel.IsOutOfTolerance;

            // The worst tie bar is filled only when the deviation is out of tolerance; otherwise
            // it stays at the struct default.
            if (IsDeviationOutOfTolerance)
                WorstTieBar = new SensorMeasurement
                (
                    label: clampingModel.WorstTieBar.Label,
                    measType: MeasurementType.Strain.ToString(),
                    value: clampingModel.WorstTieBar.GetMeasurement[Models.MeasurementType.Strain].ValueString,
                    status: clampingModel.WorstTieBar.Status
                );
        }

        /// <summary>
        /// Label of the units selected in the model at construction time.
        /// </summary>
        public string SelectedUnits { get; set; }
        public List<SensorMeasurement> Sensors { get; set; }
        public List<SensorMeasurement> TieBars { get; set; }
        public SensorMeasurement Average { get; set; }
        public SensorMeasurement Total { get; set; }
        public SensorMeasurement Deviation { get; set; }
        public bool IsDeviationOutOfTolerance { get; set; }
        public SensorMeasurement WorstTieBar { get; set; }
    }
}
