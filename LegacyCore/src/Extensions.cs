using System;

namespace LegacyCore
{
    public static class Extensions
    {
        /// <summary>
        /// Rounds a value to the nearest multiple of five.
        /// </summary>
        public static int SetBaseFive(int value)
        {
            return (int)Math.Round(value / 5.0, MidpointRounding.AwayFromZero) * 5;
        }
    }
}
