/*
 * Controller modes; VFN7018A converts TypeC operating modes to these by numeric value.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    [Serializable]
    public enum OperatingModeE
    {
        Usb3_1,
        DisplayPort4Lane,
        DisplayPort2_2,
        Thunderbolt,
        UsbSourceDemo
    }
}
