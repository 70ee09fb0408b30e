using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFFrequencyLimits interface for all instruments with function 'Frequency Limits'.
    /// </summary>
    public interface IVFFrequencyLimits
    {
        /// <summary>Returns the minimum supported frequency</summary>
        VFValue MinFrequency { get; }

        /// <summary>Returns the maximum supported frequency</summary>
        VFValue MaxFrequency { get; }

        /// <summary>Returns the minimum supported period</summary>
        VFValue MinPeriod { get; }

        /// <summary>Returns the maximum supported period</summary>
        VFValue MaxPeriod { get; }
    }
}
