/*
 * USB 3 link speed in DataStatus; Gen1_5Gbps is the default value.
 */
namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    public enum Usb3Speed
    {
        Gen1_5Gbps,
        Gen2_10Gbps
    }
}
