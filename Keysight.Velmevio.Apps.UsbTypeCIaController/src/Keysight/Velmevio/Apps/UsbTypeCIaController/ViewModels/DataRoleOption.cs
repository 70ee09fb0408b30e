/*
 * Declares two data-role options; DFP is value zero and the default.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	public enum DataRoleOption
	{
		DFP,
		UFP
	}
}
