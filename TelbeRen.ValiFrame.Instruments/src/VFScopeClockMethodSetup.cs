using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   Clock recovery settings for the Scope. </summary>
    public class VFScopeClockMethodSetup : VFPropertyOwner
    {
        /// <summary>
        /// Defaults are a 1.5 MHz loop bandwidth, damping 1.0, 1.25 dB peaking, and channel 1
        /// rising edges with a multiplier of 1.
        /// </summary>
        VFValue m_LoopBandwidth = new VFValue("Loop Bandwidth", 1.5E6, UnitType.Frequency);
        VFValue m_DampingFactor = new VFValue("Damping Factor", 1.0, UnitType.NoUnit);
        VFEnum<ScopeSourceE> m_Source = new VFEnum<ScopeSourceE>("Source", ScopeSourceE.CHANnel1);
        VFTransition m_ClockEdges = new VFTransition("Start Edge Direction", TransitionType.Rising);
        private VFEnum<FixedModeE> m_FixedMode = new VFEnum<FixedModeE>("Fixed Mode", default(FixedModeE));
        VFInteger m_ClockMultiplier = new VFInteger("Clock Multiplier", 1);
        VFValue m_Frequency = new VFValue("Clock Frequency", 2.5, UnitType.Frequency);
        VFValue m_JTFPeaking = new VFValue("JTF Peaking", 1.25, UnitType.Decibel);

        /// <summary>   Constructor. </summary>
        public VFScopeClockMethodSetup(string name): base(name)
        {
            // The peaking property is registered before the source, which differs from the field
            // order.
            this.Properties.Add(m_LoopBandwidth);
            this.Properties.Add(m_DampingFactor);
            this.Properties.Add(m_JTFPeaking);
            this.Properties.Add(m_Source);
            this.Properties.Add(m_ClockEdges);
            this.Properties.Add(m_FixedMode);
            this.Properties.Add(m_ClockMultiplier);
            this.Properties.Add(m_Frequency);
        }

        /// <summary>   Gets or sets the loop bandwidth. </summary>
        public double LoopBandwidth
        {
            get { return m_LoopBandwidth.Value; }
            set { m_LoopBandwidth.Value = value; }
        }

        /// <summary>   Gets or sets the damping factor. </summary>
        public double DampingFactor
        {
            get { return m_DampingFactor.Value; }
            set { m_DampingFactor.Value = value; }
        }

        /// <summary>   Gets or sets the peaking. </summary>
        public double Peaking
        {
            get { return m_JTFPeaking.Value; }
            set { m_JTFPeaking.Value = value; }
        }

        /// <summary>   Gets or sets the source. </summary>
        public ScopeSourceE Source
        {
            get { return m_Source.Value; }
            set { m_Source.Value = value; }
        }

        /// <summary>   Gets or sets the clock edges. </summary>
        public TransitionType ClockEdges
        {
            get { return m_ClockEdges.Value; }
            set { m_ClockEdges.Value = value; }
        }

        /// <summary>   Gets or sets the mode of the fixed. </summary>
        public FixedModeE FixedMode
        {
            get { return m_FixedMode.Value; }
            set { m_FixedMode.Value = value; }
        }

        /// <summary>   Gets or sets the clock multiplier. </summary>
        public int ClockMultiplier
        {
            get { return m_ClockMultiplier.Value; }
            set { m_ClockMultiplier.Value = value; }
        }

        /// <summary>   Gets or sets the frequency. </summary>
        public double Frequency
        {
            get { return m_Frequency.Value; }
            set { m_Frequency.Value = value; }
        }

        /// <summary>   Configure First Order Pll. </summary>
        /// <param name="frequency">            The clock frequency. </param>
        /// <param name="loopBandwidth">        Bandwidth of the loop. </param>
        public void SetFirstOrderPll(double frequency, double loopBandwidth)
        {
            Frequency = frequency;
            LoopBandwidth = loopBandwidth;
        }

        /// <summary>   Configure Second Order Pll. </summary>
        /// <param name="frequency">                The clock frequency. </param>
        /// <param name="loopBandwidth">            Bandwidth of the loop. </param>
        /// <param name="dampingOrPeakingFactor">   The damping or peaking factor. </param>
        public void SetSecondOrderPll(double frequency, double loopBandwidth, double dampingOrPeakingFactor)
        {
            // A single argument sets both the damping factor and the peaking.
            Frequency = frequency;
            LoopBandwidth = loopBandwidth;
            DampingFactor = dampingOrPeakingFactor;
            Peaking = dampingOrPeakingFactor;                 
        }

        /// <summary>   Configure Explicit Clock. </summary>
        /// <param name="source">           Source for the extern clock. </param>
        /// <param name="clockEdges">       The clock edges. </param>
        /// <param name="clockMultiplier">  Clock multiplier for the extern clock. </param>
        /// <exception cref="ApplicationException"> Thrown when the clock multiplier is 0. </exception>
        public void SetExplicitClock(ScopeSourceE source, TransitionType clockEdges, int clockMultiplier)
        {
            // The check runs before any assignment, so a rejected call changes nothing.
            if (clockMultiplier == 0)
            {
		        throw new ApplicationException("Clock Multiplier must be 1 or greater!");
            }

            Source = source;
            ClockEdges = clockEdges;
            ClockMultiplier = clockMultiplier;
        }

        /// <summary>   Configure Explicit First Order Pll Clock. </summary>
        /// <param name="source">           The source. </param>
        /// <param name="clockEdges">       The clock edges. </param>
        /// <param name="clockMultiplier">  The clock multiplier. </param>
        /// <param name="extClockFreq">     The external clock frequency. </param>
        /// <param name="loopBandwidth">    The loop bandwidth. </param>
        public void SetExplicitFirstOrderPllClock(ScopeSourceE source, TransitionType clockEdges, int clockMultiplier, double extClockFreq, double loopBandwidth)
        {
            // This method has no multiplier check, unlike SetExplicitClock.
            Source = source;
            ClockEdges = clockEdges;
            ClockMultiplier = clockMultiplier;
            Frequency = extClockFreq;
            LoopBandwidth = loopBandwidth;
        }

        /// <summary>   Configure Explicit Second Order Pll Clock. </summary>
        /// <param name="source">           The source. </param>
        /// <param name="clockEdges">       The clock edges. </param>
        /// <param name="clockMultiplier">  The clock multiplier. </param>
        /// <param name="extClockFreq">     The external clock frequency. </param>
        /// <param name="loopBandwidth">    The loop bandwidth. </param>
        /// <param name="extDampingFact">   The external damping factor. </param>
        public void SetExplicitSecondOrderPllClock(ScopeSourceE source, TransitionType clockEdges, int clockMultiplier, double extClockFreq, double loopBandwidth, double extDampingFact)
        {
            Source = source;
            ClockEdges = clockEdges;
            ClockMultiplier = clockMultiplier;
            Frequency = extClockFreq;
            LoopBandwidth = loopBandwidth;
            DampingFactor = extDampingFact;
        }

        /// <summary>   Gets SCPIfor transitions. </summary>
        /// <param name="transititon">  The transitition. </param>
        /// <returns>   The SCPIfor transitions. </returns>
        public string GetSCPIforTransitions(TransitionType transititon)
        {
            // Values other than rising, falling and crossover map to "RIS", the same as rising.
            switch (transititon)
            {
                case TransitionType.Rising:
                    return "RIS";
                case TransitionType.Falling:
                    return "FALL";
                case TransitionType.CrossOver:
                    return "BOTH";
                default:
                    return "RIS";
            }
        }

        /// <summary>   Gets Otjf bandwidth correction. </summary>
        /// <param name="damping">  The damping. </param>
        /// <returns>   The Otjf bandwidth correction. </returns>
        public double GetOtjfBandwidthCorrection(double damping)
        {
            // For example, a damping of 0.7071 gives tmp 1.0 and a ratio of 1/(2+√5) ≈ 0.2361. Its
            // square root, about 0.4859, is scaled by the constant to give about 0.4875.
            double tmp = 2.0 * damping * damping;
            double correct = (tmp - 1.0 + Math.Sqrt(Math.Pow(tmp - 1.0, 2.0) + 1.0)) / (tmp + 1.0 + Math.Sqrt(Math.Pow(tmp + 1.0, 2.0) + 1.0));
            correct = 1.003326845298958500000 * Math.Sqrt(correct);

            return correct;
        }
    }
}
