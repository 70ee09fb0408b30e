/*
 * ALL is 0, so default(LaneTypeE) is ALL; DATA0 to DATA2 hold 1 to 3.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public enum LaneTypeE
    {
        [EnumDisplayName("All")]
        ALL = 0,
        [EnumDisplayName("Data0")]
        DATA0 = 1,
        [EnumDisplayName("Data1")]
        DATA1 = 2,
        [EnumDisplayName("Data2")]
        DATA2 = 3
    }
}
