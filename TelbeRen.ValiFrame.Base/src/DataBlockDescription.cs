/*
 * Serializable part of a data block: its type, number, time, data, raw-mode flag and file name.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public struct DataBlockDescription
	{
		public PatternDataTypeE DescriptionType;

		public int Number;

		public double Time;

		public string Data;

		public bool RawMode;

		public string Filename;
	}
}
