using System;
using TelbeRen.ValiFrame.Instruments.TypeC;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Type-C controller that forwards role, channel and Vbus commands to a remote client and
    /// remembers the last data role and channel so a connection can be broken and restored.
    /// </summary>
    public class VFN7016A : VFBaseInstrument, ITypeCController
    {
        public const string DeviceName = "Keysight N7016A";

        IVFN7016AClient m_Client;
        DataRoleE m_LastDataRole;
        ConfigChannelE m_LastConfigChannel;

        public VFN7016A(bool offline)
            : base(DeviceName)
        {
            if (offline)
            {
                m_Client = new OfflineClient();
            }
            else
            {
                m_Client = new VFN7016AClient();
            }
        }

        public override string Model => "N7016A";

        public override bool Connected => m_Client.Connected;

        /// <summary>
        /// A new network client replaces the current one on every call, except a client chosen
        /// for offline mode in the constructor, which is kept while the instrument is offline. The base connect always receives false for
        /// performReset.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            if (!DoNotConnect || !(m_Client is OfflineClient))
                m_Client = new VFN7016AClient();
            m_Client.ConnectToServer(address);
            base.Connect(address, timeOut, queryIdentity, false);
        }

        public override void Disconnect()
        {
            m_Client.DisconnectFromServer();
        }

        private enum PortTypeE
        {
            DFP=0,
            UFP=1
        }

        /// <summary>
        /// Configures the role and configuration channel for the currently controlled device.
        /// </summary>
        /// <param name="dataRole">Data Role (DFP/UFP)</param>
        /// <param name="configChannel">Config Channel (CC1/CC2)</param>
        /// <param name="powerRole">Pdo Power Role (optional, not used by this device)</param>
        /// <param name="typeCPdosEnabled">Wether Type-C PDO should be enabled (true) or disabled (false). (optional, not used by this device)</param>
        public void SetConfiguration(DataRoleE dataRole, ConfigChannelE configChannel, PdoPowerRoleE powerRole=PdoPowerRoleE.UnKnown, bool typeCPdosEnabled=false)
        {
            // Any value other than CC1 maps to channel 2.
            int cc = configChannel == ConfigChannelE.CC1 ? 1 : 2;
            if (dataRole == DataRoleE.DFP)
                m_Client.SetDownstreamFacingPort(cc);
            else
                m_Client.SetUpstreamFacingPort(cc);

            LogOperation(dataRole + " configuration on " + configChannel);

            // The role and channel are recorded only after the client call returns, so a call that
            // throws leaves the previous values in place.
            m_LastDataRole = dataRole;
            m_LastConfigChannel = configChannel;
        }

        /// <summary>
        /// Configures the emulator to drive Vbus from the power supply
        /// </summary>
        public void SetVbusFromPowerSupply()
        {
            m_Client.SetVbusFromPowerSupply();
            LogOperation("Vbus from power supply");
        }


        /// <summary>
        /// Configures the emulator to source Vbus from port #2
        /// </summary>
        public void SetVbusFromSecondaryPort()
        {
            m_Client.SetVbusFromPort2();
            LogOperation("Vbus from port #2");
        }

        /// <summary>
        /// Brakes the current connection by switching to the other channel
        /// </summary>
        public void BreakCurrentConnection()
        {
            // Breaking applies the opposite channel through SetConfiguration, which overwrites the
            // stored channel. The saved value is written back so that RestoreLastConnection
            // returns to the original channel. Example: last CC1, the break sets CC2, and the
            // stored channel stays CC1.
            ConfigChannelE savedChannel = m_LastConfigChannel;
            SetConfiguration(m_LastDataRole,GetInvertedChannel());
            m_LastConfigChannel = savedChannel;
        }

        /// <summary>
        /// Restores last connection made by SetConfiguration
        /// </summary>
        public void RestoreLastConnection()
        {
            // Before any SetConfiguration call, this uses the enum defaults for role and channel.
            SetConfiguration(m_LastDataRole, m_LastConfigChannel);
        }

        /// <summary>
        /// The N7016A only switches VBUS and cannot measure it, so there is no voltage to reject.
        /// </summary>
        public bool IsVbusVoltageCorrect() => true;

        /// <summary>
        /// Logs operations to VFLogger
        /// </summary>
        /// <param name="message">Message to log</param>
        static void LogOperation(string message)
        {
            VFLogger.Instance.Progress("N7016A: " + message);
        }
       
        /// <summary>
        /// Any channel other than CC1 inverts to CC1.
        /// </summary>
        ConfigChannelE GetInvertedChannel()
        {
            return m_LastConfigChannel == ConfigChannelE.CC1 ? ConfigChannelE.CC2 : ConfigChannelE.CC1;
        }
    }
}
