namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an object that receives data on an SMA differential pair.
    /// </summary>
    public interface ISmaDataReceiver
    {
        /// <summary>
        /// Gets the input SMA differential pair.
        /// </summary>
        SmaDifferentialPair DataInputs { get; }

        /// <summary>
        /// Gets the data inputs description.
        /// </summary>
        string DataInputsDescription { get; }
    }
}
