/*
 * Event-handler delegate taking the sender and plain EventArgs, returning nothing.
 */
using System;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public delegate void NameChangedEventHandler(object sender, EventArgs e);
}
