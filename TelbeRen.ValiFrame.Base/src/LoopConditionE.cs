/*
 * Loop end conditions: counted, until an event, edge or level, or automatic.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum LoopConditionE
    {
        Counted,
        UntilEvent,
        UntilRisingEdge,
        UntilFallingEdge,
        UntilHighLevel,
        UntilLowLevel,
        Auto
    }
}
