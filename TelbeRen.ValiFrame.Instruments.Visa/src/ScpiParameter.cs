/*
 * Models an instrument setting as a paired SCPI query and command built from one mnemonic, with
 * zero, one or two selectors that pick which instance of the setting is meant. Each constructor
 * validates the mnemonic through ScpiBase, then builds a query delegate through ScpiQuery.Create
 * and a command delegate through ScpiCommand.Create. Get and Set only forward to these delegates.
 * The offline value given at construction is what Get returns while the instrument is not
 * connected, as decided inside ScpiQuery.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using TelbeRen.ValiFrame.Base;

    public class ScpiParameter<TValue> : ScpiBase, IInstrumentParameter<TValue>
    {
        private Func<TValue> m_Query = null;
        private Action<TValue> m_Command = null;

        public ScpiParameter(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue)) :
            base(instrument, command)
        {
            m_Query = ScpiQuery.Create(instrument, command, offlineValue);
            // The value is the command's only argument, so Set(v) sends the mnemonic followed by
            // the converted v.
            m_Command = ScpiCommand.Create<TValue>(instrument, command);
        }

        public void Set(TValue value)
        {
            m_Command(value);
        }

        public TValue Get()
        {
            return m_Query();
        }
    }

    public class ScpiParameter<TSelector, TValue> : ScpiBase, IInstrumentParameter<TSelector, TValue>
    {
        private Func<TSelector, TValue> m_Query = null;
        private Action<TSelector, TValue> m_Command = null;

        public ScpiParameter(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue)) :
            base(instrument, command)
        {
            m_Query = ScpiQuery.Create<TSelector, TValue>(instrument, command, offlineValue);
            // The command delegate takes the selector before the value, so Set(s, v) sends
            // "command s,v" while Get(s) sends "command? s", with both parts converted to SCPI
            // text.
            m_Command = ScpiCommand.Create<TSelector, TValue>(instrument, command);
        }

        public void Set(TSelector selector, TValue value)
        {
            m_Command(selector, value);
        }

        public TValue Get(TSelector selector)
        {
            return m_Query(selector);
        }
    }

    public class ScpiParameter<TSelector1, TSelector2, TValue> : ScpiBase, IInstrumentParameter<TSelector1, TSelector2, TValue>
    {
        private Func<TSelector1, TSelector2, TValue> m_Query = null;
        private Action<TSelector1, TSelector2, TValue> m_Command = null;

        public ScpiParameter(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue)) :
            base(instrument, command)
        {
            m_Query = ScpiQuery.Create<TSelector1, TSelector2, TValue>(instrument, command, offlineValue);
            // The same ordering holds with two selectors: Set(a, b, v) sends "command a,b,v" and
            // Get(a, b) sends "command? a,b".
            m_Command = ScpiCommand.Create<TSelector1, TSelector2, TValue>(instrument, command);
        }

        public void Set(TSelector1 selector1, TSelector2 selector2, TValue value)
        {
            m_Command(selector1, selector2, value);
        }

        public TValue Get(TSelector1 selector1, TSelector2 selector2)
        {
            return m_Query(selector1, selector2);
        }
    }
}
