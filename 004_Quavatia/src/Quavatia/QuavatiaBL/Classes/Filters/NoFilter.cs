/*
 * Pass-through filter that returns every value unchanged and reports itself disabled.
 */
namespace Quavatia
{
    public class NoFilter : IFilter
    {
        public double Map(double value) => value;

        public bool IsEnabled { get; } = false;
    }
}
