/*
 * Data role reported in DataStatus; DFP is the default value.
 */
namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    public enum UsbDataRole
    {
        DFP,
        UFP
    }
}
