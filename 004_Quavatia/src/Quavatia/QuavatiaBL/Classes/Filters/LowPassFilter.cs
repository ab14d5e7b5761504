/*
 * Smooths a stream of values with a moving average over the last AverageWindowSize inputs, reading
 * size and status through delegates on each call; when disabled, values pass through unchanged.
 */
using System;
using System.Linq;

namespace Quavatia
{
    public class LowPassFilter : IFilter
    {
		public Func<int> GetAverageWindowSize { get; set; }
		public Func<bool> GetFilterStatus { get; set; }

		public int AverageWindowSize => GetAverageWindowSize?.Invoke() ?? 0;

		public bool IsEnabled => GetFilterStatus?.Invoke() ?? false;

		private double[] AverageWindow { get; set; }

		public double Map(double newValue)
		{
			if (!IsEnabled) return newValue;

			if (AverageWindow?.Length != AverageWindowSize) AverageWindow = new double[AverageWindowSize];

			// Shifts the window left and appends the new value; a fresh window starts as zeros, so
			// with size 3 a first input of 6 averages [0,0,6] to 2.
			Array.Copy(AverageWindow, 1, AverageWindow, 0, AverageWindowSize - 1);
			AverageWindow[AverageWindowSize - 1] = newValue;
			return AverageWindow.Average();
		}
	}
}
