/*
 * Reads the minimum of a setting by appending MIN as the last query parameter, after any
 * selectors. Selectors are converted through ScpiValue.ToScpiString and comma-joined. The string
 * overload returns the offline value when the instrument is not connected and that value is not
 * null, and otherwise reads the reply through ScpiValue.FromInstrument. The Create overloads
 * capture the instrument, command and offline value in delegates that repeat this on every call.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Linq;

    public static class ScpiQueryMin
    {
        public static TValue Query<TValue>(VFVisaInstrument instrument, string command, string parameters = null, TValue offlineValue = default(TValue))
        {
            // While disconnected, a value type fallback such as 0.0 is returned, but a null
            // fallback lets the query reach the instrument.
            if (!instrument.Connected && (offlineValue != null)) return offlineValue;
            return ScpiValue.FromInstrument<TValue>(instrument, GetQuery(command, parameters));
        }

        private static string GetQuery(string command, string parameters)
        {
            // Empty parameters give "command? MIN"; otherwise MIN follows after a comma, so
            // ":VOLT" with a selector converted to "CH2" gives ":VOLT? CH2,MIN".
            return string.IsNullOrEmpty(parameters) ? $"{command}? MIN" : $"{command}? {parameters},MIN";
        }

        public static TValue Query<TValue>(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue), params object[] selectors)
        {
            var parameters = string.Join(",", selectors.Select(selector => (object)ScpiValue.ToScpiString((dynamic)selector)));
            return Query<TValue>(instrument, command, parameters, offlineValue);
        }

        public static Func<TValue> Create<TValue>(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue))
        {
            // With no selectors the joined parameter text is empty, which selects the bare
            // "command? MIN" form.
            return () => Query<TValue>(instrument, command, offlineValue);
        }

        public static Func<TSelector, TValue> Create<TSelector, TValue>(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue))
        {
            return (selector) => Query<TValue>(instrument, command, offlineValue, selector);
        }

        public static Func<TSelector1, TSelector2, TValue> Create<TSelector1, TSelector2, TValue>(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue))
        {
            return (selector1, selector2) => Query<TValue>(instrument, command, offlineValue, selector1, selector2);
        }

        public static Func<TSelector1, TSelector2, TSelector3, TValue> Create<TSelector1, TSelector2, TSelector3, TValue>(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue))
        {
            return (selector1, selector2, selector3) => Query<TValue>(instrument, command, offlineValue, selector1, selector2, selector3);
        }
    }
}
