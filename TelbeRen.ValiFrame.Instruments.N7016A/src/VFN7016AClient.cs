using System;
using System.Net;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Proxy to the remote N7016A service over .NET Remoting TCP. Commands sent before a successful
    /// connect fail because the server reference is null.
    /// </summary>
    public class VFN7016AClient : IVFN7016AClient
    {
        public const int PortNumber = VFRemoting.Port;
        public const string Name = "VFN7016AServer";
        IVFN7016A m_Server;
        bool m_ConnectedToServer;

        public bool Connected => m_ConnectedToServer;

        public VFN7016AClient()
        {
            m_Server = null;
            m_ConnectedToServer = false;
        }

        /// <summary>
        /// Connect to VF server
        /// </summary>
        /// <param name="ipAddress">Ip address of VF server in "w.x.y.z" notation</param>
        /// <returns>true if connected successfully or already connected, otherwise throws an exception</returns>
        public bool ConnectToServer(string ipAddress)
        {
            // Repeated connects are no-ops, so the address given on a later call is ignored.
            if (m_ConnectedToServer)
                return true;

            CheckIpAddress(ipAddress);

            try
            {
                // Activator.GetObject only builds a proxy and does not contact the server. The
                // Ping makes the first real round trip, so an unreachable server fails here and
                // the connected flag stays false.
                m_Server = (IVFN7016A)Activator.GetObject(typeof(IVFN7016A), GetTcpUrl(ipAddress));
                //try to ping server before connected flag set to true
                Ping();

                m_ConnectedToServer = true;
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including a bad address format, is wrapped with the device name,
                // and the original exception is kept as the inner exception.
                throw new ApplicationException(String.Format("Could not connect to {0}. {1}", VFN7016A.DeviceName, ex.Message), ex);
            }
        }

        /// <summary>
        /// Check that the address supplied is correctly formatted and may be transformed to valid IP address
        /// </summary>
        /// <param name="ipAddress">ip address in "w.x.y.z" notation</param>
        private void CheckIpAddress(string ipAddress)
        {
            // A colon is rejected before parsing, so an IPv6 address cannot pass this check.
            // IPAddress.Parse throws on a malformed address.
            if (ipAddress.Contains(":"))
                throw new FormatException("Please enter a valid IP address without port number");
            IPAddress.Parse(ipAddress);
        }

        private static string GetTcpUrl(string ipAddress)
        {
            return String.Format("tcp://{0}:{1}/{2}", ipAddress, PortNumber, Name);
        }

        /// <summary>
        /// Disconnect from VF server (do nothing if not currently connected)
        /// </summary>
        public void DisconnectFromServer()
        {
            m_Server = null;
            m_ConnectedToServer = false;
        }

        public void Ping()
        {
            m_Server.Ping();
        }

        public void SetDownstreamFacingPort(int cc)
        {
            m_Server.SetDownstreamFacingPort(cc);
        }

        public void SetUpstreamFacingPort(int cc)
        {
            m_Server.SetUpstreamFacingPort(cc);
        }

        public void SetVbusFromPowerSupply()
        {
            m_Server.SetVbusFromPowerSupply();
        }

        public void SetVbusFromPort2()
        {
            m_Server.SetVbusFromPort2();
        }

        public void FlipCC()
        {
            m_Server.FlipCC();
        }
    }
}
