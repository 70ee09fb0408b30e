/*
 * Byte parameter that prints as hex and parses text in three notations. FromString picks hex when
 * the text contains "0x" anywhere, else binary for "0b", else decimal. Each parser assigns Value
 * only on success and otherwise returns false, leaving Value unchanged.
 */
using System.Globalization;
using System.Linq;

namespace TelbeRen.ValiFrame.Base
{
    public class VFByte : VFParameter<byte>
    {
        private const string HexHeader = "0x";
        private const string BinHeader = "0b";
        private const int HeaderLength = 2;

        public VFByte(string name, byte value, string description = "")
            : base(name, value, description)
        {           
        }

        public VFByte(VFByte source) : this(source.Name, source.Value, source.Description)
        {
            // Default is copied separately because the chained constructor passes only name, value
            // and description.
            Default = source.Default;
        }

        public override string ToString()
        {
            // Always two upper-case digits, so 10 becomes "0x0A".
            return HexHeader + Value.ToString("X2");
        }

        public override bool FromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // Hex is tested before binary, so "0x0b" parses as hex 0B, which is 11.
            if (str.Contains(HexHeader))
            {
                return ParseHex(str);
            }
            if (str.Contains(BinHeader))
            {
                return ParseBin(str);
            }

            return ParseDecimal(str);
        }

        private bool ParseHex(string str)
        {
            string number;

            if (!RemoveHeader(str, out number))
            {
                return false;
            }

            byte hexValue = Value;
            // HexNumber covers up to FF, so "0x100" overflows and fails.
            if (byte.TryParse(number, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out hexValue))
            {
                Value = hexValue;
                return true;
            }

            return false;
        }

        private bool RemoveHeader(string str, out string number)
        {
            // Drops the first two characters whatever they are. "0x" alone leaves nothing and is
            // rejected.
            number = str.Substring(HeaderLength);
            return number.Length > 0;
        }

        private bool ParseBin(string str)
        {
            string bits;

            if (!RemoveHeader(str, out bits))
            {
                return false;
            }

            byte binValue = Value;
            if (TryParseBin(bits, out binValue))
            {
                Value = binValue;
                return true;
            }

            return false;
        }

        private bool TryParseBin(string bits, out byte value)
        {
            value = 0;

            // More than eight digits are rejected outright, even with leading zeros such as
            // "0b000000001".
            if (bits.Length > 8)
            {
                return false;
            }

            for (int index = 0; index < bits.Length; index++)
            {
                // Walks from the rightmost digit, which is bit 0. For "0b101", index 0 adds 1 and
                // index 2 adds 4, giving 5. Any character other than 0 or 1 fails.
                if (bits[bits.Length - 1 - index] != '0')
                {
                    if (bits[bits.Length - 1 - index] == '1')
                    {
                        value += (byte)(1 << index);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool ParseDecimal(string str)
        {
            byte decimalValue;
            // Text outside 0 to 255, such as "256", fails.
            if (byte
                .TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out decimalValue))
            {
                Value = decimalValue;
                return true;
            }

            return false;
        }
    }
}
