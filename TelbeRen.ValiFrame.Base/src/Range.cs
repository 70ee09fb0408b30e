/*
 * Holds a sweep definition made of start, end, step count and scale, and normalises the step count
 * when it is constructed.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public struct Range
    {
        public double Start;
        public double End;
        public int NumberOfSteps;
        public ScaleType Scale;

        public Range(Range range)
            : this(range.Start, range.End, range.NumberOfSteps, range.Scale)
        { }

        public Range(double start, double end, int numberOfSteps, ScaleType scale)
        {
            Start = start;
            End = end;
            NumberOfSteps = numberOfSteps;
            Scale = scale;
            ReadjustNumberOfStepsIfNecessary();
        }

        /// <summary>
        /// A range whose ends VFMath.AlmostEqual treats as equal gets one step, and any other range
        /// gets at least two, so (0, 10, 0 steps) becomes 2 steps.
        /// </summary>
        internal void ReadjustNumberOfStepsIfNecessary()
        {
            if (VFMath.AlmostEqual(Start, End))
            {
                NumberOfSteps = 1;
                return;
            }
            if (NumberOfSteps < 2)
            {
                NumberOfSteps = 2;
            }
        }
    }
}
