/*
 * Channel-level counterpart of the IVFStimulus level members, without frequency. Termination is
 * set as a TerminationModeE plus a voltage, and the voltage has min and max queries.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFStimulusChannel
    {
        void SetAmplitude(double amplitude);
        double GetMaxAmplitude();
        double GetMinAmplitude();
        double GetAmplitude();
        void SetOffset(double offset);
        double GetOffset();
        double GetMaxOffset();
        double GetMinOffset();
        void SetLevels(double amplitude, double offset);
        void SetOutput(bool enable);
        void SetTerminationMode(TerminationModeE terminationMode);
        double GetTerminationVoltage();
        double GetMaxTerminationVoltage();
        double GetMinTerminationVoltage();
        void SetTerminationVoltage(double dcTermAmplitude);
        void SetLevels(double amplitude, double offset, double termination);
        /// <summary>
        /// This third overload takes all levels as one VFLevels value instead of separate doubles.
        /// </summary>
        void SetLevels(VFLevels level);
    }
}
