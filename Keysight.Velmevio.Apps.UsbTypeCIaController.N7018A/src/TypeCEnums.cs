namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    /// <summary>
    /// Cable orientation: which configuration channel line carries the PD traffic.
    /// </summary>
    public enum ConfigChannel
    {
        CC1,
        CC2,
    }

    /// <summary>
    /// Power role the fixture takes: Provider sources VBUS, Consumer sinks it.
    /// </summary>
    public enum PowerRole
    {
        Provider,
        Consumer,
    }

    /// <summary>
    /// Data role: DFP is the downstream facing (host) port, UFP the upstream facing (device) port.
    /// </summary>
    public enum DataRole
    {
        DFP,
        UFP,
    }

    /// <summary>
    /// Operating mode of the Type-C connection; each mode has its own PD controller image.
    /// </summary>
    public enum OperatingMode
    {
        Usb3_1,
        DisplayPort4Lane,
        DisplayPort2_2,
        Thunderbolt,
        UsbSourceDemo,
    }

    /// <summary>
    /// Orientation of the SBU1/SBU2 lines towards the fixture.
    /// </summary>
    public enum SbuOrientation
    {
        Normal,
        Flipped,
    }
}
