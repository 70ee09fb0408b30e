/*
 * Rounding by significant digits or by fractional digits.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum RoundingTypeE
	{
		SignificantDigits,
		FractionalDigits
	}
}
