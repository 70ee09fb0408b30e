/*
 * Channels are fetched by int through GetChannel, and GetNumberOfChannels gives their count.
 * SetState takes no channel argument.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPowerSupply : IVFInstrument
    {
        IVFPowerSupplyChannel GetChannel(int channel);
        void SetState(bool state);
        int GetNumberOfChannels();
    }
}
