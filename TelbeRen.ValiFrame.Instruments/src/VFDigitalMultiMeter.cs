/*
 * Offline digital multimeter that returns a simulated DC level and a set of voltage limits.
 * MeasDCLevel checks that the expected level is in volts, builds a new result from its value and
 * uncertainty, and applies a Gaussian distribution to it. The offset and high/low limit properties
 * are recalculated from the min/max level and amplitude each time they are read. Each one writes
 * its result into the same cached VFValue, so a reference held by a caller changes when the
 * property is read again.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Digital Multimeter instrument class
    /// </summary>
    public class VFDigitalMultiMeter : VFBaseInstrument, IVFMeasDCLevel, IVFLevelLimits
    {
        #region Data members

        /// <summary>
        /// Base limits that the derived offset and HIL/LOL properties are computed from.
        /// </summary>
        private VFValue m_minLevel = new VFValue("Min Level", -1.0, UnitType.Voltage);
        private VFValue m_maxLevel = new VFValue("Max Level", 1.0, UnitType.Voltage);
        private VFValue m_minAmplitude = new VFValue("Min Amplitude", 0.000, UnitType.Voltage);
        private VFValue m_maxAmplitude = new VFValue("Max Amplitude", 0.5, UnitType.Voltage);
        /// <summary>
        /// The initial zeros of these six values are overwritten whenever the matching property is
        /// read.
        /// </summary>
        private VFValue m_minOffset = new VFValue("Min Offset", 0, UnitType.Voltage);
        private VFValue m_maxOffset = new VFValue("Max Offset", 0, UnitType.Voltage);
        private VFValue m_minHIL = new VFValue("Min HIL", 0, UnitType.Voltage);
        private VFValue m_maxHIL = new VFValue("Max HIL", 0, UnitType.Voltage);
        private VFValue m_minLOL = new VFValue("Min LOL", 0, UnitType.Voltage);
        private VFValue m_maxLOL = new VFValue("Max LOL", 0, UnitType.Voltage);



        #endregion

        #region Methods

        public VFDigitalMultiMeter () 
            : base("Digital Multimeter")
        {
            m_DoNotConnect.Value = true;
        }

        /// <summary>
        /// Measures the voltage.
        /// </summary>
        /// <param name="expectedLevel">The expected level including uncertainty</param>
        /// <param name="level">The measured value</param>
        /// <returns>Result</returns>
        public virtual bool MeasDCLevel(VFUncertainValue expectedLevel, out VFMeasurementResult level)
        {
            // The out value stays null when the unit check fails, so callers must check the return
            // value before using it.
            level = null;

            if (expectedLevel.Unit != UnitType.Voltage)
            {
                this.Log.Critical("Expected level unit (\"" + expectedLevel.Unit.ToString() + "\") is not correct. Expected: \"" + UnitType.Voltage.ToString() + "\"");
                return false;

            }

            // Starts at the expected value and carries its uncertainty, which the distribution
            // step then uses.
            level = new VFMeasurementResult("DC Level", expectedLevel.Value, expectedLevel.Uncertainty, UnitType.Voltage);

            // Apply Random Distribution
            level.ApplyGaussianDistribution();

            return true;
        }

        /// <summary>
        /// Min Level
        /// </summary>
        public virtual VFValue MinLevel
        {
            get { return m_minLevel; }
        }

        /// <summary>
        /// Max Level
        /// </summary>
        public virtual VFValue MaxLevel
        {
            get { return m_maxLevel; }
        }

        /// <summary>
        /// Min Amplitude
        /// </summary>
        public virtual VFValue MinAmplitude
        {
            get { return m_minAmplitude; }
        }

        /// <summary>
        /// Max Amplitude
        /// </summary>
        public virtual VFValue MaxAmplitude
        {
            get { return m_maxAmplitude; }
        }

        /// <summary>
        /// Min Offset
        /// </summary>
        public virtual VFValue MinOffset
        {
            get 
            {
                // With the defaults: MinLOL = -1.0 and MaxAmplitude = 0.5, so MinOffset = -1.0 +
                // 0.25 = -0.75.
                m_minOffset.Value = MinLOL.Value + MaxAmplitude.Value / 2.0;
                return m_minOffset; 
            }
        }

        /// <summary>
        /// Max Offset
        /// </summary>
        public virtual VFValue MaxOffset
        {
            get
            {
                // With the defaults: MaxHIL = 1.0, so MaxOffset = 1.0 - 0.25 = 0.75.
                m_maxOffset.Value = MaxHIL.Value - MaxAmplitude.Value / 2.0;
                return m_maxOffset; 
            }
        }

        /// <summary>
        /// MIN HIL
        /// </summary>
        public virtual VFValue MinHIL
        {
            get 
            {
                // With the defaults: -1.0 + 0.0 = -1.0.
                m_minHIL.Value = MinLOL.Value + MinAmplitude.Value;
                return m_minHIL; 
            }
        }

        /// <summary>
        /// Max HIL
        /// </summary>
        public virtual VFValue MaxHIL
        {
            get 
            {
                // Reads through the virtual MaxLevel, so a subclass override of MaxLevel also
                // changes MaxHIL, MaxLOL and MaxOffset.
                m_maxHIL.Value = MaxLevel.Value;
                return m_maxHIL; 
            }
        }

        /// <summary>
        /// Min LOL
        /// </summary>
        public virtual VFValue MinLOL
        {
            get 
            {
                m_minLOL.Value = MinLevel.Value;
                return m_minLOL; 
            }
        }

        /// <summary>
        /// Max LOL
        /// </summary>
        public virtual VFValue MaxLOL
        {
            get 
            {
                // With the defaults: MaxHIL 1.0 - MinAmplitude 0.0 = 1.0.
                m_maxLOL.Value = MaxHIL.Value - MinAmplitude.Value;
                return m_maxLOL; 
            }
        }



        #endregion
    }
}
