/*
 * Describes a power supply offer as a voltage range, a current and a supply kind, with a separate
 * extension for minimum and maximum operating current and a flag for asking for the maximum;
 * properties have private setters and are assigned in the constructors.
 */
using System;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A
{
    public class TypeCPdoExtension
    {
        public decimal MinOperatingCurrent { get; private set; }
        public decimal MaxOperatingCurrent { get; private set; }
        public bool AskForMax { get; private set; }

        public TypeCPdoExtension(decimal minOperatingCurrent, decimal maxOperatingCurrent, bool askForMax = false)
        {
            MinOperatingCurrent = minOperatingCurrent;
            MaxOperatingCurrent = maxOperatingCurrent;
            AskForMax = askForMax;
        }
    }

    public class TypeCPdo
    {
        public enum SupplyType
        {
            Fixed,
            Variable,
            Battery,
        }

        public decimal MinVoltage { get; private set; }
        public decimal MaxVoltage { get; private set; }
        public decimal Current { get; private set; }
        public SupplyType Type { get; private set; }

        public TypeCPdo(decimal minVoltage, decimal maxVoltage, decimal current, SupplyType supplyType)
        {
            MinVoltage = minVoltage;
            MaxVoltage = maxVoltage;
            Current = current;
            Type = supplyType;
        }

        /// <summary>
        /// Compares only the voltage bounds with exact decimal equality and ignores current and
        /// type, so 5.0 to 5.0 matches 5 to 5 even at 3 A versus 1.5 A; a null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool MatchesVoltage(TypeCPdo other)
        {
            return MinVoltage == other.MinVoltage && MaxVoltage == other.MaxVoltage;
        }
    }
}
