/*
 * Extends IVFInstrument with frequency, amplitude, offset and termination values. Each of these
 * has a getter plus min and max queries, so a value can be checked before it is set. Output
 * switches complete the interface.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFStimulus : IVFInstrument
    {
        void SetFrequency(double frequency);
        double GetFrequency();
        double GetMaxFrequency();
        double GetMinFrequency();
        void SetAmplitude(double amplitude);
        double GetMaxAmplitude();
        double GetMinAmplitude();
        double GetAmplitude();
        void SetOffset(double offset);
        double GetOffset();
        double GetMaxOffset();
        double GetMinOffset();
        /// <summary>
        /// SetLevels takes either amplitude and offset, or those two plus a termination value in
        /// the same call.
        /// </summary>
        void SetLevels(double amplitude, double offset);
        void SetOutput(bool enable);
        void SetOutputNormal(bool enable);
        void SetOutputComplement(bool enable);
        bool GetOutput();
        double GetTermination();
        double GetMaxTermination();
        double GetMinTermination();
        void SetTermination(double dcTermAmplitude);
        void SetLevels(double amplitude, double offset, double termination);
    }
}
