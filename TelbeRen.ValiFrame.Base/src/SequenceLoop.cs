/*
 * Value describing a loop over the blocks from Start to End with a condition and a count; its
 * constructor switches the marker on.
 */
namespace TelbeRen.ValiFrame.Base
{
    public struct SequenceLoop
    {
        public LoopConditionE Condition;
        public long Count;
        public bool MarkerOn;
        public int Start;
        public int End;

        public SequenceLoop(int startBlock, int endBlock, LoopConditionE condition, long count)
        {
            MarkerOn = true;
            Start = startBlock;
            End = endBlock;
            Condition = condition;
            Count = count;
        }
    }
}
