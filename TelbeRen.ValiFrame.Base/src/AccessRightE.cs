/*
 * Access-right levels: always, never, or only in expert mode.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum AccessRightE
	{
		Always,
		Never,
		InExpertMode
	}
}
