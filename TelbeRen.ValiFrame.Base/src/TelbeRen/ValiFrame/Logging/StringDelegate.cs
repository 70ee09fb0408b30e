/*
 * Callback that takes a single string and returns nothing.
 */
using System;

namespace TelbeRen.ValiFrame.Logging
{
    public delegate void StringDelegate(String text);
}
