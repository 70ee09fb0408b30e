/*
 * Four void setters for FFT settings. There are no matching getters, so these values cannot be
 * read back here.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFScopeFunction
    {
        void SetFftResolution(double resolution);
        void SetFftUnit(FftUnitTypeE unit);
        void SetFftCenterFrequency(double frequency);
        void SetFftSpan(double span);
    }
}
