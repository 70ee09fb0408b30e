namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an entity that provides differential voltage.
    /// </summary>
    public interface IDifferentialPowerSource
    {
        /// <summary>
        /// Gets this entity's power output.
        /// </summary>
        VFConnectionPoint[] DifferentialPowerOutput { get; }
    }
}
