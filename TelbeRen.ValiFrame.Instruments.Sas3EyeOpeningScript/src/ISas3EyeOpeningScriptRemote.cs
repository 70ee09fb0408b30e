using TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The SAS3 EyeOpeningScript remote interface
    /// </summary>
    public interface ISas3EyeOpeningScriptRemote
    {
        /// <summary>
        /// Test the communication
        /// </summary>
        void Ping();

        /// <summary>
        /// CalculateResult uses the sample rate and waveform file this writes, so call this first.
        /// </summary>
        void AcquireWaveform(Sas3EyeOpeningDsoParameters parameters);
        void CalculateResult(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningParameters parameters);
        TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResults GetResults();
    }
}
