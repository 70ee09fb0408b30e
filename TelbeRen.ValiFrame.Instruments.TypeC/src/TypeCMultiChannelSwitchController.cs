using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments.TypeC
{
    public interface ITypeCController
    {

        /// <summary>
        /// Configure the switches based on the roles as supplied.
        /// Some of the switches depend on which CC line that is mating
        /// </summary>
        /// <param name="dataRole"></param>
        /// <param name="configChannel"></param>
        /// <param name="powerRole"></param>
        void SetConfiguration(DataRoleE dataRole, ConfigChannelE configChannel, PdoPowerRoleE powerRole, bool typeCPdosEnabled);


        /// <summary>
        /// Enable the vbus connection and switch direction
        /// </summary>
        void SetVbusFromPowerSupply();

        /// <summary>
        /// Enable the vbus connection and switch direction
        /// </summary>
        void SetVbusFromSecondaryPort();


        /// <summary>
        /// Pairs with RestoreLastConnection, which reconnects the configuration in place before the
        /// break.
        /// </summary>
        void BreakCurrentConnection();

        void RestoreLastConnection();

        bool IsVbusVoltageCorrect();

    }

    public interface ITypeCPdoController
    {
        double GetVoltageAtVbus();
        double GetVoltageAtPowerConnector();
        List<TypeCPDO> GetPdoList();
        /// <summary>
        /// Returns whether the contract with the device under test was accepted.
        /// </summary>
        bool SetPdoContractToDUT(TypeCPDO pdo);
        void BreakConnectionToDUT();
        bool SetAltMode(TypeCOperatingModeE altMode);
        TypeCOperatingModeE GetAltMode();
        void FlipSBU();

        /// <summary>
        /// Which CC line is mating; switch settings and SBU routing depend on this orientation.
        /// </summary>
        ConfigChannelE ConfigChannel { get; set; }
    }

    public enum TypeCOperatingModeE
    {

        Usb3_1,
        DisplayPort4Lane,
        DisplayPort2x2,
        Thunderbolt,
        UsbSourceDemo
    }

}
