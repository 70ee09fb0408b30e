namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// The DSO channel configuration.
    /// </summary>
    public interface IDsoChannelConfig
    {
        /// <summary>
        /// Gets the first input's port.
        /// </summary>
        string FirstInput { get; }

        /// <summary>
        /// Gets the second input's port.
        /// </summary>
        string SecondInput { get; }
    }
}
