/*
 * Base for SCPI wrappers. It validates the command mnemonic once at construction and keeps the
 * instrument and command for derived classes to build queries from.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;

    public class ScpiBase
    {
        protected VFVisaInstrument m_Instrument = null;
        private string m_Command = null;

        public static void CheckFormat(string command)
        {
            // Only the first character is checked, so ":VOLT" and "*RST" pass while "VOLT" throws;
            // a null command raises NullReferenceException from StartsWith.
            if (!command.StartsWith(":") && !command.StartsWith("*")) throw new Exception("SCPI commands have to start with ':' or '*'. Omitting ':' changes the scope of the command when it is used as part of a transactions.");
        }

        protected ScpiBase(VFVisaInstrument instrument, string command)
        {
            CheckFormat(command);
            m_Instrument = instrument;
            m_Command = command;
        }

        protected string AssembleQuery(params string[] selectors)
        {
            // Selectors are joined with a comma and a space, so ":VOLT" with "CH1" and "MAX" gives
            // ":VOLT? CH1, MAX"; with no selectors the result is ":VOLT? " with a trailing space.
            return $"{m_Command}? {string.Join(", ", selectors)}";
        }
    }
}
