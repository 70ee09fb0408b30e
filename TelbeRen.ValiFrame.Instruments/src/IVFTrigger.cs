/*
 * Trigger contract built from matching Set/Get pairs. Plain settings such as mode, hold-off,
 * thresholds, level and sweep return their value directly. Each mode setup (edge, glitch and the
 * advanced comm, pattern, state, delay, TV, pulse-width, setup and transition modes) is set from a
 * setup object and read back as a bool plus an out setup. Threshold voltages are addressed by int
 * channel, while trigger level is addressed by ScopeSourceE.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFTrigger
    {
        void SetTriggerMode(DsoTriggerModeE triggerMode);
        DsoTriggerModeE GetTriggerMode();
        void SetHoldOffTime(double holdOffTime);
        double GetHoldOffTime();
        void SetHighThresHoldVoltage(int channel, double value);
        double GetHighThresHoldVoltage(int channel);
        void SetTriggerHysteresis(DsoTriggerHysteresisE hysteresis);
        /// <summary>
        /// C# makes the implementation assign the out value on every return, so hysteresis holds
        /// some value even when the result is false.
        /// </summary>
        bool GetTriggerHysteresis(out DsoTriggerHysteresisE hysteresis);
        void SetTriggerLevel(ScopeSourceE source, double level);
        double GetTriggerLevel(ScopeSourceE source);
        void SetLowThresHoldVoltage(int channel, double value);
        double GetLowThresHoldVoltage(int channel);
        DsoTriggerSweepE GetTriggerSweep();
        void SetTriggerSweep(DsoTriggerSweepE triggerSweep);
        void SetTriggerEdgeMode(VFTriggerEdgeSetup triggerSetup);
        bool GetTriggerEdgeMode(out VFTriggerEdgeSetup triggerSetup);
        void SetTriggerGlitchMode(VFTriggerGlitchSetup glitchSetup);
        bool GetTriggerGlitchMode(out VFTriggerGlitchSetup glitchSetup);
        void SetTriggerAdvancedCommMode(VFTriggerAdvancedCommSetup commSetup);
        /// <summary>
        /// The setter takes only commSetup, but reading the setup back needs a channel int.
        /// </summary>
        bool GetTriggerAdvancedCommMode(out VFTriggerAdvancedCommSetup commSetup, int channel);
        void SetTriggerAdvancedPatternMode(VFTriggerAdvancedPatternSetup patternSetup);
        /// <summary>
        /// The pattern and state getters take two channel ints, logic and threshold, that their
        /// setters do not take.
        /// </summary>
        bool GetTriggerAdvancedPatternMode(out VFTriggerAdvancedPatternSetup patternSetup, int channelLogic, int channelThreshold);
        void SetTriggerAdvancedStateMode(VFTriggerAdvancedStateSetup stateSetup);
        bool GetTriggerAdvancedStateMode(out VFTriggerAdvancedStateSetup stateSetup, int channelLogic, int channelThreshold);
        void SetTriggerAdvancedDelayMode(VFTriggerAdvancedDelaySetup delaySetup, bool delayByTime);
        /// <summary>
        /// delayByTime is an input on the setter but a second out value on the getter, so the flag
        /// and the setup come back together.
        /// </summary>
        bool GetTriggerAdvancedDelayMode(out VFTriggerAdvancedDelaySetup delaySetup, out bool delayByTime);
        void SetTriggerAdvancedStandardTVMode(VFTriggerAdvancedStandardTVSetup stvSetup);
        bool GetTriggerAdvancedStandardTVMode(out VFTriggerAdvancedStandardTVSetup stvSetup);
        void SetTriggerAdvancedUserDefinedTVMode(VFTriggerAdvancedUserDefinedTVSetup udtvSetup);
        bool GetTriggerAdvancedUserDefinedTVMode(out VFTriggerAdvancedUserDefinedTVSetup udtvSetup);
        void SetTriggerAdvancedViolationPWidthMode(VFTriggerAdvancedViolationPWidthSetup pwSetup);
        bool GetTriggerAdvancedViolationPWidthMode(out VFTriggerAdvancedViolationPWidthSetup pwSetup);
        void SetTriggerAdvancedViolationSetupMode(VFTriggerAdvancedViolationSetupSetup setupModeSetup);
        /// <summary>
        /// The getter needs three channel ints (high threshold, low threshold and clock) that the
        /// setter does not take.
        /// </summary>
        bool GetTriggerAdvancedViolationSetupMode(out VFTriggerAdvancedViolationSetupSetup setupModeSetup, int channelHighThreshold, int channelLowThreshold, int channelClock);
        void SetTriggerAdvancedViolationTransitionMode(VFTriggerAdvancedViolationTransitionSetup transitionSetup);
        /// <summary>
        /// Here lessThan is an input to the getter, not an out value, so the caller chooses which
        /// case to read.
        /// </summary>
        bool GetTriggerAdvancedViolationTransitionMode(out VFTriggerAdvancedViolationTransitionSetup transitionSetup, bool lessThan, int channelHighThreshold, int channelLowThreshold);
    }
}
