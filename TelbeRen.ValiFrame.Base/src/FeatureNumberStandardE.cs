/*
 * Internal list of twenty-two standards or interface families; member order fixes each underlying
 * integer value, starting at zero with General_Purpose.
 */
namespace TelbeRen.ValiFrame.Base
{
    internal enum FeatureNumberStandardE
    {
        General_Purpose,
        HDMI_PHY,
        PCI_Express,
        SATA,
        USB3,
        DisplayPort,
        MIPI_M_PHY,
        MHL,
        SD_UHS_II,
        Thunderbolt,
        SAS,
        SFP,
        uSSD,
        CCIX,
        Automotive_Ethernet,
        IEEE_OIF,
        MIPI_A_PHY,
        MIPI_C_PHY,
        MIPI_D_PHY,
        HDMI_ARC,
        Type_C,
        USB4
    }
}
