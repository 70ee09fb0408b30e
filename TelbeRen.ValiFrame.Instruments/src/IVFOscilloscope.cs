/*
 * Combines IVFInstrument, IVFTimeBase, IVFTrigger and IVFScopeWaveform with acquisition, display,
 * math-function and option-query members, so one reference reaches all of them. Points,
 * interpolation, color grade and infinite persistence come as get/set pairs. The option checks
 * return bool.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFOscilloscope : IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform
    {
        /// <summary>
        /// ClearDisplay is a get-only Action rather than a method, so callers run it as
        /// ClearDisplay(). Invoking it directly while it is null throws NullReferenceException.
        /// </summary>
        Action ClearDisplay { get; }
        bool Run();
        void SetSampling(double noOfPoints, double samplingRate);
        void SetAutoSampling();
        double GetMaxBandwidth();
        double GetSampleRate();
        void SetAveraging(int averageCount);
        int GetPoints();
        void SetPoints(int numberOfPoints);
        /// <summary>
        /// SetInterpolate has a bool overload and an InterpolationRatiosE overload. Their getters
        /// need different names, GetInterpolate and GetInterpolateEnum, because C# cannot overload
        /// on return type alone.
        /// </summary>
        bool GetInterpolate();
        InterpolationRatiosE GetInterpolateEnum();
        void SetInterpolate(bool interpolate);
        void SetInterpolate(InterpolationRatiosE interpolationRatio);
        void DisplayInfiniisimGraphs(bool display);
        bool IsInfiniisimOptionInstalled();
        bool IsEqualizationOptionInstalled();
        bool GetColorGrade();
        /// <summary>
        /// The setter takes a channel but GetColorGrade takes none.
        /// </summary>
        void SetColorGrade(bool colorGrade, ScopeSourceE channel);
        bool GetInfinitePersistence();
        void SetInfinitePersistence(bool state);
        void AcquireOnce();
        void StopAcquiring();
        void StartAcquiring();
        /// <summary>
        /// The compiler copies the eqSource default from this declaration into each call site.
        /// Calls made through IVFOscilloscope therefore pass EQualizer even if an implementing
        /// class declares a different default.
        /// </summary>
        void DisplaySource(ScopeSourceE source, bool value, EqualizerSourceE eqSource = EqualizerSourceE.EQualizer);
        void MakeScreenshot(string path);
        void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE sourceA, ScopeSourceE sourceB);
        void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source, double val);
        void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source);
        void SetMeasFunction(DsoMeasFunctionE measFunction, DSOFunctionE function, string meas);
        void SetUserFunction(string function);
        void SetAuxOutput(AuxOutputModeE mode, double dcVoltage);
        AuxOutputModeE GetAuxOutput();
    }
}
