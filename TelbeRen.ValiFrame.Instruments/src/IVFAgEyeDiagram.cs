using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFEyeDiagram interface for all instruments derived from VFAgBase with function EYEDIA.
    /// </summary>
    public interface IVFAgEyeDiagram
    {
        #region Properties

        ///<summary>Handle which references the eye diagram instance inside the DSO</summary>
        int Handle { get; set; }

        #endregion

        #region Function declarations

        /// <summary>Aborts the measurement immediately</summary>
        void AbortMeasurement();

        /// <summary>Closes the measurement including software licenses</summary>
        void CloseMeasurement();

        /// <summary>Returns the amplitude</summary>
        double GetAmplitude();

        /// <summary>Returns the cross voltage</summary>
        double GetCrossVoltage();

        /// <summary>Returns the duty cycle distortion</summary>
        double GetDutyCycleDistortion();

        /// <summary>Returns the eye height at the specified time</summary>
        double GetEyeHeight();

        /// <summary>Returns the point where the eye height is wanted</summary>
        /// <remarks>Default is 50</remarks>
        int GetEyeHeightPoint();

        /// <summary>Returns the eye width at the specified voltage level</summary>
        double GetEyeWidth();

        /// <summary>Returns the bits fall time</summary>
        double GetFallTime();

        /// <summary>Returns the voltage high level</summary>
        double GetHighLevel();

        /// <summary>Returns the jitter (peak to peak)</summary>
        double GetJitterPeakPeak();

        /// <summary>Returns the jitter (rms)</summary>
        double GetJitterRms();

        /// <summary>Returns the voltage low level</summary>
        double GetLowLevel();

        /// <summary>Returns the progress of measurement</summary>
        double GetMeasurementProgress();

        /// <summary>Returns the duration for persistence coloring</summary>
        int GetPersistenceTime();

        /// <summary>Returns the result list as separated string</summary>
        string GetResultList();

        /// <summary>Returns the bits rise time</summary>
        double GetRiseTime();

        /// <summary>Returns the capture sample count</summary>
        long GetSampleCount();

        /// <summary>Returns the signal to noise ratio in dB</summary>
        double GetSignalNoiseRatio();

        /// <summary>Returns if transition times use 80-20% or 20-80% method</summary>
        bool GetTransitionTimeState8020();

        /// <summary>Sets the threshold type in BER mode to zero level</summary>
        /// <param name="state">'True' if the signal should be zeroffset else 'false'</param>
        void SetBerThresholdTypeToZero(bool state);

        /// <summary>Sets the height point where the eye height is wanted to get</summary>
        /// <param name="percent">Eye height measurement point from 0..100%</param>
        void SetEyeHeightPoint(int percent);

        /// <summary>Sets the duration for persistence coloring at the eye</summary>
        /// <param name="seconds">Time in seconds</param>
        void SetPersistenceTime(int seconds);

        /// <summary>Sets the threshold for measurement in case of BER or Threshold measurement</summary>
        /// <param name="threshold">The BER threshold</param>
        void SetThresholdBer(double threshold);

        /// <summary>Sets the transition time method for all rise and fall times</summary>
        /// <param name="state">True when 80-20%, false when 20-80%</param>
        void SetTransitionTimeStateTo8020(bool state);

        /// <summary>Starts the eye measurement</summary>
        void StartMeasurement();
        #endregion

    }
}
