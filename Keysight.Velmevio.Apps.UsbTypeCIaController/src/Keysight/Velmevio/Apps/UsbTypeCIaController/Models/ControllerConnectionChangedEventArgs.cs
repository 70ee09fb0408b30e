/*
 * Event data reporting whether the controller is connected, with the flag fixed by the
 * constructor.
 */
using System;

namespace Keysight.Velmevio.Apps.UsbTypeCIaController.Models
{
    public class ControllerConnectionChangedEventArgs : EventArgs
    {
        public ControllerConnectionChangedEventArgs(bool connected)
        {
            Connected = connected;
        }

        public bool Connected { get; private set; }
    }
}
