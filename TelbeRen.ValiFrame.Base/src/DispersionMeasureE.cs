/*
 * Dispersion measures: standard deviation or median absolute deviation.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum DispersionMeasureE
    {
        StandardDeviation,
        MedianAbsoluteDeviation
    }
}
