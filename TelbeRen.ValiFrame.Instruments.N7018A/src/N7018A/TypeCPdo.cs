using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    /// <summary>
    /// Immutable power data object; a fixed supply uses the same value for MinVoltage and
    /// MaxVoltage.
    /// </summary>
    [Serializable]
    public class TypeCPdo
    {
        private decimal m_Current;
        private decimal m_MaxVoltage;
        private decimal m_MinVoltage;
        private SupplyType m_Type;

        /// <summary>
        /// Note the argument order: minimum voltage first, then maximum, then current.
        /// </summary>
        public TypeCPdo(decimal minVoltage, decimal maxVoltage, decimal current, SupplyType supplyType)
        {
            m_Current = current;
            m_MaxVoltage = maxVoltage;
            m_MinVoltage = minVoltage;
            m_Type = supplyType;
        }

        /// <summary>
        /// PDO nominal current in A.
        /// </summary>
        public decimal Current
        {
            get { return m_Current; }
        }

        /// <summary>
        /// PDO maximum Voltage in Volts.
        /// </summary>
        public decimal MaxVoltage
        {
            get { return m_MaxVoltage; }
        }

        /// <summary>
        /// PDO minimum Voltage in Volts.
        /// </summary>
        public decimal MinVoltage
        {
            get { return m_MinVoltage; }
        }

        /// <summary>
        /// PDO supply type.
        /// </summary>
        public SupplyType Type
        {
            get { return m_Type; }
        }
    }
}
