/*
 * Pre-shoot and de-emphasis values as doubles, each with its own tolerance.
 */
namespace TelbeRen.ValiFrame.Base
{
	public struct PreShootDeEmphasis
	{
		public double PreShoot;

		public double DeEmphasis;

		public double PreShootTolerance;

		public double DeEmphasisTolerance;
	}
}
