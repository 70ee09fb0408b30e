using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
     /// <summary>
     /// IVFHistogram interface for all instruments derived from VFAgBase with function HIS.
     /// </summary>
     public interface IVFHistogram
    {
        /// <summary>Gets the histogram axis</summary>
        HistogramAxisE GetHistogramAxis();

        /// <summary>Sets the histogram axis</summary>
        void SetHistogramAxis(HistogramAxisE axis);

        /// <summary>Sets the limits of the histogram box</summary>
        void SetHistogramVerticalLimits(double highValue, double lowValue);

        /// <summary>Gets the limits of the histogram box</summary>
        double[] GetHistogramVerticalLimits();

        /// <summary>Sets the limits of the histogram box</summary>
        void SetHistogramHorizontalLimits(double startValue, double endValue);

        /// <summary>Gets the limits of the histogram box</summary>
        double[] GetHistogramHorizontalLimits();

        /// <summary>Gets the peak hits of the histogram</summary>
        int GetHistogramPeakHits();

        /// <summary>Gets the hits of the histogram</summary>
        int GetHistogramHits();

        /// <summary>Gets the width pp of the histogram</summary>
        double GetHistogramWidthPP();

        /// <summary>Gets the minimum value of the histogram</summary>
        double GetHistogramMin();

        /// <summary>Gets the maximum value of the histogram</summary>
        double GetHistogramMax();

        /// <summary>Gets the most frequently value of the histogram</summary>
        double GetHistogramMostFrequentlyValue();

        /// <summary>Gets the standard deviation of the histogram</summary>
        double GetHistogramStandardDeviation();

        /// <summary>Gets the median value of the histogram</summary>
        double GetHistogramMedian();

        /// <summary>Gets the mean value of the histogram</summary>
        double GetHistogramMean();

        /// <summary>Gets the histogram mode</summary>
        HistogramModeE GetHistogramMode();

        /// <summary>Sets the histogram mode</summary>
        void SetHistogramMode(HistogramModeE mode);

        /// <summary>Switches the histogram on or off</summary>
        void SetHistogramDisplay(bool isDisplayed);

        /// <summary>Sets the histogram source</summary>
        void SetHistogramSource(HistogramSourceE source, int number);

        /// <summary>Gets the histogram source channel</summary>
        ScopeSourceE GetHistogramSource();
    }
}
