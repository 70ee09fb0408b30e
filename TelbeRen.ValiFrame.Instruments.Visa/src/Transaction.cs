using System;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A class to manage SCPI commands as a transaction
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Exceeding this only logs a warning; deeper nesting still works.
        /// </summary>
        private const int MaxActiveTransactions = 2;
        ILogger Log { get { return VFLogger.Instance; } }

        Action<string> m_SendCommand;

        /// <summary>
        /// Nesting depth; commands are queued while it is above zero and flushed when it returns to
        /// zero.
        /// </summary>
        int m_ActiveTransactionCounter;
        public bool TransactionActive { get { return m_ActiveTransactionCounter > 0; } }

        List<string> m_TransactionCommands = new List<string>();

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="sendCommand">A delegate used to send a command. Typically Instrument.SendCommand</param>
        public Transaction(Action<string> sendCommand)
        {
            this.m_SendCommand = sendCommand;
            // Starts with an empty queue and no open transaction.
            this.Clear();
        }

        /// <summary>
        /// Clears the transaction queue
        /// </summary>
        public void Clear()
        {
            this.m_TransactionCommands.Clear();
            // Also drops any queued commands unsent, so calling Clear inside an open transaction
            // discards its work.
            this.m_ActiveTransactionCounter = 0;
        }

        /// <summary>
        /// Begins a transaction
        /// </summary>
        /// <remarks>
        /// This may be called multiple times, thereby establishing a "tree" of transactions.
        /// Commands sent before End is called (the same number of times as Begin) will be queued and sent all at once.
        /// This is helpful if calling e.g. function A nests a call to another function B, which are both transactions.
        /// </remarks>
        public void Begin()
        {
            if (m_ActiveTransactionCounter == MaxActiveTransactions)
                Log.DebugWarning($"Opened transaction over max concurrent transaction limit ({MaxActiveTransactions}). This may be a bug or a new use case. Figure out which it is, and either fix the bug or raise the limit accordingly!");

            m_ActiveTransactionCounter++;
        }

        /// <summary>
        /// Marks the end of a transaction
        /// </summary>
        /// <remarks>
        /// This may be called multiple times, thereby establishing a "tree" of transactions.
        /// Commands sent before End is called (the same number of times as Begin) will be queued and sent all at once.
        /// This is helpful if calling e.g. function A nests a call to another function B, which are both transactions.
        /// </remarks>
        public void End()
        {
            // Unbalanced End throws rather than letting the counter go negative, which would make
            // TransactionActive false while queuing logic is confused.
            if (m_ActiveTransactionCounter == 0)
                throw new Exception("Transaction end was requested while no transaction was active.");

            m_ActiveTransactionCounter--;

            // Only the outermost End sends; an outer transaction with no queued commands sends
            // nothing.
            if (m_ActiveTransactionCounter == 0 && m_TransactionCommands.Count > 0)
            {
                try
                {
                    // All queued commands go out as one ";"-joined line, e.g. "A 1" and "B 2"
                    // become "A 1;B 2".
                    m_SendCommand(string.Join(";", m_TransactionCommands));
                }
                finally
                {
                    // Clear runs even if sending throws, so a failed batch is discarded and the
                    // counter reset to zero instead of being resent.
                    this.Clear();
                }
            }
        }

        /// <summary>
        /// Submits a command to this transaction
        /// </summary>
        /// <param name="command">The command. It must not contain any support characters, such as line endings.</param>
        public void SendCommand(string command)
        {
            if (this.TransactionActive)
            {
                // Format is only checked for queued commands, because a line ending inside one
                // would break the joined line.
                ScpiBase.CheckFormat(command);
                this.m_TransactionCommands.Add(command);
            }
            else
            {
                // Outside a transaction the command is sent immediately and unchecked.
                this.m_SendCommand(command);
            }
        }
    }
}
