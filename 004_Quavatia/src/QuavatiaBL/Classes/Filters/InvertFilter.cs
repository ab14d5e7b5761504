/*
 * Negates each value while its status delegate returns true; with no delegate set, values pass
 * through unchanged.
 */
using System;

namespace Quavatia
{
    public class InvertFilter : IFilter
    {
        public Func<bool> GetFilterStatus { get; set; }

		public bool IsEnabled => GetFilterStatus?.Invoke() ?? false;

        public double Map(double value) => IsEnabled ? -value : value;

    }
}
