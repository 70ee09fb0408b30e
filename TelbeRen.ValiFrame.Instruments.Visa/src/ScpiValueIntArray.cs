/*
 * Formats int arrays as comma-joined invariant numbers and parses comma-separated replies from the
 * instrument's string query.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Linq;

    public struct ScpiValueIntArray : IScpiValue<int[]>
    {
        public string ToScpiString(int[] value)
        {
            return value.ToScpiString();
        }

        public int[] FromInstrument(VFVisaInstrument instrument, string query)
        {
            // A reply of "1,2,3" yields {1, 2, 3}. An empty reply splits into one empty entry,
            // which int.Parse rejects with a FormatException.
            return instrument.QueryString(query).Split(',').Select(x => int.Parse(x)).ToArray();
        }
    }

    public static class ScpiValueIntArrayExtension
    {
        public static string ToScpiString(this int[] value)
        {
            return string.Join(",", value.Select(x => x.ToScpiString()));
        }
    }
}
