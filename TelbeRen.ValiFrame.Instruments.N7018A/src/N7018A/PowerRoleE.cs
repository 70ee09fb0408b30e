/*
 * The N7018A's own power role; VFN7018A sets it opposite the DUT's.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    [Serializable]
    public enum PowerRoleE
    {
        Provider,
        Consumer
    }
}
