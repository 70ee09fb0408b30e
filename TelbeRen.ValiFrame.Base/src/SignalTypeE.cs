/*
 * Signal kinds: voltage or power.
 */
namespace TelbeRen.ValiFrame.Base
{
	public enum SignalTypeE
	{
		Voltage,
		Power
	}
}
