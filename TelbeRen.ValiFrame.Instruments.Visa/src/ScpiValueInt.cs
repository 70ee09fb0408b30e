/*
 * Formats integers for SCPI with the invariant culture and reads them through the instrument's
 * QueryInt.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System.Globalization;

    public struct ScpiValueInt : IScpiValue<int>
    {
        public string ToScpiString(int value)
        {
            return value.ToScpiString();
        }

        public int FromInstrument(VFVisaInstrument instrument, string query)
        {
            return instrument.QueryInt(query, query);
        }
    }

    public static class ScpiValueIntExtension
    {
        public static string ToScpiString(this int value)
        {
            // The invariant culture keeps -5 as "-5" regardless of the system's number format
            // settings.
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
