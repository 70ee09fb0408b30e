using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// The 8b/10b code (Widmer-Franaszek, as in IEEE 802.3 clause 36). Code groups are written
    /// as text "abcdeifghj" in sending order, e.g. K28.5 is "0011111010" at negative running
    /// disparity and "1100000101" at positive. Symbols are named "Dx.y" or "Kx.y" (x = the low 5
    /// bits EDCBA, y = the high 3 bits HGF of the byte); a plain hex byte ("B5", "0xB5") is the
    /// data symbol of that value. A running disparity above 0 counts as positive, 0 or less as
    /// negative, so a sum of GetDisparity values started at 0 tracks it.
    /// </summary>
    public static class CodingTable8b10b
    {
        /// <summary>
        /// Which control symbols GetSymbol names. MipiMPhyCode: the twelve of the standard table
        /// (K28.0 to K28.7, K23.7, K27.7, K29.7, K30.7), named "Kx.y".
        /// </summary>
        public enum KCodeType
        {
            MipiMPhyCode
        }

        // abcdei of D.x at negative running disparity, index x.
        private static readonly string[] s_6b =
        {
            "100111", "011101", "101101", "110001", "110101", "101001", "011001", "111000",
            "111001", "100101", "010101", "110100", "001101", "101100", "011100", "010111",
            "011011", "100011", "010011", "110010", "001011", "101010", "011010", "111010",
            "110011", "100110", "010110", "110110", "001110", "101110", "011110", "101011"
        };
        private const string K28_6b = "001111";

        // fghj of D.x.y and K.x.y at negative running disparity (after the 6b block), index y.
        // D.x.7 is the primary form P7; the alternate A7 is "0111".
        private static readonly string[] s_4bData = { "1011", "1001", "0101", "1100", "1101", "1010", "0110", "1110" };
        private static readonly string[] s_4bControl = { "1011", "0110", "1010", "1100", "1101", "0101", "1001", "0111" };

        private static readonly Dictionary<string, string> s_Symbols = new Dictionary<string, string>();
        private static readonly Dictionary<string, int> s_6bValues = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> s_4bDataValues = new Dictionary<string, int>();

        static CodingTable8b10b()
        {
            for (int value = 0; value < 256; value++)
            {
                foreach (bool positive in new[] { false, true })
                {
                    bool k = IsControl(value);
                    string code = Encode(value, false, positive);
                    s_Symbols[code] = Name(value, false);
                    s_6bValues[code.Substring(0, 6)] = value & 0x1F;
                    s_4bDataValues[code.Substring(6)] = value >> 5;
                    if (k)
                    {
                        code = Encode(value, true, positive);
                        s_Symbols[code] = Name(value, true);
                    }
                }
            }
        }

        private static bool IsControl(int value)
        {
            int x = value & 0x1F;
            return x == 28 || (value >> 5 == 7 && (x == 23 || x == 27 || x == 29 || x == 30));
        }

        private static string Name(int value, bool control)
        {
            return (control ? "K" : "D") + (value & 0x1F) + "." + (value >> 5);
        }

        private static string Complement(string bits)
        {
            char[] c = bits.ToCharArray();
            for (int i = 0; i < c.Length; i++)
                c[i] = c[i] == '1' ? '0' : '1';
            return new string(c);
        }

        private static string Encode(int value, bool control, bool positive)
        {
            int x = value & 0x1F;
            int y = value >> 5;
            string six = control && x == 28 ? K28_6b : s_6b[x];
            int sixDisparity = GetDisparity(six);
            // At positive disparity an unbalanced block is sent complemented; D.7 alternates too.
            if (positive && (sixDisparity != 0 || (x == 7 && !control)))
                six = Complement(six);
            if (sixDisparity != 0)
                positive = !positive;

            string four;
            if (control)
            {
                four = positive ? Complement(s_4bControl[y]) : s_4bControl[y];
            }
            else if (y == 7 && (!positive && (x == 17 || x == 18 || x == 20) || positive && (x == 11 || x == 13 || x == 14)))
            {
                // A7 avoids a run of five equal bits after e and i.
                four = positive ? "1000" : "0111";
            }
            else
            {
                four = s_4bData[y];
                if (positive && (GetDisparity(four) != 0 || y == 3))
                    four = Complement(four);
            }
            return six + four;
        }

        /// <summary>
        /// Ones minus zeros of the code group: 0 or +2/-2 for a valid one.
        /// </summary>
        public static int GetDisparity(string bits)
        {
            int disparity = 0;
            foreach (char c in bits)
                disparity += c == '1' ? 1 : -1;
            return disparity;
        }

        /// <summary>
        /// The code group of the symbol at the given running disparity, which is then advanced by
        /// the disparity of the code group. "" for an unknown symbol (disparity unchanged).
        /// </summary>
        public static string Get10bBinary(string symbol, ref int disparity)
        {
            symbol = symbol.Trim();
            int value;
            bool control = false;
            Match m = Regex.Match(symbol, @"^([DdKk])\.?(\d{1,2})\.(\d)$");
            if (m.Success)
            {
                int x = int.Parse(m.Groups[2].Value);
                int y = int.Parse(m.Groups[3].Value);
                if (x > 31 || y > 7)
                    return "";
                value = y << 5 | x;
                control = char.ToUpper(m.Groups[1].Value[0]) == 'K';
                if (control && !IsControl(value))
                    return "";
            }
            else
            {
                m = Regex.Match(symbol, @"^(0[xX])?([0-9A-Fa-f]{1,2})$");
                if (!m.Success)
                    return "";
                value = int.Parse(m.Groups[2].Value, NumberStyles.HexNumber);
            }
            string code = Encode(value, control, disparity > 0);
            disparity += GetDisparity(code);
            return code;
        }

        /// <summary>
        /// The name of a 10-bit code group, e.g. "D21.5". For a code group that is not in the
        /// table "" is returned; with unknownToXXX the 6b and 4b parts are decoded on their own
        /// and a part that is no valid sub-block is shown as "XXX" (e.g. "D21.XXX"), and "" only
        /// when neither part is valid. A K28 6b part is followed by a valid 4b part only in a
        /// code group of the table, so it gives "K28.XXX".
        /// </summary>
        public static string GetSymbol(string bits, KCodeType kCodeType, bool unknownToXXX)
        {
            string name;
            if (s_Symbols.TryGetValue(bits, out name))
                return name;
            if (!unknownToXXX || bits.Length != 10)
                return "";

            string six = bits.Substring(0, 6);
            bool k28 = six == K28_6b || six == Complement(K28_6b);
            int x, y;
            string xText = k28 ? "28" : s_6bValues.TryGetValue(six, out x) ? x.ToString() : null;
            string yText = !k28 && s_4bDataValues.TryGetValue(bits.Substring(6), out y) ? y.ToString() : null;
            if (xText == null && yText == null)
                return "";
            return (k28 ? "K" : "D") + (xText ?? "XXX") + "." + (yText ?? "XXX");
        }
    }
}
