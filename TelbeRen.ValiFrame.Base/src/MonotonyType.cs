/*
 * Monotony kinds: none, increasing or decreasing.
 */
namespace TelbeRen.ValiFrame.Base
{
    public enum MonotonyType
    {
        None,
        Increasing,
        Decreasing
    }
}
