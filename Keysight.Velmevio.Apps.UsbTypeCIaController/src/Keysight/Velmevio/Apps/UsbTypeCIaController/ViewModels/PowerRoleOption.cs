/*
 * Declares two power-role options; Provider is value zero and the default.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	public enum PowerRoleOption
	{
		Provider,
		Consumer
	}
}
