namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an entity that can be powered by differential voltage.
    /// </summary>
    public interface IDifferentialPowerSink
    {
        /// <summary>
        /// Gets this entity's power input.
        /// </summary>
        VFConnectionPoint[] DifferentialPowerInput { get; }
    }
}
