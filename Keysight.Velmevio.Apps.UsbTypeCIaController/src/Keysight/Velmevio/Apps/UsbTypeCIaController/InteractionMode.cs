/*
 * Declares the two interaction modes; Operations is value zero and the default.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController
{
	public enum InteractionMode
	{
		Operations,

		Manual
	}
}
