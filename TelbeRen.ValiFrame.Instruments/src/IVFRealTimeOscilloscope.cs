/*
 * Gathers IVFOscilloscope with seven more interfaces: IVFHistogram, IVFMaskTest, IVFMarker,
 * IVFMeasurement, IVFEzjitPlus, IVFPatternSearch and IVFEqualizer. The four interfaces it repeats
 * from IVFOscilloscope add no members. Channels and functions are fetched either by int or by
 * ScopeSourceE.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFRealTimeOscilloscope : IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        int NumberOfChannels { get; }
        IVFAgDsoChannel GetChannel(int channelNo);
        IVFAgDsoChannel GetChannel(ScopeSourceE channel);
        IVFAgDsoChannel GetFunction(int functionNo);
        IVFAgDsoChannel GetFunction(ScopeSourceE function);
        bool Is90kScope { get; }
        bool IsResultValid(double level);
        double GetCurrentBandwidth();
        void SetAcquisition(AcquisitionSettings[] perferredScopeSettings);
        AcquisitionSettings GetCurrentAcquisitionSettings();
        void ClearMeasurements();
        double GetHistogramResult(HistogramResultTypeE resultType);
        void ResetAllChannels();
        /// <summary>
        /// The defaults for expectedOffset, desiredHeight and completeHwDiffChannel (0, 0.9 and
        /// false) are compiled into each caller, so changing them only takes effect once callers
        /// are rebuilt.
        /// </summary>
        void AutoScale(ScopeSourceE source, double expectedSwing, double expectedOffset = 0d, double desiredHeight = 0.9, bool completeHwDiffChannel = false);
    }
}
