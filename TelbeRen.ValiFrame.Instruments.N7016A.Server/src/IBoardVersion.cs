namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Encapsulates the validation board version differences. There are two versions
    /// that differ in their management of connections for the different routings.
    /// </summary>
    /// <remarks><para>
    /// The enumeration values of RoutingE and VbusControlE are mapped to
    /// driver commands by each board version.
    /// </para></remarks>
    interface IBoardVersion
    {
        /// <summary>
        /// Implementations map each enum value to one board command and throw if the driver reports
        /// an error.
        /// </summary>
        void SetRouting(RoutingE routing);
        void SetVbusControl(VbusControlE vbusControl);
    }
}
