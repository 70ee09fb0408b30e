using System;
using System.Runtime.CompilerServices;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// An instrument parameter based on SCPI commands
    /// </summary>
    public class ScpiParameter<TSelector1, TSelector2, TSelector3, TValue> : ScpiBase, IInstrumentParameter<TSelector1, TSelector2, TSelector3, TValue>
    {
        /// <summary>
        /// Assigned only in the constructor; Get and Set never rebuild these delegates.
        /// </summary>
        Func<TSelector1, TSelector2, TSelector3, TValue> m_Query;
        Action<TSelector1, TSelector2, TSelector3, TValue> m_Command;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="instrument">An instrument driver</param>
        /// <param name="command">The SCPI command. You must use the form "{0}:command {1}"</param>
        /// <param name="offlineValue">An offline return value used if the instrument is offline</param>
        public ScpiParameter(VFVisaInstrument instrument, string command, TValue offlineValue = default(TValue)) : base(instrument, command)
        {
            // The query and the command delegates are both built once here from the same command
            // format, so Get and Set stay consistent and never reparse the format per call.
            m_Query = ScpiQuery.Create<TSelector1, TSelector2, TSelector3, TValue>(instrument, command, offlineValue);
            m_Command = ScpiCommand.Create<TSelector1, TSelector2, TSelector3, TValue>(instrument, command);
        }

        /// <summary>
        /// Sets the value of this parameter
        /// </summary>
        /// <param name="selector1">The parameter selector (0 for no selector)</param>
        /// <param name="selector2">The parameter selector (0 for no selector)</param>
        /// <param name="selector3">The parameter selector (0 for no selector)</param>
        /// <param name="value">A value</param>
        public void Set(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3, TValue value)
        {
            // Selectors and value are passed straight through; any formatting or offline handling
            // happens in the delegate built by ScpiCommand.Create.
            m_Command(selector1, selector2, selector3, value);
        }

        /// <summary>
        /// Queries the value of this parameter
        /// </summary>
        /// <param name="selector1">The parameter selector (0 for no selector)</param>
        /// <param name="selector2">The parameter selector (0 for no selector)</param>
        /// <param name="selector3">The parameter selector (0 for no selector)</param>
        /// <returns>The value</returns>
        public TValue Get(TSelector1 selector1, TSelector2 selector2, TSelector3 selector3)
        {
            // When the instrument is offline, the query delegate returns the offlineValue given to
            // the constructor instead of talking to the device.
            return m_Query(selector1, selector2, selector3);
        }
    }
}
