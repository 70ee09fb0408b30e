using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFEzjitPlus interface for all instruments derived from VFAgBase with function EZJIT.
    /// </summary>
    public interface IVFEzjitPlus
    {
        #region Properties

       ///<summary>Gets and set the Display Unit</summary>
       IInstrumentParameter<EzJitDisplayUnitE> DisplayUnit { get; }

        #endregion

        #region Function declarations

        /// <summary>Measures the jitter</summary>
        bool MeasureSeparatedJitter();

        /// <summary>Measures the average jitter</summary>
        bool MeasureSeparatedJitter(int averages);

        /// <summary>Measures the transition jitter</summary>
        bool MeasureSeparatedJitterT(int transitions, int maxRuns);

        /// <summary>Gets the separated jitter data from the last measurement</summary>
        bool GetSeparatedJitterData(out VFSeparatedJitterData separatedJitter);

        /// <summary>Set the data length mode and length. For the custom mode set ISI lead and lag and numberOfBits</summary>
        bool SetDataLength(EzJitDataLengthModeE mode, int isiLead, int isiLag, int numberOfBits);

        /// <summary>Sets the minimum BER</summary>
        bool SetBER(EzJitBerE BER);

        /// <summary>Set the RJ and DJ bandwidth</summary>
        bool SetRjDjBandwidth(EzJitRjDjBandwidthE rjDjBandwidthMode);

        /// <summary>Sets the RJ DJ method for TIE</summary>
        bool SetRjDjMethod(EzJitRjDjMethodE rjDjMethod);

        ///<summary>Configures the TIE filter</summary>
        void ConfigureTIEFilter(VFTIETypeE type, double startFreq, double stopFreq);

        ///<summary>Enables or Disables the TIE filter.</summary>
        void SetTIEFilter(bool enabled);

        ///<summary>Enables/Disables removing Rj of Oscilloscope from jitter measurement</summary>
        void SetRemoveScopeRandomJitter(EzRemoveScopeRjStateE state, double rmsRJ = 2.0E-13);

        ///<summary>Gets the rms of the random jitter from the last measurement</summary>
        bool GetRemoveScopeRandomJitter(out double rmsRJ);

        ///<summary>Specifies a specific RJ rms</summary>
        void SetRandomJitterSpecified(bool switchOn, double rmsRJ = 2.0E-13);

        /// <summary>Gets the current specified random jitter</summary>
        double GetRandomJitterSpecified();
        #endregion
    }
}
