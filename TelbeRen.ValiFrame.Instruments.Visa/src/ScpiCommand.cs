/*
 * Sends SCPI commands to a VFVisaInstrument, either directly or through delegates built by Create.
 * Each Create overload checks the command format once, when the delegate is built, and captures
 * the instrument and command. Calling the delegate later passes its typed arguments to the params
 * overload of SendCommand, which converts them to text and appends them after a single space. The
 * SendCommand overloads do no format check of their own.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using System.Linq;

    public static class ScpiCommand
    {
        public static void SendCommand(VFVisaInstrument instrument, string command)
        {
            instrument.SendCommand(command);
        }

        public static void SendCommand(VFVisaInstrument instrument, string command, params object[] selectors)
        {
            // Each argument is cast to dynamic so the ScpiValue.ToScpiString overload is picked by
            // its runtime type, and the results are joined by a bare comma. Command ":SOUR:VOLT"
            // with arguments converted to "a" and "b" sends ":SOUR:VOLT a,b".
            var parameters = string.Join(",", selectors.Select(selector => (object)ScpiValue.ToScpiString((dynamic)selector)));
            SendCommand(instrument, command + " " + parameters);
        }

        public static Action Create(VFVisaInstrument instrument, string command)
        {
            // A malformed command throws here, when the delegate is created, rather than on its
            // first call.
            ScpiBase.CheckFormat(command);
            return () => SendCommand(instrument, command);
        }

        public static Action<TSelector> Create<TSelector>(VFVisaInstrument instrument, string command)
        {
            ScpiBase.CheckFormat(command);
            // The delegate's argument order is the order of the parameters in the sent line.
            return (selector) => SendCommand(instrument, command, selector);
        }

        public static Action<TSelector1, TSelector2> Create<TSelector1, TSelector2>(VFVisaInstrument instrument, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2) => SendCommand(instrument, command, selector1, selector2);
        }

        public static Action<TSelector1, TSelector2, TSelector3> Create<TSelector1, TSelector2, TSelector3>(VFVisaInstrument instrument, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2, selector3) => SendCommand(instrument, command, selector1, selector2, selector3);
        }

        public static Action<TSelector1, TSelector2, TSelector3, TSelector4> Create<TSelector1, TSelector2, TSelector3, TSelector4>(VFVisaInstrument instrument, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2, selector3, selector4) => SendCommand(instrument, command, selector1, selector2, selector3, selector4);
        }
    }
}
