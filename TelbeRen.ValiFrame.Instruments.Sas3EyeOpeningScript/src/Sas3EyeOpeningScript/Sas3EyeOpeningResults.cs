/*
 * Holds the four values read from the script output and uses NaN to mean "not read". IsValid is
 * true only when none of the four is NaN.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript
{
    [Serializable]
    public class Sas3EyeOpeningResults
    {
        public double ExtractedTxAmplitude { get; set; }
        public double EyeOpeningPercentage { get; set; }
        public double ReferenceCursor { get; set; }
        public double MaxDfe { get; set; }

        public bool IsValid()
        {
            return !double.IsNaN(ExtractedTxAmplitude) &&
            !double.IsNaN(EyeOpeningPercentage) &&
            !double.IsNaN(ReferenceCursor) &&
            !double.IsNaN(MaxDfe);
        }

        /// <summary>
        /// The reader calls this before each parse, so stale values from a previous file cannot
        /// carry over.
        /// </summary>
        public void SetPropertiesToDefault()
        {
            this.ExtractedTxAmplitude = Double.NaN;
            this.ReferenceCursor = Double.NaN;
            this.EyeOpeningPercentage = Double.NaN;
            this.MaxDfe = Double.NaN;
        }
    }
}
