/*
 * Formats doubles for SCPI with the invariant culture and reads them through the instrument's
 * QueryDouble.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System.Globalization;

    public struct ScpiValueDouble : IScpiValue<double>
    {
        public string ToScpiString(double value)
        {
            return value.ToScpiString();
        }

        public double FromInstrument(VFVisaInstrument instrument, string query)
        {
            return instrument.QueryDouble(query, query);
        }
    }

    public static class ScpiValueDoubleExtension
    {
        public static string ToScpiString(this double value)
        {
            // The invariant culture keeps the decimal point a dot whatever the system locale, so
            // 1.5 is sent as "1.5", never "1,5".
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
