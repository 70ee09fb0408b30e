/*
 * A standalone contract with no IVFInstrument base. It sets and reads a SmuModeE mode and reads a
 * current limit, its positive and negative forms, and a measured current.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFSourceMeasureUnit
    {
        void SetMode(SmuModeE mode);
        SmuModeE GetMode();
        double GetCurrentLimit();
        double GetCurrentLimitPositive();
        double GetCurrentLimitNegative();
        double GetCurrentMeasured();
    }
}
