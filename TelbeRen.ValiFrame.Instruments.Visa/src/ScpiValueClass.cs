/*
 * Adapts any type that formats and reads itself: formatting defers to the value's own
 * ToScpiString, and reading creates a default TValue and calls its FromInstrument.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public struct ScpiValueClass<TValue> : IScpiValue<TValue>
       where TValue : IScpiValue<TValue>, new()
    {
        public string ToScpiString(TValue value)
        {
            return value.ToScpiString(value);
        }

        public TValue FromInstrument(VFVisaInstrument instrument, string query)
        {
            return new TValue().FromInstrument(instrument, query);
        }
    }
}
