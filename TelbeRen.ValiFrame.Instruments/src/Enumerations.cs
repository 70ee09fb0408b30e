/*
 * Defines the shared vocabulary that instrument drivers and their callers exchange: enums naming
 * modes, sources, slopes, trigger settings, measurement kinds, calibration table kinds and link
 * register offsets, plus plain-data structs that carry grouped settings. Most enums take implicit
 * values from 0 upward, so a default value is the first member. The few with explicit values leave
 * gaps or start above 0, which matters when integers are cast to them. The structs are either
 * sequential-layout records or serializable timing sets. Several types here are passed through the
 * frame-generator interface, among them AwgParameter, CPHYTimings, AwgChannelModeE and CPhyLineE.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;
	using TelbeRen.ValiFrame.Base;

	public enum AlignType
	{
		Full,
		Time,
		Voltage
	}

	public enum ArbChAmplifierModeE
	{
		HIVoltage,
		HIBandwidth
	}

	public enum ArmOperationE
	{
		SYNChronous,
		ASYNchronous
	}

	public enum ArmSlopeE
	{
		POSitive,
		NEGative,
		EITHer
	}

	public enum ArmSourceE
	{
		IMMediate,
		MANual,
		EXTernal
	}

	public enum AuxOutputModeE
	{
		AC,
		TRIGOUT,
		DC
	}

	public enum AvergaeMeasE
	{
		CYCLe,
		DISPlay
	}

	/// <summary>
	/// Four is pinned to 3, so value 2 has no member: casting 2 gives a value that Enum.IsDefined
	/// rejects and that ToString prints as "2". The EnumDisplayName texts label each member, and
	/// SetAwgChannelMode in the frame-generator interface takes this type.
	/// </summary>
	public enum AwgChannelModeE
	{
		[EnumDisplayName("Single Channel Mode")]
		Single,
		[EnumDisplayName("Dual Channel Mode")]
		Dual,
		[EnumDisplayName("Four Channel Mode")]
		Four = 3
	}

	/// <summary>
	/// Groups the sampling, memory, DAC and amplitude limits of one generator; GetBaseAwgParameter
	/// in the frame-generator interface returns it. Sequential layout keeps the fields in declared
	/// order in memory. MaxMemorySize is a long while MinMemorySize is an int, so the two cannot be
	/// assigned to each other without a cast.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct AwgParameter
	{
		public double MaxSamplingRate;
		public double MinSamplingRate;
		public long MaxMemorySize;
		public int MinMemorySize;
		public double SamplingRate;
		public int MinDacValue;
		public int MaxDacValue;
		public double DacVoltageRatio;
		public bool FixedSampleRate;
		public int MinGranularity;
		public double MinOutputAmplitude;
		public double MaxOutputAmplitude;
		public int SampleRateDivider;
		public int SubsegmentGranularity;
		public int MinimumSegmentSize;
		public double TransitionTime;
	}

	public enum AwgSequenceModeE
	{
		ARBitrary,
		STSequence,
		STSCenario
	}

	/// <summary>
	/// Idle has value 0, so default(AwgSequenceRunE) reads as Idle, not Undefined, which is 4.
	/// </summary>
	public enum AwgSequenceRunE
	{  
		Idle,
		WaitingForTrigger,
		Running,
		WaitingForAdvancedEvent,
		Undefined,
	}

	/// <summary>
	/// Each member carries a display label, and SetForthChannelMode in the frame-generator
	/// interface takes this type.
	/// </summary>
	public enum AwgUnusedChannelPatternTypeE
	{
		[EnumDisplayName("Pattern Trigger")]
		TRIGger,
		[EnumDisplayName("Clock Pattern")]
		CLOCk,
		[EnumDisplayName("Mirror Line A")]
		AMIRror,
		[EnumDisplayName("Mirror Line B")]
		BMIRror,
		[EnumDisplayName("Mirror Line C")]
		CMIRror,
		[EnumDisplayName("Off")]
		OFF
	}

	public enum BertClockSourceE
	{
		Internal,
		VxiInternal,
		External1MHz,
		External2MHz,
		External5MHz,
		External10MHz,
		External,
		ExternalDirect
	}

	/// <summary>
	/// Describes one connector by its model, type and speed class, plus its clock group, module and
	/// position within that module. The string fields are null in a default instance.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BertConnectorInfo
	{
		public string ModelNo;
		public BertConnectorTypeE Type;
		public BertSpeedClassE SpeedClass;
		public string ConnectorString;
		public int ClockGroupNo;
		public int ModuleNo;
		public int ConnectorOfModule;
	}

	public enum BertConnectorTypeE
	{
		Generator,
		Analyzer
	}

	public enum BertSpeedClassE
	{
		M660,
		G2_7,
		G3,
		G7,
		G13,
		G40
	}

	public enum BertStartModeE
	{
		Immediately,
		Started
	}

	public enum BertSystemStateE
	{
		PROGram,
		RUNNing,
		HALTed,
		FINished,
		SABorted,
		SYNChronizing
	}

	/// <summary>
	/// Each member is a single bit, from Bit0 = 1 up to Bit7 = 0x80, which together cover one byte.
	/// The enum has no Flags attribute, so combined masks are unnamed values: Bit0 | Bit2 is 5, and
	/// ToString prints "5" rather than a list of names.
	/// </summary>
	public enum BitMaskE
	{
		Bit0 = 1,
		Bit1 = 2,
		Bit2 = 4,
		Bit3 = 8,
		Bit4 = 0x10,
		Bit5 = 0x20,
		Bit6 = 0x40,
		Bit7 = 0x80
	}

	public enum ByteOrderE
	{
		MSBFirst,
		LSBFirst
	}

	/// <summary>
	/// A serializable timing set that mixes double, string and int fields; T_HsPreBegin and
	/// T_HsPost each sit beside an int multiplier. T_Wakeup, T_Init and T_HsCalPreamble carry
	/// OptionalField, so serialized data that lacks them still deserializes and leaves them at 0.
	/// The other fields have no such marker.
	/// </summary>
	[Serializable]
	public struct CPHYTimings
	{
		public double T_HsPrepare;
		public double T_HsExit;
		public string T_HsPreBegin;
		public int T_HsPreBeginMultiplier;
		public string T_HsProgSeq;
		public string T_HsPreEnd;
		public string T_HsSyncWord;
		public string T_HsPost;
		public int T_HsPostMultiplier;
		[OptionalField]
		public double T_Wakeup;
		[OptionalField]
		public double T_Init;
        [OptionalField]
        public int T_HsCalPreamble;
		public string T_HsASID;
		public int T_HsCalAltSeq;
		public string T_HsUDID;
		public string T_HsCalUDefSeq;
		public double T_ALPPauseWake;
	}
	
	public enum CPhyDeskewModeE
	{
		NORM,
		COMP
	}

	public enum CPhyESpikeModeE
	{
		HLEV,
		LLEV,
		BLEV,
		OFF
	}

	public enum CPhyIsiPortModeE
	{
		TWOPort,
		SIXPort
	}

	/// <summary>
	/// Has the same members and values as CPhyIsiPortModeE, so a cast between the two maps TWOPort
	/// to TWOPort and SIXPort to SIXPort.
	/// </summary>
	public enum CPhyIsiPorts
	{
		TWOPort,
		SIXPort
	}

	/// <summary>
	/// All follows the three lines at value 3. SetCPhyIsi in the frame-generator interface takes
	/// this type as its wire argument.
	/// </summary>
	public enum CPhyLineE
	{
		[EnumDisplayName("Line A")]
		A,
		[EnumDisplayName("Line B")]
		B,
		[EnumDisplayName("Line C")]
		C,
		[EnumDisplayName("All")]
		All
	}

	public enum CPhyPatternLoopE
	{
		P9,
		P11,
		P18,
		PATT
	}

	public enum CPhyStartModeE
	{
		IMM,
		TRIG
	}

	public enum CPhyStartTriggerE
	{
		LPL,
		LPH
	}

	public enum CPhyTermVoltageE
	{
		R50,
		OPEN
	}

	public enum CalibrationTerminationE
	{
		[EnumDisplayName("Keysight N7010A")]
		TERMinatedProbe
	}

	/// <summary>
	/// NotDefined is set to 4, so value 3 has no member; the three defined kinds take 0 to 2.
	/// </summary>
	public enum CalTableBasicType
	{
		CalTable0dim,
		CalTable1dim,
		CalTable2dim,
		NotDefined = 4,
	}

	/// <summary>
	/// Values are implicit: DAC_CAL1 is 0, DAC_CAL2_UINT32 is 11 and NotDefined is 12. Inserting a
	/// member anywhere shifts every value after it, NotDefined included.
	/// </summary>
	public enum CalTableType
	{
		DAC_CAL1,
		DAC_CAL2,
		FLOAT_CAL1,
		INT_VALUES,
		FLOAT_VALUES,
		HEADER,
		FLOAT_CAL2,
		DAC_CAL2_NEW,
		DAC_CAL1_UINT16,
		DAC_CAL1_UINT32,
		DAC_CAL2_UINT16,
		DAC_CAL2_UINT32,
		NotDefined,
	}

	public enum CaptureModeE
	{
		Immediate,
		OnError,
		OnTriggerA,
		OnTriggerB,
		OnPattern
	}

	public enum ClockSourceE
	{
		INTernal,
		EXTernal,
		AXI,
		AUTO
	}

	public enum DPAuxDataRateE
	{
		RBR,
		Rate_2,
		Rate_3,
		HBR,
		Rate_5,
		Rate_6,
		HBR2,
		HBR3,
		Custom_Rate_1,
		Custom_Rate_2,
		Custom_Rate_3,
		Custom_Rate_4,
		Custom_Rate_5
	}

	/// <summary>
	/// Backed by uint. Its first four members repeat the names and values of
	/// DPAuxLinkQualityPatternE, so a cast between the two keeps their meaning for 0 to 3. Value 6
	/// has no member here because TPS4_Pattern is 7.
	/// </summary>
	public enum DPAuxLinkQualityPattern12E : uint
	{
		Link_Quality_Pattern_not_transmitted = 0x00000000U,
		D10_2_Test_Pattern = 0x00000001U,
		Symbol_Error_Rate_Pattern = 0x00000002U,
		PRBS7 = 0x00000003U,
		_80_bit_Custom_Pattern = 0x00000004U,
		Hbr2_Compliance_Eye_Pattern = 0x00000005U,
		TPS4_Pattern = 0x00000007U
	}
	public enum DPAuxLinkQualityPatternE : uint
	{
		Link_Quality_Pattern_not_transmitted = 0x00000000U,
		D10_2_Test_Pattern = 0x00000001U,
		Symbol_Error_Rate_Pattern = 0x00000002U,
		PRBS7 = 0x00000003U,
	}
	[StructLayout(LayoutKind.Sequential)]
	public struct DPAuxSinkCapability
	{
		public string MaxDataRate;
		public int MaxLaneCount;
		public string MaxDownSpread;
		public string DpcdRevision;
		public bool TrainingPatternSequnece3Supported;
	}
	/// <summary>
	/// Training_Pattern_4 is 7, so 4 to 6 are unnamed; casting 5 yields a value that no member
	/// names.
	/// </summary>
	public enum DPAuxTrainingPatternE : uint
	{
		Training_not_in_progress = 0x00000000U,
		Training_Pattern_1_Frequency_Lock = 0x00000001U,
		Training_Pattern_2_Symbol_Lock = 0x00000002U,
		Training_Pattern_3 = 0x00000003U,
		Training_Pattern_4 = 0x00000007U
	}

	/// <summary>
	/// Each member's value is a register address written in hex, and the values are not contiguous.
	/// SYMBOL_ERROR_COUNT_LANE0 to LANE3 step by 2, so lane n sits at 0x210 + 2n: lane 2 is 0x210 +
	/// 4 = 0x214, not LANE0 + 2.
	/// </summary>
	public enum DPCD_Address
	{
		DPCD_REV = 0x00000,
		MAX_LINK_RATE = 0x00001,
		MAX_LANE_COUNT = 0x00002,
		TRAINING_AUX_RD_INTERVAL = 0x0000E,

		LINK_BW_SET = 0x00100,
		LANE_COUNT_SET = 0x00101,
		TRAINING_PATTERN_SET = 0x00102,
		TRAINING_LANE0_SET = 0x00103,
		TRAINING_LANE1_SET = 0x00104,
		TRAINING_LANE2_SET = 0x00105,
		TRAINING_LANE3_SET = 0x00106,
		DOWNSPREAD_CTRL = 0x00107,
		MAIN_LINK_CHANNEL_CODING_SET = 0x00108,
		eDP_CONFIGURATION_SET = 0x0010A,
		LINK_QUAL_LANE0_SET = 0x0010B,
		LINK_QUAL_LANE1_SET = 0x0010C,
		LINK_QUAL_LANE2_SET = 0x0010D,
		LINK_QUAL_LANE3_SET = 0x0010E,
		FEC_CONFIGURATION = 0x00120,


		LANE0_1_STATUS = 0x00202,
		LANE2_3_STATUS = 0x00203,
		SINK_STATUS = 0x00205,
		ADJUST_REQUEST_LANE0_1 = 0x00206,
		ADJUST_REQUEST_LANE2_3 = 0x00207,
		TRAINING_SCORE_LANE0 = 0x00208,
		TRAINING_SCORE_LANE1 = 0x00209,
		TRAINING_SCORE_LANE2 = 0x0020A,
		TRAINING_SCORE_LANE3 = 0x0020B,
		SYMBOL_ERROR_COUNT_LANE0 = 0x00210,
		SYMBOL_ERROR_COUNT_LANE1 = 0x00212,
		SYMBOL_ERROR_COUNT_LANE2 = 0x00214,
		SYMBOL_ERROR_COUNT_LANE3 = 0x00216,
		TEST_REQUEST = 0x00218,
		TEST_LINK_RATE = 0x00219,
		TEST_LANE_COUNT = 0x00220,
		TEST_80BIT_CUSTOM_PATTERN = 0x00250,
		TEST_SINK = 0x00260,
		FEC_ERROR_COUNT = 0x00281,

		SET_POWER = 0x00600,

		// not a real offset
		undefined = 0x80000
	}

	public enum DPhySignalTypeE
	{
		BOTH,
		NORMal,
		COMPlement
	}

	public enum DPhyStartModeE
	{
		IMM,
		TRIG
	}

	/// <summary>
	/// A serializable timing set. The first nine fields have no OptionalField marker, while
	/// T_ClkMiss through T_HsPreambleSteps carry it, so data serialized without those fields still
	/// loads and leaves them at 0.
	/// </summary>
	[Serializable]
	public struct DPhyTimings
	{
		public double T_HsZero;
		public double T_HsPrepare;
		public double T_HsTrail;
		public double T_HsExit;
		public double T_ClockPrepare;
		public double T_ClockZero;
		public double T_ClockPost;
		public double T_ClockTrail;
		public double T_ClockPre;
		[OptionalField]
		public double T_ClkMiss;
		[OptionalField]
		public double T_Wakeup;
		[OptionalField]
		public double T_Init;
		[OptionalField]
		public double T_InitialSkewCal;
		[OptionalField]
		public double T_PeriodicSkewCal;
		[OptionalField]
		public double T_AlternateCal;
		[OptionalField]
		public double T_HsIdlePost;
		[OptionalField]
		public double T_HsIdleClkHs0;
		[OptionalField]
		public double T_HsIdlePre;
		[OptionalField]
		public int T_HsPreambleSteps;
	}

	public enum DSOFunctionE
	{
		FUNCtion1,
		FUNCtion2,
		FUNCtion3,
		FUNCtion4,
		FUNCtion5,
		FUNCtion6,
		FUNCtion7,
		FUNCtion8
	}

	public enum DacResolutionE
	{
		_8Bit,
		_10Bit,
		_12Bit,
		_14Bit,
		_16Bit
	}

	public enum DelayReferenceE
	{
		LEFT,
		CENTer,
		RIGHt
	}

	/// <summary>
	/// Starts at 1, so default(DigitalChannelType) is 0 and matches no member.
	/// </summary>
	public enum DigitalChannelType
	{
		Temperature = 1,
		Humidity = 2,
	}

	/// <summary>
	/// Summarises a directory as its used space plus one FileParameter per entry. Files is null in
	/// a default instance, so a foreach over Files of such an instance throws
	/// NullReferenceException.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DirectoryParameter
	{
		public long UsedSpace;
		public FileParameter[] Files;
	}

	public enum DsoClockMethodE
	{
		EXPlicit,
		FIXed
	}

	public enum DsoClockMethodJtfE
	{
		FirstOrderPhaseLockedLoop,
		SecondOrderPhaseLockedLoop,
		ExplicitFirstOrderPhaseLockedLoop,
		ExplicitSecondOrderPhaseLockedLoop
	}
	public enum DsoMathFunctionE
	{
		ADD,
		SUBT,
		DIV,
		ABS,
		COMM,
		DIFF,
		INT,
		LOWP,
		SMO,
		FFTM,
		MATLab,
		AVER,
		MULT,
		INV,
		EXP,
		BitsToVolts
	}

	/// <summary>
	/// The explicit values restate the implicit 0 to 7 order, so reordering these lines does not
	/// change any member's value.
	/// </summary>
	public enum DsoMeasE
	{
		V_middle =0,
		DeltaTime = 1,
		RiseTime = 2,
		FallTime =3,
		DataTIE =4,
		Vp_p = 5,
		V_amptd = 6,
		DDPWS = 7
	}

	public enum DsoMeasFunctionE
	{
		MTR,
		DELTatime
	}
	public enum DsoMeasParTypeE
	{
		DELTatime,
		EWINdow,
		THResholds,
		TOPBase,
		HYSTeresis,
		All
	}

	public enum DsoPatternE
	{
		HIGH,
		LOW,
		DONT,
		RIS,
		FALL
	}

	public enum DsoPatternGTModeE
	{
		PEXits,
		TIMeout
	}

	public enum DsoTriggerCommWaveFormEncodingE
	{
		RZ,
		NRZ
	}

	public enum DsoTriggerModeE
	{
		EDGE,
		GLIT,
		ADV,
		SEQ
	}

	public enum DsoTriggerHysteresisE
	{
		NORMal,
		HSENsitivity
	}

	public enum DsoTriggerPWViolationDirE
	{
		GTHan,
		LTHan
	}

	public enum DsoTriggerPatternCondition
	{
		ENTered,
		EXITed,
		GT,
		LT,
		RANGe
	}

	public enum DsoTriggerPointE
	{
		EPULse,
		TIMeout
	}

	public enum DsoTriggerPolarityE
	{
		POSitive,
		NEGative
	}

	public enum DsoTriggerSTVFieldE
	{
		one,
		two
	}

	public enum DsoTriggerSTVModedE
	{
		L525,
		L626
	}

	public enum DsoTriggerSetupViolationModeE
	{
		SETup,
		HOLD,
		SHOLd
	}

	public enum DsoTriggerSlopeE
	{
		POSitive,
		NEGative,
		EITHer
	}

	/// <summary>
	/// Numbering starts at 1, so each CHANnel member's value equals its channel number.
	/// default(DsoTriggerSourceE) is 0, None: no source.
	/// </summary>
	public enum DsoTriggerSourceE
	{
		None = 0,
		CHANnel1 = 1,
		CHANnel2 = 2,
		CHANnel3 = 3,
		CHANnel4 = 4,
		AUX = 5
	}

	public enum DsoTriggerStateLTypeE
	{
		AND,
		NAND
	}

	public enum DsoTriggerSweepE
	{
		AUTO,
		TRIG,
		SING
	}

	public enum DsoTriggerTransitionviolationTypeE
	{
		RISetime,
		FALLtime
	}

	public enum DsoTriggerViolationEdgeE
	{
		RISing,
		FALLing
	}

	public enum DsoTriggerViolationModeE
	{
		PWIDth,
		SETup,
		TRANsition
	}

	public enum EHMeasurementAlgorithmTypeE
	{
		MEASured,
		EXTRapolated
	}

	public enum EHMeasurementLocationTypeE
	{
		FIND,
		CLOCk
	}

	public enum EdgeDirectionE
	{
		RISing,
		FALLing
	}

	public enum EqualizerLocationE
	{
		INPLace,
		FUNCtion
	}

	/// <summary>
	/// The lanes run contiguously from 30 (0x1e) to 33 (0x21), written once in decimal and then in
	/// hex. Adding a member means picking a value that does not collide with these. Undefined (0)
	/// names no lane.
	/// </summary>
	public enum EqualizerSourceE
	{
		Undefined = 0,
		EQualizer = 30,
		EQualizer2 = 0x1f,
		EQualizer3 = 0x20,
		EQualizer4 = 0x21
	}

	/// <summary>
	/// Each value equals the number in its member's name, from E6 = 6 to E18 = 18. Values 0 to 5
	/// have no member, so default(EzJitBerE) is unnamed.
	/// </summary>
	public enum EzJitBerE
	{
		E6 = 6,
		E7 = 7,
		E8 = 8,
		E9 = 9,
		E10 = 10,
		E11 = 11,
		E12 = 12,
		E13 = 13,
		E14 = 14,
		E15 = 15,
		E16 = 16,
		E17 = 17,
		E18 = 18
	}

	public enum EzJitDataLengthModeE
	{
		Auto,
		Arbitrary,
		FixedLength
	}

	public enum EzJitDisplayUnitE
	{
		SECond,
		UNITinterval
	}

	public enum EzJitRjDjBandwidthE
	{
		NARRow,
		WIDE
	}

	public enum EzJitRjDjMethodE
	{
		SPECtral,
		TAILfit
	}

	public enum EzRemoveScopeRjStateE
	{
		ON,
		AUTO,
		OFF
	}

	public enum FftUnitTypeE
	{
		DB,
		DBMV,
		DBUV,
		WATT,
		VRMS
	}

	/// <summary>
	/// One directory entry; FileType tells a file from a directory. A default instance is a File
	/// (0) with a null Name and Size 0.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FileParameter
	{
		public string Name;
		public long Size;
		public FileParameterE FileType;
	}

	public enum FileParameterE
	{
		File,
		Directory
	}

	public enum FilterTypeE
	{
		BANDpass,
		LOWPass,
		HIGHpass
	}

	public enum FixedModeE
	{
		AUTO,
		SEMI,
		MAN
	}

	public enum FunctionE
	{
		PATTern,
		BURSt,
		RBURSt
	}

	public enum FunctionModeE
	{
		PULSe,
		SQUare,
		DATa,
		PRBS
	}

	public enum FunctionShapeE
	{
		PATTern,
		BURSt,
		RBURSt
	}

	public enum GenericSystemConfigE
	{
		_JBERT,
		_7G_Setup,
		_3G_Setup,
		M8020A,
		M8040A,
		_7G_3G_Setup,
		M8190A,
		M8195A,
		Bit3000,
		AWG_81150A,
		AWG_81160A
	}

	public enum HeacCecModeE
	{
		HEC_Mode,
		ARC_Common_Mode,
		ARC_Single_Mode
	}

	public enum HistogramAxisE
	{
		VERTical,
		HORizontal
	}

	public enum HistogramModeE
	{
		OFF,
		MEASurement,
		WAVeforms
	}

	public enum HistogramResultTypeE
	{
		Min,
		Max,
		Mean,
		Mode
	}

	public enum HistogramSourceE
	{
		CHANnel,
		FUNCtion,
		WMEMory
	}

}
