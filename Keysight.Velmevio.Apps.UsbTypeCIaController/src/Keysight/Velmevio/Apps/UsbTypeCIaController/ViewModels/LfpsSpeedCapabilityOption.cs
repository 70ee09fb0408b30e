/*
 * Declares two speed-capability options; SS_5Gbps is value zero and the default.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	public enum LfpsSpeedCapabilityOption
	{
		SS_5Gbps,
		SSP_10Gbps
	}
}
