/*
 * Adapts the board interface to boards switched through control line operations. A routing or VBUS
 * value selects an operation from a static table, and the operation is written through the Driver
 * passed in by N7016ADriver.Connect, with nonzero codes raised as exceptions.
 */
using Keysight.Velmevio.Apps.UsbTypeCIaController.CP2110Driver;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <remarks><para>
    /// This class uses control lines.
    /// </para></remarks>
    class BoardVersionTwo : IBoardVersion
    {
        private Driver m_Driver;

        public BoardVersionTwo(Driver driver) =>
            m_Driver = driver;

        public void SetRouting(RoutingE routing) =>
            N7016ADriver.CheckForErrors(m_Driver.WriteControlLineConfiguration(Commands[routing]));

        public void SetVbusControl(VbusControlE vbusControl) =>
            N7016ADriver.CheckForErrors(m_Driver.WriteControlLineConfiguration(Commands[vbusControl]));

        /// <summary>
        /// Keys are boxed enums of two types, so equal numeric values such as RoutingE.Lane1_DFP
        /// and VbusControlE.Port1_Port2 never collide.
        /// </summary>
        private static Dictionary<object, ControlLineOperation> Commands = new Dictionary<object, ControlLineOperation>()
        {
            [RoutingE.Lane1_DFP] = ControlLineOperation.Set1U1,
            [RoutingE.Lane2_DFP] = ControlLineOperation.Set1U2,
            [RoutingE.Lane1_UFP] = ControlLineOperation.Set1D1,
            [RoutingE.Lane2_UFP] = ControlLineOperation.Set1D2,
            [VbusControlE.Port1_Port2] = ControlLineOperation.Set2MvBus,
            [VbusControlE.Port1_PowerSupply] = ControlLineOperation.Set1200MvBus,
        };
    }
}
