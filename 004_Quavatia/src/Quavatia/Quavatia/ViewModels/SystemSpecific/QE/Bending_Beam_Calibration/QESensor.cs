/*
 * Lists three QE sensor models as enum values, with QE1008C at zero.
 */
namespace Quavatia.ViewModels.SystemSpecific.QE.Bending_Beam_Calibration
{
	public enum QESensor
	{
		QE1008C,
		QE1008W,
		QE2008W
	}
}
