/*
 * Builds query delegates that always pass a fixed identifier as the first selector, ahead of the
 * caller's selectors. The command format is checked once, before the delegate is returned. Each
 * call then creates a fresh ScpiQuery delegate without an offline value and invokes it. While
 * disconnected, a value type result therefore comes back as default(TValue) and a reference type
 * is still queried.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using TelbeRen.ValiFrame.Base;

    public static class ScpiQueryWithIdentifier
    {
        public static Func<TValue> GetInstance<TValue>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            // Command ":MEAS" with an identifier converted to "x" queries ":MEAS? x".
            return () => ScpiQuery.Create<string, TValue>(instrument, command)(identifier);
        }

        public static Func<TSelector, TValue> GetInstance<TSelector, TValue>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            // The identifier precedes the caller's selector, as in ":MEAS? x,s".
            return (selector) => ScpiQuery.Create<string, TSelector, TValue>(instrument, command)(identifier, selector);
        }

        public static Func<TSelector1, TSelector2, TValue> GetInstance<TSelector1, TSelector2, TValue>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2) => ScpiQuery.Create<string, TSelector1, TSelector2, TValue>(instrument, command)(identifier, selector1, selector2);
        }
    }
}
