/*
 * Extends IVFInstrument with three noise members; SetNoiseAmplitude returns a double.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFNoise : IVFInstrument
    {
        void InitNoise();
        double SetNoiseAmplitude(double amplitude);
        void SetNoiseCrestFactor(VFCrestFactorE crestFactor);
    }
}
