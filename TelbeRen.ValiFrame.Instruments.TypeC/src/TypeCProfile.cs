using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments.TypeC
{
    /// <summary>
    /// Only USB2_0 through USB_C_3_0 have a spec profile in TypeCPDO.SpecPdo; Undefined and USB_PD
    /// make it throw NotSupportedException.
    /// </summary>
    public enum PdoModeOfOperationE
    {
        Undefined,
        USB2_0,
        USB3_1,
        USB_BC_1_2,
        USB_C_1_5,
        USB_C_3_0,
        USB_PD,
    }

    public enum PdoSupplyTypeE
    {
        Fixed,
        Variable,
        Battery
    }

    public enum DataRoleE
    {
        DFP, // Downstream facing port
        UFP, // Upstream facing port
    }

    public enum ConfigChannelE
    {
        CC1,
        CC2,
    }

    public enum PdoOriginE
    {
        Undefined,
        DefaultBySpec,
        ReadFromDevice,
        UserConfigured
    }

    public enum PdoPowerRoleE
    {
        Provider, // Power supply
        Consumer, // E.g. mobile phone
        UnKnown, // Not given; e.g. devices that do not use the power role
    }
}
