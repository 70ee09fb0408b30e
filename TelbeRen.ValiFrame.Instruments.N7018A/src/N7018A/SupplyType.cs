/*
 * PDO supply kinds; VFN7018A maps TypeC supply types here by member name.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    [Serializable]
    public enum SupplyType
    {
        Fixed,
        Variable,
        Battery
    }
}
