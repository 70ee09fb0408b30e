/*
 * Serializable record of a named data block: its lengths, marker position and length, hash,
 * preceding data strings and descriptions.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public struct DataBlock
	{
		public string Name;

		public bool useForAnalyser;

		public int TotalLength;

		public int OriginalLength;

		public int MarkerPosition;

		public int MarkerLength;

		public string Hash;

		public string[] PreData;

		public DataBlockDescription[] Descriptions;
	}
}
