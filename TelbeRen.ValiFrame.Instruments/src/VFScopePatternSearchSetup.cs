/*
 * Holds the acquisition and pattern-search settings for one pattern as VF property objects
 * registered in Properties, with typed accessors that read and write through them. SetAcquisition
 * checks the source and sample count before storing the acquisition values. SetSearchPattern
 * stores the data rate, threshold and bit pattern without checks.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Setup description for each Pattern.
    /// </summary>
    public class VFScopePatternSearchSetup : VFPropertyOwner
    {
        private VFValue m_SampleRate = new VFValue("Sample Rate", 20000000000.0, UnitType.SampleRate);
        private VFInteger m_NrOfSamples = new VFInteger("Number of Samples", 4096);
        private VFValue m_TriggerOffset = new VFValue("Trigger Offset", 0.0, UnitType.Time);
        private VFString m_Source = new VFString("Source", "CHAN1");
        private VFString m_TriggerSource = new VFString("Trigger Source", "CHAN4");
        private VFValue m_TriggerLevel = new VFValue("Trigger Level", 0.0, UnitType.Voltage);
        private VFValue m_DataRate = new VFValue("Data Rate", 2500000000.0, UnitType.DataRate);
        private VFValue m_Threshold = new VFValue("Threshold", 0.0, UnitType.Voltage);
        private VFString m_Pattern = new VFString("Pattern", "01010101");

        public VFScopePatternSearchSetup(string name)
            : base(name)
        {
            // Properties are registered in this order, which places Trigger Offset after the two
            // sources rather than in field order.
            Properties.Add(m_SampleRate);
            Properties.Add(m_NrOfSamples);
            Properties.Add(m_Source);
            Properties.Add(m_TriggerSource);
            Properties.Add(m_TriggerOffset);
            Properties.Add(m_TriggerLevel);
            Properties.Add(m_DataRate);
            Properties.Add(m_Threshold);
            Properties.Add(m_Pattern);
        }

        public double SampleRate
        {
            get { return m_SampleRate.Value; }
            set { m_SampleRate.Value = value; }
        }

        public int NrOfSamples
        {
            get { return m_NrOfSamples.Value; }
            set { m_NrOfSamples.Value = value; }
        }

        public ScopeSourceE Source
        {
            // The source is stored as text and parsed on each read. Enum.Parse is case-sensitive
            // here and throws ArgumentException if the stored text is not a ScopeSourceE name.
            get { return (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_Source.Value); }
            set { m_Source.Value = value.ToString(); }
        }

        public ScopeSourceE TriggerSource
        {
            get { return (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_TriggerSource.Value); }
            set { m_TriggerSource.Value = value.ToString(); }
        }

        public double TriggerOffset
        {
            get { return m_TriggerOffset.Value; }
            set { m_TriggerOffset.Value = value; }
        }

        public double TriggerLevel
        {
            get { return m_TriggerLevel.Value; }
            set { m_TriggerLevel.Value = value; }
        }

        public double DataRate
        {
            get { return m_DataRate.Value; }
            set { m_DataRate.Value = value; }
        }

        public double Threshold
        {
            get { return m_Threshold.Value; }
            set { m_Threshold.Value = value; }
        }

        public string Pattern
        {
            get { return m_Pattern.Value; }
            set { m_Pattern.Value = value; }
        }

        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset)
        {
            // Uses a trigger level of 0.0.
            SetAcquisition(sampleRate, nrOfSamples, source, triggerSource, triggerOffset, 0.0);
        }

        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset, double triggerLevel)
        {
            // All checks run before any value is stored, so a rejected call changes nothing.
            // FUNCtion1 to FUNCtion4 allow at most 4096 samples: 8192 with FUNCtion2 throws, while
            // 8192 with another non-AUX source is accepted. AUX is rejected with any count.
            if ((source == ScopeSourceE.FUNCtion1) || (source == ScopeSourceE.FUNCtion2) || (source == ScopeSourceE.FUNCtion3) || (source == ScopeSourceE.FUNCtion4))
            {
                if (nrOfSamples > 4096)
                {
                    throw new System.Exception("The maximum nrOfSamples for Pattern Search for " + source.ToString() + " is 4096");
                }
            }
            else if (source == ScopeSourceE.AUX)
            {
                throw new System.Exception("Pattern Search for " + source.ToString() + " is not supported");
            }

            SampleRate = sampleRate;
            NrOfSamples = nrOfSamples;
            Source = source;
            TriggerSource = triggerSource;
            TriggerOffset = triggerOffset;
            TriggerLevel = triggerLevel;
        }

        public void SetSearchPattern(double datarate, double threshold, string pattern)
        {
            // No checks here; the pattern string is stored as given.
            DataRate = datarate;
            Threshold = threshold;
            Pattern = pattern;
        }
    }
}
