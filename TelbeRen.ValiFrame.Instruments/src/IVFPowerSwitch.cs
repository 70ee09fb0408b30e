/*
 * Extends IVFInstrument with a channel count and a bool state that is set and read per int
 * channel.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPowerSwitch : IVFInstrument
    {
        int GetNumberOfChannels();
        void SetState(int channel, bool state);
        bool GetState(int channel);
    }
}
