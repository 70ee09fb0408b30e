/*
 * Provides get/set pairs for voltage, current and state. It also has read-only minimum and maximum
 * bounds for voltage and current, and reports the channel's own number.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPowerSupplyChannel
    {
        void SetVoltage(double voltage);
        double GetVoltage();
        void SetCurrent(double current);
        double GetCurrent();
        void SetState(bool state);
        bool GetState();
        int GetChannelNumber();
        double GetMaxCurrent();
        double GetMaxVoltage();
        double GetMinCurrent();
        double GetMinVoltage();
    }
}
