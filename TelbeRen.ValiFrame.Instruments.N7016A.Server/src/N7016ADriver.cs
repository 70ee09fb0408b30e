/*
 * Wraps the Driver object for the validation board. Connect opens the device and picks the board
 * variant from IsLp2, and later routing and VBUS requests are forwarded to that variant.
 * Disconnect closes the device and clears the variant, so SetRouting and SetVbusControl need a
 * Connect before them. CheckForErrors is shared with the variants to turn nonzero driver codes
 * into exceptions.
 */
using Keysight.Velmevio.Apps.UsbTypeCIaController.CP2110Driver;
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    class N7016ADriver : IVFN7016ADriver
    {
        private const int NO_ERRORS = 0;

        private Driver m_Driver;
        private IBoardVersion m_BoardVersion;

        public N7016ADriver() => 
            m_Driver = new Driver();

        public void Connect()
        {
            CheckForErrors(m_Driver.Connect());
            // This is reached only after a successful connect, because CheckForErrors throws first
            // otherwise. IsLp2 true selects control lines and false selects GPIO.
            m_BoardVersion = m_Driver.IsLp2
                ? new BoardVersionTwo(m_Driver)
                : (IBoardVersion)new BoardVersionOne(m_Driver);
        }

        public static void CheckForErrors(int returnCode)
        {
            // A code missing from ResultMessages, such as 6, makes the lookup throw
            // KeyNotFoundException instead of this message.
            if (returnCode != NO_ERRORS)
                throw new Exception("Driver exception: " + ResultMessages[returnCode]);
        }

        public void Disconnect()
        {
            m_Driver.Disconnect();
            m_BoardVersion = null;
        }

        public void SetRouting(RoutingE routing) =>
            m_BoardVersion.SetRouting(routing);

        public void SetVbusControl(VbusControlE vbusControl) =>
            m_BoardVersion.SetVbusControl(vbusControl);

        private static Dictionary<int, string> ResultMessages = new Dictionary<int, string>()
        {
            [ 0] = "success",
            [ 1] = "device not found",
            [ 2] = "invalid handle",
            [ 3] = "invalid device object",
            [ 4] = "invalid parameter",
            [ 5] = "invalid request length",
            [16] = "read error",
            [17] = "write error",
            [18] = "read timed out",
            [19] = "write timed out",
            [20] = "device io failed",
            [21] = "device access error",
            [22] = "device not supported",
            [ 250] = "board version not supported",
            [ 251] = "multiple devices found",
            [ 252] = "not programmed",
            [ 253] = "unknown configuration name",
            [ 254] = "exception thrown",
            [ 255] = "unknown error",
        };
    }
}
