namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// Defines the interface for an object that emits data on an SMA differential pair.
    /// </summary>
    public interface ISmaDataTransmitter
    {
        /// <summary>
        /// Gets the output SMA differential pair. May have multiple outputs.
        /// </summary>
        SmaDifferentialPair DataOutputs { get; }

        /// <summary>
        /// Gets the data outputs description.
        /// </summary>
        string DataOutputsDescription { get; }
    }
}
