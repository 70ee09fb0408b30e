using System.Linq;
using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFArbChannel interface for all instruments derived from VFAgBase with function ARB.
    /// </summary>
    public interface IVFArbChannel : IVFStimulus, IVFInstrument, IVFNoise, IVFFunctionGenerator, IVFSequencing
    {
        #region Properties

        /// <summary>Control whether instrument keeps output amplitude at zero level.</summary>
        bool ForceAmplitudeToZeroMode { get; set; }

        #endregion

        #region Function declarations

        /// <summary>Sets the amplifier mode to output of the arb channel</summary>
        void SetAmplifierMode(ArbChAmplifierModeE mode);

        /// <summary>Adds delay to the output of this trigger</summary>
        void SetDelay(double seconds);

        /// <summary>Get output delay.</summary>
        double GetDelay();

        /// <summary>Enables the interpolation</summary>
        void SetInterpolation(bool enable);

        /// <summary>Returns the output protection state</summary>
        bool GetOutputProtectionState();

        /// <summary>Define values of segment.</summary>
        void DefineSegment(int segmentId, int length);
        #endregion
    }
}
