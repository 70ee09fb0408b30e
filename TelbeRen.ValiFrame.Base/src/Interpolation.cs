using System;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class is to find the y value for a value of x, by performing linear interpolation
    /// between the data points in memory.
    /// </summary>
    /// <example>
    /// <code>
    ///     Interpolation interpolator = new Interpolation(somepoints, smoothpoints);
    ///     double[] interpolatedY = interpolator.Interpolate(103.4234);
    /// </code>
    /// </example>


    public class Interpolation
    {
        private readonly double[] m_xValues;
        private readonly double[] m_yValuesSet1;
        private readonly double[] m_yValuesSet2;
        private enum InterpolationYValuesE
        {
            _1YDataSetForOneXDataSet      = 0,
            _2YDataSetsForOneXDataSet     = 1,
        }
        InterpolationYValuesE m_NumberOfYValuesToInterpolate;

        /// <summary>
        /// The constructor keeps the caller's arrays without copying them, so later changes to
        /// those arrays change the interpolation results. Both arrays must hold at least 2 points
        /// and be the same length.
        /// </summary>
        public Interpolation(double[] xValues, double[] yValuesSet1)
        {
            if (xValues.Length != yValuesSet1.Length)
            {
                throw new ArgumentException("X and Y datasets are not of same Length!");
            }
            if (xValues.Length < 2)
            {
                throw new ArgumentException("Interpolation requires atleast 2 data points!");
            }

            m_NumberOfYValuesToInterpolate = InterpolationYValuesE._1YDataSetForOneXDataSet;

            m_xValues = xValues;
            m_yValuesSet1 = yValuesSet1;
            m_yValuesSet2 = new double[0];
        }

        /// <summary>
        /// Same as the one-set constructor, with a second y set sharing the x axis. All three
        /// arrays must be the same length.
        /// </summary>
        public Interpolation(double[] xValues, double[] yValuesSet1, double[] yValuesSet2)
        {
            if (xValues.Length != yValuesSet1.Length || xValues.Length != yValuesSet2.Length)
            {
                throw new ArgumentException("X and Y datasets are not of same Length!");
            }
            if (xValues.Length < 2)
            {
                throw new ArgumentException("Interpolation requires atleast 2 data points!");
            }

            m_NumberOfYValuesToInterpolate = InterpolationYValuesE._2YDataSetsForOneXDataSet;

            m_xValues = xValues;
            m_yValuesSet1 = yValuesSet1;
            m_yValuesSet2 = yValuesSet2;
        }

        /// <summary>
        /// This function performs linear interpolation between the data points in memory,
        /// and returns the interpolated y value for some value x.
        /// </summary>
        /// <param name="value">x value corresponding to which, the interpolated y value is required.</param>
        /// <returns>interpolated y value.</returns>
        public double[] Interpolate(double value)
        {
            double[] interpolatedYValues;
            if (m_NumberOfYValuesToInterpolate == InterpolationYValuesE._2YDataSetsForOneXDataSet)
            {
                interpolatedYValues = new double[2];
            }
            else
            {
                interpolatedYValues = new double[1];
            }

            // Finds the first x strictly greater than value. That point and the one before it
            // bracket value, so the divisor below is always positive.
            for (int xDatasetIndex = 0; xDatasetIndex < m_xValues.Length; xDatasetIndex++)
            {
                if (value < m_xValues[xDatasetIndex])
                {
                    // Below the first x: the first point's y.
                    if (xDatasetIndex == 0)
                    {
                        interpolatedYValues[0] = m_yValuesSet1[0];
                        if (m_NumberOfYValuesToInterpolate == InterpolationYValuesE._2YDataSetsForOneXDataSet)
                        {
                            interpolatedYValues[1] = m_yValuesSet2[0];
                        }
                        return interpolatedYValues;
                    }

                    // Worked example: with x = {0, 10} and y = {2, 6}, value 2.5 gives a position
                    // of 0.25 and y = 2 + 4 * 0.25 = 3.
                    int leftXIndex = xDatasetIndex - 1;
                    int rightXIndex = xDatasetIndex;
                    
                    double normalizedXPosition = (value - m_xValues[leftXIndex]) / (m_xValues[rightXIndex] - m_xValues[leftXIndex]);

                    interpolatedYValues[0] = m_yValuesSet1[leftXIndex] + (m_yValuesSet1[rightXIndex] - m_yValuesSet1[leftXIndex]) * normalizedXPosition;
                    if (m_NumberOfYValuesToInterpolate == InterpolationYValuesE._2YDataSetsForOneXDataSet)
                    {
                        interpolatedYValues[1] = m_yValuesSet2[leftXIndex] + (m_yValuesSet2[rightXIndex] - m_yValuesSet2[leftXIndex]) * normalizedXPosition;
                    }
                    return interpolatedYValues;
                }
            }

            // Reached only when value is at or above every x: the last point's y.
            interpolatedYValues[0] = m_yValuesSet1[m_yValuesSet1.Length - 1];
            if (m_NumberOfYValuesToInterpolate == InterpolationYValuesE._2YDataSetsForOneXDataSet)
            {
                interpolatedYValues[1] = m_yValuesSet2[m_yValuesSet2.Length - 1];
            }
            return interpolatedYValues;
        }
    }
}
