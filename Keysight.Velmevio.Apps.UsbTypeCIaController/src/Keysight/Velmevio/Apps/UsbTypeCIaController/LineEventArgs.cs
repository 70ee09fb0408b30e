/*
 * Event data carrying either one line number or a flag that marks every line as changed.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController
{
    using System;

    public class LineEventArgs : EventArgs
    {
        public bool AllLinesChanged { get; set; }
        public int LineNum { get; set; }
    }
}
