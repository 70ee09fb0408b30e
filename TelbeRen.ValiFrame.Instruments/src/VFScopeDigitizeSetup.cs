#region Using directives

using System;
using TelbeRen.ValiFrame.Base;

#endregion

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   Collection of acquisition related settings. </summary>
    public class VFScopeDigitizeSetup : VFPropertyOwner
    {
        /// <summary>
        /// Defaults are a 20 GHz sample rate, 4096 samples, channel 1 as the source, channel 4 as
        /// the trigger, and a 2.5 Gb/s data rate.
        /// </summary>
        VFValue m_SampleRate = new VFValue("Sample Rate", 20E9, UnitType.Frequency);
        VFInteger m_NrOfSamples = new VFInteger("Number of Samples", 4096);
        VFValue m_TriggerOffset = new VFValue("Trigger Offset", 0.0, UnitType.Time);
        /// <summary>
        /// The sources are stored as text and converted to ScopeSourceE on each read.
        /// </summary>
        VFString m_Source = new VFString("Source", ScopeSourceE.CHANnel1.ToString());
        VFString m_TriggerSource = new VFString("Trigger Source", ScopeSourceE.CHANnel4.ToString());
        VFValue m_TriggerLevel = new VFValue("Trigger Level", 0.0, UnitType.Voltage);
        VFEnum<DsoTriggerSweepE> m_TriggerSweep = new VFEnum<DsoTriggerSweepE>("Trigger Sweep", DsoTriggerSweepE.AUTO);
        VFValue m_DataRate = new VFValue("Data Rate", 2.5E9, UnitType.DataRate);
        VFValue m_Threshold = new VFValue("Threshold", 0.0, UnitType.Voltage);

        /// <summary>   Constructor. </summary>
        public VFScopeDigitizeSetup(string name): base(name)
        {
            // Every field is registered here. The registration order differs from the field
            // declaration order.
            this.Properties.Add(m_SampleRate);
            this.Properties.Add(m_NrOfSamples);
            this.Properties.Add(m_Source);
            this.Properties.Add(m_TriggerSource);
            this.Properties.Add(m_TriggerOffset);
            this.Properties.Add(m_TriggerLevel);
            this.Properties.Add(m_TriggerSweep);
            this.Properties.Add(m_DataRate);
            this.Properties.Add(m_Threshold);
        }

        /// <summary>   Gets or sets the sample rate. </summary>
        public double SampleRate
        {
            get { return m_SampleRate.Value; }
            set { m_SampleRate.Value = value; }
        }

        /// <summary>   Gets or sets the number of samples. </summary>
        public int NrOfSamples
        {
            get { return m_NrOfSamples.Value; }
            set { m_NrOfSamples.Value = value; }
        }


        /// <summary>   Gets or sets the acquisition's Scope Source. </summary>
        public ScopeSourceE Source
        {
            // Enum.Parse is case-sensitive and throws an ArgumentException when the stored text is
            // not a ScopeSourceE member name.
            get { return (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_Source.Value); }
            // Stores the enum member name, which the getter parses back.
            set { m_Source.Value = value.ToString(); }
        }

        /// <summary>   Gets or sets the trigger's Scope Source. </summary>
        public ScopeSourceE TriggerSource
        {
            get { return (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_TriggerSource.Value); }
            set { m_TriggerSource.Value = value.ToString(); }
        }

        /// <summary>   Gets or sets the trigger offset. </summary>
        public double TriggerOffset
        {
            get { return m_TriggerOffset.Value; }
            set { m_TriggerOffset.Value = value; }
        }

        /// <summary>   Gets or sets the trigger level. </summary>
        public double TriggerLevel
        {
            get { return m_TriggerLevel.Value; }
            set { m_TriggerLevel.Value = value; }
        }

        /// <summary>   Gets or sets the trigger sweep. </summary>
        public DsoTriggerSweepE TriggerSweep
        {
            get { return m_TriggerSweep.Value; }
            set { m_TriggerSweep.Value = value; }
        }

        /// <summary>   Gets or sets the data rate. </summary>
        public double DataRate
        {
            get { return m_DataRate.Value; }
            set { m_DataRate.Value = value; }
        }

        /// <summary>   Gets or sets the threshold. </summary>
        public double Threshold
        {
            get { return m_Threshold.Value; }
            set { m_Threshold.Value = value; }
        }


        /// <summary>   Configure acquisition setup. </summary>
        /// <param name="sampleRate">       The sample rate (Hz). </param>
        /// <param name="nrOfSamples">      The number of samples. </param>
        /// <param name="source">           Source of the channel of interest. </param>
        /// <param name="triggerSource">    Source of the trigger channel. </param>
        /// <param name="triggerOffset">    Trigger offset , the time between the
        ///                                 waveform center and and the trigger position.
        ///                                 Positive values trigger on a delayed event. </param>
        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset)
        {
            // Uses a trigger level of 0 in this overload.
            SetAcquisition(sampleRate, nrOfSamples, source, triggerSource, triggerOffset, 0);
        }

        /// <summary>   Configure acquisition setup</summary>
        /// <param name="sampleRate">       The sample rate (Hz). </param>
        /// <param name="nrOfSamples">      The number of samples. </param>
        /// <param name="source">           Source of the channel of interest. </param>
        /// <param name="triggerSource">    Source of the trigger channel. </param>
        /// <param name="triggerOffset">    Trigger offset , the time between the
        ///                                 waveform center and and the trigger position.
        ///                                 Positive values trigger on a delayed event. </param>
        /// <param name="triggerLevel">     The trigger level. </param>
        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset, double triggerLevel)
        {
            // The check runs before any assignment, so a rejected call leaves every setting
            // unchanged.
            if (source != ScopeSourceE.FUNCtion1 &&
                source != ScopeSourceE.FUNCtion2 &&
                source != ScopeSourceE.FUNCtion3 &&
                source != ScopeSourceE.FUNCtion4 &&
                source == ScopeSourceE.AUX)
            {
                throw new Exception("Pattern Search for " + source.ToString() + " is not supported");
            }

            // Sweep, data rate and threshold are not touched by this method.
            this.SampleRate = sampleRate;
            this.NrOfSamples = nrOfSamples;
            this.Source = source;
            this.TriggerSource = triggerSource;
            this.TriggerOffset = triggerOffset;
            this.TriggerLevel = triggerLevel;
        }

        /// <summary>   Configure analysis parameters. </summary>
        /// <param name="datarate">     The datarate or bit rate. </param>
        /// <param name="threshold">    The threshold of the conversion. </param>
        public void SetConversionParameters(double datarate, double threshold)
        {
            // Only data rate and threshold change; the acquisition settings are kept.
            this.DataRate = datarate;
            this.Threshold = threshold;
        }
    }
}
