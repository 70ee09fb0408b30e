using System;
using System.Linq;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
     /// <summary>
     /// IVFAgDsoChannel interface for all instruments derived from VFAgBase with function OSCIL.
     /// </summary>
     public interface IVFAgDsoChannel : IVFInstrument, IVFScopeInputChannel, IInfSimEmbedding, IVFScopeFunction
    {
        #region Properties

        /// <summary>Scope source of this channel</summary>
        ScopeSourceE Source { get; }

        /// <summary>Channel index.</summary>
        int Index { get; }

        #endregion

        #region Function declarations

        /// <summary>
        /// Checks if DSO can provide data.
        /// </summary>
        /// <returns>If data is available true shall be returned.</returns>
        bool CheckReadyState();

        /// <summary>Disables external scaling</summary>
        void DisableExternalScaling();

        /// <summary>
        /// Scale x values with gain and offset. If ratio is true gain will be a ratio relative to full scale range.
        /// In this case unit is not considered. If ratio is false gain will define vertical scale in units of target quantity.
        /// </summary>
        /// <param name="gain">Gain</param>
        /// <param name="gainRatio">True if gain is ratio between full range value and scopes gain value otherwise scopes gain value</param>
        /// <param name="offset">Offset</param>
        /// <param name="unit">Unit of target quantity</param>
        void SetExternalScaling(double gain, bool gainRatio, double offset, string unit);

        /// <summary>Set differential or single ended mode</summary>
        /// <param name="differential">True for differential / false for single ended</param>
        void SetSignalTypeDifferential(bool differential);

        /// <summary>Sets active probe type</summary>
        /// <param name="type">Probe type Probing for P or K</param>
        void SetProbeSignalType(ProbeTypeE type);

        /// <summary>Gets type of currently applied probe</summary>
        ProbeTypeE GetProbeSignalType();

        /// <summary>Gets type of the currently attached probe amplifier</summary>
        VFDsoProbeAmplifierE GetProbeAmplifierType();

        /// <summary>Retrieves the probe head type of the DSO hardware head connected to the amplifier</summary>
        /// <returns>
        /// The probehead type for hardware with multiple deembedding filters.
        /// The type is normally read from pin 1 of the hardware head connector.
        /// </returns>
        string GetProbeHeadType();

        /// <summary>Sets DSO probe head termination</summary>
        /// <param name="terminationType">Type of probehead hardware termination</param>
        /// <param name="voltageForInternalTermination">Parameter for internal termination voltage</param>
        /// <remarks>If terminationType is not External then the 2WayInternalTermination flag is set.</remarks>
        void SetProbeHeadTermination(VFDsoProbeHeadTerminationE terminationType, double voltageForInternalTermination);

        /// <summary>
        /// Measures eye base level. 
        /// </summary>
        /// <param name="measurementSetup">Measurement configuration.</param>
        /// <param name="integrationTimeInSeconds">Integration time.</param>
        /// <returns> Eye base level.</returns>
        double MeasureVBase(VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Measures repeatedly eye base level. 
        /// </summary>
        /// <param name="integrationTimeInSeconds">Integration time.</param>
        /// <returns> Eye base level.</returns>
        double MeasureVBaseRepeated(double integrationTimeInSeconds);

        /// <summary>
        /// Measures eye lower level. 
        /// </summary>
        /// <param name="measurementSetup">Measurement configuration.</param>
        /// <param name="integrationTimeInSeconds">Integration time.</param>
        /// <returns> Eye lower level.</returns>
        double MeasureVLower(VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);

        /// <summary>
        /// Measures repeatedly eye lower level. 
        /// </summary>
        /// <param name="integrationTimeInSeconds">Integration time.</param>
        /// <returns> Eye lower level.</returns>
        double MeasureVLowerRepeated(double integrationTimeInSeconds);
        #endregion

        /// <summary>Drives Limit32A probe with pulses or step edges. Output pattern needs to be traffic bit aligned.</summary>
        /// <param name="type">Probe mode sine or step</param>
        void SetProbeMode(ProbeModeE type);

        /// <summary>
        /// Returns the probe mode last applied through SetProbeMode, as sine or step. A caller can
        /// read it before switching modes so the previous drive can be put back afterwards. The
        /// interface sets no rule for its value before SetProbeMode has ever been called, so a
        /// caller should not treat that value as a known default. Because the drive pattern has to
        /// be traffic bit aligned, the mode alone does not show the probe is driven correctly: the
        /// stimulus pattern must also match. This member sits outside the function declarations
        /// region but belongs to the same channel contract as the other probe settings above. Code
        /// that checks probe setup across channels should use this getter rather than a cached
        /// copy, since another part of a test may have changed the mode.
        /// </summary>
        ProbeModeE GetProbeMode();
    }
}
