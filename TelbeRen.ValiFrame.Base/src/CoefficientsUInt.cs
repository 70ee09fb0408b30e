/*
 * Pre-cursor, cursor and post-cursor coefficients held as unsigned integers.
 */
namespace TelbeRen.ValiFrame.Base
{
	public struct CoefficientsUInt
	{
		public uint PreCursor;

		public uint Cursor;

		public uint PostCursor;
	}
}
