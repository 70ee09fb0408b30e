/*
 * Wraps an integer unit code in a serializable class that compares by value, so a unit can be
 * checked against another unit or directly against one of the integer constants. An int converts
 * implicitly into a new instance. The equality operators, Equals and GetHashCode all work from
 * Value, which keeps hashing consistent with equality. A null instance equals only null and never
 * equals any integer.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable]
    public class UnitType
    {
        /// <summary>
        /// Assigned only in the constructor, and Value has no setter, so an instance's code never
        /// changes after creation.
        /// </summary>
        private Int32 m_unit;

        public const Int32 NoUnit = 0;
        public const Int32 Ratio = 1;
        public const Int32 Percentage = 2;
        public const Int32 Decibel = 3;
        public const Int32 Length = 4;
        public const Int32 Time = 5;
        public const Int32 Frequency = 6;
        public const Int32 PhaseNoise = 7;
        public const Int32 Voltage = 8;
        public const Int32 Current = 9;
        public const Int32 Resistance = 10;
        public const Int32 Power = 11;
        public const Int32 LogPower = 12;
        public const Int32 DataRate = 13;
        public const Int32 Temperature = 14;
        public const Int32 UnitInterval = 15;
        public const Int32 Angle = 16;
        public const Int32 BER = 17;
        public const Int32 TBit = 18;
        public const Int32 PartsPerMillion = 19;
        public const Int32 VoltSec = 20;
        public const Int32 SampleRate = 21;
        public const Int32 Points = 22;
        public const Int32 LogVoltageMilliVolt = 23;
        public const Int32 PartsPerMillionPerMicroSecond = 24;
        public const Int32 SymbolRate = 25;

        /// <summary>
        /// Any integer is accepted, including values outside the 0 to 25 constants.
        /// </summary>
        public UnitType(Int32 unit)
        {
            m_unit = unit;
        }

        public Int32 Value
        {
            get { return m_unit; }
            
        }

        /// <summary>
        /// For example, assigning UnitType.Voltage to a UnitType variable creates a new instance
        /// whose Value is 8.
        /// </summary>
        public static implicit operator UnitType(Int32 unit)
        {
            return new UnitType(unit);
        }

        public static bool operator ==(UnitType val1, UnitType val2)
        {
            // The casts to object make these null checks compare references instead of calling
            // this operator again.
            if (((object)val1 == null) || ((object)val2 == null))
                return (object)val1 == (object)val2;

            return val1.Value == val2.Value;
        }

        public static bool operator ==(UnitType val1, Int32 val2)
        {
            if ((object)val1 == null)
                return false;

            return val1.Value == val2;
        }

        public static bool operator ==(Int32 val1, UnitType val2)
        {
            if ((object)val2 == null)
                return false;

            return val1 == val2.Value;
        }

        public override bool Equals(object item)
        {
            if (item == null)
                return false;

            // Only an exact UnitType or a boxed Int32 can match; any other type, including a
            // subclass, returns false.
            if(item.GetType() == typeof(UnitType))
                return this == (UnitType)item;

            if (item.GetType() == typeof(Int32))
                return this == (Int32)item;
            
            return false;
        }

        public override int GetHashCode()
        {
            // Equal values give equal hashes, so Decibel hashes to 3.
            return Value;
        }

        /// <summary>
        /// Negates == so that the != operators follow the same null rules.
        /// </summary>
        public static bool operator !=(UnitType val1, UnitType val2)
        {
            return !(val1 == val2);
        }

        public static bool operator !=(UnitType val1, Int32 val2)
        {
            return !(val1 == val2);
        }

        public static bool operator !=(Int32 val1, UnitType val2)
        {
            return !(val1 == val2);
        }
    }
}
