/*
 * Converts booleans to SCPI text and reads them back through the instrument's QueryBool.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public struct ScpiValueBool : IScpiValue<bool>
    {
        public string ToScpiString(bool value)
        {
            return value.ToScpiString();
        }

        public bool FromInstrument(VFVisaInstrument instrument, string query)
        {
            return instrument.QueryBool(query, query);
        }
    }

    public static class ScpiValueBoolExtension
    {
        public static string ToScpiString(this bool value)
        {
            // true becomes "1" and false becomes "0", whatever the culture.
            return value ? "1" : "0";
        }
    }
}
