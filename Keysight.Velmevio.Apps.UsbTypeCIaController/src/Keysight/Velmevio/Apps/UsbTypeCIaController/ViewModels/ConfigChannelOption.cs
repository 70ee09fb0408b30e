/*
 * Declares two channel options, CC1 and CC2; CC1 is value zero and the default.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	public enum ConfigChannelOption
	{
		CC1,
		CC2
	}
}
