using TelbeRen.ValiFrame.Instruments.TypeC;
using TelbeRen.ValiFrame.Logging;
using Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    /// <summary>
    /// Remote wrapper over a single TypeCTestController; callers reach it through .NET Remoting, so
    /// every call runs on this one instance and its controller.
    /// </summary>
    public class VFN7018AServer : MarshalByRefObject, IVFN7018A, IDisposable
    {
        /// <summary>
        /// Created once with the object and never reassigned, so the null check in Connected can
        /// never be true and every member uses the same controller.
        /// </summary>
        private readonly TypeCTestController m_N7018A_TCTC = new TypeCTestController();
        protected string m_Address;
        protected int m_timeOut;
        protected int m_TmdsFrameCount;

        /// <summary>
        /// Gets value indicating if the instrument connection is established
        /// </summary>
        public bool Connected
        {
            get { return m_N7018A_TCTC == null ? false : m_N7018A_TCTC.IsConnected(); }
        }

        /// <summary>
        /// Establishes the connection to the instrument
        /// Implementations of this method may throw proper
        /// exceptions if it does not succeed to connect.
        /// </summary>
        /// <param name="address">IP address or instrument bus address</param>
        /// <param name="timeOutMs">Timeout for all instrument operations</param>
        public void Connect(string address, int timeOutMs)
        {
            // Returns early when already connected, so a second call with a different address
            // keeps the old link and the old logged address.
            if (m_N7018A_TCTC.IsConnected())
                return;

            // The address and timeout are not passed to the controller, which opens its own USB
            // link. The address is kept only for log messages, and the timeout is not stored.
            if (!m_N7018A_TCTC.Connect())
                throw new Exception("Cannot connect to N7018A via USB port");

            // Set only after a successful connect, so on a failed connect the address from any
            // earlier connection is left in place.
            m_Address = address;
            VFLogger.Instance.Internal("N7018A ('" + ToString() + "') is now connected to '" + m_Address + "'");
        }
        static readonly object m_SerialPortLock = new object();

        /// <summary>
        /// Break existing connection to the instrument
        /// </summary>
        public void Disconnect()
        {
            // Disconnecting when not connected does nothing, so repeated calls are harmless.
            if (!Connected)
                return;

            m_N7018A_TCTC.Disconnect();

            VFLogger.Instance.Internal(m_Address + " is now disconnected");
        }

        public Version GetFirmwareVersion()
        {
            Version ret;

            // When not connected this returns 0.0.0 instead of throwing, so callers must treat
            // 0.0.0 as "unknown".
            if (!Connected)
                return new Version(0, 0, 0);

            // The value comes from the version of the assembly that defines TypeCTestController,
            // not from a query to the instrument, so it changes only when that assembly is
            // replaced.
            Assembly controllerAssembly = typeof(TypeCTestController).Assembly;
            ret = controllerAssembly.GetName().Version;

            VFLogger.Instance.Internal("FirmwareVersion: '" + ret.ToString() + "'");

            return ret;
        }

        /// <summary>
        /// Returns true if a Type C cable is detected connected to the instrument
        /// </summary>
        public bool ConfigChannelConnected
        {
            get { return m_N7018A_TCTC.ReadConfigChannelIsConnected(); }
        }

        /// <summary>
        /// The instrument type C port power role
        /// </summary>
        public PowerRoleE ConfiguredPowerRole
        {
            get { return ByName<PowerRoleE>(this.m_N7018A_TCTC.CurrentConnectionSettings.PowerRole); }
        }

        /// <summary>
        /// The instrument type C port configuration channel pin (CC1 or CC2)
        /// </summary>
        public TelbeRen.ValiFrame.Instruments.TypeC.ConfigChannelE ConfiguredConfigChannel
        {
            get { return ByName<TelbeRen.ValiFrame.Instruments.TypeC.ConfigChannelE>(this.m_N7018A_TCTC.CurrentConnectionSettings.ConfigChannel); }
        }

        /// <summary>
        /// The instrument type C port data role
        /// </summary>
        public TelbeRen.ValiFrame.Instruments.TypeC.DataRoleE ConfiguredDataRole
        {
            get { return ByName<TelbeRen.ValiFrame.Instruments.TypeC.DataRoleE>(this.m_N7018A_TCTC.CurrentConnectionSettings.DataRole); }
        }

        /// <summary>
        /// The instrument type C port operating mode
        /// </summary>
        public OperatingModeE ConfiguredOperatingMode
        {
            get { return ByName<OperatingModeE>(this.m_N7018A_TCTC.CurrentConnectionSettings.OperatingMode); }
        }

        /// <summary>
        /// The instrument type C driver
        /// </summary>
        public Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.N7018ADriver Driver
        {
            get { return this.m_N7018A_TCTC.Driver; }
        }

        /// <summary>
        /// Break the current Type C port connection
        /// </summary>
        public void BreakConnection()
        {
            this.m_N7018A_TCTC.BreakConnection();
        }

        /// <summary>
        /// Connects to the instrument (driver)
        /// </summary>
        /// <exception cref="DriverFailureException">Throws when the connection fails to be created.</exception>
        /// <returns>True if the connection is successful.</returns>
        public bool Connect()
        {
            return this.m_N7018A_TCTC.Connect();
        }

        /// <summary>
        /// Establishes a new connection to the DUT based on a set of parameters, using the instrument type C port 
        /// </summary>
        /// <param name="configChannel"></param>
        /// <param name="powerRole"></param>
        /// <param name="dataRole"></param>
        /// <param name="mode"></param>
        /// <param name="forceSbuLineReversal">Reverse MUX SBU routing for 4 lane use</param>
        public void EstablishConnectionToDUT(TelbeRen.ValiFrame.Instruments.TypeC.ConfigChannelE configChannel, PowerRoleE powerRole, TelbeRen.ValiFrame.Instruments.TypeC.DataRoleE dataRole, OperatingModeE mode, Boolean forceSbuLineReversal)
        {
            // Connects the controller first if needed. The Boolean result of Connect is ignored
            // here, so a failure shows up only if EstablishConnection itself fails.
            if (!this.m_N7018A_TCTC.IsConnected())
                this.m_N7018A_TCTC.Connect();
            // The half-second sleep after this call is part of the contract. Callers that measure
            // or read registers right after returning rely on the mux having settled.
            this.m_N7018A_TCTC.EstablishConnection(ByName<ConfigChannel>(configChannel), ByName<PowerRole>(powerRole), ByName<DataRole>(dataRole), ByName<OperatingMode>(mode), forceSbuLineReversal);
            //Wait for the mux to settle
            Thread.Sleep(500);
        }
        /// <summary>
        /// Unlocks data, DRP and DBM , selects USB3 Gen2x1 as the default data rate , US60 , normal load mode , 5V/500mA (Iburst_Tx =625mA) , switches PRBS switch to 0 , PPM =0 , Measure CC1/CC2 and selects the channel with CC
        /// </summary>
        public bool InitializeController()
        {
            return this.m_N7018A_TCTC.InitializeController();
        }

        /// <summary>
        /// Same check as the Connected property, exposed as a method for the interface.
        /// </summary>
        public bool IsConnected()
        {
            return this.m_N7018A_TCTC.IsConnected();
        }

        /// <summary>
        /// Returns the vbus voltage by measuring
        /// </summary>
        public double GetVoltageAtVbus()
        {
            // Goes to the driver directly without a connection check, so calling it while
            // disconnected fails in the driver.
            return this.m_N7018A_TCTC.Driver.ReadConvertedAdcValue(Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.N7018ADriver.AdcChannel.VoltageAtVbus);
        }

        /// <summary>
        /// Returns the power connector voltage by measuring
        /// </summary>
        public double GetVoltageAtPowerConnector()
        {
            return this.m_N7018A_TCTC.Driver.ReadConvertedAdcValue(Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.N7018ADriver.AdcChannel.VoltageAtPowerConnector);
        }

        /// <summary>
        /// Presents the specified PDO as a consumer in the instrument Type C PD messaging.
        /// </summary>
        /// <param name="pdo">The PDO to be presented.</param>
        /// <returns>True if the PDO was successfully sent and the message was successful, otherwise false.</returns>
        public bool PresentConsumerPdo(TypeCPdo pdo, TypeCPdoExtension pdoExt)
        {
            // Both arguments are copied field by field into the instrument types. A null pdo or
            // pdoExt throws NullReferenceException here, before anything is sent.
            var instrPdo = ConvertToKeysightPdo(pdo);
            var instrPdoExt = ConvertToKeysightPdoExt(pdoExt);
            var ret =  this.m_N7018A_TCTC.PresentConsumerPdo(instrPdo, instrPdoExt);
            return ret;
        }

        /// <summary>
        /// Presents the specified PDO as a provider in the instrument Type C PD messaging.
        /// </summary>
        /// <param name="pdo">The PDO to be presented.</param>
        /// <returns>True if the PDO was successfully sent and the message was successful, otherwise false.</returns>
        public bool PresentProviderPdo(TypeCPdo pdo)
        {
            var instrPdo = ConvertToKeysightPdo(pdo);
            return this.m_N7018A_TCTC.PresentProviderPdo(instrPdo);
        }

        /// <summary>
        /// Reads the Consumer PDOs of the DUT.
        /// </summary>
        /// <returns>The list of PDOs of the connected device.</returns>
        public List<TypeCPdo> ReadDutConsumerPdos()
        {
            var ret = new List<TypeCPdo>();

            // Each returned PDO is copied into the framework's TypeCPdo, so callers never hold
            // instrument types across the remoting boundary. An empty result gives an empty list.
            var consumerPdos = this.m_N7018A_TCTC.ReadDutConsumerPdos();

            foreach (var pdo in consumerPdos)
            {
                ret.Add(new TypeCPdo(pdo.MinVoltage, pdo.MaxVoltage, pdo.Current, ByName<SupplyType>(pdo.Type)));
            }

            return ret;
        }

        /// <summary>
        /// Reads the Provider PDOs of the DUT.
        /// </summary>
        /// <returns>The list of PDOs of the connected device.</returns>
        public List<TypeCPdo> ReadDutProviderPdos()
        {
            var ret = new List<TypeCPdo>();

            // The local is named consumerPdos, but it holds the provider PDOs read from the DUT.
            var consumerPdos = this.m_N7018A_TCTC.ReadDutProviderPdos();

            foreach (var pdo in consumerPdos)
            {
                ret.Add(new TypeCPdo(pdo.MinVoltage, pdo.MaxVoltage, pdo.Current, ByName<SupplyType>(pdo.Type)));
            }

            return ret;
        }

        /// <summary>
        /// Starts a new connection to the DUT reusing the last connection settings
        /// </summary>
        public void ReEstablishLastConnection()
        {
            this.m_N7018A_TCTC.ReEstablishLastConnection();
        }

        /// <summary>
        /// Reads the current content of the data status register.
        /// </summary>
        /// <returns>Data status register values</returns>
        public DataStatus ReadDataStatusRegister()
        {
            // Copies each status field into a new DataStatus so that only the framework type is
            // marshalled to the caller. A new field on the instrument side must be added here as
            // well.
            var dataStatus = this.m_N7018A_TCTC.ReadDataStatusRegister();

            return new DataStatus 
            { 
                ActiveCable = dataStatus.ActiveCable, 
                CapabilityMismatch = dataStatus.CapabilityMismatch, 
                DataConnection = dataStatus.DataConnection,
                DisplayPortConnection = dataStatus.DisplayPortConnection,
                Overcurrent = dataStatus.Overcurrent,
                ThunderboltConnection = dataStatus.ThunderboltConnection,
                Usb2Connection = dataStatus.Usb2Connection,
                Usb3Connection = dataStatus.Usb3Connection,
                Usb3ConnectionSpeed = ByName<Usb3Speed>(dataStatus.Usb3ConnectionSpeed),
                UsbDataRoleStatus = ByName<UsbDataRole>(dataStatus.UsbDataRoleStatus)
            };
        }

        /// <summary>
        /// Carries across only min and max voltage, current and type. Any other fields of the
        /// instrument PDO keep their constructor defaults.
        /// </summary>
        private Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdo ConvertToKeysightPdo(TypeCPdo pdo)
        {
            var ret = new Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdo(pdo.MinVoltage, pdo.MaxVoltage, pdo.Current, ByName<Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdo.SupplyType>(pdo.Type));
            return ret;
        }

        /// <summary>
        /// The instrument's enums are types apart from the framework's, so values are mapped by
        /// member name, not by position.
        /// </summary>
        private static T ByName<T>(Enum value)
        {
            return (T)Enum.Parse(typeof(T), value.ToString());
        }

        private Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdoExtension ConvertToKeysightPdoExt(TypeCPdoExtension pdoExt)
        {
            var ret = new Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdoExtension(pdoExt.MinOperatingCurrent, pdoExt.MaxOperatingCurrent, pdoExt.AskForMax);

            return ret;
        }

        #region IDisposable Support
        private bool m_IsDisposed = false;

        /// <summary>
        /// Disconnects through the driver rather than through the controller, and swallows every
        /// exception so that Dispose never throws, even when the link is already gone.
        /// </summary>
        virtual protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // There is no finalizer path: with disposing false nothing is released.
                    m_N7018A_TCTC.Driver.Disconnect();
                }
                catch { }
            }
        }

        public void Dispose()
        {
            // The flag makes Dispose idempotent. It is set after Dispose(true), which cannot throw
            // because its exceptions are swallowed.
            if (!m_IsDisposed)
            {
                Dispose(true);
                m_IsDisposed = true;
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
