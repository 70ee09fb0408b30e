using System;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// EyeOpeningScript client
    /// </summary>
    public class Sas3EyeOpeningScriptClient : ISas3EyeOpeningScriptClient
    {
        /// <summary>
        /// The port number used to communicate with the host
        /// </summary>
        public const int PortNumber = VFRemoting.Port;

        /// <summary>
        /// The standard name of the client/server
        /// </summary>
        public const string Name = "Sas3EyeOpeningScriptServer";

        private bool m_ConnectedToServer = false;
        private ISas3EyeOpeningScriptRemote m_Server = null;

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScriptClient"/> class.
        /// </summary>
        public Sas3EyeOpeningScriptClient()
        {
            
        }

        /// <summary>
        /// Try to connect to the server.
        /// </summary>
        /// <param name="ipAddress">The server ip address.</param>
        /// <returns>True if the connection was established, otherwise false.</returns>
        public bool ConnectToServer(string ipAddress)
        {
            if (m_ConnectedToServer)
            {
                return true;
            }

            try
            {
                // Get a reference to the remote object 
                m_Server = (ISas3EyeOpeningScriptRemote)Activator.GetObject(
                    typeof(Sas3EyeOpeningScriptServer),
                    GetTcpUrl(ipAddress)
                );
                m_Server.Ping();
                m_ConnectedToServer = true;

                return true;
            }
            catch (Exception e)
            {
                throw new ApplicationException(String.Format("Could not connect to {0}. {1}", VFSas3EyeOpeningScript.DeviceName, e.Message));
            }
        }

        /// <summary>
        /// Gets the TCP URL used to communicate with the host.
        /// </summary>
        /// <param name="ipAddress">The ip address of the host.</param>
        /// <returns>The TCP URL.</returns>
        private static string GetTcpUrl(string ipAddress)
        {
            return String.Format(
                "tcp://{0}:{1}/{2}",
                 ipAddress,
                 PortNumber,
                 Name
            );
        }

        /// <summary>
        /// Disconnect from the server.
        /// </summary>
        public void DisconnectFromServer()
        {
            m_Server = null;
            m_ConnectedToServer = false;
        }

        #endregion

        #region ISas3EyeOpeningScriptRemote Members

        /// <summary>
        /// Ping the server
        /// </summary>
        public void Ping()
        {
            m_Server.Ping();
        }

        public void AcquireWaveform(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningDsoParameters parameters)
        {
            m_Server.AcquireWaveform(parameters);
        }

        public void CalculateResult(TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningParameters parameters)
        {
            m_Server.CalculateResult(parameters);
        }

        public TelbeRen.ValiFrame.Instruments.Sas3EyeOpeningScript.Sas3EyeOpeningResults GetResults()
        {
            return m_Server.GetResults();
        }
        #endregion
    }

}
