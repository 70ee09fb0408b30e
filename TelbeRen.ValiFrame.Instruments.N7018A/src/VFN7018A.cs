/*
 * Drives an N7018A Type-C controller through the TypeC controller interfaces. The desired config
 * channel, the N7018A's power and data roles, the operating mode, the SBU reversal and the active
 * PDO are kept in fields. Setters and most actions update these fields and then call
 * SetConnectionToDUT. That method compares the fields with what the controller reports and either
 * reconnects or sends a full EstablishConnectionToDUT. All controller access goes through
 * m_VFN7018AClient: an offline simulator until Connect installs a remoting client, or whichever
 * client DoNotConnect selects. Roles sent to the controller are the opposite of the DUT roles
 * passed in.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments.TypeC;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFN7018A : VFBaseInstrument, TypeC.ITypeCPdoController, TypeC.ITypeCController
    {
        /// <summary>
        /// VFN7018AClient uses these to build its remoting address: the port when the address has
        /// no colon, and the server object name.
        /// </summary>
        public const int DefaultRemotingPort = VFRemoting.Port;
        public const string DefaultRemotingServerName = "VFN7018AServer";
        public const string DefaultDeviceName = "Keysight N7018A";

        private Version m_FirmwareVersion;

        /// <summary>
        /// Desired settings, pushed by SetConnectionToDUT. They start as CC1, the N7018A as
        /// provider and DFP, Usb3_1, and no SBU reversal.
        /// </summary>
        private ConfigChannelE m_ConfigChannel = ConfigChannelE.CC1;
        private N7018A.PowerRoleE m_PowerRoleN7018A = N7018A.PowerRoleE.Provider;
        private TypeC.DataRoleE m_DataRoleN7018A = TypeC.DataRoleE.DFP;
        private N7018A.OperatingModeE m_OperatingMode = N7018A.OperatingModeE.Usb3_1;
        private bool m_ReverseSBU;

        public VFN7018A() : base( VFN7018A.DefaultDeviceName )
        {
            this.m_model.Value = "Type-C Controller N7018A";
            this.m_company.Value = "Keysight";
            this.m_address.Value = "autodetect";
        }


        public override bool Connected
        {
            // Reports whichever client is installed; the simulator reports true only after its
            // Connect(address, timeout).
            get { return m_VFN7018AClient.Connected; }
        }

        protected string[] TestedVersions
        {
            get { return m_TestedVersions; }
        }

        /// <summary>
        /// Compared with the "Major.Minor.Build" string built in Connect; a mismatch only warns and
        /// does not block the connection.
        /// </summary>
        private string[] m_TestedVersions = { "1.0.0", "" };
        /// <summary>
        /// Starts as the simulator so members work before Connect; Connect and the DoNotConnect
        /// setter replace it.
        /// </summary>
        private N7018A.IVFN7018A m_VFN7018AClient = new N7018A.VFN7018AOffline();

        public override void Connect( string address, TimeSpan timeOut, bool queryIdentity, bool performReset )
        {
            // With DoNotConnect set, the simulator stays installed, and neither the base connect
            // nor the firmware check runs.
            if (this.DoNotConnect == true)
            {
                return;
            }
            // Accepts only addresses containing '.', ':' or '/', or exactly "localhost", and
            // installs a new remoting client for each. Anything else, such as the constructor
            // default "autodetect", throws before any connection is tried.
            if (address.Contains( "." ) || address.Contains( ":" ) || address.Contains( "/" ) || address == "localhost")
            {
                this.m_VFN7018AClient = new N7018A.VFN7018AClient();
            } else
            {
                throw new Exception( "No valid IP adress given ('" + address + "')" );
            }

            // The timeout is passed in milliseconds; the client throws ApplicationException if the
            // server cannot be reached.
            this.m_VFN7018AClient.Connect(address, (int) timeOut.TotalMilliseconds);

            
            Version fv;
            try
            {
                // Read before base.Connect. A failure is logged as a warning and rethrown, so the
                // base connect never runs.
                fv = GetFirmwareVersion();
            }
            catch (Exception ex)
            {
                Log.Warning("Could not query N7018A information.", ex);
                throw ex;
            }

            //only call after vfn7018A connected 
            base.Connect(address, timeOut, queryIdentity, performReset);

            m_FirmwareVersion = fv;

            // Check if firmware is tested
            string currentVersion = fv.Major + "." + fv.Minor + "." + fv.Build;
            // Example: firmware 1.0.0 builds "1.0.0", which is listed. Firmware 1.2.0 is not
            // listed, so the user sees a message and a warning is logged, but the connection stays
            // open.
            bool firmwareOk = false;
            foreach (string ver in this.m_TestedVersions)
            {
                if (ver == currentVersion)
                {
                    firmwareOk = true;
                    break;
                }
            }

            if (!firmwareOk)
            {
                string msg = "The firmware version " + currentVersion + " of the N7018A was not tested. You can run the application anyway, but you might experience problems!";
                Base.Services.UserInteraction.ShowMessage(msg);
                this.Log.Warning(msg);
            }
        }

        public void Connect(string address, int timeOut)
        {
            // timeOut is in seconds: 30 becomes a 30 s TimeSpan and 30000 ms for the client.
            // Identity query and reset are both requested.
            this.Connect(address, new TimeSpan(0, 0, timeOut), true, true);
        }

        public override void Disconnect()
        {
            // Disconnects the installed client; the client object stays in place until the next
            // Connect replaces it.
            if (this.m_VFN7018AClient != null)
            {
                this.m_VFN7018AClient.Disconnect();
            }
        }

        public bool ConnectToServer( string ipAddress )
        {            
            // Uses a 30 s timeout and waits 1 s before reading Connected, which becomes the
            // result. Exceptions from Connect propagate.
            this.Connect( ipAddress, 30 );
            Thread.Sleep( 1000 );
            return this.m_VFN7018AClient.Connected;
        }

        public void DisconnectFromServer( )
        {
            Disconnect();
        }

        public void SetConfiguration(DataRoleE dataRole, ConfigChannelE configChannel, TypeC.PdoPowerRoleE powerRole, bool typeCPdosEnabled)
        {
            // The data role and channel are stored as given. The power role is inverted to the
            // N7018A side, so a DUT consumer makes the N7018A a provider. This happens only when
            // typeCPdosEnabled is false; otherwise the role from the last SetPdoContractToDUT is
            // kept.
            this.m_DataRoleN7018A = dataRole;
            this.m_ConfigChannel = configChannel;
            if (!typeCPdosEnabled)
            {
                this.m_PowerRoleN7018A = powerRole == TypeC.PdoPowerRoleE.Consumer ? N7018A.PowerRoleE.Provider : N7018A.PowerRoleE.Consumer;
            }
            SetConnectionToDUT();
        }

        public void SetVbusFromPowerSupply()
        {
            // The active PDO is offered as a provider PDO whatever the configured power role, and
            // only then is the connection pushed.
            this.m_VFN7018AClient.PresentProviderPdo(this.m_ActivePdo);
            SetConnectionToDUT();
        }

        public void SetVbusFromSecondaryPort()
        {
            // Always throws, as this instrument offers no secondary VBUS source.
            throw new Exception("No Port2 available at N7018A!");
        }

        public void BreakCurrentConnection()
        {
            // Unlike BreakConnectionToDUT, this adds a 100 ms pause after the break.
            this.m_VFN7018AClient.BreakConnection();
            Thread.Sleep(100);
        }

        public void RestoreLastConnection()
        {
            // Waits 1 s before and 500 ms after pushing the stored settings, so callers block for
            // at least 1.5 s.
            Thread.Sleep(1000);
            this.SetConnectionToDUT();
            Thread.Sleep(500);
        }

        public bool IsVbusVoltageCorrect()
        {
            // The threshold comes from the active PDO's minimum voltage. Exactly 5 V uses 4.45 V,
            // and any other value uses 95 %, so 12 V gives 11.4 V and 20 V gives 19 V. The voltage
            // must then hold for 2 s.
            double voltageThreshold = Convert.ToDouble(this.m_ActivePdo.MinVoltage);
            if (voltageThreshold == 5)
                voltageThreshold = 4.45;
            else
                voltageThreshold *= 0.95;

            return IsBusVoltageOverThresholdForTime(voltageThreshold, TimeSpan.FromSeconds(2));
        }

        private bool IsBusVoltageOverThresholdForTime(double threshold, TimeSpan testDuration)
        {
            TimeSpan interval = TimeSpan.FromMilliseconds(100);

            // With 2 s and 100 ms, testCycles is 20. The result is true on the 22nd consecutive
            // reading at or above the threshold (count 21 > 20), after about 2.2 s of sleeps. The
            // first lower reading returns false at once, and a zero duration needs only two
            // readings.
            int testCycles = (int) Math.Round(testDuration.TotalMilliseconds / interval.TotalMilliseconds);
            int count = 0;

            while (this.GetVoltageAtVbus() >= threshold)
            {
                Thread.Sleep(interval);

                if (count > testCycles)
                {
                    return true;
                }

                ++count;
            }

            return false;
        }

        /// <summary>
        /// Default active PDO: fixed 5 V at 3 A, with a 3 A operating-current extension.
        /// SetPdoContractToDUT and PresentConfiguredPdo replace them.
        /// </summary>
        private N7018A.TypeCPdo m_ActivePdo          = new N7018A.TypeCPdo( 5, 5, 3, N7018A.SupplyType.Fixed );
        private N7018A.TypeCPdoExtension m_ActivePdoExtension = new N7018A.TypeCPdoExtension( 3, 3 );

        public override bool DoNotConnect
        {
            get { return base.DoNotConnect; }
            set
            {
                // Each assignment installs a fresh client. A simulator's recorded settings
                // therefore start over, and a new remoting client has no server until Connect.
                base.DoNotConnect = value;
                if (value == true)
                {
                    m_VFN7018AClient = new N7018A.VFN7018AOffline();
                }
                else
                {
                    m_VFN7018AClient = new N7018A.VFN7018AClient();
                }
            }
        }

        public List<TypeCPDO> GetPdoList()
        {
            List<TypeCPDO> result = new List<TypeCPDO>();

            // The orientation is settled and 500 ms allowed before the DUT's PDOs are read.
            EnsureConfigChannelOrientation();
            Thread.Sleep(500);

            // Consumer PDOs are read and added before provider PDOs. Entries without positive
            // voltages are dropped, and each remaining one is converted using its minimum voltage
            // and nominal current.
            List<N7018A.TypeCPdo> consumerPdos = this.OnlyValidPdoFromList(this.m_VFN7018AClient.ReadDutConsumerPdos());
            List<N7018A.TypeCPdo> providerPdos = this.OnlyValidPdoFromList(this.m_VFN7018AClient.ReadDutProviderPdos());

            foreach (N7018A.TypeCPdo pdo in consumerPdos)
            {
                result.Add(TypeC.TypeCPDO.Custom((double)pdo.MinVoltage, (double)pdo.Current, TypeC.PdoPowerRoleE.Consumer));
            }

            foreach (N7018A.TypeCPdo pdo in providerPdos)
            {
                result.Add(TypeC.TypeCPDO.Custom((double)pdo.MinVoltage, (double)pdo.Current, TypeC.PdoPowerRoleE.Provider));
            }

            return result;
        }

        public bool SetPdoContractToDUT(TypeC.TypeCPDO pdo)
        {
            // The N7018A takes the opposite roles of the PDO: a provider PDO with a DFP data role
            // makes the N7018A a consumer and UFP.
            this.m_PowerRoleN7018A = pdo.PowerRole == TypeC.PdoPowerRoleE.Provider ? N7018A.PowerRoleE.Consumer : N7018A.PowerRoleE.Provider;
            this.m_DataRoleN7018A  = pdo.DataRole  == TypeC.DataRoleE.DFP  ? TypeC.DataRoleE.UFP : TypeC.DataRoleE.DFP;
            // The connection is pushed before the new PDO is built and presented. Enum.Parse
            // throws ArgumentException when the supply type's name is not Fixed, Variable or
            // Battery.
            this.SetConnectionToDUT();
            // Voltage is used as both minimum and maximum; the supply type is mapped by name.
            this.m_ActivePdo = new N7018A.TypeCPdo((decimal) pdo.Voltage, (decimal) pdo.Voltage, (decimal) pdo.Current, (N7018A.SupplyType) Enum.Parse(typeof(N7018A.SupplyType), pdo.SupplyType.ToString()));
            return this.PresentConfiguredPdo();
        }

        private bool PresentConfiguredPdo()
        {
            // As consumer, the request carries an extension whose minimum and maximum operating
            // currents both equal the PDO current, with AskForMax false. As provider, the PDO is
            // offered alone. The controller's bool is returned.
            if (this.m_PowerRoleN7018A == N7018A.PowerRoleE.Consumer)
            {
                m_ActivePdoExtension = new N7018A.TypeCPdoExtension(m_ActivePdo.Current, m_ActivePdo.Current);
                return this.m_VFN7018AClient.PresentConsumerPdo(this.m_ActivePdo, this.m_ActivePdoExtension);
            }
            return this.m_VFN7018AClient.PresentProviderPdo(this.m_ActivePdo);
        }

        public void BreakConnectionToDUT()
        {
            // Breaks without the pause that BreakCurrentConnection adds.
            m_VFN7018AClient.BreakConnection();
        }

        public bool SetAltMode(TypeC.TypeCOperatingModeE altMode)
        {
            // The conversion is by numeric value, so TypeC operating mode values must line up with
            // Usb3_1 (0) through UsbSourceDemo (4).
            this.m_OperatingMode = (N7018A.OperatingModeE)altMode;
            SetConnectionToDUT();
            return (int)this.m_OperatingMode == (int)altMode;
        }

        public TypeC.TypeCOperatingModeE GetAltMode()
        {
            // Overwrites the stored mode with the controller's, so a later SetConnectionToDUT
            // keeps that mode.
            this.m_OperatingMode = this.m_VFN7018AClient.ConfiguredOperatingMode;
            return (TypeC.TypeCOperatingModeE)this.m_OperatingMode;
        }

        public void FlipSBU()
        {
            // Each call toggles the flag, so two calls restore the original SBU orientation.
            this.m_ReverseSBU = !this.m_ReverseSBU;
            // The SBU state is not among the settings SetConnectionToDUT compares, so the
            // connection is established here.
            m_VFN7018AClient.EstablishConnectionToDUT(this.m_ConfigChannel, this.m_PowerRoleN7018A, this.m_DataRoleN7018A, this.m_OperatingMode, this.m_ReverseSBU);
        }

        public TypeC.ConfigChannelE ConfigChannel
        {
            get { return m_ConfigChannel; }
            set
            {
                // Assigning pushes the connection at once, even for an unchanged value, which then
                // results in a reconnect.
                m_ConfigChannel = value;
                SetConnectionToDUT();
            }
        }

        public double GetVoltageAtVbus()
        {
            return this.m_VFN7018AClient.GetVoltageAtVbus();
        }

        public double GetVoltageAtPowerConnector()
        {
            return this.m_VFN7018AClient.GetVoltageAtPowerConnector();
        }

        public System.Version GetFirmwareVersion()
        {
            // Skips the client and reports 0.0.0 when DoNotConnect is set.
            if (this.DoNotConnect == true)
            {
                return new System.Version(0, 0, 0);
            }
            else
            {
                return (this.m_VFN7018AClient.GetFirmwareVersion());
            }
        }

        private void EnsureConfigChannelOrientation()
        {
            // Reconnects, adopts the controller's channel and pushes the settings. If the
            // controller then reports no CC connection, the other channel is tried once. Example:
            // on CC1 with no CC connection, the N7018A ends up set to CC2.
            this.m_VFN7018AClient.ReEstablishLastConnection();

            this.m_ConfigChannel = this.m_VFN7018AClient.ConfiguredConfigChannel;
            SetConnectionToDUT();

            if (!this.m_VFN7018AClient.ConfigChannelConnected)
            {
                this.m_ConfigChannel = this.m_ConfigChannel == TypeC.ConfigChannelE.CC1 ? TypeC.ConfigChannelE.CC2 : TypeC.ConfigChannelE.CC1;
                SetConnectionToDUT();
            }
        }

        private void SetConnectionToDUT()
        {
            // Reads four settings from the controller on every call; with the remoting client each
            // read is a remote call.
            TypeC.ConfigChannelE currentCC = this.m_VFN7018AClient.ConfiguredConfigChannel;
            N7018A.PowerRoleE currentPR = this.m_VFN7018AClient.ConfiguredPowerRole;
            TypeC.DataRoleE currentDR = this.m_VFN7018AClient.ConfiguredDataRole;
            N7018A.OperatingModeE currentOpMode = this.m_VFN7018AClient.ConfiguredOperatingMode;

            TypeC.ConfigChannelE newCC = this.m_ConfigChannel;

            // When nothing differs from the controller's settings, only a reconnect is sent.
            // m_ReverseSBU is not compared; FlipSBU establishes the connection itself.
            if (currentCC == newCC && currentPR == this.m_PowerRoleN7018A && currentDR == this.m_DataRoleN7018A && currentOpMode == this.m_OperatingMode)
            {
                m_VFN7018AClient.ReEstablishLastConnection();
            }
            else
            {
                // A full establish also carries the current SBU reversal flag.
                m_VFN7018AClient.EstablishConnectionToDUT(newCC, this.m_PowerRoleN7018A, this.m_DataRoleN7018A, this.m_OperatingMode, this.m_ReverseSBU);
            }
        }

        private TypeC.ConfigChannelE Int2ConfigChannelE(int cc)
        {
            // Any value above 1 maps to CC2; 1, 0 and negatives map to CC1.
            return cc > 1 ? TypeC.ConfigChannelE.CC2 : TypeC.ConfigChannelE.CC1;
        }

        private List<N7018A.TypeCPdo> OnlyValidPdoFromList(List<N7018A.TypeCPdo> pdoList)
        {
            List<N7018A.TypeCPdo> validPdoList = new List<N7018A.TypeCPdo>();

            foreach (N7018A.TypeCPdo pdo in pdoList)
            {
                // Keeps a PDO only when both its minimum and maximum voltages are above zero, in
                // input order. An empty input gives an empty list.
                if (pdo.MinVoltage > 0.0M && pdo.MaxVoltage > 0.0M)
                {
                    validPdoList.Add(pdo);
                }
            }

            return validPdoList;
        }
    }
}
