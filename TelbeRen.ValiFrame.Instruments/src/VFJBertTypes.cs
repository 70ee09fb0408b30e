/*
 * Enumerations and one struct named for JBert settings. Every enum numbers its members as ordinals
 * from 0 except JBertBUjPRBSTypeE and JBertStatusE. Any stored or cast value depends on these
 * numbers staying as they are.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments 
{
    /// <summary>
    /// AUTo is 0, so an unset field of this type reads as AUTo.
    /// </summary>
    public enum JBert10bAlignmentModeE
    {
        AUTo = 0,
        MANual = 1,
        REALign = 2
    }

    public enum JBert10bAlignmentSymbolE
    {
        K28_1 = 0,
        K28_5 = 1,
        K28_7 = 2
    }

    /// <summary>
    /// The digit after Eminus is one more than the stored value: _1Eminus1 is 0 and _1Eminus9 is 8.
    /// </summary>
    public enum JBertAlignmentBerThresholdE
    {
        _1Eminus1 = 0,
        _1Eminus2 = 1,
        _1Eminus3 = 2,
        _1Eminus4 = 3,
        _1Eminus5 = 4,
        _1Eminus6 = 5,
        _1Eminus7 = 6,
        _1Eminus8 = 7,
        _1Eminus9 = 8
    }

    public enum JBertAutoAlignStateE
    {
        InProgress = 0,
        Aborted = 1,
        Failed = 2,
        Successful = 3
    }

    public enum JBertAuxDataModeE
    {
        SubRate = 0,
        Schannel = 1,
        Multiplexer = 2,
        Deemphasis = 3
    }

    public enum JBertBUjLowPassE
    {
        LP50 = 0,
        LP100 = 1,
        LP200 = 2
    }

    public enum JBertBUjPRBSDataRateE
    {
        MIN = 0,
        MAX = 1
    }

    /// <summary>
    /// Each value equals the number in its name, so PRBS15 is 15. No member has 0, so
    /// default(JBertBUjPRBSTypeE) names no member, and ints such as 12 or 20 cast to unnamed
    /// values.
    /// </summary>
    public enum JBertBUjPRBSTypeE
    {
        PRBS7 = 7,
        PRBS8 = 8,
        PRBS9 = 9,
        PRBS10 = 10,
        PRBS11 = 11,
        PRBS15 = 15,
        PRBS23 = 23,
        PRBS31 = 31
    }

    public enum JBertCdrPeakingE
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public enum JBertClockEdgeE
    {
        POSitive = 0,
        NEGative = 1
    }

    public enum JBertCouplingE
    {
        AC = 0,
        DC = 1
    }

    public enum JBertDeModeE
    {
        DB = 0,
        PERC = 1
    }

    public enum JBertDeemphasisOutputE
    {
        Data = 0,
        AuxData = 1
    }

    public enum JBertDelayLineE
    {
        DelayLine200ps = 0,
        DelayLine500ps = 1
    }

    public enum JBertErrorAdditionChannelE
    {
        DATa = 0,
        AUXiliary = 1,
        BOTH = 2
    }

    public enum JBertErrorAdditionSourceE
    {
        EXTernal = 0,
        FIXed = 1
    }

    public enum JBertErrorLocationModeE
    {
        AllBits = 0,
        Block = 1,
        SingleBit = 2
    }

    public enum JBertErrorRatioModeE
    {
        BER = 0,
        CBER = 1,
        SER = 2,
        FER = 3,
        PCI3BER = 4,
        USB31BER = 5
    }

    public enum JBertExtClkMultMode
    {
        PCIe1 = 0,
        PCIe2 = 1,
        PCIe3 = 2,
        MIPI = 3,
        UHS2 = 4
    }

    public enum JBertGenClockSourceE
    {
        INT = 0,
        EXT = 1,
        EXTMAN = 2,
        EXTPLL = 3,
        EXTPLLMAN = 4,
        REF = 5
    }

    public enum JBertGeneratorOutputE
    {
        Clock = 0,
        Data = 1,
        AuxData = 2,
        Trigger = 3
    }

    public enum JBertInputModeE
    {
        DIFFerential = 0,
        NORMal = 1,
        COMPlement = 2
    }

    /// <summary>
    /// Each value equals the number after No, so No5_28inch is 5.
    /// </summary>
    public enum JBertIsiTraceE
    {
        No0_0inch = 0,
        No1_9inch = 1,
        No2_16inch = 2,
        No3_20inch = 3,
        No4_24inch = 4,
        No5_28inch = 5,
        No6_32inch = 6,
        No7_36inch = 7,
        No8_40inch = 8,
        No9_44inch = 9
    }

    public enum JBertJitterDistributionModeE
    {
        DATA = 0,
        CLOCk = 1,
        BOTH = 2
    }

    /// <summary>
    /// A mutable struct with public fields. Assigning it or passing it by value copies all five
    /// fields, so changing a copy leaves the source as it was. default has null strings and both
    /// flags false.
    /// </summary>
    public struct JBertLicense
    {
        public string OptionNumber;
        public string OptionDescription;
        public string VersionNumber;
        public bool IsInstalled;
        public bool IsHardware;
    }

    public enum JBertOptionE
    {
        JitterSources = 0,
        BitRecoveryMode = 1,
        SscGeneration = 2,
        AutomatedJitterCompliance = 3,
        TunableCdr = 4,
        HalfRateClocking = 5,
        SecondOutputChannel = 6,
        SerFerAnalysis = 7,
        InterferenceModule = 8,
        DataRate7G = 9,
        DataRate13G = 10,
        DataRate14G = 11
    }

    public enum JBertPolarityE
    {
        NORMal = 0,
        INVerted = 1
    }

    /// <summary>
    /// Members are ordinals: LP500 is 0 and LP100 is 1.
    /// </summary>
    public enum JBertRjLowPassE
    {
        LP500 = 0,
        LP100 = 1
    }

    public enum JBertSequenceEventE
    {
        ONCE = 0,
        RESume = 1
    }

    public enum JBertSerBerConversionFactorMode
    {
        AUTo = 0,
        USEr = 1
    }

    public enum JBertSinInterferenceModeE
    {
        DIFFerential = 0,
        SNORmal = 1,
        SCOMplement = 2,
        COMMon = 3
    }

    public enum JBertSscProfileE
    {
        Triangular = 0,
        Arbitrary = 1
    }

    public enum JBertSscTypeE
    {
        DOWNspread = 0,
        UPSPread = 1,
        CENTerspread = 2
    }

    /// <summary>
    /// Values are sparse (0, 6 to 8, 10, 11, 100 and 101), so they cannot serve as array indexes or
    /// a loop range. Enum.IsDefined tells a named value from any other int.
    /// </summary>
    public enum JBertStatusE
    {
        DataLoss = 0,
        ProtectEdDataIn = 6,
        ProtectPgDelayCtrlIn = 7,
        Uncal = 8,
        SyncLoss = 10,
        ProtectionCircuits = 11,
        ErrorDetectorClockLoss = 100,
        PatternGeneratorClockLoss = 101
    }

    /// <summary>
    /// None is 0, so default(JBertSymbolFramePresetE) is None.
    /// </summary>
    public enum JBertSymbolFramePresetE
    {
        None = 0,
        Usb3 = 1,
        Usb3Compliance = 2,
        Sata = 3,
        SataProtocolLoopback = 4,
        MipiMPhy = 5,
        DisplayPort = 6,
        Sas = 7,
        PCIe12 = 8,
        PCIe3 = 9,
        PCIe4 = 10
    }

    public enum JitterSweepDistE
    {
        EQU = 0,
        AUTO = 1
    }

    public enum JitterSweepLevelE
    {
        CONS = 0,
        VAR = 1
    }

    /// <summary>
    /// USER is 0, so an unset field of this type reads as USER.
    /// </summary>
    public enum JitterSweepStandardE
    {
        USER = 0,
        PCI3 = 1,
        PCI3_DC_IR = 2
    }
}
