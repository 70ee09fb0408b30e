namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the 5V Manual Power source. Its used to provide power
    /// for the M8048A test fixture.
    /// </summary>
	public class FiveVoltSource : VFDrawingInstrument, IDescribable, ISinglePowerSource
    {
        public FiveVoltSource(string root) : base(@"Instruments\5VManualPower.vfi", root)
        {
        }

        public string Description => "5V source";

        /// <summary>
        /// The point name "Source" must exist in 5VManualPower.vfi.
        /// </summary>
        public VFConnectionPoint PowerOutput => GetPointFromName("Source");
    }
}
