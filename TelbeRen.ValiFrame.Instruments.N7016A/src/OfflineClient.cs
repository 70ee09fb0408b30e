/*
 * Lets VFN7016A run with no server: connecting only logs and sets a flag, disconnecting logs and
 * clears it, and every instrument command returns at once without doing anything.
 */
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
    class OfflineClient : IVFN7016AClient
    {
        private bool m_ConnectedToServer;

        public bool Connected => m_ConnectedToServer;

        /// <summary>
        /// Ignores ipAddress and cannot fail, so it returns true on every call, unlike the network
        /// client, which validates the address and pings.
        /// </summary>
        public bool ConnectToServer(string ipAddress)
        {
            VFLogger.Instance.DebugInfo("N7016A client connected to server");
            m_ConnectedToServer = true;
            return true;
        }

        public void DisconnectFromServer()
        {
            VFLogger.Instance.DebugInfo("N7016A client disconnected from server");
            m_ConnectedToServer = false;
        }

        public void Ping()
        {
        }

        public void SetDownstreamFacingPort(int cc)
        {
        }

        public void SetUpstreamFacingPort(int cc)
        {
        }

        public void SetVbusFromPowerSupply()
        {
        }

        public void SetVbusFromPort2()
        {
        }

        public void FlipCC()
        {
        }
    }
}
