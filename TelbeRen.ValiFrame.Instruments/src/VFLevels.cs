using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   Instrument levels. </summary>
    [Serializable]
    public class VFLevels
    {
        /// <summary>   The voltage high. </summary>
        double m_VoltageHigh;
        /// <summary>   The voltage low. </summary>
        double m_VoltageLow;
        /// <summary>   The dac scale. </summary>
        private double m_DacScale = 1.0;           // Ranges from 0.0 to 1.0

        /// <summary>   The termination mode. </summary>
        TerminationModeE m_TerminationMode;
        /// <summary>   The termination voltage. </summary>
        double m_TerminationVoltage;

        /// <summary>   Set levels.</summary>
        /// <param name="vHigh">    high voltage. </param>
        /// <param name="vLow">     low voltage. </param>
        public void SetLevels(double vHigh, double vLow)
        {
            // Stores the levels as given, with no termination conversion; the termination mode is
            // left unchanged.
            m_VoltageHigh = vHigh;
            m_VoltageLow = vLow;
        }

        /// <summary>   Sets out levels. </summary>
        /// <param name="vHigh">            high voltage. </param>
        /// <param name="vLow">             low voltage. </param>
        /// <param name="terminationMode">    Valid values are:
        ///                             0 = JEDEC DDR termination
        ///                             50 = 50 Ohm termination
        ///                             100 = 100 Ohm differential termination. </param>
        public void SetOutLevels(double vHigh, double vLow, TerminationModeE terminationMode)
        {
            // The mode is stored first because the level conversion below depends on it, and later
            // Out* getters convert back using the same mode.
            m_TerminationMode = terminationMode;
            if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
            {
                // Inverts the differential mapping used by OutHighLevel and OutLowLevel. For
                // example, out high 1.0 V and out low 0.0 V store 0.75 V and -0.25 V, which read
                // back as 1.0 V and 0.0 V.
                m_VoltageHigh = (3.0 * vHigh - vLow) / 4;
                m_VoltageLow = (3.0 * vLow - vHigh) / 4;
            }
            else
            {
                // Outside differential mode the stored level is half the out level. For example,
                // an out level of 0.8 V is stored as 0.4 V.
                m_VoltageHigh = vHigh / 2.0;
                m_VoltageLow = vLow / 2.0;
            }
        }

        /// <summary>   Sets out levels. </summary>
        /// <param name="amplitude">        Peak to peak Amplitudde. </param>
        /// <param name="offset">           Voltage offset from zero code. </param>
        /// <param name="terminationMode">    Valid values are:
        ///                             0 = JEDEC DDR termination
        ///                             50 = 50 Ohm termination
        ///                             100 = 100 Ohm differential termination. </param>
        public void SetOutAmplitudeOffset(double amplitude, double offset, TerminationModeE terminationMode)
        {
            m_TerminationMode = terminationMode;
            if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
            {
                // For example, amplitude 0.4 and offset 1.0 store a high of 0.7 and a low of 0.3.
                m_VoltageHigh = (offset + amplitude)/2;
                m_VoltageLow = (offset - amplitude)/2;
            }
            else
            {
                // Here the amplitude is halved before the common halving. For example, amplitude
                // 0.4 and offset 1.0 store a high of 0.6 and a low of 0.4.
                m_VoltageHigh = (offset + amplitude/2) / 2;
                m_VoltageLow = (offset - amplitude/2) / 2;
            }
        }

        /// <summary>   Sets out levels. </summary>
        /// <param name="amplitude">        Peak to peak Amplitudde. </param>
        /// <param name="offset">           Offset. </param>
        public void SetAmplitudeOffset(double amplitude, double offset)
        {
            // Levels are symmetric around the offset, and the termination mode is not used. For
            // example, amplitude 1.0 and offset 0.5 give a high of 1.0 and a low of 0.0.
            m_VoltageHigh = offset + amplitude / 2;
            m_VoltageLow = offset - amplitude / 2;
        }

        /// <summary>   Single endended high level. </summary>
        public double SingleEndedHighLevel
        {
            get { return m_VoltageHigh; }
            set { m_VoltageHigh = value; }
        }

        /// <summary>   The single ended low level. </summary>
        public double SingleEndedLowLevel
        {
            get { return m_VoltageLow; }
            set { m_VoltageLow = value; }
        }

        /// <summary>   The single ended amplitude. </summary>
        public double SingleEndedAmplitude
        {
            get { return m_VoltageHigh - m_VoltageLow; }
            set
            {
                // Keeps the midpoint fixed and changes only the spread.
                var offs = (m_VoltageHigh + m_VoltageLow) / 2;
                m_VoltageHigh = offs + value / 2;
                m_VoltageLow = offs - value / 2;
            }
        }

        /// <summary>   The offset. </summary>
        public double Offset
        {
            get
            {
                return (m_VoltageHigh + m_VoltageLow) / 2;
            }
            set
            {
                // Keeps the spread fixed and moves only the midpoint.
                var a = m_VoltageHigh - m_VoltageLow;
                m_VoltageHigh = value + a / 2;
                m_VoltageLow = value - a / 2;
            }
        }

        /// <summary>   Gets/sets the current OUT High Level. </summary>
        public double OutHighLevel
        {
            get
            {
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    // This is the differential out level mapping. For example, stored levels of
                    // 0.75 V and -0.25 V give 1.0 V.
                    return (3.0 * SingleEndedHighLevel + SingleEndedLowLevel) / 2;
                }
                else
                {
                    return 2 * SingleEndedHighLevel;
                }
            }
            set
            {
                // The current out low level is read before either field is overwritten, so it
                // stays as it was while the high level changes.
                var outLowLevel = OutLowLevel;
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    m_VoltageHigh = (3.0 * value - outLowLevel) / 4.0;
                    m_VoltageLow = (3.0 * outLowLevel - value) / 4.0;
                }
                else
                {
                    m_VoltageHigh = value / 2.0;
                    m_VoltageLow = outLowLevel / 2.0;
                }
            }
        }

        /// <summary>   Gets/sets the current OUT Low Level. </summary>
        public double OutLowLevel
        {
            get
            {
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    return (1.0 * SingleEndedHighLevel + 3.0 * SingleEndedLowLevel) / 2;
                }
                else
                {
                    return 2 * SingleEndedLowLevel;
                }
            }
            set
            {
                // The current out high level is captured first, so it stays unchanged while the
                // low level is set.
                var outHighLevel = OutHighLevel;
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    m_VoltageHigh = (3.0 * outHighLevel - value) / 4.0;
                    m_VoltageLow = (3.0 * value - outHighLevel) / 4.0;
                }
                else
                {
                    m_VoltageHigh = outHighLevel / 2.0;
                    m_VoltageLow = value / 2.0;
                }
            }
        }

        /// <summary>   Gets or sets the termination mode. </summary>
        public TerminationModeE TerminationMode
        {
            get
            {
                return m_TerminationMode;
            }

            set
            {
                m_TerminationMode = value;
            }
        }

        /// <summary>   Gets/sets the current OUT Single Ended Amplitude. </summary>
        public double OutSingleEndedAmplitude
        {
            get
            {
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    // In differential mode the out single-ended amplitude equals the stored
                    // spread; otherwise it is twice the spread.
                    return m_VoltageHigh - m_VoltageLow;
                }
                else
                {
                    return 2 * (m_VoltageHigh - m_VoltageLow);
                }
            }
            set
            {
                // The offset is read first, so setting the amplitude keeps the out offset
                // unchanged.
                var outOffs = OutOffset;
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    m_VoltageHigh = (outOffs + value) / 2.0;
                    m_VoltageLow = (outOffs - value) / 2.0;
                }
                else
                {
                    m_VoltageHigh = (outOffs + value / 2) / 2;
                    m_VoltageLow = (outOffs - value / 2) / 2;
                }
            }
        }

        /// <summary>   Gets/sets the current OUT Differential Amplitude. </summary>
        public double OutDifferentialAmplitude
        {
            get
            {
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    return 2 * (m_VoltageHigh - m_VoltageLow);
                }
                else
                {
                    return 4 * (m_VoltageHigh - m_VoltageLow);
                }
            }
            set
            {
                // The out offset is captured before rewriting, so only the differential amplitude
                // changes.
                var outOffs = OutOffset;
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    m_VoltageHigh = (2 * outOffs + value) / 4;
                    m_VoltageLow = (2 * outOffs - value) / 4;
                }
                else
                {
                    m_VoltageHigh = (outOffs + value / 4) / 2;
                    m_VoltageLow = (outOffs - value / 4) / 2;
                }
            }
        }

        /// <summary>   Gets/sets the current OUT Offset. </summary>
        public double OutOffset
        {
            get
            {
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    // Both branches return the sum of the stored levels, which is twice their
                    // midpoint.
                    return m_VoltageHigh + m_VoltageLow;
                }
                else
                {
                    return m_VoltageHigh + m_VoltageLow;
                }
            }
            set
            {
                // The amplitude is read before the levels change, so setting the offset keeps the
                // amplitude.
                var outAmptd = this.OutSingleEndedAmplitude;
                if (m_TerminationMode == TerminationModeE.Into100OhmDifferential)
                {
                    m_VoltageHigh = (value + outAmptd) / 2;
                    m_VoltageLow = (value - outAmptd) / 2;
                }
                else
                {
                    m_VoltageHigh = (value + outAmptd / 2) / 2;
                    m_VoltageLow = (value - outAmptd / 2) / 2;
                }
            }
        }

        public double TerminationVoltage
        {
            get { return m_TerminationVoltage; }
            set { m_TerminationVoltage = value; }
        }

        /// <summary>   The dac scale. </summary>
        public double DacScale
        {
            get { return m_DacScale; }
            set
            {
                // Both bounds are inclusive; an out-of-range value throws and leaves the previous
                // scale in place.
                if (value <= 1.0 && value >= 0.0)
                {
                    m_DacScale = value;
                }
                else
                {
                    throw new Exception("Wrong DacScale, value must be between 0.0 and 1.0");
                }
            }
        }

        /// <summary>   Clones.</summary>
        /// <param name="a">    The levels to copy from. </param>
        public void Clone(VFLevels a)
        {
            // Copies the high level, low level, termination mode and DAC scale from a, which must
            // not be null.
            m_VoltageHigh = a.m_VoltageHigh;
            m_VoltageLow = a.m_VoltageLow;
            m_TerminationMode = a.m_TerminationMode;
            m_DacScale = a.m_DacScale;
        }

        /// <summary>    Checks if the two are equal.</summary>
        /// <param name="a">    The levels to compare with. </param>
        /// <returns>
        /// <c>true</c> if this instance is equal to the compare value, otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(VFLevels a)
        {
            // Uses exact floating-point equality, so levels derived through different arithmetic
            // may compare unequal. The argument a must not be null.
            if (this.m_VoltageHigh == a.m_VoltageHigh && this.m_VoltageLow == a.m_VoltageLow &&
                this.m_TerminationMode == a.m_TerminationMode && this.m_DacScale == a.m_DacScale)
                return true;
            else
                return false;
        }
    }
}
