/*
 * Measurement values are stored as ticks that are rounded to a resolution, passed through filters
 * and given a significant-figure count, and every assignment raises Updated. MeasurementListModel
 * derives its own value from child measurements. It subscribes to each child's Updated, and on
 * every child change it runs its Proc over all the children and stores the resulting ticks,
 * figures and latest timestamp. The static Procs return a TicksInstance, where a figure count of
 * -1 means none was derived. MeasurementFormatter pairs a units conversion with a stored flag for
 * significant-figure display.
 */
using Quavatia.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Quavatia.Models 
{
    public class MeasurementFormatter
    {
        public UnitsConversion Units { get; set; }
        private IStorageModel<bool> SignificantFiguresOnly { get; set; }
        public bool ShowSignificantFiguresOnly => SignificantFiguresOnly.Value;

        private static IStorageModel<bool> IgnoreSignificantFigures = new Quavatia.ViewModels.StorageModelSync<bool>(false);
        public static MeasurementFormatter NoUnitsIgnoreSignificantFigures = new MeasurementFormatter(new NoUnitsConversion(), IgnoreSignificantFigures);

        public MeasurementFormatter(UnitsConversion units, IStorageModel<bool> significantFiguresOnly)
        {
            Units = units;
            SignificantFiguresOnly = significantFiguresOnly;
        }
    }

    class MeasurementListModel : MeasurementModel
    {
        public Func<IEnumerable<MeasurementModel>, TicksInstance> Proc { get; set; }
        /// <summary>
        /// Set from the Proc result on each child update. A value of -1 makes GetSignificantFigures
        /// fall back to the children. The field starts at 0, so the list reports 0 figures until
        /// its first update.
        /// </summary>
        private int CalculatedSigFigs;
        private IList<MeasurementModel> _Children;
        public IList<MeasurementModel> Children 
        { 
            get => _Children; 
            // The old children are unhooked before the new ones are hooked, so a replaced list no
            // longer drives this model.
            set 
            {
                if(_Children != null)
                {
                    foreach (var ch in _Children) ch.Updated -= Sensor_Updated;
                }
                _Children = value;
                if(_Children != null)
                {
                    foreach (var ch in _Children) ch.Updated += Sensor_Updated;
                }
            } 
        }
        /// <summary>
        /// When Children is set, the list's own Filters are not consulted here.
        /// </summary>
        public override bool IsFiltering => Children?.Any(e => e.IsFiltering) ?? Filters.Any(e => e.IsEnabled);

        /// <summary>
        /// The fallback takes the smallest non-zero count among enabled children. Min skips the
        /// nulls, and if no child qualifies the result is 0. For example, enabled children with 4,
        /// 0 and 3 give 3.
        /// </summary>
        protected override int GetSignificantFigures() => CalculatedSigFigs != -1 ? CalculatedSigFigs : Children.Min(ch => ch.IsParentEnabled && ch.SignificantFigures != 0 ? (int?)ch.SignificantFigures : null).GetValueOrDefault();

        /// <summary>
        /// CalculatedSigFigs must be set before Ticks, because the Ticks setter calls
        /// GetSignificantFigures and raises Updated.
        /// </summary>
        private void Sensor_Updated(object sender, EventArgs e)
        {
            if (Children.Count > 0)
            {
                Timestamp = Children.Max(s => s.Timestamp);
                var result = Proc(Children);
                CalculatedSigFigs = result.SignificantFigures;
                Ticks = result.Ticks;
            }
        }

        /// <summary>
        /// Only measurements whose parent sensor is enabled count. The coarsest significant step
        /// among them limits the figures of the sum, and Ticks is the mean, so 2, 4 and 6 give 4. A
        /// null or empty input gives 0 with -1 figures.
        /// </summary>
        public static Func<IEnumerable<MeasurementModel>, TicksInstance> Average { get; } = (measurements) =>
        {
            var validMeasurements = measurements?.Where(meas => meas.IsParentEnabled);
            double Ticks = 0;
            int sigFigs = -1;
            if ((validMeasurements?.Count() > 0))
            {
                double minSigStep = validMeasurements.Select(meas => NumFormatter.MinimumSignificantStep(meas.Ticks, meas.SignificantFigures)).Max();
                double sum = validMeasurements.Sum(meas => meas.Ticks);
                sigFigs = NumFormatter.GetSignificantFigures(sum, minSigStep);
                Ticks = sum / validMeasurements.Count();
            }

            return new TicksInstance { Ticks = Ticks, SignificantFigures = sigFigs };
        };

        /// <summary>
        /// Uses the same filtering and figure rule as Average, but Ticks is the plain sum.
        /// </summary>
        public static Func<IEnumerable<MeasurementModel>, TicksInstance> Sum { get; } = (measurements) =>
        {
            var validMeasurements = measurements?.Where(meas => meas.IsParentEnabled);
            double Ticks = 0;
            int sigFigs = -1;
            if ((validMeasurements?.Count() > 0))
            {
                double minSigStep = validMeasurements.Select(meas => NumFormatter.MinimumSignificantStep(meas.Ticks, meas.SignificantFigures)).Max();
                double sum = validMeasurements.Sum(meas => meas.Ticks);
                sigFigs = NumFormatter.GetSignificantFigures(sum, minSigStep);
                Ticks = sum;
            }
            return new TicksInstance { Ticks = Ticks, SignificantFigures = sigFigs };
        };

        /// <summary>
        /// Gives the farthest enabled measurement's distance from the mean as a percentage of the
        /// mean's magnitude. For example, 90, 100 and 110 give a mean of 100, a deviation of 10 and
        /// Ticks of 10. The result takes the smaller of the mean's figures and the deviation's
        /// figures, capped at 3. A zero mean returns 0 instead of dividing.
        /// </summary>
        public static Func<IEnumerable<MeasurementModel>, TicksInstance> PercentageDeviation { get; } = (measurements) =>
        {
            var validMeasurements = measurements?.Where(meas => meas.IsParentEnabled);
            double Ticks = 0;
            int sigFigs = -1;
            if (validMeasurements?.Count() > 0)
            {
                var average = Average(validMeasurements);
                if (average.Ticks == 0) return new TicksInstance { Ticks = 0, SignificantFigures = 0 };
                var biggestDeviation = validMeasurements.MaxBy(meas => Math.Abs(meas.Ticks - average.Ticks));
                double deviation = Math.Abs(biggestDeviation.Ticks - average.Ticks);
                double step = Math.Max(NumFormatter.MinimumSignificantStep(biggestDeviation.Ticks, biggestDeviation.SignificantFigures), NumFormatter.MinimumSignificantStep(average.Ticks, average.SignificantFigures));
                var sigFigsDev = NumFormatter.GetSignificantFigures(deviation, step);
                sigFigs = Math.Min(average.SignificantFigures, sigFigsDev);
                Ticks = deviation * 100 / (Math.Abs(average.Ticks));
            }
            return new TicksInstance { Ticks = Ticks, SignificantFigures = Math.Min(sigFigs, 3) };
        };

        /// <summary>
        /// Returns the angle in degrees of the X/Z acceleration vector; Y is ignored. Delta moves
        /// the arctangent into the right quadrant: x=1, z=-1 gives -45+360=315, and x=-1, z=1 gives
        /// -45+180=135. The -1 figure count makes the list fall back to its children's figures.
        /// </summary>
        public static Func<IEnumerable<MeasurementModel>, TicksInstance> AngleRespectFromGravity { get; } = (measurements) =>
        {
			double angle = 0;
			if (measurements.Count() >= 2)
			{
				double x = measurements.FirstOrDefault(meas => meas.Type.Equals(MeasurementType.XAcceleration)).Ticks;
				double z = measurements.FirstOrDefault(meas => meas.Type.Equals(MeasurementType.ZAcceleration)).Ticks;
                if (x == 0 && z == 0) return new TicksInstance { Ticks = 0, SignificantFigures = 0 };
				double delta = x > 0 ? (z > 0 ? 0 : 2 * Math.PI) : (x == 0 ? 0 : Math.PI);
				angle = (Math.Atan(z / x) + delta) * 180 / Math.PI;
			}
			return new TicksInstance { Ticks = angle, SignificantFigures = -1 };
        };

        /// <summary>
        /// Sorted ascending, each angle in turn anchors an ideal pattern spaced 360/n apart. That
        /// anchor's deviation is the largest gap between the sorted angles and the pattern, and the
        /// smallest deviation over all anchors is returned. For example, 0, 90, 180 and 270 give 0.
        /// </summary>
        public static Func<IEnumerable<MeasurementModel>, TicksInstance> MaxAngleDeviation { get; } = (measurements) =>
        {
            var angles = measurements.ToList();
			double[] deviations = new double[angles.Count()];

			double step = 360.0 / angles.Count();

			var orderedMeasurements = measurements.OrderBy(measurement => measurement.Ticks);
			for (int i = 0; i < orderedMeasurements.Count(); i++)
			{
				double angle0 = orderedMeasurements.ElementAt(i).Ticks;
				deviations[i] = 0;
				for (int j = 0; j < orderedMeasurements.Count(); j++)
				{
					var angleEqDistrib = (angle0 + j * step) % 360;
					var m = orderedMeasurements.ElementAt((j + i) % angles.Count()).Ticks - angleEqDistrib;
					double dev = Math.Abs(m);
					deviations[i] = dev > deviations[i] ? dev : deviations[i];
				}
			}
            return new TicksInstance { Ticks = deviations.Min(), SignificantFigures = -1 };
        };
    }

    public class MeasurementModel
    {
        public bool IsParentEnabled { get; set; } = true;

        public MeasurementType Type { get; set; }

        public virtual bool IsFiltering => Filters.Any(e => e.IsEnabled);

        public event EventHandler Updated;
        protected void OnUpdated() => Updated?.Invoke(this, EventArgs.Empty);

        protected double _Ticks;
        public double Ticks
        {
            get { return _Ticks; }
            // The value is rounded to Resolution first, then mapped by each filter in list order.
            // Only after that are the figures recomputed and Updated raised, so listeners see the
            // final value.
            set
            {
                _Ticks = NumFormatter.RoundToMultiplesOf(value, Resolution);
                foreach (var filter in Filters) _Ticks = filter.Map(_Ticks);
                SignificantFigures = GetSignificantFigures();
                OnUpdated();
            }
        }

        public float? Timestamp { get; set; }

        public double Resolution { get; set; }

        public int SignificantFigures { get; set; }

        protected virtual int GetSignificantFigures() => NumFormatter.GetSignificantFigures(Ticks, Resolution);

        public System.Collections.Generic.List<IFilter> Filters { get; set; } = new System.Collections.Generic.List<IFilter>();
    }

    public struct TicksInstance
    {
        public double Ticks;
        public int SignificantFigures;

        public TicksInstance(double ticks, int sigFigs)
        {
            Ticks = ticks;
            SignificantFigures = sigFigs;
        }
    }
}
