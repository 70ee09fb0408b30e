using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Contract for driving a JBERT-class bit error rate tester: pattern generator and error
    /// detector, clock recovery, jitter and de-emphasis injection, alignment and error counting.
    /// Most members map to a single instrument setting, so the order in which callers invoke them
    /// matters. For example, the NOTE on SetVoltageAmplitudeAndOffsetToMinimum requires level
    /// limits to have been applied first, and Synchronize must not be called while TRAC pattern
    /// mode runs. Overloads that take a JBertDeemphasisOutputE target one de-emphasis output, while
    /// the overloads without it act on a default channel (see SetDefaultDeEmphasisChannel). Error
    /// counters and ratios are returned as double so that bit counts at high data rates stay
    /// representable beyond the int range during long runs.
    /// </summary>
    public interface IVFJBert : IVFInstrument
    {
        /// <summary>
        /// Synchronies the pattern analyzer to the incoming data stream.
        /// Pattern synchronization status can be monitored with: GetStatus(JBERT_ERROR_SYNC).
        /// NOTE: Synchronize() should not be sent when TRAC Pattern Mode is running. This would disrupt the cross talk synchronization.
        /// </summary>
        void Synchronize();

        /// <summary>
        /// Starts pattern transmission.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops pattern transmission.
        /// </summary>
        void Stop();

        /// <summary>
        /// operation:  Set analyzer input mode
        /// </summary>
        void SetInputMode(JBertInputModeE mode);

        /// <summary>
        /// operation:  Set analyzer input state
        /// </summary>
        void SetInputState(bool state);

        /// <summary>
        /// UNDOCUMENTED OPERATION this is only supported for backward compatibility.
        /// </summary>
        void ErrorAdd();

        /// <summary>
        /// query: Detect Device Model
        /// </summary>
        bool IsJBertB { get; }

        /// <summary>
        /// operation:  Set analyzer clock edge
        /// </summary>
        void SetAnalyzerClockEdge(JBertClockEdgeE edge);

        /// <summary>
        /// query:      Get analyzer clock edge
        /// </summary>
        JBertClockEdgeE GetAnalyserClockEdge();

        /// <summary>
        /// operation:  Switch the clock data recovery on/off
        /// </summary>
        void EnableCDR(bool enable);

        /// <summary>
        /// operation:  Switch CDR threshold auto tracking on/off
        /// </summary>
        void EnableCdrThresholdAutoTracking(bool enable);

        /// <summary>
        /// operation:  Switch CDR SSC tracking on/off
        /// </summary>
        void EnableCdrSscTracking(bool enable);

        /// <summary>
        /// query:      Get CDR SSC tracking state
        /// </summary>
        bool GetCdrSscTrackingState();

        /// <summary>
        /// operation:  Switch generator output on/off
        /// </summary>
        void EnableOutput(bool enable);

        /// <summary>
        /// operation:  Switch electrical idle on/off for the given generator output
        /// </summary>
        void EnableEIDL(JBertGeneratorOutputE output, bool enable);

        /// <summary>
        /// operation:  Set error addition state
        /// </summary>
        void SetErrorAdditionState(bool enable);

        /// <summary>
        /// operation:  Set error addition source
        /// </summary>
        void SetErrorAdditionSource(JBertErrorAdditionSourceE source);

        /// <summary>
        /// operation:  Set error addition channel
        /// </summary>
        void SetErrorAdditionChannel(JBertErrorAdditionChannelE channel);

        /// <summary>
        /// operation:  Get the status of the selected JBertStatusE
        /// </summary>
        bool GetStatus(JBertStatusE status);

        /// <summary>
        /// query:      Clock loss count is cleared by SCPI *CLS command and by automatic hardware reset.
        ///             This method returns the status of clock loss
        /// </summary>
        int GetStatusClockLoss();

        /// <summary>
        /// operation:  Set sequence event
        /// </summary>
        void SequenceEvent(JBertSequenceEventE value);

        /// <summary>
        /// query:      Get sequence state
        /// </summary>
        int GetSequenceState();

        /// <summary>
        /// operation:  Go to the next sequence state
        /// </summary>
        void NextSequenceState();

        /// <summary>
        /// operation:  Reset the sequence state
        /// </summary>
        void ResetSequenceState();

        /// <summary>
        /// operation:  Switch synchronization auto mode on/off
        /// </summary>
        void EnableSynchronizationAutoMode(bool enable);

        /// <summary>
        /// operation:  Set synchronization threshold
        /// </summary>
        void SetSynchronizationThreshold(double threshold);
     

        /// <summary>
        /// operation:  Set generator clock source
        /// </summary>
        void SetGeneratorClockSource(JBertGenClockSourceE clockSource);

        /// <summary>
        /// query:      Get generator clock source
        /// </summary>
        JBertGenClockSourceE GetGeneratorClockSource();

        /// <summary>
        /// operation:  Set generator bitrate
        /// </summary>
        void SetGeneratorBitrate(double bitRate);

        /// <summary>
        /// operation:  Set analyzer CDR bitrate
        /// </summary>
        void SetAnalyzerCdrBitrate(double targetBitRate);

        /// <summary>
        /// query:      Get analyzer CDR bitrate
        /// </summary>
        double GetAnalyzerCdrBitrate();

        /// <summary>
        /// query:      Get analyzer internal bitrate
        /// </summary>
        double GetAnalyzerInternalBitrate();

        /// <summary>
        /// query:      Get CDR threshold
        /// </summary>
        double GetCdrThreshold();

        /// <summary>
        /// operation:  Set CDR fine adjust
        /// </summary>
        void SetCdrFineAdjust(double fineAdjust);

        /// <summary>
        /// operation:  Set CDR peaking
        /// </summary>
        void SetCdrPeaking(double peaking);

        /// <summary>
        /// operation:  Set CDR threshold
        /// </summary>
        void SetCdrThreshold(double threshold);

        /// <summary>
        /// operation:  Set CDR transition density
        /// </summary>
        void SetCdrTransitionDensity(double transitionDensity);

        /// <summary>
        /// operation:  Set CDR loop bandwidth
        /// </summary>
        void SetCdrLoopBandwidth(double loopbandWidth);

        /// <summary>
        /// measuement: Measure CDR input DC level
        /// </summary>
        double MeasureCdrInputDcLevel();

        /// <summary>
        /// operationm: Measure CDR threshold
        /// </summary>
        double MeasureCdrThreshold();

        /// <summary>
        /// operation:  Measure CDR transition density
        /// </summary>
        double MeasureCdrTransitionDensity();

        /// <summary>
        /// operation:  Set generator coupling
        /// </summary>
        void SetCoupling(JBertGeneratorOutputE output, JBertCouplingE coupling);
        /// <summary>
        /// operation:  Set generator termination voltage
        /// </summary>
        void SetTerminationVoltage(JBertGeneratorOutputE output, double voltage);
        /// <summary>
        /// operation:  Set generator delay
        /// </summary>
        void SetDelay(JBertGeneratorOutputE output, double delay);
        /// <summary>
        /// operation:  Set generator voltage amplitude and offset
        /// </summary>
        void SetVoltageAmplitudeAndOffset(JBertGeneratorOutputE output, double amplitude, double offset);
        /// <summary>
        /// operation:  Set generator voltage amplitude and offset to minimum
        /// NOTE: The LEVel:LIMits command must be executed without errors prior to executing this command
        /// the amplitude value is the absolute minimum according to the edge speed setting (set with (SENSe:TRANsition))
        /// </summary>
        /// <param name="output"></param>
        void SetVoltageAmplitudeAndOffsetToMinimum(JBertGeneratorOutputE output);
        /// <summary>
        /// query:      Query the generator voltage offset
        /// </summary>
        double GetVoltageOffset(JBertGeneratorOutputE output);
        /// <summary>
        /// query;      Query the generator voltage amplitude
        /// </summary>
        double GetVoltageAmplitude(JBertGeneratorOutputE output);
        /// <summary>
        /// Counterpart of SetGeneratorBitrate. It reads back the generator bit rate, which can
        /// differ from the requested value when the instrument rounds it or when the clock comes
        /// from an external source. Because GetGeneratorClockSource decides which source applies,
        /// callers that derive UI-based jitter values should use this value rather than the one
        /// they set.
        /// </summary>
        double GetGeneratorBitrate();

        /// <summary>
        /// operation:  Set analyzer voltage threshold
        /// </summary>
        void SetAnalyserVoltageTreshold(double threshold);

        /// <summary>
        /// query:      Get analyzer voltage threshold
        /// </summary>
        double GetAnalyserVoltageThreshold();

        /// <summary>
        /// operation:  Set 10B alignment symbol
        /// </summary>
        void Set10bAlignmentSymbol(JBert10bAlignmentSymbolE symbol);

        /// <summary>
        /// operation:  Set 10B alignment mode
        /// </summary>
        void Set10bAlignmentMode(JBert10bAlignmentModeE mode);

        /// <summary>
        /// query:      Get auxiliary data mode
        /// </summary>
        JBertAuxDataModeE GetAuxDataMode();

        /// <summary>
        /// operation:  Set auxiliary data mode
        /// </summary>
        void SetAuxDataMode(JBertAuxDataModeE mode);

        /// <summary>
        /// operation:  Set auxiliary data sequence
        /// NOTE: Auxiliary data Sequence length must not exceed 255 bits (private message area size)
        /// </summary>
        void SetAUXSequence(string sequence);

        /// <summary>
        /// operation:  Set sin interference mode
        /// </summary>
        void SetSinInterferenceMode(JBertSinInterferenceModeE mode);

        /// <summary>
        /// operation:  Set sin interference state
        /// </summary>        
        void SetSinInterferenceState(bool state);

        /// <summary>
        /// operation:  Set sin interference frequency
        /// </summary>
        void SetSinInterferenceFrequency(double frequency);

        /// <summary>
        /// operation:  Set sin interference voltage
        /// </summary>
        void SetSinInterferenceVoltage(double voltage);

        /// <summary>
        /// operation:  Set the ISI state
        /// </summary>
        void SetInterferenceState(bool state);

        /// <summary>
        /// operation:  Select ISI trace 
        /// </summary>
        void SelectInterSymbolInterferenceTrace(JBertIsiTraceE trace);

        /// <summary>
        /// operation:  Switch residual SSC on/off
        /// </summary>
        void EnableResidualSsc(bool enable);

        /// <summary>
        /// query:      Get if residual SSC is enabled
        /// </summary>
        bool ResidualSscEnabled();

        /// <summary>
        /// operation:  Set the result display mode
        /// </summary>
        void SetResultDisplayMode(JBertErrorRatioModeE mode);

        /// <summary>
        /// query:      Get the length of the long delay line
        /// </summary>
        double GetLongDelayLineLength();

        /// <summary>
        /// query:      Get the length of the short delay line
        /// </summary>
        double GetShortDelayLineLength();

        /// <summary>
        /// operation:  Use PRBS with the specified order
        /// </summary>
        void SetGeneratorPrbs(int prbs);

        /// <summary>
        /// operation:  Use PRBS with the specified order for the analyzer
        /// </summary>
        void SetAnalyzerPrbs(int prbs);

        /// <summary>
        /// operation:  Select .pbo file for the analyzer
        /// </summary>
        void SetAnalyzerPattern(string patternName);

        /// <summary>
        /// operation:  Select .pbo file for the analyzer
        /// </summary>  
        void SetAnalyzerPattern(string pattern, string patternName, PatternFormatE format);

        /// <summary>
        /// query:      Get the name of the error detector pattern
        /// </summary>
        string GetEDPatternName();

        /// <summary>
        /// query:      Get the length of the error detector pattern
        /// </summary>
        int GetEDPatternLength();

        /// <summary>
        /// operation:  Select polarity for the analyzer
        /// </summary>  
        void SetAnalyzerPolarity(JBertPolarityE polarity);

        /// <summary>
        /// operation:  Select polarity
        /// </summary>
        void SetPolarity(JBertPolarityE polarity);

        /// <summary>
        /// operation:  Set filler symbols which are inserted when the tested DUT represents a 10B/12B coding to the TestPlug
        /// </summary>
        void SetFillerSymbols(string fillerSymbols);

        /// <summary>
        /// operation:  Set analyzer sweep delay (TX-RX timing)
        /// </summary>
        void SetAnalyserSweepDelay(double delay);

        /// <summary>
        /// query:      Get analyzer sweep delay (TX-RX timing)
        /// </summary>
        double GetAnalyserSweepDelay();

        /// <summary>
        /// operation:  Enable bit recovery mode
        /// </summary>
        void EnableBitRecoveryMode();

        /// <summary>
        /// operation:  Switch the error counter on/off
        /// </summary>
        void EnableErrorCounter(bool enable);

        /// <summary>
        /// operation:  Set the preemphisis mode
        /// </summary>
        void SetDeEmphasisMode(JBertDeModeE mode);

        /// <summary>
        /// operation:  Set the preemphisis mode for the given output
        /// </summary>
        void SetDeEmphasisMode(JBertDeModeE mode, JBertDeemphasisOutputE output);

        /// <summary>
        /// query:      Get the preemphisis mode
        /// </summary>
        JBertDeModeE GetDeEmphasisMode();

        /// <summary>
        /// query:      Get the preemphisis mode for the given output
        /// </summary>
        JBertDeModeE GetDeEmphasisMode(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set preemphasis or deemphasis peak rpemphasis on or off
        /// </summary>
        void EnableDeEmphasis(bool enable);

        /// <summary>
        /// operation:  Set preemphasis or deemphasis peak rpemphasis on or off
        /// </summary>
        void EnableDeEmphasis(bool enable, JBertDeemphasisOutputE output);

        /// <summary>
        /// query:      Get preemphasis or deemphasis peak rpemphasis on or off
        /// </summary>
        bool GetDeEmphasisState();

        /// <summary>
        /// query:      Get preemphasis or deemphasis peak rpemphasis on or off
        /// </summary>
        bool GetDeEmphasisState(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set preemphasis value in dB
        /// </summary>
        void SetDeEmphasisValueDB(double value);

        /// <summary>
        /// operation:  Set preemphasis value in dB for deemphasis
        /// </summary>
        void SetDeEmphasisValueDB(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// query:      Get preemphasis value in dB
        /// </summary>
        double GetDeEmphasisValueDB();

        /// <summary>
        /// query:      Get preemphasis value in dB
        /// </summary>
        double GetDeEmphasisValueDB(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set preemphasis value in percent
        /// </summary>
        void SetDeEmphasisValuePercent(double value);

        /// <summary>
        /// operation:  Set preemphasis value in percent for deemphasis
        /// </summary>
        void SetDeEmphasisValuePercent(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// query:      Get preemphasis value in percent
        /// </summary>
        double GetDeEmphasisValuePercent();

        /// <summary>
        /// query:      Get preemphasis value in percent
        /// </summary>
        double GetDeEmphasisValuePercent(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set preemphasis value
        /// </summary>
        /// <param name="value"></param>
        void SetDeEmphasisValue(double value);

        /// <summary>
        /// operation:  Set preemphasis value for deemphasis
        /// </summary>
        /// <param name="value"></param>
        void SetDeEmphasisValue(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set preemphasis inputdata clock edge
        /// </summary>
        void SetDeEmphasisClockEdge(JBertPolarityE edge);

        /// <summary>
        /// operation:  Set preemphasis inputdata clock frequency
        /// </summary>
        void SetDeEmphasisInputFrequency(double frequency);

        /// <summary>
        /// operation:  Set termination voltage
        /// </summary>
        void SetDataOutputTerminationVoltage(double voltage);

        /// <summary>
        /// operation:  Set coupling
        /// </summary>
        void SetDataOutputCouling(JBertCouplingE coupling);

        /// <summary>
        /// operation:  Set amplitude and offset
        /// </summary>
        void SetDataOutputAmplitudeAndOffset(double amplitude, double offset);

        /// <summary>
        /// query:      Get if the Deemphasis is inverted
        /// </summary>
        bool IsDeEmphasisInverted();

        /// <summary>
        /// query:      Get if the Deemphasis is inverted
        /// </summary>
        bool IsDeEmphasisInverted(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set termination voltage
        /// </summary>
        void SetDataInputTerminationVoltage(double voltage);

        /// <summary>
        /// operation:  Set coupling
        /// </summary>
        void SetDataInputCoupling(JBertCouplingE coupling);

        /// <summary>
        /// query:      Get the Board IDN
        /// </summary>
        string GetDeEmphasisBoxIDN();

        /// <summary>
        /// query:      Get the Board IDN
        /// </summary>
        string GetDeEmphasisBoxIDN(JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set external clock multiplier mode
        /// </summary>
        void SetExternalClockmultiplierMode(JBertExtClkMultMode mode, double refClkIn, double clkOut);

        /// <summary>
        /// operation:  Set external generator clock PLL multiplier
        /// </summary>
        void SetExternalGeneratorClockPllMultiplier(int multiplier);

        /// <summary>
        /// operation:  Set external generator clock divider
        /// </summary>
        void SetExternalGeneratorClockDivider(int divider);

        /// <summary>
        /// operation:  Set external generator clock PLL divider
        /// </summary>
        void SetExternalGeneratorClockPllDivider(int divider);

        /// <summary>
        /// query:      Find the optimum delay line which can load the specified signal
        /// </summary>
        JBertDelayLineE FindOptimumDelayLine(double dataRate, double modulationFreq);

        /// <summary>
        /// Operation:  Set the delay line used for periodic jitter
        /// </summary>
        void SetPJDelayLine(JBertDelayLineE delayLine);

        /// <summary>
        /// query:      Get the delay line used for periodic jitter
        /// </summary>
        JBertDelayLineE GetPJDelayLine();

        /// <summary>
        /// Operation:  Set pre-shoot value in %
        /// </summary>
        void SetPreShootValue(double value);

        /// <summary>
        /// Operation:  Set pre-shoot value in %
        /// </summary>
        void SetPreShootValue(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// Operation:  Set second deemphasis value in %
        /// </summary>
        void SetDeEmphasis2Value(double value);

        /// <summary>
        /// Operation:  Set second deemphasis value in %
        /// </summary>
        void SetDeEmphasis2Value(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// Operation:  Set pre-shoot value in dB
        /// </summary>
        void SetPreShootValueDB(double value);

        /// <summary>
        /// Operation:  Set pre-shoot value in dB
        /// </summary>
        void SetPreShootValueDB(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// Operation:  Set second deemphasis value in dB
        /// </summary>
        void SetDeEmphasis2ValueDB(double value);

        /// <summary>
        /// Operation:  Set second deemphasis value in dB
        /// </summary>
        void SetDeEmphasis2ValueDB(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set pre-shoot value in %
        /// </summary>
        void SetPreShootValuePercent(double value);

        /// <summary>
        /// operation:  Set pre-shoot value in %
        /// </summary>
        void SetPreShootValuePercent(double value, JBertDeemphasisOutputE output);

        /// <summary>
        /// operation:  Set second deemphasis value in %
        /// </summary>
        void SetDeEmphasis2ValuePercent(double value);

        /// <summary>
        /// operation:  Set second deemphasis value in %
        /// </summary>
        void SetDeEmphasis2ValuePercent(double value, JBertDeemphasisOutputE output); 

        /// <summary>
        /// operation:  Set the default deemphasis channel for the preemphasis card.
        ///             Note : CAN BE CALLED ONLY WHEN NODBITS ARE ASSIGNED TO CHANNEL 1 & 2 OF TESTPLUG INPUT
        ///             SEE SetDeEmphasisMode()
        /// </summary>
        void SetDefaultDeEmphasisChannel(JBertDeemphasisOutputE channel);

        /// <summary>
        /// operation:  Set the subrate clock division ratio
        /// </summary>
        void SetSubrateClockDivider(int divider);

        /// <summary>
        /// operation:  Set the preemphasis triggger state
        /// </summary>
        void SetTriggerSequence();

        /// <summary>
        /// operation:  Set the preemphasis output divider on pin-A and Pin-B
        /// </summary>
        /// <param name="divider"></param>
        void SetTriggerOutput(int divider);

        /// <summary>
        /// Operation:  Set the preemphasis trigger position within the whole pattern
        /// </summary>
        void SetTriggerPosition(int positionInPattern);

        /// <summary>
        /// operation:  Set the preemphasis trigger signals voltage levels
        /// </summary>
        void SetTriggerLevels(double vil, double vih);

        /// <summary>
        /// operation:  Set up the sequence and the analyzer pattern
        /// </summary>
        void SetupSequenceAndPattern(string sequence, string analyzerPatternPath);

        /// <summary>
        /// operation:  Set the BER threshold for auto alignment
        /// </summary>
        void SetAutoAlignBerThreshold(JBertAlignmentBerThresholdE threshold);

        /// <summary>
        /// query:      Get the state of the Periodic Jitter modulated output signal
        /// </summary>
        bool PeriodicJitter2SweepEnabled();

        /// <summary>
        /// operation:  Switch Periodic Jitter modulated output signal on/off
        /// NOTE;       command has no effect if external modulation input is selected
        /// </summary>
        void EnablePeriodicJitter2Sweep(bool enable);

        /// <summary>
        /// operation:  Select the SSC Shape from memory. File needs to be located in the SSC folder in the BitError ini files folder.
        /// </summary>
        /// <param name="sscShapeFilePath"></param>
        void SetSSCArbitraryShape(string sscShapeFilePath);

        /// <summary>
        /// Set the deviation type see <see cref="JBertSscTypeE"/>
        /// </summary>
        /// <param name="deviationType"></param>
        void SetSSCDeviationType(JBertSscTypeE deviationType);

        /// <summary>
        /// Set SSC profile
        /// </summary>
        /// <param name="profile"></param>
        void SetSSCProfile(JBertSscProfileE profile);

        /// <summary>
        /// get current SSC deviation type
        /// </summary>
        JBertSscTypeE GetSSCDeviationType();

        /// <summary>
        /// get current SSC deviation
        /// </summary>
        double GetSSCDeviation();

        /// <summary>
        /// Set SSC frequency
        /// </summary>
        /// <param name="frequency"></param>
        void SetSSCFrequency(double frequency);

        /// <summary>
        /// get SSC frequency
        /// </summary>
        double GetSSCFrequency();

        /// <summary>
        /// get current SSC settings
        /// </summary>
        JBertSscProfileE GetSSCProfile();

        /// <summary>
        /// get current SSC filename
        /// </summary>
        string GetSSCArbitraryShape();

        /// <summary>
        /// Set the deviation
        /// </summary>
        /// <param name="deviationPerCent"></param>
        void SetSSCDeviation(double deviationPerCent);

        /// <summary>
        /// Enable / disable SSC modulation
        /// </summary>
        void EnableSSC(bool enable);
        /// <summary>
        /// query:      Get if SSC modulation is enabled
        /// </summary>
        /// <returns></returns>
        bool SSCEnabled();
        /// <summary>
        /// query:      Get if jitter is enabled
        /// </summary>
        bool JitterEnabled();
        /// <summary>
        /// Set the periodic jitter amplitude and frequency
        /// </summary>
        /// <param name="jitterValuePeakPeak"></param>
        void SetPeriodicJitter(double jitterValuePeakPeak, double frequency);

        /// <summary>
        /// Set the second periodic jitter amplitude and frequency
        /// </summary>
        /// <param name="jitterValuePeakPeak"></param>
        void SetPeriodicJitter2(double jitterValuePeakPeak, double frequency);

        /// <summary>
        /// Sets sinusoidal jitter with a peak-to-peak amplitude and a modulation frequency. The
        /// amplitude should lie within GetMaxSinusoidalJitterUI and the frequency within
        /// GetMinSinusoidalJitterFrequency and GetMaxSinusoidalJitterFrequency.
        /// SetSinusoidalJitterToBestSource picks the source itself, while this call leaves that
        /// choice to the implementation.
        /// </summary>
        void SetSinusoidalJitter(double jitterValuePeakPeak, double Frequency);

        /// <summary>
        /// Sets the distribution mode shared by sinusoidal jitter and SSC in a single call.
        /// SetJitterDistributionMode and SetResidualSscDistributionMode set the other distributions
        /// separately. Read the result back with GetSinusoidalJitterDistribution and
        /// GetSSCDistributuionMode.
        /// </summary>
        void SetSJandSscDistribution(JBertJitterDistributionModeE mode);


        /// <summary>
        /// operation:  set periodic jitter distribution mode
        /// </summary>
        void SetJitterDistributionMode(JBertJitterDistributionModeE mode);

        /// <summary>
        /// query:      get sinusoidal jitter distribution mode
        /// </summary>
        JBertJitterDistributionModeE GetSinusoidalJitterDistribution();

        /// <summary>
        /// query:      get SSC distribution mode
        /// </summary>
        JBertJitterDistributionModeE GetSSCDistributuionMode();

        /// <summary>
        /// operation:  get the max value for sinusoidal jitter
        /// </summary>
        double GetMaxSinusoidalJitterUI();

        /// <summary>
        /// operation:  get minimal frequency for sinusoidal jitter
        /// </summary>
        double GetMinSinusoidalJitterFrequency();

        /// <summary>
        /// operation:  get maximum frequency
        /// </summary>
        double GetMaxSinusoidalJitterFrequency();
        /// <summary>
        /// operation:  get the max value for PB
        /// </summary>
        double GetMaxPeriodicJitterUI();

        /// <summary>
        /// operation:  get minimal frequency
        /// </summary>
        double GetMinPeriodicJitterFrequency();

        /// <summary>
        /// operation:  get maximum frequency
        /// </summary>
        double GetMaxPeriodicJitterFrequency();
        /// <summary>
        /// operation:  get the max value for PBS2
        /// </summary>
        double GetMaxPeriodicJitter2UI();

        /// <summary>
        /// operation:  get minimal frequency
        /// </summary>
        double GetMinPeriodicJitter2Frequency();

        /// <summary>
        /// operation:  get maximum frequency
        /// </summary>
        double GetMaxPeriodicJitter2Frequency();

        /// <summary>
        /// operation:  get the max value for random jitter
        /// </summary>
        double GetMaxRandomJitterUI();

        /// <summary>
        /// operation:  get the max value for bounded uncorelated jitter
        /// </summary>
        double GetMaxBoundedUncorrelatedJitterUI();

        /// <summary>
        /// Set the jitter function
        /// </summary>
        /// <param name="function"></param>
        void SetPeriodicJitterFunction(PjShapeE function);
        /// <summary>
        /// Set the jitter function
        /// </summary>
        /// <param name="function"></param>
        void SetPeriodicJitter2Function(PjShapeE function);

        /// <summary>
        /// Get the jitter function
        /// </summary>
        /// <returns></returns>
        PjShapeE GetPeriodicJitterFunction();
        /// <summary>
        /// Get the jitter function
        /// </summary>
        /// <returns></returns>
        PjShapeE GetPeriodicJitter2Function();

        /// <summary>
        /// Set the values for the user jitter shape
        /// data points in Hz, amplitude in V
        /// </summary>
        /// <param name="frequencies"></param>
        /// <param name="levels"></param>
        void SetPeriodicJitter2SweepData(double[] frequencies, double[] levels);

        /// <summary>
        /// operation:  Set periodic jitter standard used in sweep
        /// </summary>
        void SetPeriodicJitter2SweepStandard(JitterSweepStandardE stand);

        /// <summary>
        /// operation:  Get periodic jitter standard used in sweep
        /// </summary>
        JitterSweepStandardE GetPeriodicJitter2SweepStandard();

        /// <summary>
        /// operation:  Set periodic jitter level units used in sweep
        /// </summary>
        void SetPeriodicJitter2SweepLevel(JitterSweepLevelE level);

        /// <summary>
        /// operation:  Get periodic jitter level units used in sweep
        /// </summary>
        JitterSweepLevelE GetPeriodicJitter2SweepLevel();

        /// <summary>
        /// operation:  Set periodic jitter distance between sweeps
        /// </summary>
        void SetPeriodicJitter2SweepStepDistance(JitterSweepDistE dist);

        /// <summary>
        /// operation:  Get periodic jitter distance between sweeps
        /// </summary>
        JitterSweepDistE GetPeriodicJitter2SweepStepDistance();

        /// <summary>
        /// operation:  Set periodic jitter sweep time
        /// </summary>
        void SetPeriodicJitter2SweepTime(double time);

        /// <summary>
        /// operation:  Get periodic jitter sweep time
        /// </summary>
        double GetPeriodicJitter2SweepTime();

        /// <summary>
        /// operation:  Set periodic jitter start frequency
        /// </summary>
        void SetPeriodicJitter2SweepStartFrequency(double frequency);

        /// <summary>
        /// operation:  Get periodic jitter start frequency
        /// </summary>
        double GetPeriodicJitter2SweepStartFrequency();

        /// <summary>
        /// operation:  Set periodic jitter stop frequency
        /// </summary>
        void SetPeriodicJitter2SweepStopFrequency(double frequency);

        /// <summary>
        /// operation:  Get periodic jitter stop frequency
        /// </summary>
        double GetPeriodicJitter2SweepStopFrequency();

        /// <summary>
        /// operation:  Set periodic jitter number of sweep steps
        /// </summary>
        void SetPeriodicJitter2SweepNoSteps(int steps);

        /// <summary>
        /// operation:  Get periodic jitter number of sweep steps
        /// </summary>
        int GetPeriodicJitter2SweepNoSteps();

        /// <summary>
        /// operation:  Set the peak-peak jitter value
        /// </summary>
        void SetPeriodicJitter2UI(double jitterValuePeakPeak, double frequency);

        /// <summary>
        /// operation:  Set the frequency only
        /// </summary>
        void SetPeriodicJitterFrequency(double frequency);

        /// <summary>
        /// operation:  Set the frequency only
        /// </summary>
        void SetPeriodicJitter2Frequency(double frequency);

        /// <summary>
        /// operation:  Set the peak-peak jitter value
        /// </summary>
        void SetPeriodicJitterUI(double jitterValuePeakPeak, double frequency);

        /// <summary>
        /// operation:  Preset all parameter to default
        /// </summary>
        void Preset();

        /// <summary>
        /// operation:  Switch Periodic Jitter modulated output signal on/off
        /// NOTE;       command has no effect if external modulation input is selected
        /// </summary>
        void EnablePeriodicJitter(bool enable);

        /// <summary>
        /// query:      Get if periodic jitter is enabled
        /// </summary>
        bool PeriodicJitterEnabled();

        /// <summary>
        /// operation:  Switch The Second Periodic Jitter modulated output signal on/off with same frequency
        /// </summary>
        void EnablePeriodicJitter2(bool enable);

        /// <summary>
        /// query:      Get if the second periodic jitter is enabled
        /// </summary>
        bool PeriodicJitter2Enabled();

        /// <summary>
        /// Operation:  Switch Sinusoidal Jitter modulated output signal on/off
        /// </summary>
        void EnableSinusoidalJitter(bool enable);

        /// <summary>
        /// query:      Get if sinusoidal jitter is enabled
        /// </summary>
        bool SinusoidalJitterEnabled();

        /// <summary>
        /// query:      Get the sinusoidal jitter amplitude
        /// </summary>
        double GetSinusoidalJitterAmplitude();

        /// <summary>
        /// query:      Get if random jitter is enabled
        /// </summary>
        bool RandomJitterEnabled();

        /// <summary>
        /// operation:  Switch random jitter on/off
        /// </summary>
        void EnableRandomJitter(bool enable);

        /// <summary>
        /// Set the peak-peak value of the random jitter
        /// </summary>
        /// <param name="jitterValuePeakPeak"></param>
        void SetRandomJitter(double jitterValuePeakPeak);

        /// <summary>
        /// query:      Get the random jitter value
        /// </summary>
        double GetRandomJitter();

        /// <summary>
        /// Set random jitter Non-normalized RMS value.
        /// NOTE: RMS/Peak-Peak = SQRT(2)/12.2
        /// </summary>
        /// <param name="jitterValueRMS"></param>
        void SetRandomJitterRMS(double jitterValueRMS);

        /// <summary>
        /// operation:  Enable the internal low-pass filter which reduces high frequency components
        /// </summary>
        void SetRandomJitterLowPassState(bool state);

        /// <summary>
        /// operation:  Enable the internal high-pass filter which reduces low frequency components
        ///             NOTE: the high-pass filter influences the relation between peak-peak and RMS.
        ///                   RMS/Peak-Pea = SQRT(2)/12.2 is not valid when the high-pass filter is enabled
        /// </summary>
        void SetRandomJitterHighPassState(bool state);

        /// <summary>
        /// operation:  Set the lower -3dB frequency of the low-pass filter
        /// </summary>
        void SetRandomJitterLowPassFreq(JBertRjLowPassE frequency);

        /// <summary>
        /// Switch jitter output on/off
        /// </summary>
        void EnableJitter(bool enable);

        /// <summary>
        /// operation:  Switch external jitter on/off
        /// </summary>
        void EnableExternalJitter(bool enable);

        /// <summary>
        /// query:      Get if external jitter is enabled
        /// </summary>
        bool ExternalJitterEnabled();

        /// <summary>
        /// Set the bounded uncorelated jitter value
        /// </summary>
        void SetBoundedUncorrelatedJitter(double jitterValuePeakPeak);

        /// <summary>
        /// operation:  Switch internal jitter on and off
        /// </summary>
        void EnableBoundedUncorrelatedJitter(bool enable);

        /// <summary>
        /// query:      Get random jitter state
        /// </summary>
        bool GetRandomJitterState();

        /// <summary>
        /// operation:  Low frequency limit set
        /// </summary>
        void EnableRandomJitterLowPass(JBertRjLowPassE lowPassType, bool enable);

        /// <summary>
        /// query:      Get random jitter low-pass state
        /// </summary>
        bool GetRandomJitterLowPassState();

        /// <summary>
        /// query:      Get random jitter high-pass state
        /// </summary>
        bool GetRandomJitterHighPassState();

        /// <summary>
        /// query:      Get random jitter low-pass frequency
        /// </summary>
        JBertRjLowPassE GetRandomJitterLowPassFreq();

        /// <summary>
        /// operation:  Switch Residual SSC Stress (LFRJ) jitter on and off and modulate the state as external input.
        /// NOTE:       When using external input modulation mode, automatically enable the Residual Jitter with the preset value.
        /// </summary>
        void SetResidualSsc(double jitterValuePeakPeakUI, double frequency);

        /// <summary>
        /// operation:  set bounded uncorelated jitter low pass state
        /// </summary>
        void EnableBoundedUncorrelatedJitterLowPass(JBertBUjLowPassE lowPassType);

        /// <summary>
        /// operation:  set bounded uncorelated jitter wit specified SER
        /// </summary>
        void SetBoundedUncorrelatedJitterPRBS(JBertBUjPRBSTypeE prbsType);

        /// <summary>
        /// operation:  set bounded uncorelated jitter wit specified rate
        /// </summary>
        void SetBoundedUncorrelatedJitterPRBSDataRate(JBertBUjPRBSDataRateE prbsDataRate);

        /// <summary>
        /// query:      get bounded uncorelated jitter
        /// </summary>
        double GetBoundedUncorrelatedJitter();

        /// <summary>
        /// query:      get bounded uncorelated jitter state
        /// </summary>
        bool GetBoundedUncorrelatedJitterState();

        /// <summary>
        /// operation:  Set residual SSC distribution mode
        /// </summary>
        void SetResidualSscDistributionMode(JBertJitterDistributionModeE mode);

        /// <summary>
        /// query:      Get the amplitude of residual SSC with UI
        /// </summary>
        double GetResidualSscAmplitude();

        /// <summary>
        /// operation:  Spectral jitter amplitude in ps (peak-to-peak).
        /// NOTE: Default amplitude = 10
        /// </summary>
        void SetSpectralJitter(double amplitudeLF, double amplitudeHF);

        /// <summary>
        /// operation:  switch the three functions on at once:
        ///             BUj
        ///             Periodic Jitter
        ///             Random Jitter
        /// NOTE: CalculatedBER should be displayed if the user enables this mode!
        ///       SJ and residual SSC are automatically disabled
        /// </summary>
        void EnableSpectralJitter(bool enable);

        /// <summary>
        /// operation:  set low pass filter for specatial jitter
        /// </summary>
        void EnableSpectralJitterLowPassFilter(bool enable);

        /// <summary>
        /// operation:  Clearing the error counter is performed automatically by each sequence event
        /// NOTE: Previously used by the header data.
        /// </summary>
        void ResetErrorCounter();

        /// <summary>
        /// query:      Get bit count and error bit count as double
        /// </summary>
        void GetErrorCounters(out double receivedBits, out double errorBits);

        /// <summary>
        /// query:      Get frame count and error frame count as double
        /// </summary>
        void GetFrameCounters(out double receivedFrames, out double errorFrames);

        /// <summary>
        /// query:      Get symbol count and error symbol count as double
        /// </summary>
        void GetSymbolCounters(out double receivedSymbols, out double errorSymbols);


        /// <summary>
        /// query:      Get the current bit error ratio
        /// </summary>
        double GetCurrentBer();

        /// <summary>
        /// query:      Get the current frame error ratio
        /// </summary>
        double GetCurrentFer();

        /// <summary>
        /// query:      Get the current symbol error ratio
        /// </summary>
        double GetCurrentSer();


        /// <summary>
        /// query:      Get the accumulated bit error ratio
        /// </summary>
        double GetAccumulatedBER();

        /// <summary>
        /// query:      Get the accumulated frame error ratio
        /// </summary>
        double GetAccumulatedFER();

        /// <summary>
        /// query:      Get the accumulated symbol error ratio
        /// </summary>
        double GetAccumulatedSER();

        /// <summary>
        /// operation:  Set the multiplier for manual SER/BER
        /// </summary>
        void SetSerBerConversionFactor(uint factor);

        /// <summary>
        /// operation:  set SER BER conversion multiplier mode (Auto, On, Off)
        /// </summary>
        void SetSerBerConversionFactorMode(JBertSerBerConversionFactorMode mode);

        /// <summary>
        /// operation:  Set calculate BER option
        /// </summary>
        void SetCalculatedBerMode(JBertErrorRatioModeE mode);

        /// <summary>
        /// operation:  Set sinusoidal jitter using the best source for the given amplitude and frequency
        /// </summary>
        bool SetSinusoidalJitterToBestSource(double jitterAmplitude, double jitterFrequency);

        #region Automatic Measurement

        /// <summary>
        /// operation: Start automatic clock phase alignment (Time Center). 
        /// This is the equivalent of clicking the TimeCenter button, it is started and after
        /// the timeout it stops. If alignment is in progress when stopped the state will be JBERT_ALIGN_IN_PROGRESS.
        /// If alignment could not be established the state will be JBERT_ALIGN_FAILED.
        /// </summary>
        /// <returns>
        /// Returns the alignment state
        /// </returns>
        /// <param name="timeout">
        /// Sets the operation timeout time, measurement will be forced to stop after this time.
        /// </param>
        /// <param name="abort">
        /// callback function to abort the operation, when provided and returns true operation stops, result will be partial.
        /// </param>
        JBertAutoAlignStateE TimeCenter(TimeSpan timeout, Func<bool> abort = null);

        /// <summary>
        /// operation: Start automatic voltage threshold alignment (Voltage Center).
        /// This is the equivalent of using the VoltageCenter operation in the Operation menu,
        /// it is started and then after the timeout stopped and the state is requered.
        /// If alignment is in progress the state will be JBERT_ALIGN_IN_PROGRESS.
        /// If alignment could not be established the state will be JBERT_ALIGN_FAILED.
        /// </summary>
        /// <returns>
        /// Returns the alignment state
        /// </returns>
        /// <param name="timeout">
        /// Sets the operation timeout time, measurement will be forced to stop after this time.
        /// </param>
        /// <param name="abort">
        /// callback function to abort the operation, when provided and returns true operation stops, result will be partial.
        /// </param>
        JBertAutoAlignStateE VoltageThresholdCenter(TimeSpan timeout, Func<bool> abort = null);

        /// <summary>
        /// operation: Start automatic internal phase alignment (Auto Align). Current Alignment mode is ignored.
        /// This is the equivalent of using the AutoAlign operation in the Operation menu, and is
        /// similiar to Alignment but with a local alignment input signal.
        /// It is started and then after the timeout stopped and the state is requered.
        /// If alignment is in progress the state will be JBERT_ALIGN_IN_PROGRESS.
        /// If alignment could not be established the state will be JBERT_ALIGN_FAILED.
        /// </summary>
        /// <returns>
        /// Returns the alignment state.
        /// </returns>
        /// <param name="timeout">
        /// Sets the operation timeout time, measurement will be forced to stop after this time.
        /// </param>
        /// <param name="abort">
        /// callback function to abort the operation, when provided and returns true operation stops, result will be partial.
        /// </param>
        JBertAutoAlignStateE AutoAlign(TimeSpan timeout, Func<bool> abort = null);

        /// <summary>
        /// operation: Start phase alignment (Alignment). This operation considers the current Alignment mode.
        /// For Manual mode, the function will not run, and will simply return immediately with the message queue
        /// set to the following message: "This operation is not available in MANUAL alignment mode". For Auto mode,
        /// after setting the clock phase alignment, the function will attempt to align the auxiliary system threshold.
        /// If successful, the function returns immediately. Otherwise, the function will fail.
        /// It is started and then after the timeout or when stopped the state is interrogated.
        /// If alignment is in progress the state will be JBERT_ALIGN_IN_PROGRESS.
        /// If alignment could not be established the state will be JBERT_ALIGN_FAILED.
        /// </summary>
        /// <returns>
        /// Returns the alignment state.
        /// </returns>
        /// <param name="timeout">
        /// Sets the operation timeout time, measurement will be forced to stop after this time.
        /// </param>
        /// <param name="abort">
        /// callback function to abort the operation, when provided and returns true operation stops, result will be partial.
        /// </param>
        /// <param name="alignType">
        /// Performs selected type of alignment.
        /// </param>
        JBertAutoAlignStateE Align(TimeSpan timeout, Func<bool> abort, AlignType alignType);

        /// <summary>
        /// operation: Start the selected type of alignment
        /// </summary>
        void StartAlign(AlignType alignType);

        /// <summary>
        /// operation: Stop the selected type of alignment
        /// </summary>
        void StopAlign(AlignType alignType);

        /// <summary>
        /// query:     Get the state of the selected type of alignment
        /// </summary>
        JBertAutoAlignStateE GetAlignState(AlignType alignType);

        /// <summary>
        /// query:     Get the message of the last auto alignment
        /// </summary>
        string GetAutoAlignMessage();
        #endregion
        #region Sequences
        /// <summary>
        /// operation:  Set the sequence that is used to generate the patterns of the generator and detector.
        /// </summary>      
        void SetSequence(string sequence);

        /// <summary>
        /// query:      Returns the contents of the sequence set by SetSequence.
        /// </summary>        
        string GetSequence();

        /// <summary>
        /// operation:  Gets or sets the default pattern folder path
        /// </summary>
        string DefaultPatternFolder { get; set; }

        /// <summary>
        /// Applies a symbol and frame coding preset to the sequences that are currently loaded.
        /// Call it after SetSequence or LoadSequenceFromFile, because the preset acts on whatever
        /// sequence is active at that moment. Frame and symbol counters and ratios
        /// (GetFrameCounters, GetCurrentSer and the like) depend on this coding.
        /// </summary>
        void UpdateCurrentSequencesCodingConfiguration(JBertSymbolFramePresetE preset);

        #endregion
        /// <summary>
        /// Set the BER mode to "Frame Error Ratio"
        /// </summary>
        void SetErrorRatioMode(JBertErrorRatioModeE mode);

        #region ATB only
        /// <summary>
        /// query:      Get if the given option is installed
        /// </summary>
        bool IsOptionInstalled(JBertOptionE option);
        #endregion

        /// <summary>
        /// operation:  Set analyzer error bit location for pattern capture. This parameter is ignored if the location mode is set to bit.
        /// </summary>     
        void SetAnalyzerErrorBitLocation(uint location);

        /// <summary>
        /// operation:  Set analyzer error bit block location for pattern capture. This parameter is ignored if the location mode is set to bit.
        /// </summary>    
        void SetAnalyzerErrorBlockLocation(uint start, uint length);

        /// <summary>
        /// operation:  Set analyzer error location mode for pattern capture
        /// </summary>
        void SetAnalyzerErrorLocationMode(JBertErrorLocationModeE mode);

        /// <summary>
        /// operation:  Capture the error bits from the bit error ratio detector as a .pbo file. The .pbo file will be created in the Patterns folder.
        /// NOTE: The command does not exist on a standalone computer.
        /// </summary>  
        void CapturePattern(string filename, int patternLength);

        /// <summary>
        /// constant:   Returns the length in bits of the physical media (PM) portion from a .pbo file.
        /// </summary>
        int GetPatternLength(string filePath);

        /// <summary>
        /// operation:  Use a pattern file for the generator and/or detector
        /// </summary>
        void UsePatternFromFile(string patternName);

        /// <summary>
        /// operation:  Use a pattern file for the generator and/or detector
        /// </summary>
        void LoadPatternFromFile(string filePath);

        /// <summary>
        /// operation:  Use a sequence file for the generator and/or detector
        /// </summary>
        void LoadSequenceFromFile(string fileName, string[] patternPathList);

        /// <summary>
        /// operation:  Use a sequence file for the generator and/or detector
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="patternPath1"></param>
        /// <param name="patternPath2"></param>
        /// <param name="patternPath3"></param>
        /// <param name="patternPath4"></param>
        void LoadSequenceFromFile(string fileName, string patternPath1, string patternPath2, string patternPath3, string patternPath4);

        /// <summary>
        /// operation:  Set the pattern
        /// </summary>
        void SetPattern(string pattern, string patternName);

        /// <summary>
        /// operation:  Set the pattern in the specified format
        /// </summary>
        void SetPattern(string pattern, string patternName, PatternFormatE format);

        /// <summary>
        /// operation:  Set the patterns A and B in the specified format
        /// </summary>
        void SetPattern(string patternA, string patternB, string patternName, PatternFormatE format);

        /// <summary>
        /// operation:  Wait until the pending operations are complete or the timeout expires
        /// </summary>
        bool WaitForOperationComplete(int timeout);

        /// <summary>
        /// query:      Returns the current pattern in the specified format
        /// </summary>
        string GetPattern(string patternName, PatternFormatE format);

        /// <summary>
        /// Unlike GetPattern, this returns the stored pattern data without interpretation, in the
        /// requested format. Callers that copy a pattern between instruments or files should use
        /// this form so the data survives the round trip unchanged.
        /// </summary>
        string GetRawPatternData(string patternName, PatternFormatE format);

        /// <summary>
        /// Largest periodic jitter amplitude the 200 ps delay line can produce for this data rate
        /// and modulation frequency. Together with the two siblings below, it supplies the figures
        /// FindOptimumDelayLine weighs when it picks a delay line.
        /// </summary>
        double DelayLine200psMaxAmplitude(double dataRate, double modulationFreq);

        /// <summary>
        /// Same limit for the 500 ps delay line. Compare its result with DelayLine200psMaxAmplitude
        /// for the same inputs to decide which line can carry the requested jitter.
        /// </summary>
        double DelayLine500psMaxAmplitude(double dataRate, double modulationFreq);

        /// <summary>
        /// Largest jitter amplitude reachable by modulating the clock instead of using a delay
        /// line, for the given data rate and modulation frequency.
        /// </summary>
        double ModulatedClockMaxAmplitude(double dataRate, double modulationFreq);

        /// <summary>
        /// Switches TRAC pattern mode on the analyzer. While it is on, Synchronize must not be
        /// called, because that would disrupt the crosstalk synchronization.
        /// </summary>
        void SetAnalyzerTracPatternState(bool state);

        /// <summary>
        /// The CDR SSC settings configure how the analyzer's clock recovery tracks spread spectrum
        /// clocking, independently of the generator's SetSSCDeviationType and SetSSCDeviation. Set
        /// the deviation type before the deviation so the value is read in the intended type.
        /// </summary>
        void SetCdrSscDeviationType(JBertSscTypeE sscType);
        void SetCdrSscDeviation(double deviation);
        double GetCdrSscDeviation();

        /// <summary>
        /// connect to an external deemphasis signal converter box
        /// </summary>
        /// <param name="address">IP address of the board</param>
        /// <param name="timeOut">timeout for the connection</param>
        /// <param name="queryIdentity">query the identity of the board</param>
        /// <param name="performReset">perform reset on the device after connect</param>
        void ConnectDeEmphasisSignalConverter(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);

        /// <summary>
        /// Disconect the emphasis signal converter box which has been connected via the ConnectDeEmphasisSignalConverter method
        /// </summary>
        void DisconnectDeEmphasisSignalConverter();

        /// <summary>
        /// Creates an eye diagram measurement
        /// </summary>
        /// <returns>created eye diagram measurement</returns>
        IVFAgEyeDiagram CreateEyeDiagramMeasurement();

        /// <summary>
        /// Handle-based alternative to CreateEyeDiagramMeasurement for callers that cannot hold the
        /// IVFAgEyeDiagram object directly. Only the integer is returned, so the caller has to keep
        /// track of which measurement it refers to.
        /// </summary>
        int CreateEyeDiagramMeasurementHandle();
    }
}
