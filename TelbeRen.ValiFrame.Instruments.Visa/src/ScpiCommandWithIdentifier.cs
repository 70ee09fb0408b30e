/*
 * Builds command delegates that always send a fixed identifier as the first parameter, ahead of
 * the arguments the delegate is called with. The command format is checked once when the delegate
 * is built. Each call goes through the params overload of ScpiCommand.SendCommand, so the
 * identifier and the arguments are converted and comma-joined the same way as plain command
 * arguments.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;
    using TelbeRen.ValiFrame.Base;

    public static class ScpiCommandWithIdentifier
    {
        public static Action GetInstance(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            // Even with no further arguments the identifier goes through the params overload, so
            // ":OUTP" with an identifier converted to "x" sends ":OUTP x".
            return () => ScpiCommand.SendCommand(instrument, command, identifier);
        }

        public static Action<TSelector> GetInstance<TSelector>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            // The identifier comes before the selector: a selector converted to "s" gives "command
            // x,s".
            return (selector) => ScpiCommand.SendCommand(instrument, command, identifier, selector);
        }

        public static Action<TSelector1, TSelector2> GetInstance<TSelector1, TSelector2>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2) => ScpiCommand.SendCommand(instrument, command, identifier, selector1, selector2);
        }

        public static Action<TSelector1, TSelector2, TSelector3> GetInstance<TSelector1, TSelector2, TSelector3>(VFVisaInstrument instrument, string identifier, string command)
        {
            ScpiBase.CheckFormat(command);
            return (selector1, selector2, selector3) => ScpiCommand.SendCommand(instrument, command, identifier, selector1, selector2, selector3);
        }
    }
}
