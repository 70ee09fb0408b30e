/*
 * Rounding directions: up, down, or towards zero.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum RoundingDirectionE
	{
		Up,
		Down,
		TowardsZero
	}
}
