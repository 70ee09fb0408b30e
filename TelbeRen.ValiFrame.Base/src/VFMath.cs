using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Numeric helpers: comparison with tolerance, rounding, conversion, interpolation and
    /// monotony of tables.
    /// </summary>
    public static class VFMath
    {
        /// <summary>
        /// Relative tolerance of AlmostEqual.
        /// </summary>
        public const double Epsilon = 1e-12;

        public static bool AlmostEqual(double a, double b)
        {
            if (a == b)
            {
                return true;
            }
            return Math.Abs(a - b) <= Epsilon * Math.Max(Math.Abs(a), Math.Abs(b));
        }

        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            return value.CompareTo(max) > 0 ? max : value;
        }

        public static T Max<T>(IEnumerable<T> values)
        {
            return values.Max();
        }

        public static uint Sum(IEnumerable<uint> values)
        {
            uint sum = 0;
            foreach (uint value in values)
            {
                sum += value;
            }
            return sum;
        }

        /// <summary>
        /// Rounds to the given number of significant digits.
        /// </summary>
        public static double Round(double value, int digits, MidpointRounding mode)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return value;
            }
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - digits);
            return Math.Round(value / scale, mode) * scale;
        }

        public static int DoubleToInt(double value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        public static uint DoubleToUnsignedInt(double value)
        {
            return (uint)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Finds the two neighbouring entries of a monotonic table that enclose x; both indices are
        /// the same where x is an entry. False where x lies outside the table.
        /// </summary>
        public static bool FindNextNeighbors(double x, double[] values, out int lowerIndex, out int upperIndex)
        {
            lowerIndex = -1;
            upperIndex = -1;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == x)
                {
                    lowerIndex = upperIndex = i;
                    return true;
                }
            }
            for (int i = 0; i + 1 < values.Length; i++)
            {
                if (Math.Min(values[i], values[i + 1]) < x && x < Math.Max(values[i], values[i + 1]))
                {
                    lowerIndex = i;
                    upperIndex = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The y at x on the line through (x1, y1) and (x2, y2). With x1 equal to x2 the points must
        /// be the same.
        /// </summary>
        public static bool LinearInterpolation(double x1, double x2, double x, double y1, double y2, out double y)
        {
            if (x1 == x2)
            {
                y = y1;
                return y1 == y2;
            }
            y = y1 + (y2 - y1) * (x - x1) / (x2 - x1);
            return true;
        }

        /// <summary>
        /// Strictly increasing or decreasing values, or None with the index of the first value that
        /// breaks the direction of the first step. False for fewer than two values.
        /// </summary>
        public static bool GetMonotony(double[] values, out MonotonyType type, out int jumpIndex)
        {
            type = MonotonyType.None;
            jumpIndex = -1;
            if (values.Length < 2)
            {
                return false;
            }
            bool increasing = values[1] > values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (increasing ? !(values[i] > values[i - 1]) : !(values[i] < values[i - 1]))
                {
                    jumpIndex = i;
                    return true;
                }
            }
            type = increasing ? MonotonyType.Increasing : MonotonyType.Decreasing;
            return true;
        }
    }
}
