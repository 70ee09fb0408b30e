/*
 * Defines the integer-coded choices used across the HDMI test product: product type, FRL pattern
 * type, scope channel, spec version and calibration table. Most enums give each member an explicit
 * value. HdmiCalTableE sets only -1 on its first member and numbers the rest implicitly, so its
 * values depend on member order alone. An attribute from the base library attaches a display name
 * to most pattern and version members.
 */
using System;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.SerialBusProducts.HdmiProduct
{
    // Do not change the numbers!

    public enum VFHdmiProductTypeE
    {
        /// <summary>
        /// ObsoleteAttribute with only a message gives a compiler warning, not an error, so
        /// existing uses of Source still build. Its value 0 is also what
        /// default(VFHdmiProductTypeE) returns.
        /// </summary>
        [Obsolete("no longer supported")]
        Source = 0,
        Sink = 1,
        Cable = 2
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None. Lane variants come in blocks of
    /// four in lane order, so lane = value − block start, e.g. ErrorPatternRx33_Lane2 = 17 + 2 =
    /// 19, and CustomPattern_Lane3 = 13 + 3 = 16.
    /// </summary>
    public enum HdmiFrlPatternTypeE
    {
        [EnumDisplayName("None")]
        None = 0,
        [EnumDisplayName("LTP1 - All 1's")]
        LTP1_All_1s_NoEncoding = 1,
        [EnumDisplayName("LTP2 - All 0's")]
        LTP2_All_0s_NoEncoding = 2,
        [EnumDisplayName("LTP3 - Nyquist Clock Pattern")]
        LTP3_Nyquist_Clock_Pattern_NoEncoding = 3,
        /// <summary>
        /// Unlike the other members, LTP4, RealVideoPattern and Special carry no EnumDisplayName
        /// attribute.
        /// </summary>
        LTP4_FFE_ComplianceTestPattern_NoEncoding = 4,
        [EnumDisplayName("LTP5 - LFSR0 4096 FRL Characters")]
        LTP5_Lane0_4096FrlCharacters_Encoded = 5,
        [EnumDisplayName("LTP6 - LFSR1 4096 FRL Characters")]
        LTP6_Lane1_4096FrlCharacters_Encoded = 6,
        [EnumDisplayName("LTP7 - LFSR2 4096 FRL Characters")]
        LTP7_Lane2_4096FrlCharacters_Encoded = 7,
        [EnumDisplayName("LTP8 - LFSR3 4096 FRL Characters")]
        LTP8_Lane3_4096FrlCharacters_Encoded = 8,
        [EnumDisplayName("Test Mode Pattern - Lane 0")]
        TestModePatternRx33_Lane0 = 9,
        [EnumDisplayName("Test Mode Pattern - Lane 1")]
        TestModePatternRx33_Lane1 = 10,
        [EnumDisplayName("Test Mode Pattern - Lane 2")]
        TestModePatternRx33_Lane2 = 11,
        [EnumDisplayName("Test Mode Pattern - Lane 3")]
        TestModePatternRx33_Lane3 = 12,
        [EnumDisplayName("Custom Pattern - Lane 0")]
        CustomPattern_Lane0 = 13,
        [EnumDisplayName("Custom Pattern - Lane 1")]
        CustomPattern_Lane1 = 14,
        [EnumDisplayName("Custom Pattern - Lane 2")]
        CustomPattern_Lane2 = 15,
        [EnumDisplayName("Custom Pattern - Lane 3")]
        CustomPattern_Lane3 = 16,
        [EnumDisplayName("Error Pattern - Lane 0")]
        ErrorPatternRx33_Lane0 = 17,
        [EnumDisplayName("Error Pattern - Lane 1")]
        ErrorPatternRx33_Lane1 = 18,
        [EnumDisplayName("Error Pattern - Lane 2")]
        ErrorPatternRx33_Lane2 = 19,
        [EnumDisplayName("Error Pattern - Lane 3")]
        ErrorPatternRx33_Lane3 = 20,
        RealVideoPattern = 21,
	    Special = 22
    }

    /// <summary>
    /// Numbering starts at 1 with no zero member, so default(VFHdmiScopeSourceE) is 0, which
    /// matches no name. ToString gives the member name as written, such as CHANnel1.
    /// </summary>
    public enum VFHdmiScopeSourceE
    {
        CHANnel1 = 1,
        CHANnel2 = 2,
        CHANnel3 = 3,
        CHANnel4 = 4
    }

    /// <summary>
    /// Values rise with the version, from 0 for 1.4 to 2 for 2.1, so a numeric comparison follows
    /// version order.
    /// </summary>
    public enum HdmiSpecVersionE
    {
        [EnumDisplayName("HDMI 1.4")]
        Hdmi_1_4 = 0,
        [EnumDisplayName("HDMI 2.0")]
        Hdmi_2_0 = 1,
        [EnumDisplayName("HDMI 2.1")]
        Hdmi_2_1 = 2
    }

    /// <summary>
    /// None is -1, and each later member is one more than the one before it. Inserting, removing or
    /// reordering a member therefore shifts the value of every member after it.
    /// </summary>
    public enum HdmiCalTableE
    {
		None = -1,
        /// <summary>
        /// DifferentialSwingClock is 0, and this 17-member block ends with
        /// DifferentialSwingData2_0_2_complement at 16. Only the first row includes Data3; the 0_2
        /// and complement rows stop at Data2.
        /// </summary>
        DifferentialSwingClock,
        DifferentialSwingData0,
        DifferentialSwingData1,
        DifferentialSwingData2,
        DifferentialSwingData3,
        DifferentialSwingClock_0_2,
        DifferentialSwingData0_0_2,
        DifferentialSwingData1_0_2,
        DifferentialSwingData2_0_2,
        DifferentialSwingClock_complement,
        DifferentialSwingData0_complement,
        DifferentialSwingData1_complement,
        DifferentialSwingData2_complement,
        DifferentialSwingClock_0_2_complement,
        DifferentialSwingData0_0_2_complement,
        DifferentialSwingData1_0_2_complement,
        DifferentialSwingData2_0_2_complement,

        /// <summary>
        /// The HF block repeats the same 17-member layout, so DifferentialSwingClock_HF is 17 and
        /// DifferentialSwingData2_0_2_HF_complement is 33. Blank lines between blocks do not affect
        /// the numbering.
        /// </summary>
        DifferentialSwingClock_HF,
        DifferentialSwingData0_HF,
        DifferentialSwingData1_HF,
        DifferentialSwingData2_HF,
        DifferentialSwingData3_HF,
        DifferentialSwingClock_0_2_HF,
        DifferentialSwingData0_0_2_HF,
        DifferentialSwingData1_0_2_HF,
        DifferentialSwingData2_0_2_HF,
        DifferentialSwingClock_HF_complement,
        DifferentialSwingData0_HF_complement,
        DifferentialSwingData1_HF_complement,
        DifferentialSwingData2_HF_complement,
        DifferentialSwingClock_0_2_HF_complement,
        DifferentialSwingData0_0_2_HF_complement,
        DifferentialSwingData1_0_2_HF_complement,
        DifferentialSwingData2_0_2_HF_complement,

        /// <summary>
        /// FRL blocks carry four lanes in every row, 16 members each. DifferentialSwingLane0_FRL is
        /// 34 and DifferentialSwingLane3_0_2_FRL_complement is 49.
        /// </summary>
        DifferentialSwingLane0_FRL,
        DifferentialSwingLane1_FRL,
        DifferentialSwingLane2_FRL,
        DifferentialSwingLane3_FRL,
        DifferentialSwingLane0_0_2_FRL,
        DifferentialSwingLane1_0_2_FRL,
        DifferentialSwingLane2_0_2_FRL,
        DifferentialSwingLane3_0_2_FRL,
        DifferentialSwingLane0_FRL_complement,
        DifferentialSwingLane1_FRL_complement,
        DifferentialSwingLane2_FRL_complement,
        DifferentialSwingLane3_FRL_complement,
        DifferentialSwingLane0_0_2_FRL_complement,
        DifferentialSwingLane1_0_2_FRL_complement,
        DifferentialSwingLane2_0_2_FRL_complement,
        DifferentialSwingLane3_0_2_FRL_complement,
        /// <summary>
        /// Rj_FRL, Eye_Width_FRL and Eye_Height_FRL take 50, 51 and 52.
        /// </summary>
        Rj_FRL,
        Eye_Width_FRL,
        Eye_Height_FRL,

        /// <summary>
        /// Cable block runs from 53 to 68.
        /// </summary>
        DifferentialSwingLane0_FRL_Cable,
        DifferentialSwingLane1_FRL_Cable,
        DifferentialSwingLane2_FRL_Cable,
        DifferentialSwingLane3_FRL_Cable,
        DifferentialSwingLane0_0_2_FRL_Cable,
        DifferentialSwingLane1_0_2_FRL_Cable,
        DifferentialSwingLane2_0_2_FRL_Cable,
        DifferentialSwingLane3_0_2_FRL_Cable,
        DifferentialSwingLane0_FRL_Cable_complement,
        DifferentialSwingLane1_FRL_Cable_complement,
        DifferentialSwingLane2_FRL_Cable_complement,
        DifferentialSwingLane3_FRL_Cable_complement,
        DifferentialSwingLane0_0_2_FRL_Cable_complement,
        DifferentialSwingLane1_0_2_FRL_Cable_complement,
        DifferentialSwingLane2_0_2_FRL_Cable_complement,
        DifferentialSwingLane3_0_2_FRL_Cable_complement,

        /// <summary>
        /// ModeConv block runs from 69 to 84. It is followed by the cable Rj and eye entries at 85,
        /// 86 and 87.
        /// </summary>
        DifferentialSwingLane0_FRL_ModeConv,
        DifferentialSwingLane1_FRL_ModeConv,
        DifferentialSwingLane2_FRL_ModeConv,
        DifferentialSwingLane3_FRL_ModeConv,
        DifferentialSwingLane0_0_2_FRL_ModeConv,
        DifferentialSwingLane1_0_2_FRL_ModeConv,
        DifferentialSwingLane2_0_2_FRL_ModeConv,
        DifferentialSwingLane3_0_2_FRL_ModeConv,
        DifferentialSwingLane0_FRL_ModeConv_complement,
        DifferentialSwingLane1_FRL_ModeConv_complement,
        DifferentialSwingLane2_FRL_ModeConv_complement,
	    DifferentialSwingLane3_FRL_ModeConv_complement,
	    DifferentialSwingLane0_0_2_FRL_ModeConv_complement,
        DifferentialSwingLane1_0_2_FRL_ModeConv_complement,
        DifferentialSwingLane2_0_2_FRL_ModeConv_complement,
        DifferentialSwingLane3_0_2_FRL_ModeConv_complement,
        Rj_FRL_Cable,
        Eye_Width_FRL_Cable,
        Eye_Height_FRL_Cable,
        /// <summary>
        /// TransitionTime is 88, and the list ends with ParBertMeasuredTtcValues at 94. A member
        /// appended after it would get 95 without moving any existing value.
        /// </summary>
        TransitionTime,
        TransitionTimeFrl,
        TransitionTimeSwitch,
        InterPairSkew,
        InterPairSkewSwitch,
        InterPairSkewM8195ModuleToModule,
        ParBertMeasuredTtcValues
    }

   // Do not change the numbers!
}
