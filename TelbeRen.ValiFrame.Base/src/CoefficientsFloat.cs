/*
 * Pre-cursor, cursor and post-cursor coefficients held as double values.
 */
namespace TelbeRen.ValiFrame.Base
{
	public struct CoefficientsFloat
	{
		public double PreCursor;

		public double Cursor;

		public double PostCursor;
	}
}
