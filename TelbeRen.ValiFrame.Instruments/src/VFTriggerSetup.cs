/*
 * Groups the settings for scope acquisition and triggering. A struct builds acquisition settings
 * either from a sample count or from a count of unit intervals. An abstract trigger base stores a
 * level and an integer source. An edge subclass adds a slope, and a glitch subclass adds a
 * polarity and a width. The base getters for slope, glitch width and polarity throw unless a
 * subclass overrides them, so callers should only query what their concrete trigger type supplies.
 */
#region Using directives

using System;

#endregion

namespace TelbeRen.ValiFrame.Instruments
{
    public struct AcquisitionSettings
    {
        public double Bandwidth;
        public double NumberOfSamples;
        public double SampleRate;

        /// <summary>
        /// Stores the three values as given, with no checks on range or sign.
        /// </summary>
        public static AcquisitionSettings FromNumberOfSamples(double bandwidth, double sampleRate, double numberOfSamples)
        {
            AcquisitionSettings acquisitionSettings = new AcquisitionSettings();

            acquisitionSettings.Bandwidth = bandwidth;
            acquisitionSettings.NumberOfSamples = numberOfSamples;
            acquisitionSettings.SampleRate = sampleRate;

            return acquisitionSettings;
        }

        public static AcquisitionSettings FromNumberOfUi(double bandwidth, double sampleRate, double numberOfUi, double dataRate)
        {
            AcquisitionSettings acquisitionSettings = new AcquisitionSettings();

            acquisitionSettings.Bandwidth = bandwidth;
            // Converts unit intervals to samples as samples per second divided by bits per second.
            // For example, 1000 UI at 20e9 Sa/s and 2.5e9 b/s gives 8000 samples. A dataRate of
            // zero yields infinity or NaN rather than an exception, because this is double
            // arithmetic.
            acquisitionSettings.NumberOfSamples = numberOfUi * sampleRate / dataRate;
            acquisitionSettings.SampleRate = sampleRate;

            return acquisitionSettings;
        }
    }

    public abstract class VFTriggerSetup
    {
        protected double triggerLevel;
        protected int triggerSource;

        /// <summary>
        /// Only the edge subclass overrides this, so a glitch trigger throws here.
        /// </summary>
        public virtual DsoTriggerSlopeE GetSlope()
        {
            throw new NotImplementedException();
        }

        public virtual double GetTriggerLevel()
        {
            return triggerLevel;
        }

        public virtual int GetTriggerSource()
        {
            return triggerSource;
        }

        public virtual double GetGlitchWidth()
        {
            throw new NotImplementedException();
        }

        public virtual DsoTriggerPolarityE GetGlitchPolarity()
        {
            throw new NotImplementedException();
        }
    }

    public class VFTriggerEdgeSetupClass : VFTriggerSetup
    {
        protected VFTriggerEdgeSetup triggerEdgeSetup;
        private DsoTriggerSlopeE dsoTriggerSlopeE;

        public VFTriggerEdgeSetupClass(int dsoTriggerSource, double triggerLevel, DsoTriggerSlopeE dsoTriggerSlope)
        {
            triggerSource = dsoTriggerSource;
            this.triggerLevel = triggerLevel;
            dsoTriggerSlopeE = dsoTriggerSlope;
            // The cast to DsoTriggerSourceE does no validation, so an integer outside the enum's
            // members is stored as is.
            triggerEdgeSetup = new VFTriggerEdgeSetup((DsoTriggerSourceE)dsoTriggerSource, dsoTriggerSlope);
        }

        public override DsoTriggerSlopeE GetSlope()
        {
            return dsoTriggerSlopeE;
        }
    }

    public class VFTriggerGlitchSetupClass : VFTriggerSetup
    {
        protected VFTriggerGlitchSetup triggerGlitchSetup;
        private DsoTriggerPolarityE dsoTriggerPolarityE;
        private double glitchWidth;

        public VFTriggerGlitchSetupClass(int dsoTriggerSourceE, double triggerLevel, DsoTriggerPolarityE dsoTriggerPolarityE, double glitchWidth)
        {
            triggerSource = dsoTriggerSourceE;
            this.triggerLevel = triggerLevel;
            this.dsoTriggerPolarityE = dsoTriggerPolarityE;
            this.glitchWidth = glitchWidth;
        }

        public override double GetGlitchWidth()
        {
            return glitchWidth;
        }

        public override DsoTriggerPolarityE GetGlitchPolarity()
        {
            return dsoTriggerPolarityE;
        }
    }

    /// <summary>
    /// Pairs a typed source with a slope; the edge subclass builds this from its integer source.
    /// </summary>
    public struct VFTriggerEdgeSetup
    {
        public DsoTriggerSourceE Source;
        public DsoTriggerSlopeE Slope;

        public VFTriggerEdgeSetup(DsoTriggerSourceE source, DsoTriggerSlopeE slope)
        {
            Source = source;
            Slope = slope;
        }
    }

}
