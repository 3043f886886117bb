/*
 * Clamps a double into a range, so 7 clamped to 0..5 gives 5.
 */
using System;
namespace Portation
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max) 
                => Math.Min(max, Math.Max(self, min));
    }
}
