/*
 * Scale kinds: linear or logarithmic.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum ScaleType
	{
		Linear,
		Logarithmic
	}
}
