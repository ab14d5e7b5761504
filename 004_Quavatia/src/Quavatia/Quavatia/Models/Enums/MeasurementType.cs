/*
 * Lists measured quantities: strain, three acceleration axes, temperature, angle and bending
 * angle.
 */
namespace Quavatia.Models
{
    public enum MeasurementType
    {
        Strain,
        XAcceleration,
        YAcceleration,
        ZAcceleration,
        Temperature,
        Angle,
        BendingAngle
    }
}
