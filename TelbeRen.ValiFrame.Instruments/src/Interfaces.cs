/*
 * Declares contracts between instrument drivers and their users; nothing here implements
 * behaviour. One contract sets a converter's de-emphasis, pre-shoot and output levels, and another
 * connects to a bit-error counter and reads bit and error totals. The largest drives a frame
 * generator given an array of AWG addresses, a sync-module address and a DSO address, and it
 * covers setup, calibration, timing, impairments, data loading and settings files. Generic
 * parameter contracts expose Get and Set with zero to three selectors, and range variants add
 * GetMin and GetMax that take the same selectors.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  using System;
  using TelbeRen.ValiFrame.Base;

  /// <summary>
  /// Most de-emphasis and pre-shoot settings come as a pair of methods, one in dB and one in
  /// percent, each taking a double; nothing in the contract ties the two forms together. Connect
  /// takes the address, a timeout and flags that request an identity query and a reset.
  /// </summary>
  public interface IAgN4916B
  {
      void ConnectDeEmphasisSignalConverter(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);
      void DisconnectDeEmphasisSignalConverter();
      void SetDeEmphasisValueDB(double value);
      void SetDeEmphasisValuePercent(double value);
      void SetDeEmphasis2ValueDB(double value);
      void SetDeEmphasis2ValuePercent(double value);
      void SetPreShootValueDB(double value);
      void SetPreShootValuePercent(double value);
      void SetDataOutputAmplitudeAndOffset(double amplitude, double offset);
      void SetDeEmphasisClockEdge(JBertPolarityE edge);
      void SetDeEmphasisInputFrequency(double frequency);
      void SetDataOutputCouling(JBertCouplingE coupling);
      void SetDataOutputTerminationVoltage(double voltage);
  }

  /// <summary>
  /// GetCounter hands back both totals as doubles through out parameters rather than as a return
  /// value. BitsPerFrame and CountedBitsPerFrame are separate settable doubles.
  /// </summary>
  public interface IBerReader
  {
      void Connect(String address);
      void Disconnect();
      void Init(string mode);
      void ResetDut();
      void Start();
      void Stop();
      void GetCounter(out double bitCounter, out double errorCounter);
      bool GetReadCounterWithoutStopSupported();

      double BitsPerFrame { get; set; }
      double CountedBitsPerFrame { get; set; }
  }

  /// <summary>
  /// Extends IDisposable, so a using block can own an instance. OnProgress is public beside the
  /// ProgressReporter event, so code outside the implementation can also invoke it.
  /// </summary>
  public interface ICPhyFrameGeneratorWpf : IDisposable
  {
    event ProgressEvent ProgressReporter;
    void OnProgress(string status, double progress);

    void SetInstruments(string[] awgAdresses, string awgSyncModuleAddress, string dsoAdress);

    void SetAwgChannelMode(AwgChannelModeE channelMode);

    void InitAwgChannelSettings();

    void CalculatePatternParameter(CPHYTimings cphytimings);

    /// <summary>
    /// Takes the generator objects and returns a single AwgParameter, the struct of sampling,
    /// memory, DAC and amplitude limits.
    /// </summary>
    AwgParameter GetBaseAwgParameter(IVFArb[] awgs);

    void SetSpikeEnergy(int count, double thresholdDifference, double energy);

    void ModifyBlockLoopCounter(string blockName, int loopCounter);

    void ModifySequenceBlockLength(string blockName, int blockLength);

    void ModifyBlockPayload(string lane, string blockName, string blockPayLoad);

    void GenerateSkewCalPattern();

    void StoreSequence(string path);

    void GenerateAwgSequence();

    void ResetSoftwareSkew();

    AwgSequenceState GetAwgSequenceState(int channel);

    void SetUseDeembedding(bool status);

    void SetInSystemCalibration(bool status);

    void SetMultiSParameterFilePath(string multiSParameterFilePath);
    void SetEmdeddedPackageModel(string path);

    void SetALPMode(bool isALPMode);

    string GetDeEmbeddingFilterFilePath(string filename);
    /// <summary>
    /// Maps a channel number and the pos flag to three out values: a module index, a channel index
    /// and a setting number.
    /// </summary>
    void GetAwgCalibrationIndexFromChannel(int channel, bool pos, out int moduleIndex, out int channelIndex, out int channelSettingNo);
    float[] GetAwgOffsets(int channel);
    void InitDso();
    double CenterWaveForm();
    void AutoScaleChannel(ScopeSourceE channel, double initialAmplitude, out double scale, out double offset, out double maxVoltage, out double minVoltage);
    void Start();
    void Stop();

    void SetAwgTiming();
    void InitAwgSetting();

    void LoadFrequencyDependentCalTables();
    void SaveCPhyCalibrationTable(VFCalTable table, string folder);

    bool ApplyAwgAmplitudeOffsetCalibration();
    bool ApplyAwgAmplifierCalibration();
    bool ApplySkewCalibration();

    void SetInterference(string channel, double frequency, double amplitude, bool useCalibration);
    void SetInterferenceAwg(string channel, MipiInterferenceModeE signal, double amplitude, double jFrequency);
    void SetAwgOutputLevels(int generatorNo, double amplitude, double offset, bool useCalibration);
    void SetAuxChannelLevels(double amplitude, double offset);
    void SetDefaultAwgOutputLevels(double amplitude, double offset);

    void SetCPhyLevels(string channel, CPHYLevels cl);
    int[] GetAwgGenerators(string channel);
    void SetLpHsTimingAdjustment(double time);
    double GetClockDataSkew();
    double[] GetAwgDelays();
    double[] GetAwgSkews();
    bool AdjustAlignment(double lpHsDelay, double clockDataSkew);

    void SetHsData(string data);
    void SetSyncByte(string syncByte);
    byte ParseHex(string hexString);
    void SetLpData(string data);
    void LoadDataFromFile(bool isHsData, string filename);
    /// <summary>
    /// Builds a CPHYTimings from the two frequencies; SetCPhyTimings takes the same struct type.
    /// </summary>
    CPHYTimings CalculateMinimumCPhyTimings(double hsFrequency, double lpFrequency);

    void SetCPhyTimings(CPHYTimings cphyt);

    void LoadSequenceFromSetting();
    void LoadPatternFile(string patternFileName);
    bool LoadSequenceFromFile(string sequenceFileName, bool useFreqFromSeqFile);

    void SetTriggeredStart(bool p);

    void SendTrigger();

    void SetFrequency();

    void SetToDefault();

    void SaveSetting(string filename);

    void LoadSetting(string filename);

    void SetHsDisturbance(string channel, string init, string exit);

    void SetBinaryHsDisturbance(string channel, string init, string exit);

    string Byte2Binary(byte byteInput);

    /// <summary>
    /// Overload that adds lsbFirst; the one-argument form gives the caller no control over bit
    /// order.
    /// </summary>
    string Byte2Binary(byte byteInput, bool lsbFirst);

    string RevertString(string s);

    uint Binary2Byte(string b);

    void SetIsi(string path, double attenuation, double scale);
    void SetCPhyDcd(double dcdUI);
    void SetCPhyIsi(CPhyLineE wire, string path);
    void SetSJAwg(string channel, double amplitudeUI, double jFrequency);
    void SetRJAwg(string channel, double amplitudeUIrms);
    void SetSSC(double frequency, double amplitude);
    void SetHsTransitionTime(double ttime);
    void SetLpTransitionTime(double ttime);
    void SetClockDataDelays(double[] delay);
    /// <summary>
    /// The two SetSkew overloads differ only in the leading module argument.
    /// </summary>
    void SetSkew(int module, int generatorNo, double skew);
    void SetSkew(int generatorNo, double skew);
    void CheckAndSetAwgSkewDelay(int generatorNo, double delay, double skew);
    bool RecalculatAndSetM8195ADelays();
    double[] GetHwSkews();
    bool ApplyDelays();
    void SetDelay(string channel, double delay);
    void DeskewAWGs();
    void DeskewAWGsUsingSampleMarkers();
    void DeskewChannels(int module);
    void Abort();

    void FireReconnect();

    /// <summary>
    /// Reports a match through the out parameters start and end instead of a return value;
    /// searchStart and gap are inputs.
    /// </summary>
    void FindSuccessivePattern(System.Text.StringBuilder data, string[] pattern, int searchStart, out int start, out int end, int gap);

    /// <summary>
    /// For calls made through this interface, the compiler inserts the default of 0 for
    /// searchStartIndex at the call site, whatever default an implementation declares.
    /// </summary>
    int FindPatternOnChannel(int channel, System.Collections.Generic.List<System.Text.StringBuilder> dataList, string[] pattern, int searchStartIndex = 0);

    /// <summary>
    /// hsData is passed by ref, so an implementation can replace the caller's string as well as
    /// return the bool.
    /// </summary>
    bool HasOnlyHsData(ref string hsData, char[] hsBits);

    void SetMipiMode(MipiModeE value);

    void SetTriggeredSequenceStart(SequenceStartBlockE value);

    void SetLsbFirst(bool isLSBFirstChecked);

    void SetHsFrequency(VFValue hsDataRate);

    void SetLpFrequency(VFValue lpDataRate);

    void SetAwgOffset(VFValue awgOffset);

    void SetAwgAmplitude(VFValue awgAmplitude);
    void Apply();
    void Configure();

    String GetHsDataString();

    String GetLpDataString();

    double GetHsFrequency();

    void EnablePingPong(bool enable);

    void SetPreamble(bool IsPreamble);

    void SetPreambleFormat(MipiCPhyPreambleFormatE mipiCPhyPreambleFormat);

    void SetMipiProtocol(MipiProtocolE mipiProtocol);

    void SetMipiProtocolDsiVersion(MipiProtocolDsiVersionE mipiProtocolDsiVersion);
    void SetLpPulseWidth(VFValue lpPulseWidth);

    void SetLpBalancing(bool lpBalancing);

    MipiModeE GetMipiMode();
    void SetForthChannelMode(AwgUnusedChannelPatternTypeE awgUnusedChannelPatternType);

    double GetWaveFormFrequency();

    int GetLpBitMultiplicator();
  }

  /// <summary>
  /// Every member except InfSimGetTransferFunction returns void. That method returns the transfer
  /// function as a string, the same type InfSimApplyTransferFunction accepts.
  /// </summary>
  public interface IInfSimEmbedding
  {
      void InfSimApplyTransferFunction(string transferFunction);
      string InfSimGetTransferFunction();
      void InfSimSetMaxTimeSpan(double maxtime);
      void InfSimSetBandwidthLimit(double bandwidth);
      void InfSimSetBandwithLimitState(bool state);
      void InfSimConvolve(string sParameterFile);
      void InfSimDeConvolve(string sParameterFile);
      void InfSimSetDelayState(InfSimFilterDelayE state);
      void InfSimSetState(InfSimEmbeddingStateE state);
      void InfSimSetPortExtraction(InfSimPortExtractionE extractionPort);
      void InfSimSetGainNormalization(bool normalizeGain);
  }

  /// <summary>
  /// Each range variant extends the plain parameter contract of the same arity. Its GetMin and
  /// GetMax take the same selectors as Get, so one object answers both the value and its limits for
  /// a given selector.
  /// </summary>
  public interface IInstrumentParameterWithRange<TValue> : IInstrumentParameter<TValue>
  {
      TValue GetMin();
      TValue GetMax();
  }

  public interface IInstrumentParameterWithRange<TSelector, TValue> : IInstrumentParameter<TSelector, TValue>
  {
      TValue GetMin(TSelector selector);
      TValue GetMax(TSelector selector);
  }

  public interface IInstrumentParameterWithRange<TSelector1, TSelector2, TValue> : IInstrumentParameter<TSelector1, TSelector2, TValue>
  {
      TValue GetMin(TSelector1 selector1, TSelector2 selector2);
      TValue GetMax(TSelector1 selector1, TSelector2 selector2);
  }

  public interface IInstrumentParameterWithRange<TSelector1, TSelector2, TSelector3, TValue> : IInstrumentParameter<TSelector1, TSelector2, TSelector3, TValue>
  {
      TValue GetMin(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3);
      TValue GetMax(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3);
  }

  /// <summary>
  /// C# treats interfaces that share a name but differ in type-parameter count as distinct types.
  /// This set runs from no selector here up to three selectors.
  /// </summary>
  public interface IInstrumentParameter<TValue>
  {
      TValue Get();
      void Set(TValue value);
  }

  /// <summary>
  /// TSelector chooses which instance of the value Get reads and Set writes.
  /// </summary>
  public interface IInstrumentParameter<TSelector, TValue>
  {
      TValue Get(TSelector selector);
      void Set(TSelector selector, TValue value);
  }

  public interface IInstrumentParameter<TSelector1, TSelector2, TValue>
  {
      TValue Get(TSelector1 selector1, TSelector2 selector2);
      void Set(TSelector1 selector1, TSelector2 selector2, TValue value);
  }

  public interface IInstrumentParameter<TSelector1, TSelector2, TSelector3, TValue>
  {
      TValue Get(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3);
      void Set(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3, TValue value);
  }

  /// <summary>
  /// Only IsTransactionActive returns a value; the other three return void, so they report nothing
  /// back to the caller through a return value.
  /// </summary>
  public interface ITransaction
  {
      bool IsTransactionActive();
      void BeginTransaction();
      void ExecuteTransaction();
      void ClearTransaction();
  }
}
