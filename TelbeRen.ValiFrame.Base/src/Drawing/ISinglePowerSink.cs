namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an entity that can be powered by single-ended voltage.
    /// </summary>
    public interface ISinglePowerSink
    {
        /// <summary>
        /// Gets this entity's power input.
        /// </summary>
        VFConnectionPoint PowerInput { get; }
    }
}
