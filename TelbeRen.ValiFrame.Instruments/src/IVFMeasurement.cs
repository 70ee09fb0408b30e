/*
 * Declares scope measurements of voltage levels, skew, timing error, frequency, period and unit
 * interval, added to the members inherited from IVFEzjitPlus and IVFPatternSearch. Each
 * measurement comes in two forms: one taking a VFScopeMeasurementSetup, and a Repeated form that
 * drops it. For timing error and unit interval, the first form also takes a clock method and its
 * setup. Every measurement takes an integration time in seconds.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// summarized interface for generic usage of scope light measurements 
    /// </summary>
    public interface IVFMeasurement:IVFEzjitPlus, IVFPatternSearch
    {
        double MeasureVAmplitude(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVAmplitudeRepeated(ScopeSourceE source,double integrationTimeInSeconds);

        /// <summary>
        /// Skew is the only measurement here taking two ScopeSourceE values, A and B, and its
        /// Repeated form keeps both.
        /// </summary>
        double MeasureSkew(ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureSkewRepeated(ScopeSourceE sourceA, ScopeSourceE sourceB, double integrationTimeInSeconds);

        /// <summary>
        /// Timing error and unit interval are the only measurements taking a DsoClockMethodE and
        /// VFScopeClockMethodSetup; their Repeated forms drop both along with the measurement
        /// setup.
        /// </summary>
        double MeasureDataTimeIntError(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds);
        double MeasureDataTimeIntErrorRepeated(ScopeSourceE source,double integrationTimeInSeconds);

        /// <summary>
        /// SetMeasurementParameter and SetClockMethod take the same setup types that the full
        /// measurement calls pass, but they perform no measurement.
        /// </summary>
        void SetMeasurementParameter(VFScopeMeasurementSetup measurementSetup);

        void SetClockMethod(DsoClockMethodE clkMethType, VFScopeClockMethodSetup clockSetup);

        /// <summary>
        /// Frequency and period also take an EdgeDirectionE, which their Repeated forms keep.
        /// </summary>
        double MeasureFrequency(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds);
        double MeasureFrequencyRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds);

        /// <summary>
        /// Period is the only measurement returning a ScopeMeasResult instead of a double.
        /// </summary>
        ScopeMeasResult MeasurePeriod(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds);
        ScopeMeasResult MeasurePeriodRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds);

        double MeasureUnitInterval(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds);
        double MeasureUnitIntervalRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// Average and RMS take an AvergaeMeasE averaging choice, which their Repeated forms keep
        /// even though they drop the measurement setup.
        /// </summary>
        double MeasureVAverage(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, double integrationTimeInSeconds);
        double MeasureVAverageRepeated(ScopeSourceE source, AvergaeMeasE averageSetup, double integrationTimeInSeconds);

        double MeasureVBase(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVBaseRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVLower(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVLowerRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVMax(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVMaxRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVMiddle(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVMiddleRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVMin(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVMinRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVPP(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVPPRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        /// <summary>
        /// RMS additionally takes a VRMSOptionE, also kept in the Repeated form.
        /// </summary>
        double MeasureVRMS(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds);
        double MeasureVRMSRepeated(ScopeSourceE source, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds);

        /// <summary>
        /// VTime takes an extra time value, kept in the Repeated form.
        /// </summary>
        double MeasureVTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double time, double integrationTimeInSeconds);
        double MeasureVTimeRepeated(ScopeSourceE source, double time, double integrationTimeInSeconds);

        double MeasureVTop(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVTopRepeated(ScopeSourceE source, double integrationTimeInSeconds);

        double MeasureVUpper(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds);
        double MeasureVUpperRepeated(ScopeSourceE source, double integrationTimeInSeconds);

    }
}
