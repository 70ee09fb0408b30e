using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFCapture interface for all instruments derived from VFAgBase with function CAPTURE.
    /// </summary>
    public interface IVFCapture 
    {
        #region Function declarations

        /// <summary>Sets the capture mode</summary>
        void SetCaptureMode(CaptureModeE mode);

        /// <summary>Sets the trigger pattern for the capture mode TRIGGER</summary>
        void SetCaptureTriggerPattern(string pattern);

        /// <summary>Captures a waveform</summary>
        /// <remarks>Parameter length has to be a multiplication of 1024</remarks>
        string Capture(int length, int holdoff);

        /// <summary>Abort a currently running measurement</summary>
        void Abort();
        #endregion
    }
}
