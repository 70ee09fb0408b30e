/*
 * Declares a feature catalogue, a six-level visibility enum and a tree-node factory delegate, all
 * as plain type definitions with no executable logic. Each VFFeatureE member carries a Display
 * name, and most also carry a LicensingWibu attribute. That attribute's first argument picks a
 * FeatureNumberStandardE group and its three numbers place the feature within that group.
 * VFFeatureE members get no explicit values, so each one's position in the list is its integer
 * value. VFVisibilityE fixes every value explicitly, which lets its declaration order differ from
 * its numeric order.
 */
namespace TelbeRen.ValiFrame.Base {
    using System;

    /// <summary>
    /// No member assigns a value, so TestSequencer is 0, each later member is one more than the one
    /// before it, and Unknown ends up highest. Inserting, removing or reordering a member renumbers
    /// every member after it, which changes any value stored or compared as an integer. Appending
    /// after Unknown is the only placement that leaves every existing number unchanged.
    /// </summary>
    public enum VFFeatureE {
        /// <summary>
        /// In the LicensingWibu triples below, the second number follows the feature kind in the
        /// Display name. It is 1 on receiver tests, 2 on debug tools, 4 on transmitter tests and 0
        /// on general add-ons. TBT3_RoundedDataRates is the lone entry that uses 3. This member is
        /// the only one written in hex, and 0x07 is simply 7.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="Receiver Test - Test Sequencer")]
        [LicensingWibu(FeatureNumberStandardE.General_Purpose, 0, 1, 0x07)]
        TestSequencer,
        /// <summary>
        /// The first number separates spec revisions within a group. HDMI PHY uses 2 on its 2.0
        /// entries and 3 on its 2.1 entries, so this is not the literal version digit. Entries that
        /// span revisions, such as the SCDC and S-parameter add-ons below, use 0.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 2.0 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 2, 1, 0)]
        HdmiPhy20_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 2.1 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 3, 1, 0)]
        HdmiPhy21_Rx,
        /// <summary>
        /// Differs from HdmiPhy21_Rx only in the third number, 1 rather than 0. Within one standard
        /// group no two entries share all three numbers, so the third number is what separates
        /// variants of one test.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 2.1 Receiver Test AOC Add-On")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 3, 1, 1)]
        HdmiPhy21_Rx_AOC,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 2.0 Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 2, 2, 1)]
        HdmiPhy20_DT_FG,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 2.1 Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 3, 2, 1)]
        HdmiPhy21_DT_FG,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY Debug Tools SCDC controller GUI Support")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 2, 1)]
        HdmiPhy_DT_Scdc,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY Debug Tools Custom S-Parameter Injection Add-on")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 2, 2)]
        HdmiPhy_DT_CustSPa,
        /// <summary>
        /// Every Integrated BER Counter entry in every group, including the General_Purpose
        /// BerReader, uses 0, 0, 1. Only the first argument tells them apart.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 0, 1)]
        HdmiPhy_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY IP Auxiliary")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 0, 9)]
        HdmiPhy_IpAuxilary,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY Receiver Test Jitter Characterization Test Add-on")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 1, 1)]
        HdmiPhy_Rx_JitChar,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY Receiver Test Custom S-Parameter Injection Add-on")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_PHY, 0, 1, 2)]
        HdmiPhy_Rx_CustSPa,
        /// <summary>
        /// HDMI_ARC gives its HEAC entry 1 and its eARC entries 2 in the first number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC HEAC Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 1, 1, 0)]
        Heac,
        /// <summary>
        /// Earc_Rx and Earc_Tx share group and revision and differ in the second number: 1 for the
        /// receiver test and 4 for the transmitter test.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC eARC Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 2, 1, 0)]
        Earc_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC eARC Transmitter Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 2, 4, 0)]
        Earc_Tx,
        /// <summary>
        /// Despite the Rx in its name, this is a debug-tools entry, with 2 as its second number. It
        /// is a distinct member from Earc_Rx and has a distinct triple.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC eARC Debug Tools eARC Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 2, 2, 1)]
        EarcRxFeature,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC eARC Debug Tools eARC Transmitter Test")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 2, 2, 2)]
        EarcTxFeature,
        /// <summary>
        /// Both DSGA entries, this one and the one under M-PHY, use 0, 0, 7.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI ARC DSGA Support Add-On")]
        [LicensingWibu(FeatureNumberStandardE.HDMI_ARC, 0, 0, 7)]
        HdmiArc_DSGASupport,
        /// <summary>
        /// The 16G and 32G waveform-generation entries differ only in the third number, 1 and 2.
        /// This holds both for the receiver-test pair and for the debug-tools pair below.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY 2.0 Receiver Test 16G Sample Waveform Generation")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 2, 1, 1)]
        CPhy_Rx_16GWfg,
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY 2.0 Receiver Test 32G Sample Waveform Generation Add-on")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 2, 1, 2)]
        CPhy_Rx_32GWfg,
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY 2.0 Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 2, 2, 1)]
        CPhy_DT_16GWfg,
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY 2.0 Debug Tools 32G Sample Waveform Generation Add-on")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 2, 2, 2)]
        CPhy_DT_32GWfg,
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 0, 0, 1)]
        CPhy_BerReader,
        /// <summary>
        /// Every power-cycle or power-switch automation entry, under C-PHY, USB3, SATA and PCIe,
        /// uses 0, 0, 8, even though the member names vary between PowerCycleAuto and
        /// PowerSwitchAutomation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="C-PHY Power-Cycle Automation Add-on")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_C_PHY, 0, 0, 8)]
        CPhy_PowerCycleAuto,
        /// <summary>
        /// This member and the five after it carry only a Display attribute and no LicensingWibu,
        /// so reading that attribute by reflection on them yields none. They still take consecutive
        /// integer values between CPhy_PowerCycleAuto and MipiMPhy3_Rx.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI D-Phy Rx")]
        MipiDPhy1_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI D-Phy 1.2 Rx")]
        MipiDPhy1_2_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI D-Phy Tx")]
        MipiDPhy1_Tx,
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI D-Phy PPI")]
        MipiDPhy1_Ppi,
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI M-Phy Rx")]
        MipiMPhy1_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="MIPI M-Phy Tx")]
        MipiMPhy1_Tx,
        /// <summary>
        /// M-PHY uses the spec number directly as its first number: 3 for Spec 3 and 4 for Spec 4.
        /// The second number is 1 for receiver tests and 4 for transmitter tests.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 3 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 3, 1, 0)]
        MipiMPhy3_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 3 Transmitter Test")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 3, 4, 0)]
        MipiMPhy3_Tx,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 4 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 4, 1, 0)]
        MipiMPhy4_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 4 Transmitter Test")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 4, 4, 0)]
        MipiMPhy4_Tx,
        /// <summary>
        /// The three UniPro entries share 0 as their first number and 1 as their third. The second
        /// number alone tells them apart: 1 for the receiver, 4 for the transmitter and 2 for debug
        /// tools.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Receiver Test UniPro PHY Test Mode")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 1, 1)]
        MPHY_RX_UniPro,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Transmitter Test UniPro PHY Test Mode")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 4, 1)]
        MPHY_TX_UniPro,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Debug Tools UniPro PHY Test Mode")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 2, 1)]
        MPHY_DT_UniPro,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 3 Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 3, 2, 1)]
        MPHY_3_FG,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 4 Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 4, 2, 1)]
        MPHY_4_FG,
        /// <summary>
        /// The UFS matrices pair a set revision, 3 or 4, with 0 as the second number. This keeps
        /// them apart from MPHY_BerReader at 0, 0, 1, even though both end in 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 3 UFS Conformance Test Matrix")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 3, 0, 1)]
        MPHY_3_UFS,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Spec 4 UFS Conformance Test Matrix")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 4, 0, 1)]
        MPHY_4_UFS,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY iBER reader")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 0, 1)]
        MPHY_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY Loop-back to Error Detector")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 0, 2)]
        MPHY_LoopBack,
        [System.ComponentModel.DataAnnotations.Display(Name="M-PHY DSGA Support Add-On")]
        [LicensingWibu(FeatureNumberStandardE.MIPI_M_PHY, 0, 0, 7)]
        MPHY_DSGASupport,
        /// <summary>
        /// The four USB 3.2 receiver entries and the four Link Training Suite entries use the same
        /// third numbers in the same order. Gen 1 is 1, Gen 2 is 2, Gen 2x2 is 3 and Gen 1x2 is 4,
        /// while the first number stays at 2 throughout.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Receiver Test Gen 1")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 1, 1)]
        Usb32_Gen1_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Receiver Test Gen 2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 1, 2)]
        Usb32_Gen2_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Receiver Test Gen 2x2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 1, 3)]
        Usb32_Gen2x2_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Receiver Test Gen 1x2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 1, 4)]
        Usb32_Gen1x2_Rx,
        /// <summary>
        /// Unlike the other USB3 add-ons, which use 0 as their first number, this one has revision
        /// 2 together with 0 as its second number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Component Retimer Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 0, 1)]
        Usb32_ComponentRetimer,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Debug Tools Link Training Suite Gen 1")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 2, 1)]
        Usb32_LTS_Gen1,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Debug Tools Link Training Suite Gen 2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 2, 2)]
        Usb32_LTS_Gen2,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Debug Tools Link Training Suite Gen 2x2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 2, 3)]
        Usb32_LTS_Gen2x2,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.2 Debug Tools Link Training Suite Gen 1x2")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 2, 2, 4)]
        Usb32_LTS_Gen1x2,
        [System.ComponentModel.DataAnnotations.Display(Name="USB3 Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 0, 0, 1)]
        USB3_BerReader,
        /// <summary>
        /// Every Type-C PDO support entry, under USB3, USB4, DP, TBT and General_Purpose, uses 0,
        /// 0, 5.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.x Type-C and PDO Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 0, 0, 5)]
        USB3_PdoSupport,
        [System.ComponentModel.DataAnnotations.Display(Name="USB3 Power-Cycle Automation Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB3, 0, 0, 8)]
        USB3_PowerSwitchAutomation,
        /// <summary>
        /// USB4_Rx and USB4_Rx_PropScript both use 4 and 1 as their first two numbers and differ in
        /// the third, 0 versus 1. The eye-monitor add-on uses 0, 1, 5, the same triple as
        /// TBT_EyeMonitor under a different group.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="USB4 - Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.USB4, 4, 1, 0)]
        USB4_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="USB4 Custom DUT Access Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB4, 0, 0, 1)]
        USB4_CustomDutAccess,
        [System.ComponentModel.DataAnnotations.Display(Name="USB4 Type-C PDO Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB4, 0, 0, 5)]
        USB4_PdoSupport,
        [System.ComponentModel.DataAnnotations.Display(Name="USB4 Receiver Test Proprietary Eye Monitor Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB4, 0, 1, 5)]
        USB4_Rx_PropEyeMon,
        [System.ComponentModel.DataAnnotations.Display(Name="USB4 - Receiver Test Proprietary Script Automation Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.USB4, 4, 1, 1)]
        USB4_Rx_PropScript,
        [System.ComponentModel.DataAnnotations.Display(Name="SATA Gen3 Debug Tools Link Training Suite")]
        [LicensingWibu(FeatureNumberStandardE.SATA, 3, 2, 1)]
        SATA3_LTS,
        [System.ComponentModel.DataAnnotations.Display(Name="SATA Gen3 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.SATA, 3, 1, 0)]
        SATA3_Rx_RSG,
        [System.ComponentModel.DataAnnotations.Display(Name="SATA Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.SATA, 0, 0, 1)]
        SATA_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="SATA Power-Cycle Automation Add-On")]
        [LicensingWibu(FeatureNumberStandardE.SATA, 0, 0, 8)]
        SATA_PowerSwitchAutomation,
        /// <summary>
        /// The DP 1.4 base test and its eDP add-on differ only in the third number, 0 versus 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="DP 1.4 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.DisplayPort, 1, 1, 0)]
        DisplayPort1_4_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="DP 1.4 Receiver Test eDP Add-on")]
        [LicensingWibu(FeatureNumberStandardE.DisplayPort, 1, 1, 1)]
        EmbeddedDP1_4_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="DP Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.DisplayPort, 0, 0, 1)]
        DP_BerReader,
        /// <summary>
        /// All three Switch System entries, under DP, CCIX and PCIe, use 0, 1, 4.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="DP Receiver Test Switch System Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.DisplayPort, 0, 1, 4)]
        DP_Rx_Switch,
        [System.ComponentModel.DataAnnotations.Display(Name="DP Type-C PDO Support Add-On")]
        [LicensingWibu(FeatureNumberStandardE.DisplayPort, 0, 0, 5)]
        DP_PdoSupport,
        /// <summary>
        /// The 100M add-on is declared before the base 1000BASE-T1 test but takes 1 as its third
        /// number against the base's 0. The order of enum values therefore need not follow the
        /// numbering in the attribute.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="Automotive Ethernet 1000BASE-T1 Receiver Test 100M AddOn")]
        [LicensingWibu(FeatureNumberStandardE.Automotive_Ethernet, 1, 1, 1)]
        AE_Rx_100MBaseT1,
        [System.ComponentModel.DataAnnotations.Display(Name="Automotive Ethernet 1000BASE-T1 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.Automotive_Ethernet, 1, 1, 0)]
        AE_Rx_1GBaseT1,
        [System.ComponentModel.DataAnnotations.Display(Name="CCIX 1.0 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.CCIX, 1, 1, 0)]
        CCIX1_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="CCIX Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.CCIX, 0, 0, 1)]
        CCIX_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="CCIX Receiver Test Switch System Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.CCIX, 0, 1, 4)]
        CCIX_RxSwitch,
        [System.ComponentModel.DataAnnotations.Display(Name="CCIX Debug Tools Frame Generator")]
        [LicensingWibu(FeatureNumberStandardE.CCIX, 0, 2, 1)]
        CCIX_FrameGenerator,
        /// <summary>
        /// For each PCIe generation, the receiver entries use third numbers 1 for Base, 2 for CEM,
        /// 3 for U.2 and 4 for M.2, with the generation 3, 4 or 5 as the first number. Gen3 has no
        /// M.2 entry, and each generation's Link Training Suite is 2, 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen3 Receiver Test Base Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 3, 1, 1)]
        PCIe3_Rx_Base,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen3 Receiver Test CEM Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 3, 1, 2)]
        PCIe3_Rx_CEM,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen3 Receiver Test U.2 Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 3, 1, 3)]
        PCIe3_Rx_U2,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen3 Debug Tools Link Training Suite")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 3, 2, 1)]
        PCIe3_LTS,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen4 Receiver Test Base Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 4, 1, 1)]
        PCIe4_Rx_Base,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen4 Receiver Test CEM Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 4, 1, 2)]
        PCIe4_Rx_CEM,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen4 Receiver Test U.2 Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 4, 1, 3)]
        PCIe4_Rx_U2,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen4 Receiver Test M.2 Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 4, 1, 4)]
        PCIe4_Rx_M2,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen4 Debug Tools Link Training Suite")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 4, 2, 1)]
        PCIe4_LTS,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen5 Receiver Test Base Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 5, 1, 1)]
        PCIe5_Rx_Base,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen5 Receiver Test CEM Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 5, 1, 2)]
        PCIe5_Rx_CEM,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen5 Receiver Test U.2 Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 5, 1, 3)]
        PCIe5_Rx_U2,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen5 Receiver Test M.2 Spec")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 5, 1, 4)]
        PCIe5_Rx_M2,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Gen5 Debug Tools Link Training Suite")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 5, 2, 1)]
        PCIe5_LTS,
        /// <summary>
        /// The cross-generation PCIe add-ons count up in the third number: 1 for the BER counter, 2
        /// for multi-channel and 3 for link EQ. After that come the switch entry at 0, 1, 4 and
        /// power-cycle at 0, 0, 8.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 0, 0, 1)]
        PCIe_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Multi-Channel Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 0, 0, 2)]
        PCIe_MultiChannel,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Link EQ Test Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 0, 0, 3)]
        PCIe_LinkEQ,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Receiver Test Switch System Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 0, 1, 4)]
        PCIe_Rx_Switch,
        [System.ComponentModel.DataAnnotations.Display(Name="PCIe Power-Cycle Automation Add-On")]
        [LicensingWibu(FeatureNumberStandardE.PCI_Express, 0, 0, 8)]
        PCIe_PowerSwitchAutomation,
        /// <summary>
        /// SAS uses the spec generation, 3 or 4, directly as its first number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="SAS 3 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.SAS, 3, 1, 0)]
        SAS3_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="SAS 4 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.SAS, 4, 1, 0)]
        SAS4_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="SAS Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.SAS, 0, 0, 1)]
        SAS_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="TBT Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.Thunderbolt, 0, 0, 1)]
        TBT_BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="TBT Type-C PDO Support Add-On")]
        [LicensingWibu(FeatureNumberStandardE.Thunderbolt, 0, 0, 5)]
        TBT_PdoSupport,
        [System.ComponentModel.DataAnnotations.Display(Name="TBT Receiver Test Eye Monitor Support Add-on")]
        [LicensingWibu(FeatureNumberStandardE.Thunderbolt, 0, 1, 5)]
        TBT_EyeMonitor,
        /// <summary>
        /// The TBT3 receiver test uses 3, 1, 0. The rounded-data-rates entry below is the only
        /// entry in the enum with 3 as its second number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="TBT 3 Receiver Test")]
        [LicensingWibu(FeatureNumberStandardE.Thunderbolt, 3, 1, 0)]
        TBT3_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="TBT 3 Receiver Test Rounded Data Rates Support")]
        [LicensingWibu(FeatureNumberStandardE.Thunderbolt, 3, 3, 1)]
        TBT3_RoundedDataRates,
        /// <summary>
        /// General_Purpose holds its own BER counter and PDO entries, with the same triples as the
        /// per-standard ones, next to TestSequencer.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="Integrated BER Counter Interface Add-on")]
        [LicensingWibu(FeatureNumberStandardE.General_Purpose, 0, 0, 1)]
        BerReader,
        [System.ComponentModel.DataAnnotations.Display(Name="Type-C PDO Support Add-On")]
        [LicensingWibu(FeatureNumberStandardE.General_Purpose, 0, 0, 5)]
        TypeC_PDO_Support,
        /// <summary>
        /// From here through Bit3000, the nine members carry only a Display name, like the MIPI
        /// D-Phy and M-Phy 1 group above.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="User Programming")]
        UserProgramming,
        [System.ComponentModel.DataAnnotations.Display(Name="HDMI PHY 1.4 Cable Test")]
        Hdmi1_4_CableTest,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.1 Gen1 Cable Test")]
        Usb3_CableTest,
        [System.ComponentModel.DataAnnotations.Display(Name="USB 3.1 Gen2 Cable Test Usb TypeC")]
        Usb_TypeC_CableTest,
        [System.ComponentModel.DataAnnotations.Display(Name="UHS-II Rx")]
        Uhs2_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="UHS-II Tx")]
        Uhs2_Tx,
        [System.ComponentModel.DataAnnotations.Display(Name="UHS-II M8020A Rx")]
        Uhs2_M8020A_Rx,
        [System.ComponentModel.DataAnnotations.Display(Name="UHS-II M8020A Tx")]
        Uhs2_M8020A_Tx,
        [System.ComponentModel.DataAnnotations.Display(Name="BIT-3000")]
        Bit3000,
        /// <summary>
        /// This is the only member marked with LicensingWibuDevAll rather than LicensingWibu.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name="Developer all")]
        [LicensingWibuDevAll]
        DemoAll2,
        /// <summary>
        /// Unknown has no attributes at all, so a reflection lookup of its Display name finds none.
        /// As the last member it has the highest value, and that value grows whenever a member is
        /// inserted above it.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Values are explicit and the type has no Flags attribute. In numeric order the members run
    /// NotVisible 0, ReadOnly 1, EditableInExpertMode 2, EditableInExpertModeButNotVisibleInReport
    /// 3, Editable 4, ReadOnlyVisibleInReport 5. A field of this type that is never set reads as
    /// NotVisible, because that is the zero value.
    /// </summary>
    public enum VFVisibilityE {
        ReadOnly = 1,
        EditableInExpertMode = 2,
        Editable = 4,
        /// <summary>
        /// Numerically, 3 equals ReadOnly | EditableInExpertMode and 5 equals ReadOnly | Editable.
        /// Without Flags, ToString on any other combined value, such as 6, returns only the number.
        /// </summary>
        EditableInExpertModeButNotVisibleInReport = 3,
        NotVisible = 0,
        ReadOnlyVisibleInReport = 5,
    }

    /// <summary>
    /// Takes no arguments and returns a System.Windows.Forms.TreeNode, so any assembly using it
    /// needs a Windows Forms reference. The node is built only when the holder invokes the
    /// delegate.
    /// </summary>
    public delegate System.Windows.Forms.TreeNode VfTreeNodeDelegate();
}
