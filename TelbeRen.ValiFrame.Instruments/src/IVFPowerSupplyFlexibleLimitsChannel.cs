/*
 * Adds settable voltage and current limits on top of IVFPowerSupplyChannel. Code holding the base
 * type from GetChannel must type-test with is or as to reach them.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPowerSupplyFlexibleLimitsChannel : IVFPowerSupplyChannel
    {
        void SetVoltageLimit(double voltageLimit);
        double GetVoltageLimit();
        void SetCurrentLimit(double currentLimit);
        double GetCurrentLimit();
    }
}
