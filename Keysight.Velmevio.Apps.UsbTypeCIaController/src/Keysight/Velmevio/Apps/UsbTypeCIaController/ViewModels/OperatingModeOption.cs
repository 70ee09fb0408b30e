/*
 * Declares five operating-mode options, numbered zero to four in declaration order.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	public enum OperatingModeOption
	{
		Usb3_1,
		DisplayPort4Lane,
		DisplayPort2_2,
		Thunderbolt,
		UsbSourceDemo
	}
}
