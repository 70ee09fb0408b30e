using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFBert interface for all instruments derived from VFAgBase with function BERT.
    /// </summary>
    public interface IVFBert : IVFInstrument
    {

        /// <summary>
        /// Resource, Application, SystemName and ActiveSetting carry the connection and setup
        /// parameters that Connect consumes. They must be set before Connect is called; changing
        /// them afterwards has no defined effect under this contract. Per the Connect summary, when
        /// both Resource and SystemName are given, server, server port and firmware loader
        /// parameters are ignored, so ServerName and ServerPort matter only when one of the two is
        /// left empty. The contract does not state whether an empty string counts as unset, so
        /// callers should treat that case as driver specific. Keep these four together when saving
        /// or restoring a BERT configuration, because a partial set can make Connect resolve a
        /// different system than intended.
        /// </summary>
        string Resource { get; set; }
        /// <summary>
        /// Application name used together with Resource when connecting. The value must suit the
        /// chosen system, and conflicts are left for the caller to resolve before Connect.
        /// </summary>
        string Application { get; set; }
        /// <summary>
        /// System name which, together with Resource, makes Connect skip the licensing server and
        /// firmware loader parameters. Leaving it empty keeps those parameters in effect.
        /// </summary>
        string SystemName { get; set; }
        /// <summary>
        /// Name of the setting currently in use on the system. LoadSetting, SaveSetting and
        /// SetSetting also work by setting name, so this is the value to record when a test needs
        /// to return to its starting configuration. The contract does not say whether loading a
        /// setting updates this property, so callers should not assume the two stay in sync.
        /// </summary>
        string ActiveSetting { get; set; }

        #region Function declarations

        /// <summary>Connects to your BERT system.  Specify all parameters and then call 
        /// this routine.  Solve any conflicts.  If you specify a resource and a system 
        /// name, this routine ignores any server, server port or Firmware Loader parameters.</summary>
        void Connect();
        /// <summary>Connects the given module connector to the specified datasensor port</summary>
        bool ConnectModuleConnectorToDataTerminal(string connector, int port, int terminal);

        /// <summary>
        /// Search a pattern in the captured data. 
        /// </summary>
        /// <param name="searchPattern">the pattern in binary representation to be found</param>
        /// <returns>True if the pattern is found, otherwise false</returns>
        bool FindInCapturedPattern(string searchPattern);

        /// <summary>Get connector list with all.</summary>
        List<BertConnectorInfo> GetConnectorList(BertConnectorTypeE connectorType, BertSpeedClassE speedClass);
        /// <summary>Method to reads the Delay Control Input Deviation</summary>
        double GetDelayControlInputDeviation(int port);
        /// <summary>Method to reads the Delay Control Input Deviation</summary>
        double GetDelayControlInputDeviation(int port, int terminal);
        /// <summary>Method to reads the Delay Control Input Sensitivity</summary>
        double GetDelayControlInputSensitivity(int port);
        /// <summary>Method to reads the Delay Control Input Sensitivity</summary>
        double GetDelayControlInputSensitivity(int port, int terminal);
        /// <summary>Reads the accumulated error counter.</summary>        
        void GetErrorCounters(int port, out double receivedBits, out double errorBit);
        /// <summary>Reads the accumulated error counter.</summary>
        void GetErrorCounters(int port, int terminalNumber, out double receivedBits, out double errorBit);
        /// <summary>Get the generator speed in bits per second</summary>
        double GetFrequency();
        /// <summary>Get number of connectors.</summary>
        int GetNoOfConnectors(BertConnectorTypeE connectorType, BertSpeedClassE speedClass);
        /// <summary>Method for check whether the Pll is locked or not</summary>
        bool GetPllLocked();
        /// <summary>Get the segment length.</summary>        
        int GetSegmentPatternLength(string segment);
        /// <summary>Checks if the bert is stopped or not</summary>
        BertSystemStateE GetState();
        /// <summary>Load segment from a file.</summary>
        void LoadSegmentFromFile(string fileName);
        /// <summary>Load setting from BER.</summary>
        void LoadSetting(string setting);
        /// <summary>Loads a setting from a *.csf file</summary>
        void LoadSettingFromFile(string fileName);
        /// <summary>Measures the over all ber</summary>        
        double MeasureAccumulatedBer(int port, int terminalNumber);
        /// <summary>Measures the over all ber</summary>        
        double MeasureAccumulatedBer(int port);
        /// <summary>Resets accumulated bit and error count to zero for all ports of the mainframe.</summary>
        void ResetErrorCounter(int port);
        /// <summary>Resets error and accumulated bit counter on the given port and terminal</summary>
        void ResetErrorCounter(int port, int terminal);
        /// <summary>Save a setting to BER.</summary>
        void SaveSetting(string setting);
        /// <summary>Executes a sequence control command.</summary>
        void SequenceControl(int controlEvent);
        /// <summary>Is used for configuring the Factory Licensing Server</summary>
        string ServerName { get; set; }
        /// <summary>Is used for configuring the Factory Licensing Server</summary>
        string ServerPort { get; set; }
        /// <summary>Selects the clock source.</summary>
        void SetClockSource(BertClockSourceE clockSource);
        /// <summary>Modifies the delay of the BERT patterns</summary>        
        void SetDelay(int port, double cycles, double offset);
        /// <summary>Modifies the delay of the BERT patterns</summary>        
        void SetDelay(int port, int terminal, double cycles, double offset);
        /// <summary>Method for setting the internal state of delay input.</summary>        
        void SetDelayControlInputState(int port, int terminal, bool active);
        /// <summary>Method for setting the internal state of delay input.</summary>        
        void SetDelayControlInputState(int port, bool active);
        /// <summary>Set the generator speed in bits per second</summary>
        void SetFrequency(double frequency);
        /// <summary>Determines which PRBS pattern to use for transmit data.</summary>
        void SetPrbs(int polynom);
        /// <summary>Select a segment as active.</summary>
        void SetSegment(string segment);
        /// <summary>Select a sequence as active.</summary>
        void SetSequence(string sequence);
        /// <summary>Loads a saved setting.</summary>
        void SetSetting(string setting);
        /// <summary>Method tp switch on/off the data receiver of a port</summary>
        void SetInputState(int port, int terminal, bool state);
        /// <summary>Method tp switch on/off the data receiver of a port</summary>
        void SetInputState(int port, bool state);
        /// <summary>Method tp switch on/off the data transmitter of a port</summary>
        void SetOutputState(int port, int terminal, bool state);
        /// <summary>Method tp switch on/off the data transmitter of a port</summary>
        void SetOutputState(int port, bool state);
        /// <summary>Switches the bert mainframe on or off.</summary>
        void SetSystemSwitch(bool state);
        /// <summary>Method for setting internal amplitude and offset levels.</summary>        
        void SetVoltageAmplitudeAndOffset(int port, int terminal, double amplitudeLevel, double offsetLevel);
        /// <summary>Method for setting internal amplitude and offset levels.</summary>        
        void SetVoltageAmplitudeAndOffset(int port, double amplitudeLevel, double offsetLevel);
        /// <summary>The speed class of the mainframe the driver is connected to.</summary>
        BertSpeedClassE SpeedClass { get; }
        /// <summary>This command runs the delay auto-calibration procedure. As a result the optimal value is set for the calibration parameters. </summary>
        bool DelayAutoCalibration();
        /// <summary>Starts transmit and analyze processes with the defined parameters.
        /// 0=Synchronized start: Both transmit and receive are switched 'on' simultaneously and left in their current state.
        /// 1=Continuous State: Continuous Start." Transmit is left in its current state. Receive is set to 'on'.
        /// 2=New Pattern Start: Transmit is left in its current state. Receive is switched 'off,' then back 'on.'
        /// 3=Do Nothing: No new start action takes place. Both transmit and receive are left in their current state.
        /// 4=Dut Resync Start: A special case of 2, introducing a transmit clock delay in order to absolutely resynchronize the DUT.</summary>
        void Start();
        /// <summary>Start/Stop the Behaviour</summary>
        BertStartModeE StartMode { get; set; }
        /// <summary>A variation of 'Connect' that allows you to specify an alternate startup file path ('filePath') and command line options
        /// used by Firmware Loader ('options').  'Connect' and 'LoadFirmwareFile' use the default Firmware Loader file path and
        /// option text.</summary>
        bool StartFirmwareServer(string startupFilePath, string commandLineOptions);
        /// <summary>Stops a currently running Start immediately and places receive and transmit in the 'off' state.</summary>
        void Stop();
        #endregion

        }
}
