/*
 * Describes one USB Type-C power profile: a voltage, a current and a power role, each number held
 * as a VFValue. New instances come through the static factories or the parameterless constructor,
 * and all of these go through one private constructor. That constructor sets the supply type to
 * Fixed and gives the voltage and the max voltage the same value. Afterwards only CurrentReal and
 * IsSupportedByPowerSupply can be changed.
 */
using TelbeRen.ValiFrame.Base;
using System;

namespace TelbeRen.ValiFrame.Instruments.TypeC
{

    /// <summary>
    /// This is the power profile according to the USB 
    /// Type C and PD specifications
    /// </summary>
    public class TypeCPDO
    {
        private PdoPowerRoleE m_PowerRole;
        private DataRoleE m_DataRole;
        private PdoSupplyTypeE m_SupplyType;
        private VFValue m_Voltage = new VFValue(0, UnitType.Voltage);
        private VFValue m_MaxVoltage = new VFValue(0, UnitType.Voltage);
        private VFValue m_Current = new VFValue(0, UnitType.Current);
        /// <summary>
        /// The constructor never sets this, so CurrentReal reads 0 until a caller assigns it.
        /// </summary>
        private VFValue m_CurrentReal = new VFValue(0, UnitType.Current);



        #region Static spec constructors

        /// <summary>
        /// Each supported mode maps to a 5 V factory profile; for example, USB_C_3_0 with Provider
        /// gives 5 V and 3 A. Undefined and USB_PD throw NotSupportedException, because a PD
        /// profile needs an explicit voltage and current through UsbPowerDelivery.
        /// </summary>
        public static TypeCPDO SpecPdo(PdoModeOfOperationE mode, PdoPowerRoleE role)
        {
            switch (mode)
            {
                case PdoModeOfOperationE.USB2_0:
                    return Usb2(role);

                case PdoModeOfOperationE.USB3_1:
                    return Usb31(role);

                // BC 1.2 and Type-C 1.5 A give identical profiles (5 V, 1.5 A), so the mode cannot
                // be recovered from the resulting object.
                case PdoModeOfOperationE.USB_BC_1_2:
                    return UsbBatteryCharger12(role);

                case PdoModeOfOperationE.USB_C_1_5:
                    return UsbTypeC_1500mA(role);

                case PdoModeOfOperationE.USB_C_3_0:
                    return UsbTypeC_3000mA(role);

                default:
                    throw new NotSupportedException();
            }
        }

        public static TypeCPDO Usb2(PdoPowerRoleE role)
        {
            return new TypeCPDO(5, 0.5, role);
        }

        public static TypeCPDO Usb31(PdoPowerRoleE role)
        {
            return new TypeCPDO(5, 0.9, role);
        }

        public static TypeCPDO UsbBatteryCharger12(PdoPowerRoleE role)
        {
            return new TypeCPDO(5, 1.5, role);
        }

        public static TypeCPDO UsbTypeC_1500mA(PdoPowerRoleE role)
        {
            return new TypeCPDO(5, 1.5, role);
        }

        public static TypeCPDO UsbTypeC_3000mA(PdoPowerRoleE role)
        {
            return new TypeCPDO(5, 3, role);
        }

        public static TypeCPDO UsbPowerDelivery(double voltage, double current, PdoPowerRoleE role)
        {
            return new TypeCPDO(voltage, current, role);
        }

        public static TypeCPDO Custom(double voltage, double current, PdoPowerRoleE role)
        {
             return new TypeCPDO(voltage, current, role);
        }

        /// <summary>
        /// This is the only path that fills the voltage and current fields; the supply type is
        /// always Fixed whatever the caller asked for.
        /// </summary>
        private TypeCPDO(double voltage, double current, PdoPowerRoleE role)
        {
            m_Voltage.SetValueAndDefault(voltage);
            // Because both fields get the same number, MaxVoltage equals Voltage on every new
            // instance.
            m_MaxVoltage.SetValueAndDefault(voltage);

            m_Current.SetValueAndDefault(current);

            m_PowerRole = role;
            m_SupplyType = PdoSupplyTypeE.Fixed;
        }

        /// <summary>
        /// Gives a 0 V, 0 A Consumer profile for callers that need an empty instance.
        /// </summary>
        public TypeCPDO() : this(0,0,PdoPowerRoleE.Consumer)
        {
        }

        #endregion

        /// <summary>
        /// Specific voltage requested at the device or evaluation
        /// </summary>
        public double Voltage
        {
            get
            {
                return m_Voltage.Value;
            }
        }

        /// <summary>
        /// Max voltage measured at the device or evaluation module
        /// </summary>
        public double MaxVoltage
        {
            get
            {
                return m_MaxVoltage.Value;
            }
        }

        public double Current
        {
            get
            {
                return m_Current.Value;
            }
        }

        public double CurrentReal
        {
            get
            {
                return m_CurrentReal.Value;
            }
            // Only the current value is written here, not its default, unlike the constructor's
            // SetValueAndDefault calls.
            set
            {
                m_CurrentReal.Value = value;
            }
        }
        
        public PdoPowerRoleE PowerRole
        {
            get
            {
                return m_PowerRole;
            }
        }

        public DataRoleE DataRole
        {
            get
            {
                return m_DataRole;
            }
        }

        public PdoSupplyTypeE SupplyType
        {
            get
            {
                return m_SupplyType;
            }
        }

        public string FullName
        {
            get
            {
                // Built from the role name and the VFValue string forms, so the unit text comes
                // from StringValue.
                return m_PowerRole.ToString() + ": " + m_Voltage.StringValue + "/" + m_Current.StringValue;
            }
        }

        /// <summary>
        /// No constructor sets this, so it starts false until a caller marks the profile.
        /// </summary>
        public bool IsSupportedByPowerSupply { get; set; }
    }
}
