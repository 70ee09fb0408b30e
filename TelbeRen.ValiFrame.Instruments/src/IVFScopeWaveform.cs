/*
 * Reads waveform data as List<double> per ScopeSourceE and sets transfer options. Byte order and
 * source have getters; format does not.
 */
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFScopeWaveform
    {
        List<double> GetWaveformXData(ScopeSourceE source, int size);
        List<double> GetWaveformYData(ScopeSourceE source, bool highResolution);
        /// <summary>
        /// This overload adds startIndex and size to read a slice. The two-argument form takes no
        /// bounds, so the length of its list is left to the implementation.
        /// </summary>
        List<double> GetWaveformYData(ScopeSourceE source, bool highResolution, int startIndex, int size);
        void GetWaveformBandpass(out double lowCutOff, out double highCutOff);
        void SetByteTransferOrder(ByteOrderE byteOrder);
        ByteOrderE GetByteTransferOrder();
        double GetWaveformComplete();
        int GetWaveformCount(ScopeSourceE source);
        void SetWaveformFormat(WaveformFormatE format);
        int GetWaveformNoOfPoints();
        int GetWaveformSegmentedCount();
        double GetWaveformSegmentedTimeTag();
        void SetWaveformSource(ScopeSourceE formSource);
        ScopeSourceE GetWaveformSource();
    }
}
