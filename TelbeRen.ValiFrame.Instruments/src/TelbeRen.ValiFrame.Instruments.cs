using TelbeRen.ValiFrame.Base;
using System;
using System.Text;
using System.Threading.Tasks;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Setting struct for the Instruments interface
    /// </summary>
    public struct VFInstrumentSettings
    {
        /// <summary>
        /// Only a file name is held here; resolving it to a loadable path is left to whoever reads
        /// this struct.
        /// </summary>
        public string DllFileName;
        /// <summary>
        /// When true the instrument is to be set up without opening a connection, so callers must
        /// not expect a live session.
        /// </summary>
        public bool DoNotConnectFlag;
        public string RegistryKeyName;
        public string Description;
    }
    /// <summary>
    /// Structure holding information regarding a specific model of an instrument.
    /// Currently (2015) used to be able to separate between M8190 Awg versions.
    /// </summary>
    public struct RevisionInfo
    {
        /// <summary>
        /// The instrument Model.
        /// </summary>
        public string Model;
        /// <summary>
        /// The revisions of that model which are supported by this Instrument Server.
        /// </summary>
        public string[] SupportedRevisions;
    }
    /// <summary>
    /// SwitchPath of the Agilent Access J781 Switch . Defines paths within a specific slot
    /// </summary>
    public enum VFSwitchTypeE
    {
        /// <summary>
        /// Empty is the first member and so the default value (0) of an uninitialised field of this
        /// type.
        /// </summary>
        Empty,
        SP8T,
        SP6T,
        SP4T,
        HexSPDT,
        QuadSPDT,
        BiSPDT,
        /// <summary>
        /// Unknown sits last, after every named switch type, so it does not shift the values of the
        /// earlier members.
        /// </summary>
        Unknown,
    }
    /// <summary>
    /// Information for specifying on which path to be connected on the matrix
    /// </summary>
    public struct SwitchPath
    {
        /// <summary>
        /// All three fields default to 0 in a new struct, so a zero slot, switch or path is
        /// indistinguishable from one that was never set.
        /// </summary>
        public int SlotNo;
        public int SwitchNo;
        public int Path;
    }
    /// <summary>
    /// Define switch types to be supported
    /// </summary>
    public enum SwitchTypeE
    {
        Standard,
        Crossover,
        Matrix,
    }
    /// <summary>
    /// Enum defining Scope sources
    /// </summary>
    public enum ScopeSourceE
    {
        /// <summary>
        /// No source (an unset or unknown one); it is the default value 0 of this enum and is not
        /// a valid channel. The channels start at 1.
        /// </summary>
        None = 0,
        CHANnel1 = 1,
        CHANnel2 = 2,
        CHANnel3 = 3,
        CHANnel4 = 4,
        /// <summary>
        /// Values run without gaps from 1 to 41; adding a member anywhere but the end would shift
        /// every later number.
        /// </summary>
        AUX = 5,
        FUNCtion1 = 6,
        FUNCtion2 = 7,
        FUNCtion3 = 8,
        FUNCtion4 = 9,
        FUNCtion5 = 10,
        FUNCtion6 = 11,
        FUNCtion7 = 12,
        FUNCtion8 = 13,
        FUNCtion9 = 14,
        FUNCtion10 = 15,
        FUNCtion11 = 16,
        FUNCtion12 = 17,
        FUNCtion13 = 18,
        FUNCtion14 = 19,
        FUNCtion15 = 20,
        FUNCtion16 = 21,
        HISTogram = 22,
        WMEMory1 = 23,
        WMEMory2 = 24,
        WMEMory3 = 25,
        WMEMory4 = 26,
        CLOCk = 27,
        MTRend = 28,
        MSprectrum = 29,
        EQUalized = 30,
        EQUalized2 = 31,
        EQUalized3 = 32,
        EQUalized4 = 33,
        BUS1 = 34,
        BUS2 = 35,
        BUS3 = 36,
        BUS4 = 37,
        POD1 = 38,
        POD2 = 39,
        PODALL = 40,
        /// <summary>
        /// ALL is the highest value; range checks that treat 41 as the upper bound depend on it
        /// staying last.
        /// </summary>
        ALL = 41,
    }
    /// <summary>
    /// Enum defining Scope TimeView
    /// </summary>
    public enum TimeViewE
    {
        MAIN,
        WINDow,
    }
    /// <summary>
    /// Enum defining Scope PolarityE
    /// </summary>
    public enum PolarityE
    {
        NORMal,
        COMPLement,
    }
    /// <summary>
    /// Enum defining Scope Vertical Scale Mode E
    /// </summary>
    public enum VerticalScaleModeE
    {
        AUTO,
        MANual
    }
    /// <summary>
    /// Enum defining VRMS Ooption.
    /// </summary>
    public enum VRMSOptionE
    {
        /// <summary>
        /// AC + DC RMS Value
        /// </summary>
        AC,
        /// <summary>
        /// Pure DC Value
        /// </summary>
        DC
    }

    /// <summary>
    /// Enum defining TIE Measurement Type

    /// </summary>
    public enum VFTIETypeE
    {
        /// <summary>
        /// Bandpass Type
        /// </summary>
        BANDpass,
        /// <summary>
        /// Lowpass Type
        /// </summary>
        LOWPass,
        /// <summary>
        /// Highpass Type
        /// </summary>
        HIGHpass
    }
    /// <summary>
    /// Enum defining Separated Jitter Error Codes
    /// </summary>
    public enum VFSeparatedJitterErrorCodeE
    {
        /// <summary>
        /// Result_Correct is value 0, so an uninitialised code reads as a correct result; the order
        /// of members fixes their numbers.
        /// </summary>
        Result_Correct,
        Result_Questionable,
        Result_Less_Eq,
        Result_Gtr_Eq,
        Result_Invalid,
        Edge_Not_Found,					
        Max_Not_Found,
        Min_Not_Found,
        Time_Not_Found,
        Volt_NotFound,
        Top_Equals_Base,
        Meas_Zone_Small,
        Lower_Invalid,
        Upper_Invalid,
        Upper_Lower_Invalid,
        Top_Invalid,
        Base_Invalid,					
        Incomplete,
        Invalid_Signal,
        Signal_Not_Displayed,
        Clipped_High,
        Clipped_Low,
        Clipped_High_Low,
        All_Holes,
        No_Data,
        Cursor_Off_Screen,
        Measure_Canceled,
        Measure_Timeout,
        No_Meas,
        Peak_Not_Found,
        Bad_Eye,
        Bad_Nrz,
        Bad_Er_Cal,
        Not_1_Channel,
        Not_Display_Meas,
        /// <summary>
        /// The spelling of this member is part of its name; renaming it changes any text produced
        /// from the enum name.
        /// </summary>
        Samll_Signal,
        Result_Averaging,
        Edge_Ignored,
        Long_Meas_Aborted,
        Need_Jitter_Mode,
        No_Current_Mode,
        Too_Few_Points,
        Bad_Loop_Bandwidth,
        No_Pattern_Found,
        Calculating,
        Bad_Clock_Recovery,
        Too_Much_Jitter,
        Turn_On_Interp
    }
    /// <summary>
    /// Enum defining the crest factor of the generated jitter
    /// </summary>
    public enum VFCrestFactorE
    {
        /// <summary>
        /// The member name carries the crest factor, e.g. Crest_31 for 3.1; the numeric values are
        /// only 0 to 4 by position.
        /// </summary>
        Crest_31,
        Crest_48,
        Crest_60,
        Crest_70,
        /// <summary>
        /// UserDefinedPdf has no built-in crest factor, so the distribution must come from
        /// elsewhere.
        /// </summary>
        UserDefinedPdf
    }
    /// <summary>
    /// Enum defining the Scope Trigger Sink Type
    /// </summary>
    public enum TriggerSinkTypeE
    {
        SysIn,
        CtrlIn
    }
    /// <summary>
    /// Enum defining the Scope Trigger Mode
    /// </summary>
    public enum TriggerModeE
    {
        /// <summary>
        /// The member name is spelled "Continous"; code that converts names to or from text must
        /// use this spelling.
        /// </summary>
        Continous,
        Gated,
        Triggered
    }
    /// <summary>
    /// Enum defining the Trigger Output Mode
    /// </summary>
    public enum TriggerOutputModeE
    {
        PERiodic,
        BITStream
    }
    /// <summary>
    /// Enum defining the Probe Head Termination
    /// </summary>
    public enum VFDsoProbeHeadTerminationE
    {
        FLO, //Floating
        EXT, //Externally (Probe Tip Adapter)
        INT //Internal (J-Lead M6510A/B for 1130A, 1131A probes)
    }
    /// <summary>
    /// Enum defining the Scope Probe Amplifier
    /// </summary>
    public enum VFDsoProbeAmplifierE
    {
        /// <summary>
        /// Model numbers start with a digit, which an identifier cannot, hence the leading
        /// underscore.
        /// </summary>
        _1131A, //Keysight 1131A 1.5 GHz
        _1132A, //Keysight 1132A 800 MHz
        _1134A, //Keysight 1134A 1.5 GHz
        _1152A, //Keysight 1152A 1.5 GHz
        _1154A, //Keysight 1154A 700 MHz
        _1156A, //Keysight 1156A 1.0 GHz
        _1157A, //Keysight 1157A 3.0 GHz
        _1158A, //Keysight 1158A 3.5 GHz
        _1159A, //Keysight 1159A 4.0 GHz
        _1163A, //Keysight 1163A 1.0 GHz
        _1168A, //Keysight 1168A 2.2 GHz
        _1169A, //Keysight 1169A 4.0 GHz
        _1169B, //Keysight 1169B 4.0 GHz
        AutoProbe, //Keysight AutoProbe Interface
        E2621A, //Keysight E2621A 2.5 GHz
        E2622A, //Keysight E2622A 2.5 GHz
        E2695A, //Keysight E2695A 12.5GHz
        E2697A, //Keysight E2697A 32 GHz
        N2800A, //Keysight N2800A 200 MHz
        N2801A, //Keysight N2801A
        N2802A, //Keysight N2802A 1.5 GHz
        N2803A, //Keysight N2803A 2.0 GHz
        N5380A, //Keysight N5380A 13.5 GHz
        N5381A, //Keysight N5381A 20 GHz
        N5382A, //Keysight N5382A 32 GHz
        N7010A, //Keysight N7010A SMA Probe Head
        N7003A, //Keysight N7003A SMA Probe Head
        /// <summary>
        /// No_Probe and Unknown are separate: the first means nothing attached, the second an
        /// attached probe that was not recognised.
        /// </summary>
        No_Probe, //No probe connected to this channel
        Unknown, //An unknown probe connected to this channel
        User_Defined_Probe, //A user defined probe is connected, see documentation for gain and attenuation
        N2418A //Keysight N2418A
    }
    /// <summary>
    /// Enum defining the Trigger Sources
    /// </summary>
    public enum TriggerSourceE
    {
        IMMediate,
        EXTernal,
        REFerence,
        IDIRect,
        EDIRect,
        TRIGger,
        EVENt,
        INTernal
    }
    /// <summary>
    /// Enum defining the Trigger Conditions
    /// </summary>
    public enum TriggerConditionE
    {
        Rising,
        Falling,
        High,
        Low,
        Toggle
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedDelaySetup
    /// </summary>
    public struct VFTriggerAdvancedDelaySetup
    {
        /// <summary>
        /// Each source has a matching slope field; arm, trigger and event are set up as three
        /// independent source and slope pairs.
        /// </summary>
        public DsoTriggerSourceE ArmSource;
        public DsoTriggerSlopeE ArmSlope;
        public DsoTriggerSourceE TriggerSource;
        public DsoTriggerSlopeE TriggerSlope;
        /// <summary>
        /// Delay is a double with no unit in the type; callers and the consumer must agree on the
        /// unit.
        /// </summary>
        public double TimeDelay;
        public DsoTriggerSourceE EventSource;
        public DsoTriggerSlopeE EventSlope;
        /// <summary>
        /// Count of edges on the event source; default 0 if never set.
        /// </summary>
        public int EventNoOfEdges;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedCommSetup
    /// </summary>
    public struct VFTriggerAdvancedCommSetup
    {
        public double BitWidth;
        public DsoTriggerCommWaveFormEncodingE Encoding;
        public double Level;
        public int ChannelNumber;
        /// <summary>
        /// Pattern is a string, so it defaults to null in a new struct rather than to an empty
        /// pattern.
        /// </summary>
        public string Pattern;
        public DsoTriggerSlopeE Polarity;
        public DsoTriggerSourceE Source;
    }
    /// <summary>
    /// Specifies the state in which to enter during wake up timeout
    /// </summary>
    public enum SequenceStartBlockE
    {
        LP00,
        LP11,
        HS10,
        LP000,
        LP111
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedSequenceSetup
    /// </summary>
    public struct VFTriggerAdvancedSequenceSetup
    {
        /// <summary>
        /// Sequence triggering combines two complete trigger setups; A and B are held by value, so
        /// each struct copy gets its own copies.
        /// </summary>
        public VFTriggerSetup triggerA;
        public VFTriggerSetup triggerB;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedStateSetup
    /// </summary>
    public struct VFTriggerAdvancedStateSetup
    {
        public DsoTriggerSourceE ClockSource;
        /// <summary>
        /// Several of these structs pair a level with a channel number, e.g. ThresholdLevel with
        /// ChannelThreshold, naming which channel the level applies to.
        /// </summary>
        public bool DontCare;
        public DsoPatternE PatternLogic;
        public int ChannelPatternLogic;
        public DsoTriggerStateLTypeE LogicType;
        public DsoTriggerSlopeE Slope;
        public double ThresholdLevel;
        public int ChannelThreshold;

    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedStandardTVSetup
    /// </summary>
    public struct VFTriggerAdvancedStandardTVSetup
    {
        public DsoTriggerSTVModedE Mode;
        public DsoTriggerSTVFieldE Field;
        public int LineNumber;
        public DsoTriggerSourceE Source;
        public DsoTriggerSlopeE Polarity;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedPatternSetup
    /// </summary>
    public struct VFTriggerAdvancedPatternSetup
    {

        /// <summary>
        /// GtTime and LtTime bound the pattern duration from above and below; Time is a separate
        /// single value.
        /// </summary>
        public DsoTriggerPatternCondition PatternCondition;
        public DsoPatternGTModeE GtMode;
        public DsoPatternE PatternLogic;
        public double GtTime;
        public double LtTime;
        public double Time;
        public double ThresholdLevel;
        public int ChannelPatternLogic;
        public int ChannelThreshold;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedViolationPWidthSetup
    /// </summary>
    public struct VFTriggerAdvancedViolationPWidthSetup
    {
        public DsoTriggerPWViolationDirE Direction;
        public DsoTriggerSlopeE Polarity;
        public DsoTriggerSourceE Source;
        public double Width;
        public DsoTriggerPointE TriggerPoint;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedViolationSetupSetup
    /// </summary>
    public struct VFTriggerAdvancedViolationSetupSetup
    {
        public DsoTriggerSetupViolationModeE Mode;
        public DsoTriggerSourceE ClockSource;
        public DsoTriggerViolationEdgeE ClockEdge;
        public double ClockSourceLevel;
        public int ChannelClockSourceLevel;
        public DsoTriggerSourceE DataSource;
        public double HighThreshold;
        public int ChannelHighThreshold;
        public double LowThreshold;
        public int ChannelLowThreshold;
        public double HoldTime;
        public double SetupTime;
    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedViolationTransitionSetup
    /// </summary>
    public struct VFTriggerAdvancedViolationTransitionSetup
    {
        /// <summary>
        /// True selects a transition faster than Time, false one slower.
        /// </summary>
        public bool LessThan;
        public double Time;
        public DsoTriggerSourceE Source;
        public DsoTriggerTransitionviolationTypeE Type;
        public double HighThreshold;
        public int ChannelHighThreshold;
        public double LowThreshold;
        public int ChannelLowThreshold;

    }
    /// <summary>
    /// Struct defining the VFTriggerAdvancedUserDefinedTVSetup
    /// </summary>
    public struct VFTriggerAdvancedUserDefinedTVSetup
    {
        /// <summary>
        /// Number of events and minimum pulse width together define the user TV trigger; both
        /// default to zero.
        /// </summary>
        public int NumberOfEvents;
        public double MinPulseWidth;
        public DsoTriggerSourceE Source;
        public DsoTriggerSlopeE Polarity;
    }
    /// <summary>
    /// Struct defining the VFTriggerGlitchSetup
    /// </summary>
    public struct VFTriggerGlitchSetup
    {
        public DsoTriggerSourceE Source;
        public DsoTriggerSlopeE Polarity;
        public double Width;
    }
    /// <summary>
    /// Enum defining the MIPI ESpike mode.
    /// </summary>
    public enum MipiESpikeModeE
    {
        HLEV,
        LLEV,
        OFF
    }
    /// <summary>
    /// Enum defining the Polarity Inversion Property.
    /// </summary>
    public enum SignalPolarityType
    {
        Normal,
        Inverted
    }
    /// <summary>
    /// Enum defining the Termination Property.
    /// </summary>
    public enum TerminationModeE
    {
        /// <summary>
        /// The display name, not the member name, is the text shown to users; changing a name
        /// leaves stored values intact but changing order does not.
        /// </summary>
        [EnumDisplayName("Unterminated")]
        IntoOpen,
        [EnumDisplayName("50 Ω into GND")]
        Into50OhmTerminated,
        [EnumDisplayName("100 Ω differential")]
        Into100OhmDifferential
    }

    /// <summary>
    /// Enum defining the WaveformFormat Property can be:
    /// ASCii, BINary, BYTE or WORD
    /// </summary>
    public enum WaveformFormatE
    {
        ASCii,
        BINary,
        BYTE,
        WORD
    }
    /// <summary>
    /// Enum describing if the signal form is NRZ or RZ or R1 etc.
    /// </summary>
    public enum SignalFormatE
    {
        /// <summary>
        /// Return to zero pattern form
        /// </summary>
        RZ,
        /// <summary>
        /// Non return to zero form
        /// </summary>
        NRZ,
        /// <summary>
        /// R1 form
        /// </summary>
        R1
    }
    /// <summary>
    /// Enum defining the polarity format can be normal, complement or inverted (NRZ data)
    /// </summary>
    public enum SignalPolarityE
    {
        /// <summary>
        /// Normal 1 and 0 are not swapped
        /// </summary>
        NORMal,
        /// <summary>
        /// 0 and 1 are inverted
        /// </summary>
        COMPlement,
        /// <summary>
        /// Inverted signal
        /// </summary>
        INVerted
    }
    /// <summary>
    /// Enum defining the encoding of the pattern. Main usage is when loading the waveforms. Based on this parameter the re-encoding will happen.
    /// </summary>
    public enum PatternEncodingE
    {
        /// <summary>
        /// Pattern is in bits
        /// </summary>
        Bit,
        /// <summary>
        /// Pattern is in 8b10b
        /// </summary>
        B8B10,
        /// <summary>
        /// Pattern is in 64b66b encoding
        /// </summary>
        B64B66,
        /// <summary>
        /// Pattern is in 128b130b encoding
        /// </summary>
        B128B130,
        /// <summary>
        /// Pattern is in 128b132b encoding
        /// </summary>
        B128B132

    }
    /// <summary>
    /// Enum defining the PatternFormat can be either Binary or Hex
    /// </summary>
    public enum PatternFormatE
    {
        Binary,
        Hex
    }
    /// <summary>
    /// Enum defining the different function initiation formats
    /// </summary>
    public enum SignalFunctionE
    {
        /// <summary>
        /// The order fixes the numeric values; appending keeps existing stored values valid.
        /// </summary>
        Sin,
        Square,
        Triangle,
        Noise,
        User,
        Pulse,
        DC,
        Sequence

    }
    /// <summary>
    /// Enum defining the type of Pj if Pj is activated for a specific signal shape
    /// </summary>
    public enum PjShapeE
    {
        Sinusoidal,
        Square,
        Triangular
    }
    /// <summary>
    /// Enum defining if the sigform is a waveform, NRZ eyepattern, RZ eyepattern etc.
    /// </summary>
    public enum SignalFormType
    {
        WaveForm,
        NRZEyePattern,
        RZEyePattern,
        R1EyePattern
    }
    /// <summary>
    /// Signal generator trigger modes, distinct from the scope TriggerModeE above.
    /// </summary>
    public enum SgTriggerModeE
    {
        Cont,
        Trig,
        Res
    }
    /// <summary>
    /// FM coupling enum - AC or DC
    /// </summary>
    public enum SgAnFMCouplingE
    {
        AC,
        DC
    }
    /// <summary>
    /// FM Source enum - Internal or External
    /// </summary>
    public enum SgAnFMSource
    {
        INT,
        EXT
    }
    /// <summary>
    /// Enum defining the mode of a source measure unit - current or voltage
    /// </summary>
    public enum SmuModeE
    {
        CURRent,
        VOLTage
    }
    /// <summary>
    /// Enum defining the method used to determine the thresholds
    /// </summary>
    public enum ThresholdMethodE
    {
        Standard,
        Custom,
        Histogram,
        MinMax
    }
    /// <summary>
    /// Enum defining the connection type of a VISA instrument
    /// </summary>
    public enum VisaInstrumentConnectionTypeE
    {
        Other,
        TcpIp_socket,
        TcpIp_hislip,
        TcpIp_inst,
        Usb
    }
    /// <summary>
    /// Enum defining test instrument configurations used in MIPI Rx testing
    /// </summary>
    public enum MipiInstrumentConfigE
    {
        /// <summary>
        /// Values start at 1, so the default value 0 matches no configuration.
        /// </summary>
        M8195A = 1,
        M8195A_2 = 2
    }
    /// <summary>
    /// Enumeration defining the lanes possible in Mipi Sgs systems.
    /// </summary>
    public enum MipiSignalLanes
    {
        ALL,
        CLOCK,
        ALLData,
        DATA0,
        DATA1,
        DATA2,
        DATA3
    }
    /// <summary>
    /// Run Mode for the MIPI system.
    /// </summary>
    public enum MipiRunModeE
    {
        Interrupted,
        Continuous
    }
    /// <summary>
    /// Mode for the MIPI system.
    /// </summary>
    public enum MipiModeE
    {
        Burst,
        BurstOnlyOnData,
        ContinousHS,
        Frame,
        Frame_continousClock,
        SkewCalPattern,
        Pattern
    }
    /// <summary>
    /// Enum defining the number of lanes for MIPI tests
    /// </summary>
    public enum NumberOfLanesTypeE
    {
       /// <summary>
       /// Each member's value equals its lane count, e.g. LANE2 is 2, so the value can be used as a
       /// number of lanes directly.
       /// </summary>
       [EnumDisplayName("1 Lane")]  LANE1=1,
       [EnumDisplayName("2 Lanes")] LANE2=2,
       [EnumDisplayName("3 Lanes")] LANE3=3,
    }
    /// <summary>
    /// Enumeration defining the interference modes empoyed by the MIPI intrument control server.
    /// </summary>
    public enum MipiInterferenceModeE
    {
        BOTH,
        LPower,
        HSpeed
    }
    /// <summary>
    /// Enumeration defining the different formats (# of zeroes and ones interleaved)
    /// </summary>
    public enum MipiCPhyPreambleFormatE
    {
        /// <summary>
        /// Numbering here starts at 0, so FORMAT1 has value 0 and must not be taken as the format
        /// number.
        /// </summary>
        [EnumDisplayName("Format 1")] FORMAT1,
        [EnumDisplayName("Format 2")] FORMAT2,
        [EnumDisplayName("Format 3")] FORMAT3
    }
    /// <summary>
    /// Enumeration defining the protocols to be used in MIPI S.
    /// </summary>
    public enum MipiProtocolE
    {
        CSI,
        DSI
    }
    /// <summary>
    /// Enumeration defining the dsi versions
    /// </summary>
    public enum MipiProtocolDsiVersionE
    {
        /// <summary>
        /// V10 reads as 1.0 and V11 as 1.1, as the display names give.
        /// </summary>
        [EnumDisplayName("V1.0")] V10,
        [EnumDisplayName("V1.1")] V11

    }
    /// <summary>
    /// The probe Mode of The Differential Probe (PX1606A)
    /// </summary>
    public enum ProbeModeE
    {
        /// <summary>
        /// Differential Mode
        /// </summary>
        DIFF,
        /// <summary>
        /// Single Ended Mode for Channel A
        /// </summary>
        SEA,
        /// <summary>
        /// Single Ended Mode for Channel B
        /// </summary>
        SEB,
        /// <summary>
        /// Common Mode
        /// </summary>
        CM
    }
    /// <summary>
    /// Defining the type of "Probe", which for now will be used for DCACs in the PX1606A
    /// </summary>
    public enum ProbeTypeE
    {
        DIFFerential,
        SINGle,
        Unknown
    }

    /// <summary>
    /// Transition type that can be used as trigger in the Keysight 6700b Bert
    /// </summary>
    public enum TransitionType
    {
        /// <summary>
        /// Rising Trigger
        /// </summary>
        Rising,
        /// <summary>
        /// Falling Trigger
        /// </summary>
        Falling,
        /// <summary>
        /// Trigger when data crosses over
        /// </summary>
        CrossOver
    }
    /// <summary>
    /// Delegate for indicating progress to the Task Executor.
    /// </summary>
    /// <param name="sender">The instrument server which sent it.</param>
    /// <param name="status">The progress argument - start, stop etc.</param>
    public delegate void ProgressEvent(Object sender, ProgressArg status);
    /// <summary>
    /// Enumeration describing the different ways triggering can be done

    /// </summary>
    public enum TriggerTypeE
    {
        /// <summary>
        /// Edge triggering on a rising edge
        /// </summary>
        Rising,
        /// <summary>
        /// Edge triggering on a falling edge
        /// </summary>
        Falling,
        /// <summary>
        /// Level triggering when level is high
        /// </summary>
        High,
        /// <summary>
        /// Level triggering when level is low
        /// </summary>
        Low
    }
}
