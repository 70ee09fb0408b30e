/*
 * Gathers constants and enums for the DSO driver: numeric limits, a placeholder text, a list
 * separator, oscilloscope series ids with fixed numbers, acquisition states, waveform file formats
 * and waveform view ranges.
 */
namespace TelbeRen.ValiFrame.Instruments {
    public static class VFAgDsoConst {
        public const double LargestExpectedNumber = 1e9;
        public const int OfflineHitsNumber = 10000;
        public const string NotReadString = "not read";
        public const string CommaAndSpace = ", ";
    }

    public enum VFDsoSeriesE {
        // we hardcoded the values, so they won't be changed even when new series are added
        _9000_Series = 0,
        _90000_Series = 1,
        _80000_Series = 2,
        _50000_Series = 3,
        /// <summary>
        /// Each value is set explicitly, so unknown keeps 4 between real series. A new series
        /// should take the next free number, 13, and existing numbers must not change.
        /// </summary>
        unknown = 4,
        _V_Series = 5,
        _Q90000_Series = 6,
        _X90000_Series = 7,
        _Z_Series = 8,
        _S_Series = 9,
        _UXR_Junior_Series = 10,
        _UXR_Senior_Series = 11,
        OfflineFirmware = 12,
    }

    public enum AcquisitionStateE {
        ARM,
        TRIG,
        ATRIG,
        ADONE
    }

    public enum WaveformFileFormatE {
        BIN,
        CSV,
        INT,
        TSV,
        TXT,
        H5,
        H5IN,
        MAT
    }

    public enum WaveformViewRangeE {
        ALL,
        MAIN,
        WINDow,
        CGRade
    }
}
