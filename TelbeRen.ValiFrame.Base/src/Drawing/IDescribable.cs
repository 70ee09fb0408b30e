namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Interface for describable objects.
    /// </summary>
    public interface IDescribable
    {
        /// <summary>
        /// Gets the description of a setup object.
        /// </summary>
        string Description { get; }
    }
}
