/*
 * Pins the selector of a ScpiParameterWithRange to an identifier given at construction, so the
 * value, minimum and maximum are all read and written for that one identifier. Each method
 * forwards to the inner parameter, which checks the command format and holds the three offline
 * fallbacks.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class ScpiParameterWithRangeAndIdentifier<TValue> : IInstrumentParameterWithRange<TValue>
    {
        private ScpiParameterWithRange<string, TValue> m_InnerScpiParameter = null;
        private string m_Identifier = null;

        public ScpiParameterWithRangeAndIdentifier(VFVisaInstrument instrument, string identifier, string command, TValue offlineValue = default(TValue), TValue offlineMinValue = default(TValue), TValue offlineMaxValue = default(TValue))
        {
            m_InnerScpiParameter = new ScpiParameterWithRange<string, TValue>(instrument, command, offlineValue, offlineMinValue, offlineMaxValue);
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

        public TValue GetMin()
        {
            // With an identifier converted to "CH1" and command ":VOLT", this queries ":VOLT?
            // CH1,MIN".
            return m_InnerScpiParameter.GetMin(m_Identifier);
        }

        public TValue GetMax()
        {
            return m_InnerScpiParameter.GetMax(m_Identifier);
        }
    }
}
