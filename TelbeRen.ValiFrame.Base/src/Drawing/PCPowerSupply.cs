namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the PC Power Supply. This device is used to
    /// provide power for PC Express card testing.
    /// </summary>
	public class PCPowerSupply : VFDrawingInstrument, IDescribable, ISinglePowerSource
    {
        public string Description => "PC Power Supply";

        /// <summary>
        /// PowerInput is not in ISinglePowerSource; it is used only when the concrete type is
        /// known.
        /// </summary>
        public VFConnectionPoint PowerOutput => GetPointFromName("OUT");

        public VFConnectionPoint PowerInput => GetPointFromName("IN");

        public PCPowerSupply(string root) : base(@"Instruments\PCPowerSupply.vfi", root)
        {
        }
	}
}
