/*
 * Builds a label naming force or strain by IsForce, followed by the short label in parentheses.
 * QEUnitsModel sets its factors on the default linear transformation.
 */
using Quavatia.Resx;
using Quavatia.Util;

namespace Quavatia.Models
{
    public class StrainUnitsConversion : UnitsConversion
    {
        public override ITransformation Transformation { get; set; } = new LinearTransformation();
        public bool IsForce { get; set; } = false;
        public override string Label
        {
            get
            {
                var res = IsForce ? AppResources.ForceLabel : AppResources.StrainLabel;
                res += " (" + ShortLabel + ")";
                return res;
            }
        }
    }
}
