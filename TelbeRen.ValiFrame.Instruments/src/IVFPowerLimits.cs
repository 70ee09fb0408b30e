/*
 * Exposes two read-only VFValue properties; there is no setter for either.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFPowerLimits
    {
        VFValue MinPower { get; }
        VFValue MaxPower { get; }
    }
}
