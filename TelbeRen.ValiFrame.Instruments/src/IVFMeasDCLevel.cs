using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// DC level measurement. It inherits IVFLevelLimits, so the expected level can be checked
    /// against the instrument's range before measuring.
    /// </summary>
    public interface IVFMeasDCLevel : IVFLevelLimits
    {
        /// <summary>
        /// measure the DC level of the generator output
        /// </summary>
        /// <param name="expectedLevel">the level that is expected</param>
        /// <param name="level">the measured level</param>
        /// <returns>true if method succeeded, false if method failed</returns>               
        bool MeasDCLevel(VFUncertainValue expectedLevel, out VFMeasurementResult level);

    }
}
