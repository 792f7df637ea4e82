/*
 * Rounds a double to a given number of decimal places under different tie and direction rules.
 * RoundUp and RoundDown scale by 10^decimals, apply Ceiling or Floor, then scale back, so they
 * move toward positive or negative infinity rather than away from zero.
 */
using System;

namespace GarroZa
{
    public static class RoundingMethods
    {
        public static double RoundHalfEven(double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.ToEven);
        }

        public static double RoundHalfUp(double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static double RoundUp(double value, int decimals)
        {
            double multiplier = Math.Pow(10, decimals);
            // Example: RoundUp(-1.25, 1) scales to -12.5, Ceiling gives -12, and the result is
            // -1.2.
            return Math.Ceiling(value * multiplier) / multiplier;
        }

        public static double RoundDown(double value, int decimals)
        {
            double multiplier = Math.Pow(10, decimals);
            return Math.Floor(value * multiplier) / multiplier;
        }

        public static double RoundBankers(double value, int decimals)
        {
            double multiplier = Math.Pow(10, decimals);
            double scaledValue = value * multiplier;
            double rounded = Math.Round(scaledValue);
            if (scaledValue - Math.Truncate(scaledValue) == 0.5 && rounded % 2 != 0)
            {
                rounded -= 1;
            }
            return rounded / multiplier;
        }

    }
}
