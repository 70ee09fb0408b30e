namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Connect must precede the setters; Disconnect ends the session and requires a new Connect.
    /// </summary>
    public interface IVFN7016ADriver
    {
        void Connect();
        void Disconnect();
        void SetRouting(RoutingE routing);
        void SetVbusControl(VbusControlE vbusControl);
    }


    /// <summary>
    /// Selects the CC line of the Device under Test and the signal direction.
    /// </summary>
    /// <remarks><para>
    /// The character of the enumeration values is interpreted by the
    /// validation N7016A board driver. The UFP and DFP stand for 'Up-stream
    /// facing port' and 'Down-stream facing port' respectively.
    /// </para></remarks>
    public enum RoutingE { Lane1_DFP, Lane2_DFP, Lane1_UFP, Lane2_UFP }
}
