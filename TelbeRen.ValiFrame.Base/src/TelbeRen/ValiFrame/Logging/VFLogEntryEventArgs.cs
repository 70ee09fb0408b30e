/*
 * Event arguments that carry one VFLogEntry to handlers. The entry is set in the constructor and
 * stays a writable public field.
 */
using System;

namespace TelbeRen.ValiFrame.Logging
{
    /// <summary>
    /// Summary description for VFLogEntryEventArgs
    /// </summary>
    public class VFLogEntryEventArgs : EventArgs
    {
        public VFLogEntry LogEntry;

        public VFLogEntryEventArgs(VFLogEntry entry)
        {
            LogEntry = entry;
        }
    }
}
