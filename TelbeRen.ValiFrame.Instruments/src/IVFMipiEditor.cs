/*
 * Declares a contract for configuring and running a MIPI pattern editor. Most members are void
 * setters that each take one setting, such as rates, levels, timings, jitter, delays or
 * calibration switches. A smaller group returns bool: Connect, Apply, ApplyDelays, DeskewAWG, the
 * three Modify methods, IsClockModuleDualMode and the Connected property. Instrument addresses
 * come in through SetInstruments, and the connected generators are exposed as the IVFArb array
 * Awgs. Because the interface extends IDisposable, an implementation can be held in a using block
 * so that Dispose runs on every exit path.
 */
using TelbeRen.ValiFrame.Base;
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Several settings have separate DPhy and CPhy forms written as overloads, so the argument
    /// types choose the form. SetTimings takes either DPhyTimings or CPHYTimings. SetLevels and
    /// SetSignalInterference differ by a DPhy-typed argument versus a CPhyLineE argument. SetIsi
    /// takes either a path alone or a CPhyLineE with a path.
    /// </summary>
    public interface IVFMipiEditor : IDisposable
    {
        void StartTransaction();
        void EndTransaction();
        bool Connected { get; }
        IVFArb[] Awgs { get; }
        double SystemFrameGenerationProgress();
        void SetAWGOfflineMode(bool awgOfflineMode);
        void SetNumberOfChannels(int channelCount);
        void SetAWGModel(string model);
        void SetAWGMode(AwgChannelModeE awgChannelMode);
        void SetALPMode(bool isALPMode);
        /// <summary>
        /// The Awgs side is addressed by a string array, while the sync module and the scope each
        /// get a single string, so one call names several generators but only one of each other
        /// device.
        /// </summary>
        void SetInstruments(string[] awgAdresses, string awgSyncModuleAddress, string dsoAdress);
        void SetDSOOffline(bool scopeOffline);
        void SetClockOnSeparateModule(bool separated);
        void SetClockModuleDualMode(bool isDual);
        bool IsClockModuleDualMode();
        void SetSyncWord(string syncWord);
        void LSBFirst(bool lsbFirst);
        void PreambleSeq(bool preamble);
        void SetPatternPreambleFormat(MipiCPhyPreambleFormatE format);
        void SetPatternMode(MipiModeE mode);
        void SetBurstHsData(string hsdata);
        void SetBurstLpData(string lpdata);
        /// <summary>
        /// The File variants take the same single string parameter as SetBurstHsData and
        /// SetBurstLpData, so only the method chosen tells file input apart from inline data.
        /// </summary>
        void SetBurstHsDataFile(string hsdata);
        void SetBurstLpDataFile(string lpdata);
        void SetSequence(string sequence);
        void SetLPFraming(bool lpFraming);
        void SetTriggeredStart(bool trigStart);
        void BlockTriggeredStart(SequenceStartBlockE sequenceStartBlock);
        /// <summary>
        /// These three edits find a block by its name string and report their result as bool,
        /// unlike the void setters around them. ModifyBlockPayload also takes a lane string.
        /// </summary>
        bool ModifySequenceBlockLength(string blockName, int blockLength);
        bool ModifyBlockPayload(string lane, string blockName, string blockPayLoad);
        bool ModifyBlockLoopCounter(string blockName, int loopCounter);
        void SetPTRNFileData(string patternFileName);
        void SetMipiProtocol(MipiProtocolE mipiProtocol);
        void SetProtocolDsiVersion(MipiProtocolDsiVersionE protocolDsiVersion);
        void SetIdleVoltage(double idleVoltage);
        void SetAwgAmplitude(double awgAmplitude);
        void SetHsDataRate(double hsDataRate);
        /// <summary>
        /// Unlike SetLpTransitionTime, this setter carries its own enable flag next to the value.
        /// </summary>
        void SetHsTransitionTime(double timeValue, bool enable);
        void EnableCalibratedHsTransitionTime(bool enable);
        void SetLpDataRate(double lpDataRate);
        void SetLpTransitionTime(double timeValue);
        void EnableCalibratedLpTransitionTime(bool enable);
        void SetTimings(DPhyTimings timings, double hsFreq, double lpFreq, MipiModeE mipiMode);
        void SetTimings(CPHYTimings timings, double hsFreq, double lpFreq, MipiModeE mipiMode);
        void SetSignalLane(string signalLane);
        void SetSignalType(DPhySignalTypeE signalType);
        /// <summary>
        /// Both SetLevels overloads take useCalibration on each call, in addition to the separate
        /// EnableCalibratedLevels switch. The CPhy form also needs a CPhyLineE.
        /// </summary>
        void SetLevels(string channel, DPhyLevels ml, bool useCalibration);
        void EnableCalibratedLevels(bool enable);
        void SetSignalLine(CPhyLineE line);
        void SetLevels(string channel, CPhyLineE line, CPHYLevels ml, bool useCalibration);
        void SetSsc(double frequency, double deviation);
        void EnableSJ(bool enable);
        void SetSJChannel(string channel);
        void SetSJ(double amplitude, double frequency);
        void EnableCalibratedSJ(bool enable);
        void EnableRJ(bool enable);
        void SetRJChannel(string channel);
        void SetRJRms(double rmsValue);
        void EnableCalibratedRJ(bool enable);
        void SetIsiState(bool enable);
        void SetIsi(string file);
        void SetIsi(CPhyLineE line, string path);
        void SetIsiNumberOfPorts(CPhyIsiPorts isiPorts);
        void SetEmdeddedPackageModel(string path);
        void SetESpikeArea(string line, MipiESpikeModeE eSpikeMode, double eSpikeArea, double highThreshold, double lowThreshold);
        void SetLpPulseWidth(double value);
        void SetHsDisturbance(bool enabled, string lane, string initPattern, string exitPattern);
        void SetUseDeembedding(bool status);
        void SetInSystemCalibration(bool enable);
        void SetMultiSParameterFilePath(string multiSParameterFilePath);
        void SetDCD(double valueInSeconds);
        void EnableCalibratedDCD(bool enable);
        void EnableCalibratedEspike(bool enable);
        void EnableSignalInterference(bool enable);
        void SetSignalInterference(string lane, DPhySignalTypeE pair, MipiInterferenceModeE mode, double amplitudePK, double frequency, bool useCalibration);
        void SetSignalInterference(string lane, CPhyLineE line, MipiInterferenceModeE mode, double amplitudePK, double frequency, bool useCalibration);
        void SetSkew(int module, int generator, double skew);
        void SetDelayUI(string lane, double valueUI);
        void EnableIntraLaneDelay(bool enable);
        void SetIntraDelayLane(string channel);
        void SetIntraDelayLine(CPhyLineE line, double delay);
        bool Connect();
        void Disconnect();
        bool Apply();
        bool ApplyDelays();
        void Start();
        void Stop();
        void Abort();
        void Reset();
        void ResetParameters();
        bool DeskewAWG();
        void SendAWGTrigger();
        void SetAwgRunMode(MipiRunModeE runMode);
        /// <summary>
        /// GetCalibrationTable returns an array keyed by channel and type strings, the same shape
        /// SetCalibrationTable accepts. SaveCalibrationTable takes a single VFCalTable together
        /// with an offline flag and a path.
        /// </summary>
        VFCalTable[] GetCalibrationTable(string channel, string type);
        void SetCalibrationTable(string channel, string type, VFCalTable[] calData);
        void SaveCalibrationTable(VFCalTable table, bool offline, string calPath);
        void SetAmplifierValues(int generatorNumber, double amplitude, double offset, bool calibrated);
        void SaveSetting(string settingName);
        void SetTerminationDevice(CalibrationTerminationE termination);
        void SetAuxChannelLevels(AwgUnusedChannelPatternTypeE pattern, double amplitude, double offset);
        void LoadCalibrationData(string path, double awgAmplitude);
    }
}
