/*
 * Describes a test signal as a named list of parameter objects: a waveform kind plus timing,
 * level, power, edge, shoot, jitter, noise and crossing-point values. Each parameter is created
 * with a default, and the constructor registers it in the list. The properties hand out the
 * registered instances themselves. Each setter checks the incoming unit, logs a critical message
 * on a mismatch, and then copies the incoming contents into the existing instance, so the list
 * keeps holding the same objects. The rms noise check reads the amplitude's unit at the moment of
 * the call, so the order in which those two are set matters.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSignal : VFObjectList
    {
        /// <summary>
        /// Starts as WaveForm and is held in a VFObject wrapper, so the form sits in the list
        /// beside the numeric parameters and can be turned to and from text like them.
        /// </summary>
        private VFSignalForm m_signalForm = new VFSignalForm(SignalFormType.WaveForm);
        private VFUncertainValue m_period = new VFUncertainValue("Period", 1, 0, UnitType.Time);
        /// <summary>
        /// Width defaults to half of the default period of 1. Nothing here keeps width below period
        /// when either one is changed later.
        /// </summary>
        private VFUncertainValue m_width = new VFUncertainValue("Width", 0.5, 0, UnitType.Time);
        private VFUncertainValue m_amplitude = new VFUncertainValue("Amplitude", 1, 0, UnitType.Voltage);
        private VFUncertainValue m_offset = new VFUncertainValue("Offset", 0, 0, UnitType.Voltage);
        private VFUncertainValue m_averagePower = new VFUncertainValue("Average Power", 1, 0, UnitType.Power);
        private VFUncertainValue m_extinctionRatio = new VFUncertainValue("Extinction Ratio", 10, 0, UnitType.NoUnit);
        private VFUncertainValue m_riseTime = new VFUncertainValue("Rise Time", 0, 0, UnitType.Time);
        private VFUncertainValue m_fallTime = new VFUncertainValue("Fall Time", 0, 0, UnitType.Time);
        private VFUncertainValue m_overShoot = new VFUncertainValue("Overshoot", 0, 0, UnitType.Percentage);
        private VFUncertainValue m_preShoot = new VFUncertainValue("Preshoot", 0, 0, UnitType.Percentage);
        /// <summary>
        /// The two durations are plain VFValue objects rather than VFUncertainValue, so their
        /// properties take and hand out the simpler type.
        /// </summary>
        private VFValue m_overShootDuration = new VFValue("Overshoot duration", 0, UnitType.Time);
        private VFValue m_preShootDuration = new VFValue("Preshoot duration", 0, UnitType.Time);
        private VFUncertainValue m_rmsJitter = new VFUncertainValue("RMS Jitter", 0, 0, UnitType.Time);
        private VFUncertainValue m_rmsNoise = new VFUncertainValue("RMS Noise", 0, 0, UnitType.Voltage);
        /// <summary>
        /// Crossing point defaults to 50 in percentage units.
        /// </summary>
        private VFUncertainValue m_crossingPoint = new VFUncertainValue("Crossing Point", 50, 0, UnitType.Percentage);

        public VFSignal(string name) : base(name)
        {
            // Each field is added once, in declaration order. The setters never reassign these
            // fields, so the list entries and the properties always refer to the same objects.
            Add(m_signalForm);
            Add(m_period);
            Add(m_width);
            Add(m_amplitude);
            Add(m_offset);
            Add(m_averagePower);
            Add(m_extinctionRatio);
            Add(m_riseTime);
            Add(m_fallTime);
            Add(m_overShoot);
            Add(m_preShoot);
            Add(m_overShootDuration);
            Add(m_preShootDuration);
            Add(m_rmsJitter);
            Add(m_rmsNoise);
            Add(m_crossingPoint);
        }

        /// <summary>
        /// Unlike the other properties, this one exposes the enum value rather than the wrapper,
        /// and it assigns it with no check.
        /// </summary>
        public SignalFormType SignalForm
        {
            get { return m_signalForm.Value; }
            set { m_signalForm.Value = value; }
        }

        public VFUncertainValue Period
        {
            // Returns the live instance, so a caller who changes it also changes the member stored
            // in the signal's list.
            get { return m_period; }
            set
            {
                // The unit check only calls Log.Critical. The copy then writes into m_period
                // instead of replacing it, so the instance added in the constructor stays the
                // current one.
                if (value.Unit != UnitType.Time) Log.Critical("Unit of period must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_period);
            }
        }

        public VFUncertainValue Width
        {
            get { return m_width; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of width must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_width);
            }
        }

        public VFUncertainValue Amplitude
        {
            get { return m_amplitude; }
            set
            {
                // Amplitude accepts Voltage, Power or LogPower. Whatever unit it holds later is
                // the one RmsNoise is checked against.
                if (value.Unit != UnitType.Voltage && value.Unit != UnitType.Power && value.Unit != UnitType.LogPower) Log.Critical("Unit of amplitude must be \"Voltage\", \"Power\", or \"LogPower\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_amplitude);
            }
        }

        public VFUncertainValue Offset
        {
            get { return m_offset; }
            set
            {
                if (value.Unit != UnitType.Voltage && value.Unit != UnitType.Power && value.Unit != UnitType.LogPower) Log.Critical("Unit of offset must be \"Voltage\", \"Power\", or \"LogPower\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_offset);
            }
        }

        public VFUncertainValue AveragePower
        {
            get { return m_averagePower; }
            set
            {
                // Only Power or LogPower pass here, unlike Amplitude and Offset, which also accept
                // Voltage.
                if (value.Unit != UnitType.Power && value.Unit != UnitType.LogPower) Log.Critical("Unit of average power must be \"Power\" or \"LogPower\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_averagePower);
            }
        }

        public VFUncertainValue ExtinctionRatio
        {
            get { return m_extinctionRatio; }
            set
            {
                // The required unit is NoUnit, the same unit the default of 10 is built with.
                if (value.Unit != UnitType.NoUnit) Log.Critical("Unit of extinction ratio must be \"Ratio\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_extinctionRatio);
            }
        }

        public VFUncertainValue RiseTime
        {
            get { return m_riseTime; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of rise time must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_riseTime);
            }
        }

        public VFUncertainValue FallTime
        {
            get { return m_fallTime; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of fall time must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_fallTime);
            }
        }

        public VFUncertainValue OverShoot
        {
            get { return m_overShoot; }
            set
            {
                if (value.Unit != UnitType.Percentage) Log.Critical("Unit of overshoot must be \"Percentage\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_overShoot);
            }
        }

        public VFUncertainValue PreShoot
        {
            get { return m_preShoot; }
            set
            {
                if (value.Unit != UnitType.Percentage) Log.Critical("Unit of preshoot must be \"Percentage\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_preShoot);
            }
        }

        public VFValue OverShootDuration
        {
            get { return m_overShootDuration; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of overshoot duration must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_overShootDuration);
            }
        }

        public VFValue PreShootDuration
        {
            get { return m_preShootDuration; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of preshoot duration must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_preShootDuration);
            }
        }

        public VFUncertainValue RmsJitter
        {
            get { return m_rmsJitter; }
            set
            {
                if (value.Unit != UnitType.Time) Log.Critical("Unit of rms jitter must be \"Time\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_rmsJitter);
            }
        }

        public VFUncertainValue RmsNoise
        {
            get { return m_rmsNoise; }
            set
            {
                // The check is made against Amplitude.Unit as it is at the moment of the call, not
                // against a fixed unit. For example, with the default Voltage amplitude, a noise
                // value in Power is logged as critical.
                if (value.Unit != Amplitude.Unit) Log.Critical("Unit of rms noise must be \"" + Amplitude.Unit.ToString() + "\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_rmsNoise);
            }
        }

        public VFUncertainValue CrossingPoint
        {
            get { return m_crossingPoint; }
            set
            {
                // Compares against the field's own current unit, which is Percentage by default,
                // rather than a literal. Whatever unit m_crossingPoint holds at the time of the
                // call is the required one.
                if (value.Unit != m_crossingPoint.Unit) Log.Critical("Unit of crossing point must be \"" + m_crossingPoint.Unit.ToString() + "\" and not \"" + value.Unit.ToString() + "\"");
                value.CopyTo(m_crossingPoint);
            }
        }
    }
}
