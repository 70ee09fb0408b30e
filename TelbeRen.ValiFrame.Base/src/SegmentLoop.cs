/*
 * Mutable value holding a loop condition, a count and a marker flag. Both constructors leave the
 * marker off, and the count-only one uses Counted.
 */
namespace TelbeRen.ValiFrame.Base
{
    public struct SegmentLoop
    {
        public LoopConditionE Condition;
        public long Count;
        public bool MarkerOn;

        public SegmentLoop(long count)
        {
            Condition = LoopConditionE.Counted;
            Count = count;
            MarkerOn = false;
        }

        public SegmentLoop(LoopConditionE condition, long count)
        {
            Condition = condition;
            Count = count;
            MarkerOn = false;
        }
    }
}
