/*
 * Extends ScpiParameter with minimum and maximum queries for the same mnemonic. These are sent by
 * ScpiQueryMin and ScpiQueryMax with MIN or MAX as the last parameter. The value, the minimum and
 * the maximum each have their own offline fallback, which is returned when the instrument is not
 * connected at the time of the call. Set and Get come unchanged from the base class.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;

    public class ScpiParameterWithRange<TValue> : ScpiParameter<TValue>, IInstrumentParameterWithRange<TValue>
    {
        private Func<TValue> m_MinQuery = null;
        private Func<TValue> m_MaxQuery = null;

        public ScpiParameterWithRange(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue), TValue offlineMinValue = default(TValue), TValue offlineMaxValue = default(TValue)) :
            base(instrument, command, offlineValue)
        {
            // For ":VOLT" these delegates query ":VOLT? MIN" and ":VOLT? MAX". While disconnected,
            // a double parameter built without offline limits reports 0 for both, because
            // default(double) is not null.
            m_MinQuery = ScpiQueryMin.Create(instrument, command, offlineMinValue);
            m_MaxQuery = ScpiQueryMax.Create(instrument, command, offlineMaxValue);
        }

        public TValue GetMin()
        {
            return m_MinQuery();
        }

        public TValue GetMax()
        {
            return m_MaxQuery();
        }
    }

    public class ScpiParameterWithRange<TSelector, TValue> : ScpiParameter<TSelector, TValue>, IInstrumentParameterWithRange<TSelector, TValue>
    {
        private Func<TSelector, TValue> m_MinQuery = null;
        private Func<TSelector, TValue> m_MaxQuery = null;

        public ScpiParameterWithRange(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue), TValue offlineMinValue = default(TValue), TValue offlineMaxValue = default(TValue)) :
            base(instrument, command, offlineValue)
        {
            // With a selector converted to "CH1", the limits are queried as ":VOLT? CH1,MIN" and
            // ":VOLT? CH1,MAX".
            m_MinQuery = ScpiQueryMin.Create<TSelector, TValue>(instrument, command, offlineMinValue);
            m_MaxQuery = ScpiQueryMax.Create<TSelector, TValue>(instrument, command, offlineMaxValue);
        }

        public TValue GetMin(TSelector selector)
        {
            return m_MinQuery(selector);
        }

        public TValue GetMax(TSelector selector)
        {
            return m_MaxQuery(selector);
        }
    }
}
