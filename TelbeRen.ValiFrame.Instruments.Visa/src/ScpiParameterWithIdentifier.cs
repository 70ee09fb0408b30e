/*
 * Fixes the first selector of a ScpiParameter to an identifier string given at construction, so
 * callers set and get the value without naming it each time. Every call forwards to the inner
 * parameter with the stored identifier in front. The inner parameter also checks the command
 * format and keeps the offline value.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class ScpiParameterWithIdentifier<TValue> : IInstrumentParameter<TValue>
    {
        private ScpiParameter<string, TValue> m_InnerScpiParameter = null;
        private string m_Identifier = null;

        public ScpiParameterWithIdentifier(VFVisaInstrument instrument, string identifier, string command, TValue offlineValue = default(TValue))
        {
            // With command ":VOLT", Set(v) sends ":VOLT" followed by the converted identifier and
            // v, comma-joined, and Get() queries ":VOLT?" with the identifier alone.
            m_InnerScpiParameter = new ScpiParameter<string, TValue>(instrument, command, offlineValue);
            m_Identifier = identifier;
        }

        public void Set(TValue value)
        {
            m_InnerScpiParameter.Set(m_Identifier, value);
        }

        public TValue Get()
        {
            return m_InnerScpiParameter.Get(m_Identifier);
        }
    }

    public class ScpiParameterWithIdentifier<TSelector, TValue> : IInstrumentParameter<TSelector, TValue>
    {
        private ScpiParameter<string, TSelector, TValue> m_InnerScpiParameter = null;
        private string m_Identifier = null;

        public ScpiParameterWithIdentifier(VFVisaInstrument instrument, string identifier, string command, TValue offlineValue = default(TValue))
        {
            // The identifier goes before the caller's selector, so Get(s) queries with the
            // identifier first and then s.
            m_InnerScpiParameter = new ScpiParameter<string, TSelector, TValue>(instrument, command, offlineValue);
            m_Identifier = identifier;
        }

        public void Set(TSelector selector, TValue value)
        {
            m_InnerScpiParameter.Set(m_Identifier, selector, value);
        }

        public TValue Get(TSelector selector)
        {
            return m_InnerScpiParameter.Get(m_Identifier, selector);
        }
    }
}
