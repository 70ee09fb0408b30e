/*
 * Contract for an N7018A Type-C controller. VFN7018AClient implements it by forwarding to a remote
 * server, and VFN7018AOffline implements it in memory; VFN7018A holds one of them.
 * Connect(address, timeout), Disconnect and Connected manage the link to that controller. The
 * Configured* properties, EstablishConnectionToDUT, ReEstablishLastConnection and BreakConnection
 * manage the connection to the device under test. The PDO methods offer power contracts to the
 * device or read its PDOs.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    public interface IVFN7018A
    {
        /// <summary>
        /// Set by Connect(address, timeout). It is separate from IsConnected and the parameterless
        /// Connect, which the simulator answers with false even while this is true.
        /// </summary>
        bool Connected { get; }

        void                               Connect( string address, int timeOutMs );
        void                               Disconnect();
        Version                             GetFirmwareVersion();
        double                             GetVoltageAtVbus();
        double                             GetVoltageAtPowerConnector();

        bool                               ConfigChannelConnected { get; }
        /// <summary>
        /// Report the settings the controller last applied. VFN7018A compares them with its own
        /// fields to choose between a reconnect and a full EstablishConnectionToDUT.
        /// </summary>
        PowerRoleE                         ConfiguredPowerRole { get; }
        TypeC.ConfigChannelE               ConfiguredConfigChannel { get; }
        TypeC.DataRoleE                    ConfiguredDataRole { get; }
        OperatingModeE                     ConfiguredOperatingMode { get; }

        void                               BreakConnection();
        bool                               Connect();
        void                               EstablishConnectionToDUT(TypeC.ConfigChannelE configChannel, PowerRoleE powerRole, TypeC.DataRoleE dataRole, OperatingModeE mode, bool ForceSBU);
        bool                               InitializeController();
        bool                               IsConnected();

        /// <summary>
        /// A consumer request also carries operating currents in the extension, while a provider
        /// PDO is offered alone.
        /// </summary>
        bool                               PresentConsumerPdo( TypeCPdo pdo, TypeCPdoExtension pdoExt );
        bool                               PresentProviderPdo( TypeCPdo pdo );
        List<TypeCPdo>                     ReadDutConsumerPdos();
        List<TypeCPdo>                     ReadDutProviderPdos();
        void                               ReEstablishLastConnection();

        DataStatus ReadDataStatusRegister();
        
    }
}
