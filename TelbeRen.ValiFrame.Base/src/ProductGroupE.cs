/*
 * Product groups, with Undecided as the zero value.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum ProductGroupE
	{
		Undecided,
		ValiFrameK0,
		ValiFrameK1
	}
}
