using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFClockSource interface for all instruments derived from VFAgBase with function SYNTH.
    /// </summary>
    public interface IVFClockSource : IVFFrequencyLimits, IVFPowerLimits
    {
        #region Function declarations

        /// <summary>Set the output clock frequency</summary>
        /// <param name="frequency">The desired frequency</param>
        /// <returns>True if desired frequency can be set</returns>
        bool SetFrequency(VFValue frequency);

        /// <summary>Get the output clock frequency</summary>
        VFValue Frequency { get; }

        /// <summary>Sets the clock output period</summary>
        bool SetPeriod(VFValue period);

        /// <summary>Gets the clock output period</summary>
        VFValue Period { get; }

        /// <summary>Set the output amplitude</summary>
        /// <param name="power">Desired output power</param>
        /// <returns>True if desired variable can be set</returns>
        bool SetPower(VFValue power);

        /// <summary>Gets the current output amplitude</summary>
        VFValue Power { get; }

        /// <summary>Starts the signal from the clock source</summary>
        /// <returns>True if the start operation succeeded</returns>
        bool Start();

        /// <summary>Stops the signal</summary>
        /// <returns>True if the stop operation succeeded</returns>
        bool Stop();
        #endregion
    }
}
