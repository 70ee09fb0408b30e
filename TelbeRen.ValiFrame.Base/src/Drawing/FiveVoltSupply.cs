namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Represents the 5V Power Supply. This device is used as a power source 
    /// inside of the System.
    /// </summary>
	public class FiveVoltSupply : VFDrawingInstrument, IDescribable, ISinglePowerSource, ISinglePowerSink
    {
        public FiveVoltSupply(string root) : base(@"Instruments\5VPowerSupply.vfi", root)
        {
        }

        public string Description => "5V power supply";

        /// <summary>
        /// Acts as both sink and source: the input comes from the power strip and the output feeds
        /// the fixture.
        /// </summary>
        public VFConnectionPoint PowerInput => GetPointFromName("TOPowerStripe");

        public VFConnectionPoint PowerOutput => GetPointFromName("TOFixture");       
    }
}
