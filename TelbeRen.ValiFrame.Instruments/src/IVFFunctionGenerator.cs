using System.Linq;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFFunctionGenerator interface for all instruments derived from VFAgBase with function FGENERA.
    /// </summary>
    public interface IVFFunctionGenerator : IVFStimulus, IVFInstrument
    {
        #region Function declarations

        /// <summary>
        /// SetFunction selects the output waveform shape, and GetFunction reads it back.
        /// SetTriangleSymmetry only affects the output when the function in use is a triangle, and
        /// SetUserFunctionData supplies samples for a user-defined waveform. Select the function
        /// first so the data applies to the intended shape.
        /// </summary>
        void SetFunction(SignalFunctionE function);
        void SetTriangleSymmetry(double sym);
        SignalFunctionE GetFunction();
        void SetUserFunctionData(float[] data);

        /// <summary>
        /// The two overloads differ only in how the second tone is given: an integer multiplier of
        /// frequency1, or an absolute frequency. For example, frequency1 of 1 MHz with a multiplier
        /// of 3 places the second tone at 3 MHz.
        /// </summary>
        void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, int freqMultiplier);
        void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, double frequency2);

        /// <summary>Sets the parameters for sweep operation</summary>       
        void SetupFrequencySweep(double startFrequ, double stopFrequ, double sweeptime, bool logarithmic);

        /// <summary>Enables or disables the frequency sweeping</summary>
        void EnableFrequencySweep(bool enable);
        #endregion
    }
}
