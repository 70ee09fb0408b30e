/*
 * Formats double arrays as comma-joined invariant-culture numbers and reads them back through the
 * instrument's QueryDoubleArray.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System.Globalization;
    using System.Linq;

    public struct ScpiValueDoubleArray : IScpiValue<double[]>
    {
        public string ToScpiString(double[] value)
        {
            return value.ToScpiString();
        }

        public double[] FromInstrument(VFVisaInstrument instrument, string query)
        {
            return instrument.QueryDoubleArray(query, query);
        }
    }

    public static class ScpiValueDoubleArrayExtension
    {
        public static string ToScpiString(this double[] value)
        {
            // {1.5, 2} becomes "1.5,2". An empty array gives an empty string, and a null array
            // throws ArgumentNullException from Select.
            return string.Join(",", value.Select(x => x.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
