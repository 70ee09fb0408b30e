/*
 * GetConfiguration returns the VFSwitchFrame array and SelectFrame picks a frame by int. SetSwitch
 * takes either a module and a port, or four ports.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFSwitch : IVFInstrument
    {
        VFSwitchFrame[] GetConfiguration();
        void SelectFrame(int frame);
        void SetSwitch(int module, int port);
        void SetSwitch(int port1, int port2, int port3, int port4);
    }
}
