/*
 * Filter that is always enabled and negates each value, so 2.5 becomes -2.5.
 */
using Quavatia.Resx;
using Quavatia.Styles;
using Xamarin.Forms.Xaml;

namespace Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration
{
	public class MapBendingBeamFilter : IFilter
	{
		public bool IsEnabled => true;

		public double Map(double value) => value * -1;
	}

}
