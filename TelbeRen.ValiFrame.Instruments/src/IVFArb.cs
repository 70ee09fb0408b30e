using System.Linq;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFArb interface for all instruments derived from VFAgBase with function ARB.
    /// </summary>
    public interface IVFArb : IVFStimulus, IVFInstrument
    {
        #region Function declarations

           /// <summary>Returns the channel object for the given index</summary>
        IVFArbChannel GetChannel(int channel);

        /// <summary>Returns the number of channels for this instrument</summary>
        int GetNumberOfChannels();

        /// <summary>Sets the clock source</summary>
        void SetClockSource(ClockSourceE clockSource);

        /// <summary>Combines the two channels to signal a double amplitude over 50 Ohms </summary>
        void CombineChannels(bool combine); 

        /// <summary>Sets the external frequency</summary>
        void SetExternalFrequency(double frequency);

        /// <summary>Sets the frequency coupling state</summary>
        void SetFrequencyCouplingState(bool state);

        /// <summary>Gets the AWG parameters</summary>
        AwgParameter GetAwgParameter();

        /// <summary>Returns the output protection state</summary>
        bool GetOutputProtectionState();

        /// <summary>Starts the signal</summary>
        void Start();

        /// <summary>Stops the signal</summary>
        void Stop();

        /// <summary>Setup Triggering parameter.</summary>
        void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated);

        /// <summary>Set Trigger source.</summary>
        void SetTriggerSource(ArmSourceE source);
        #endregion
    }
}
