namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an entity that provides single-ended voltage.
    /// </summary>
    public interface ISinglePowerSource
    {
        /// <summary>
        /// Gets this entity's power output.
        /// </summary>
        VFConnectionPoint PowerOutput { get; }
    }
}
