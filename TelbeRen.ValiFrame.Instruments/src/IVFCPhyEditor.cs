using System;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFCPhyEditor interface for all instruments derived from VFAgBase with function CPHY55.
    /// </summary>
    public interface IVFCPhyEditor: IDisposable
    {
        #region Function declarations

        ///<summary>Calibrates the AWGs</summary>
        void CalibrateAWG(CPhyDeskewModeE mode);

        ///<summary>Ends all transaction</summary>
        void EndTransaction();

        ///<summary>Reset to default protocol</summary>
        bool Reset();

        ///<summary>Check if CPHY Editor is running</summary>
        bool Running();

        ///<summary>Sets the AWG model identifier</summary>
        void SetAWGModel(string model);

        ///<summary>Sets the AWG 1 visa address for communication with AWG 1</summary>
        void SetAWG1VisaAddress(string visaAddress);

        ///<summary>Sets the AWG 2 visa address for communication with AWG 2</summary>
        void SetAWG2VisaAddress(string visaAddress);

        ///<summary>Sets the AWG samplerate</summary>
        void SetAWGSampleRate(double samplingValue);

        ///<summary>Sets the START mode for calibrating</summary>
        void SetAWGStartMode(CPhyStartModeE mode);

        ///<summary>Sends the start trigger</summary>
        void SendAWGStartTrigger();
        
        ///<summary>Sets the DSO visa address for communication with the DSO</summary>
        void SetDSOVisaAddress(string visaAddress);
        
        ///<summary>Sets the eSpike area on the specified line</summary>
        void SetESpikeArea(CPhyLineE line, double eSpikeArea);

        ///<summary>Sets the eSpike logical one voltage level on the specified line</summary>
        void SetESpikeLogicalOneInputVoltage(CPhyLineE line, double voltageValue);

        ///<summary>Sets the eSpike logical zero voltage leven on the specified line</summary>
        void SetESpikeLogicalZeroInputVoltage(CPhyLineE line, double voltageValue);

        ///<summary>Sets the eSpike insertion mode on the specified line</summary>
        void SetESpikeMode(CPhyLineE line, CPhyESpikeModeE eSpikeMode);

        ///<summary>Sets the HS symbol rate</summary>
        void SetHsSymbolRate(double symbolRate);

        ///<summary>Sets the HS termination resistor</summary>
        void SetHsTerminationResistor(double resistorValue);

        ///<summary>Sets the HS termination voltage</summary>
        void SetHsTerminationVoltage(double voltageValue);

        ///<summary>Sets the HS jitter rms</summary>
        void SetBUJRms(double rmsValue);

        ///<summary>Sets the HS fall time</summary>
        void SetHsFallTime(double timeValue);

        ///<summary>Sets the HS rise time </summary>
        void SetHsRiseTime(double timeValue);

        ///<summary>Sets the HS sinus jitter</summary>
        void SetSJ(double amplitude, double frequency);

        ///<summary>Sets the HS dcd amplitude </summary>
        void SetHsDcd(double amplitude);

        ///<summary>Sets the traffic pattern to Interference</summary>
        void SetLPInterference(CPhyLineE line, double amplitudePK);

        ///<summary>Sets the line delay</summary>
        void SetDelay(CPhyLineE line, double timeValue);

        ///<summary>Sets the logical one voltage level (HS)</summary>
        void SetHsHighLevel(CPhyLineE line, double voltageValue);

        ///<summary>Sets the logical zero voltage level (HS)</summary>
        void SetHsLowLevel(CPhyLineE line, double voltageValue);

        ///<summary>Sets the Wait state voltage level (HS)</summary>
        void SetHsMidLevel(CPhyLineE line, double voltageValue);

        ///<summary>Sets the logical one voltage level (LP)</summary>
        void SetLpHighLevel(CPhyLineE line, double voltageValue);

        ///<summary>Sets the logical zero voltage level (LP)</summary>
        void SetLpLowLevel(CPhyLineE line, double voltageValue);

        ///<summary>Sets the low power symbol rate</summary>
        void SetLpSymbolRate(double symbolRate);

        ///<summary>Sets the low power termination resistor</summary>
        void SetLpTerminationResistor(double resistorValue);

        ///<summary>Sets the low power termination voltage</summary>
        void SetLpTerminationVoltage(double voltageValue);

        ///<summary>Switches the pulse width modulation on or off</summary>
        void SetLpPulseWidthModulation(bool value);

        ///<summary>Sets the low power pulse width</summary>
        void SetLpPulseWidth(double value);

        ///<summary>Sets the output amplitude</summary>
        void SetOutAmplitude(double voltageValue);

        ///<summary>Sets the output voltage offset</summary>
        void SetOutOffset(double voltageValue);

        ///<summary>Sets the output termination resistor</summary>
        void SetOutTermination(CPhyTermVoltageE resistorValue);

        ///<summary>Loads a init file</summary>
        void SetPatternInitFile(string relativePath);

        ///<summary>Sets the patterns loop type</summary>
        void SetPatternLoop(CPhyPatternLoopE loopType);

        ///<summary>Loads a loop file</summary>
        void SetPatternLoopFile(string relativePath);

        ///<summary>Sets the pattern PRBS seed</summary>
        void SetPatternPRBSSeed(string seed);

        ///<summary>Switch on/off the auto state transition (LP->LP->HS data transfer or VICOMM, HS data transfer ->LP (in MIPI C-PHY v1.1)</summary>
        void SetProtocolAutoTransition(bool auto);
        
        ///<summary>Sets the hs data transmission exit sequence time</summary>
        ///<detail>only available in MIPI C-PHY v1.1 (BIN-C2760-001.v1.1)</detail> 
        void SetProtocolHsExitDuration(double timeValue);
        
        ///<summary>Set the pattern after high speed burst</summary>
        void SetProtocolHsPostPattern(string patternText);

        ///<summary>Set the pattern before high speed preamble</summary>
        void SetProtocolHsPreambleBeginPattern(string patternText);

        ///<summary>Sets the pattern after high speed preamble </summary>
        void SetProtocolHsPreambleEndPattern(string patternText);

        ///<summary>Loads the preamble file</summary>
        void SetProtocolHsPreambleProgPattern(string relativePath);

        ///<summary>Sets the prepare time before transmitting the data</summary>
        void SetProtocolHsPrepareDuration(double timeValue);

        ///<summary>Sets the send time for the request sequence of a HS burst, as described in section 8.7 on page 36 of the v2.1 C-PHY specification </summary>
        void SetProtocolHsRequestDuration(double timeValue);

        ///<summary>Sets the pattern before high speed data preamble</summary>
        void SetProtocolHsSyncPattern(string patternText);

        ///<summary>Sets the trigger High level</summary>
        void SetTriggerHighLevel(double levelValue);

        ///<summary>Sets the trigger low level</summary>
        void SetTriggerLowLevel(double levelValue);

        ///<summary>Starts the signal generation</summary>
        void Start();

        ///<summary>Starts a transaction</summary>
        void StartTransaction();

        ///<summary>Stops the signal generation</summary>
        void Stop();

        ///<summary>Returns the current progress of the frame generation</summary>
        double SystemFrameGenerationProgress();

        ///<summary>Enables / disables the inter-symbol interference filter</summary>
        void SetISIState(bool enable);

        ///<summary>Sets the inter-symbol interference filter</summary>
        void SetISIScale(double value);

        ///<summary>Set a inter-symbol interference csv filter</summary>
        void SetISI(CPhyLineE line, string file);

        ///<summary>Sets the trigger mode for start synchronization</summary>
        void SetStartTriggerMode(CPhyStartTriggerE mode);

        ///<summary>Interconnection status of MIPI library object with the hardware</summary>
        bool Connected { get; }

        ///<summary>Sets one calibration termination device for all input channel for all AWGs.</summary>
        void SetTerminationDevice(CalibrationTerminationE termination);

        ///<summary>Sets the level of the signals that are not used in sequence </summary>
        void SetAuxChannelLevels(AwgUnusedChannelPatternTypeE pattern, double amplitude, double offset);
        #endregion
    }
}
