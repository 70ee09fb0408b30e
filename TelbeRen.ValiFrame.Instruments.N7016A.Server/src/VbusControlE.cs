namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Switches between the Power Supply and Port2 (Keysight N720x) power sources
    /// for Port1 (proper validation test fixture board).
    /// </summary>
    /// <remarks><para>
    /// The character of the enumeration values is interpreted by the
    /// validation N7016A board driver. 
    /// Port1_PowerSupply switches PowerSupply onto VBUS+/VBUS- pins on ValidationBoard
    /// Port1_Port2 switches Port2 on to VBUS+/VBUS- pins on ValidationBoard
    /// </para></remarks>
    public enum VbusControlE { Port1_Port2, Port1_PowerSupply }
}
