/*
 * Event data carrying one text message, such as a log entry.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController
{
    using System;

    public class MessageEventArgs : EventArgs
    {
        public String Message { get; set; }
    }
}
