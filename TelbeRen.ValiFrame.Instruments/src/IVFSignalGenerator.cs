/*
 * Extends IVFStimulus, which already includes IVFInstrument, with jitter, phase, SSC, modulation,
 * trigger and analog FM members.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFSignalGenerator : IVFStimulus, IVFInstrument
    {
        void SetSJitterPhase(double phase);
        double GetSJitterPhase();
        double GetMaxSinusoidalJitter(double frequency);
        double GetJitterPhaseOffset();
        void SetJitterPhaseOffset(double phaseOffset);
        /// <summary>
        /// Each SetSJitter overload has a different parameter count (6, 4, 2 and 3), so the number
        /// of arguments alone picks one. The two longer forms describe a second tone with an
        /// amplitude and an int multiplier.
        /// </summary>
        void SetSJitter(double amplitudePeakPeak1, double frequency1, double phase1, double amplitudePeakPeak2, int freqMultiplier, double phase2);
        void SetSJitter(double amplitudePeakPeak1, double frequency1, double amplitudePeakPeak2, int freqMultiplier);
        void SetSJitter(double amplitudePeakPeak, double frequency);
        void SetSJitter(double amplitudePeakPeak, double frequency, double phase);
        void SetModulation(bool state);
        void SetTriggerMode(SgTriggerModeE mode);
        void SetSscModulation(double SscAmplitudePeakPeak, double SscFrequency, double generatorFrequency);
        void SetSscAndSJModulation(double SscAmplitudePeakPeak, double SscFrequency, double SjAmplitudePeakPeak, int multipierToSscFrequency, double SjPhase, double generatorFrequency);
        void SetAnalogFMCoupling(SgAnFMCouplingE coupling);
        void SetAnalogFMSource(SgAnFMSource source);
        void SetAnalogFMState(bool state);
        void SetAnalogFMDeviation(double dev);
    }
}
