/*
 * Two GUI style choices, each named by an identifier.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum GuiStyleE
	{
		N5990A,
		N5991
	}
}
