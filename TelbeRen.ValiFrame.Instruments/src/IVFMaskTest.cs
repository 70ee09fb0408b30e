/*
 * Declares mask testing on a scope. It covers creating, loading, saving and deleting a mask,
 * aligning it, and setting its scale, source, tolerance, averaging, run mode and eye folding. It
 * also starts and stops the test and reads failure and waveform counts. A second group of members
 * named with AMask has its own source, x and y deltas and file save.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public interface IVFMaskTest
    {
        void MaskAlign();

        int GetMaskAlignTimeout();

        void SetMaskAlignTimeout(int timeout);

        void MaskSave(string filename);

        void MaskLoad(string filename);

        MaskUnitE GetMaskUnit();

        void SetMaskUnit(MaskUnitE unit);

        void SetMaskTolerance(double deltaX, double deltaY);

        void SetMaskAverage(bool enable, int count);

        /// <summary>
        /// Failure count is read per region index and returned as a double, while the waveform
        /// counts below are int.
        /// </summary>
        double GetMaskFailureCount(int region);

        int GetMaskFailureWaveformCount();

        int GetMaskWaveformCount();

        void MaskDelete();

        bool GetMaskEnable();

        void SetMaskEnable(bool enable);

        bool GetMaskEyeFolding();

        /// <summary>
        /// The channel defaults to ScopeSourceE.ALL when omitted, while the matching getter takes
        /// no channel at all.
        /// </summary>
        void SetMaskEyeFolding(bool enable, ScopeSourceE channel = ScopeSourceE.ALL);

        double GetMaskEyeHorizontalPosition();

        double GetMaskEyeHorizontalScale();

        void SetMaskEyeHorizontalPosition(double position);

        void SetMaskEyeHorizontalScale(double scale);

        double GetMaskMaxAmplitude();

        void SetMaskMaxAmplitude(double maxAmplitude);

        double GetMaskMinAmplitude();

        void SetMaskMinAmplitude(double minAmplitude);

        bool GetMaskInvert();

        void SetMaskInvert(bool invert);

        int GetMaskRegions();

        /// <summary>
        /// Run mode and its numeric units are set together and read back together through
        /// GetMaskRunMode's out parameters.
        /// </summary>
        void SetMaskRunMode(MaskRunModeE runMode, double units);

        bool GetMaskStopOnFailure();

        void SetMaskStopOnFailure(bool stop);

        bool GetMaskScaleBind();

        void SetMaskScaleBind(bool bind);

        double GetMaskScaleX1();

        void SetMaskScaleX1(double x1);
     
        double GetMaskScaleXDelta();

        void SetMaskScaleXDelta(double xDelta);

        double GetMaskScaleY1();

        void SetMaskScaleY1(double y1);
     
        double GetMaskScaleY2();

        void SetMaskScaleY2(double y2);
     
        /// <summary>
        /// A source is a kind plus a number; GetMaskSource returns both through out parameters with
        /// no result, while GetAMaskSource also returns a bool.
        /// </summary>
        void SetMaskSource(MaskSourceE source, int number);

        void GetMaskSource(out MaskSourceE source, out int number);

        void MaskTestStart();

        void MaskTestStop();

        string GetMaskTitle();

        ScopeSourceE GetMaskTriggerSource();

        void SetMaskTriggerSource(ScopeSourceE source);

        /// <summary>
        /// Takes a centre flag and two region indexes and returns the margin as a double.
        /// </summary>
        double MeasureVerticalMaskMargin(bool center, int frontRegion, int backRegion);

        void MaskCreate();

        void SetAMasksouce(MaskSourceE source, int number);

        bool GetAMaskSource(out MaskSourceE source, out int number);

        void SaveAMaskFile(string fileName);

        void SetAMaskXDelta(double xDelta);

        double GetAMaskXDelta();

        void SetAMaskYDelta(double yDelta);

        double GetAMaskYDelta();

        void SetMaskAuto(bool enable);

        bool GetMaskAuto();

        /// <summary>
        /// The setter takes a source, but GetMaskFoldingBit reads only the folding bit, returning a
        /// bool alongside it.
        /// </summary>
        void SetMaskFoldingBit(MaskFoldingTypeE foldingBit, ScopeSourceE source);

        bool GetMaskFoldingBit(out MaskFoldingTypeE foldingBit);

        void SetMaskImpedance(MaskImpedanceE maskImpedance);

        bool GetMaskImpedance(out MaskImpedanceE impedance);

        bool GetMaskRunMode(out MaskRunModeE runMode, out double units);
    }
}
