/*
 * Adapts the board interface to boards switched through GPIO configurations. Each routing or VBUS
 * value is looked up in one static table, the matching configuration is written through the shared
 * Driver, and N7016ADriver.CheckForErrors turns a failing return code into an exception.
 */
using Keysight.Velmevio.Apps.UsbTypeCIaController.CP2110Driver;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <remarks><para>
    /// This class uses GPIO.
    /// </para></remarks>
    class BoardVersionOne : IBoardVersion
    {
        private Driver m_Driver;

        public BoardVersionOne(Driver driver) =>
            m_Driver = driver;

        public void SetRouting(RoutingE routing) =>
            N7016ADriver.CheckForErrors(m_Driver.WriteGpioConfiguration(Commands[routing]));
        
        public void SetVbusControl(VbusControlE vbusControl) =>
            N7016ADriver.CheckForErrors(m_Driver.WriteGpioConfiguration(Commands[vbusControl]));

        /// <summary>
        /// Both enum types share this object-keyed table. Boxed enums compare by type and value, so
        /// RoutingE.Lane1_DFP and VbusControlE.Port1_Port2, both 0, remain separate keys.
        /// </summary>
        private static Dictionary<object, GpioConfiguration> Commands = new Dictionary<object, GpioConfiguration>()
        {
            [RoutingE.Lane1_DFP] = GpioConfiguration.SetM1Dfp,
            [RoutingE.Lane2_DFP] = GpioConfiguration.SetM2Dfp,
            [RoutingE.Lane1_UFP] = GpioConfiguration.SetM1Ufp,
            [RoutingE.Lane2_UFP] = GpioConfiguration.SetM2Ufp,
            [VbusControlE.Port1_Port2] = GpioConfiguration.SetPort12,
            [VbusControlE.Port1_PowerSupply] = GpioConfiguration.SetPort1PowerSupply,
        };
    }
}
