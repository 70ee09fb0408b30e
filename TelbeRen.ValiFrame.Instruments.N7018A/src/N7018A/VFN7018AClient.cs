/*
 * Forwards IVFN7018A calls to a server object reached through .NET Remoting over TCP, so VFN7018A
 * can drive a controller hosted in another process. Connect builds the server URL from the address
 * and stores the proxy. Except for Connected, Disconnect and GetFirmwareVersion, every member
 * calls the proxy with no state check, so Connect must have succeeded first. Connected requires
 * both the local flag and the server's own report.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    public class VFN7018AClient : IVFN7018A
    {
        private IVFN7018A m_VFN7018AServer;
        private bool m_ConnectedToServer;

        public bool Connected
        {
            // The flag is tested first, so before Connect the null proxy is never touched. After
            // Connect, every read of this property is a remote call.
            get { return this.m_ConnectedToServer && this.m_VFN7018AServer.Connected; }
        }

        /// <summary>
        /// Splits the address at the first colon; without a colon the port is
        /// VFN7018A.DefaultRemotingPort. For "host:9000" the proxy targets port 9000 on host, under
        /// the name VFN7018A.DefaultRemotingServerName.
        /// </summary>
        public void Connect( string address, int timeOutMs )
        {
            var name = address;
            var portNumber = VFN7018A.DefaultRemotingPort.ToString();

            if (name.Contains( ":" ))
            {
                portNumber = name.Substring( name.IndexOf( ":" ) + 1 );
                name = name.Substring( 0, name.IndexOf( ":" ) );
            }

            try
            {
                string url = @"tcp://" + name + ":" + portNumber + "/" + VFN7018A.DefaultRemotingServerName;
                // Activator.GetObject only creates the proxy. The Connected read below is the
                // first call that reaches the server, so an unreachable server fails there and
                // ends in the catch.
                this.m_VFN7018AServer = (IVFN7018A) Activator.GetObject( typeof( IVFN7018A ), url );

                // The server is asked to connect, with an empty address and the given timeout,
                // only when it reports that it has no link yet.
                if (!this.m_VFN7018AServer.Connected) { this.m_VFN7018AServer.Connect( "", timeOutMs ); }

                this.m_ConnectedToServer = true;
            }
            catch (Exception e)
            {
                // On any failure the flag stays false and the error is rethrown as
                // ApplicationException, with the original kept as the inner exception.
                this.m_ConnectedToServer = false;
                throw new ApplicationException( "Could not connect to remote Keysight N7018A: " + e.Message, e );
            }
        }

        public void Disconnect()
        {
            // Calls the server's Disconnect and then clears the flag. Nothing happens if Connect
            // never succeeded; the proxy object itself is kept.
            if (this.m_ConnectedToServer)
            {
                this.m_VFN7018AServer.Disconnect();
                this.m_ConnectedToServer = false;
            }
        }

        public Version GetFirmwareVersion()
        {
            // Returns 0.0.0 without a remote call when not connected. That version is not in
            // VFN7018A's tested list, so its Connect shows a warning.
            if (this.Connected)
            {
                return this.m_VFN7018AServer.GetFirmwareVersion();
            } else
            {
                return new System.Version(0, 0, 0);
            }
            
        }

        public bool ConfigChannelConnected
        {
            // This and all members below forward directly; before a successful Connect the proxy
            // field is null.
            get { return this.m_VFN7018AServer.ConfigChannelConnected; }
        }

        public PowerRoleE ConfiguredPowerRole
        {
            get { return this.m_VFN7018AServer.ConfiguredPowerRole; }
        }

        public TypeC.ConfigChannelE ConfiguredConfigChannel
        {
            get { return this.m_VFN7018AServer.ConfiguredConfigChannel; }
        }

        public TypeC.DataRoleE ConfiguredDataRole
        {
            get { return this.m_VFN7018AServer.ConfiguredDataRole; }
        }

        public OperatingModeE ConfiguredOperatingMode
        {
            get { return this.m_VFN7018AServer.ConfiguredOperatingMode; }
        }

        public void BreakConnection()
        {
            this.m_VFN7018AServer.BreakConnection();
        }

        public bool Connect()
        {
            return this.m_VFN7018AServer.Connect();
        }

        public void EstablishConnectionToDUT( TypeC.ConfigChannelE configChannel, PowerRoleE powerRole, TypeC.DataRoleE dataRole, N7018A.OperatingModeE mode, bool forceSbuLineReversal )
        {
            this.m_VFN7018AServer.EstablishConnectionToDUT( configChannel, powerRole, dataRole, mode, forceSbuLineReversal );
        }

        public bool InitializeController()
        {
            return this.m_VFN7018AServer.InitializeController();
        }

        public bool IsConnected()
        {
            return this.m_VFN7018AServer.IsConnected();
        }

		public double GetVoltageAtVbus()
        {
            return this.m_VFN7018AServer.GetVoltageAtVbus();
        }

        public double GetVoltageAtPowerConnector()
        {
            return this.m_VFN7018AServer.GetVoltageAtPowerConnector();
        }
        
        public bool PresentConsumerPdo( TypeCPdo pdo, TypeCPdoExtension pdoExt )
        {
            return this.m_VFN7018AServer.PresentConsumerPdo( pdo, pdoExt );
        }

        public bool PresentProviderPdo( TypeCPdo pdo )
        {
            return this.m_VFN7018AServer.PresentProviderPdo( pdo );
        }

        public List<TypeCPdo> ReadDutConsumerPdos()
        {
            return this.m_VFN7018AServer.ReadDutConsumerPdos();
        }

        public List<TypeCPdo> ReadDutProviderPdos()
        {
            return this.m_VFN7018AServer.ReadDutProviderPdos();
        }

        public void ReEstablishLastConnection()
        {
            this.m_VFN7018AServer.ReEstablishLastConnection();
        }

        public DataStatus ReadDataStatusRegister()
        {
            return this.m_VFN7018AServer.ReadDataStatusRegister();
        }
    }
}
