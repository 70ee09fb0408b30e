/*
 * Simulates the N7018A in memory, so VFN7018A can run without hardware, as it does before Connect
 * and while DoNotConnect is set. Connect and Disconnect toggle the Connected flag.
 * EstablishConnectionToDUT records the requested settings so the Configured* getters echo them.
 * The PDO reads return fixed lists. Most of the remaining members do nothing or report false or
 * zero.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    public class VFN7018AOffline : IVFN7018A
    {
        public VFN7018AOffline()
        {
        }

        #region IVFN7018A Members

        /// <summary>
        /// Set only by Connect(address, timeout) and cleared by Disconnect; the parameterless
        /// Connect and IsConnected ignore it and report false.
        /// </summary>
        private bool m_ConnectedToServer;

        public bool Connected
        {
            get { return this.m_ConnectedToServer; }
        }

        /// <summary>
        /// ConnectToServer through SetVbusFromPort2 are not IVFN7018A members. They accept their
        /// arguments and have no effect, and ConnectToServer reports success.
        /// </summary>
        public bool ConnectToServer( string ipAddress )
        {
            return true;
        }

        public void DisconnectFromServer()
        {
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

        public void Connect( string address, int timeOutMs )
        {
            this.m_ConnectedToServer = true;
        }
        
        public void Disconnect()
        {
            this.m_ConnectedToServer = false;
        }

        /// <summary>
        /// Version 1.0.0 is in VFN7018A's tested-version list, so it would pass that check without
        /// a warning.
        /// </summary>
        public Version GetFirmwareVersion()
        {
            return (new System.Version( 1, 0, 0 ));
        }
        
        public bool ConfigChannelConnected
        {
            // Always false. With this simulator, VFN7018A.EnsureConfigChannelOrientation therefore
            // always moves to the other config channel after adopting the reported one.
            get { return false; }
        }

        /// <summary>
        /// Hold the arguments of the last EstablishConnectionToDUT. Before the first call,
        /// ConfiguredPowerRole is Provider and ConfiguredOperatingMode is Usb3_1, the first members
        /// of their enums.
        /// </summary>
        private PowerRoleE                         m_PowerRole;
        private TypeC.ConfigChannelE               m_ConfigChannel;
        private TypeC.DataRoleE                    m_DataRole;
        private OperatingModeE                     m_OpMode;
        private bool                               m_ForceSbuLineReversal;

        public PowerRoleE                         ConfiguredPowerRole
        {
            get { return m_PowerRole; }
        }

        public TypeC.ConfigChannelE               ConfiguredConfigChannel
        {
            get { return m_ConfigChannel; }
        }

        public TypeC.DataRoleE                    ConfiguredDataRole
        {
            get { return m_DataRole; }
        }

        public OperatingModeE                     ConfiguredOperatingMode
        {
            get { return m_OpMode; }
        }

        public void BreakConnection()
        {
        }

        public bool Connect()
        {
            return false;
        }

        public void EstablishConnectionToDUT( TypeC.ConfigChannelE configChannel, PowerRoleE powerRole, TypeC.DataRoleE dataRole, OperatingModeE mode, bool forceSbuLineReversal )
        {
            // Because the getters then echo these values, a repeated VFN7018A.SetConnectionToDUT
            // with unchanged settings finds no difference and only calls
            // ReEstablishLastConnection.
            this.m_ConfigChannel           = configChannel;
            this.m_PowerRole               = powerRole;
            this.m_DataRole                = dataRole;
            this.m_OpMode                  = mode;
            this.m_ForceSbuLineReversal    = forceSbuLineReversal;
        }

        public bool InitializeController()
        {
            return false;
        }

        public bool IsConnected()
        {
            return false;
        }

		public double GetVoltageAtVbus()
        {
            return 0;
        }

        public double GetVoltageAtPowerConnector()
        {
            return 0;
        }
        
        public bool PresentConsumerPdo( TypeCPdo pdo, TypeCPdoExtension pdoExt )
        {
            return false;
        }

        public bool PresentProviderPdo( TypeCPdo pdo )
        {
            return false;
        }

        public List<TypeCPdo> ReadDutConsumerPdos()
        {
            // Builds a new list on each call: fixed 5 V at 0.5 A and fixed 12 V at 1.5 A. Both
            // have positive voltages, so VFN7018A.OnlyValidPdoFromList keeps both.
            return new List<TypeCPdo>()
            {
                new TypeCPdo( 5, 5, 0.5M, SupplyType.Fixed ),
                new TypeCPdo( 12, 12, 1.5M, SupplyType.Fixed )
            };
        }

        public List<TypeCPdo> ReadDutProviderPdos()
        {
            // One fixed 5 V, 0.9 A entry. Together with the consumer list, VFN7018A.GetPdoList
            // yields three entries, consumers first.
            return new List<TypeCPdo>()
            {
                new TypeCPdo( 5, 5, 0.9M, SupplyType.Fixed )
            };
        }

        public void ReEstablishLastConnection()
        {
        }

        public DataStatus ReadDataStatusRegister()
        {
            // All flags are false and both enums sit at their first members, Gen1_5Gbps and DFP.
            return new DataStatus();
        }

        #endregion
    }
}
