/*
 * Holds a sequence as 1-based block numbers, each with its own segment loop, plus the block table
 * and optional loops spanning entries; setters change block lengths by 0-based index, and ToString
 * gives a short preview.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public struct DataSequence
	{
		public string Sequence;
		/// <summary>
		/// Entries are 1-based into Blocks, as ToString subtracts one; SegmLoops uses the same
		/// index.
		/// </summary>
		public int[] BlockNumber;
		public DataBlock[] Blocks;
		public SegmentLoop[] SegmLoops;
		/// <summary>
		/// ToString prints this plus one.
		/// </summary>
		public int LoopTo;
		public SequenceLoop[] SeqLoops;


		public void SetTotalLength(int blockNumber, int length)
		{
			// Here blockNumber is 0-based; negative or too-large values throw.
			if (blockNumber >= Blocks.Length || blockNumber < 0)	throw new Exception("Block index out of range!");
			Blocks[blockNumber].TotalLength = length;
		}


		public void SetOriginalLength(int blockNumber, int length)
		{
			if (blockNumber >= Blocks.Length || blockNumber < 0)	throw new Exception("Block index out of range!");
			Blocks[blockNumber].OriginalLength = length;
		}


		public override string ToString()
		{
			string text = "";
			if (SeqLoops == null) {
				for (int i = 0; i < Math.Min(5, BlockNumber.Length); i++) {
					if (Blocks != null && Blocks[BlockNumber[i] - 1].Name != null) {
						text = text + BlockNumber[i] + ", " + Blocks[BlockNumber[i] - 1].Name + ", " + ((SegmLoops[i].Condition == LoopConditionE.Counted) ? SegmLoops[i].Count.ToString() : SegmLoops[i].Condition.ToString()) + "\r\n";
					} else {
						text = text + BlockNumber[i] + ", " + ((SegmLoops[i].Condition == LoopConditionE.Counted) ? SegmLoops[i].Count.ToString() : SegmLoops[i].Condition.ToString()) + "\r\n";
					}
				}
				// Only five entries print, yet the ellipsis appears only beyond ten.
				if (BlockNumber.Length > 10)	text += "...\r\n";
				text = text + "LoopTo " + (LoopTo + 1) + ";\r\n";
			} else {
				int num = 0;
				for (int i = 0; i < Math.Min(BlockNumber.Length, 5); i++) {
					// num consumes SeqLoops in order, so loops sorted by Start get markers; e.g.
					// Start 1, End 3 brackets entries 1 to 3.
					if (num < SeqLoops.Length && SeqLoops[num].Start == i)	text += "---Y\r\n";
					text = text + BlockNumber[i] + ", " + ((SegmLoops[i].Condition == LoopConditionE.Counted) ? SegmLoops[i].Count.ToString() : SegmLoops[i].Condition.ToString()) + "\r\n";
					if (num < SeqLoops.Length && SeqLoops[num].End == i) {
						text = text + "---^ " + ((SeqLoops[num].Condition == LoopConditionE.Counted) ? SeqLoops[num].Count.ToString() : SeqLoops[num].Condition.ToString()) + "\r\n";
						num++;
					}
				}
				if (BlockNumber.Length > 10)	text += "...\r\n";
			}
			return text;
		}
	}
}
